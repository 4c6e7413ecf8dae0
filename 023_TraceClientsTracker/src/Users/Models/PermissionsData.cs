/*
 * Flat permission record holding one property per setting. Every setting except CanFax is a
 * string, so callers compare text instead of testing booleans. The class is marked Serializable,
 * and the property names are the member names any serializer or name-based mapper will see.
 * Renaming one therefore changes what those see.
 */
using System.Diagnostics.CodeAnalysis;

namespace Trace.Clients.Tracker.Users.Models {
    [ExcludeFromCodeCoverage]
    [System.Serializable]
    internal class PermissionsData {
        public string OutboundAlertFor { get; set; }
        public string InboundAlertFor { get; set; }
        public string RemoteIDMgt { get; set; }
        public string RoutingMgt { get; set; }
        public string CanEditRefNo { get; set; }
        public string SuppressFaxKill { get; set; }
        /// <summary>
        /// rptTraceStats and rptUserListing keep their lower-case names; anything that matches
        /// members by exact name depends on this spelling.
        /// </summary>
        public string rptTraceStats { get; set; }
        public string DestCodeMgt { get; set; }
        public string ReconcileOnIndex { get; set; }
        public string ReportAccessOnly { get; set; }
        public string rptUserListing { get; set; }
        public string VCLockTimeout { get; set; }
        public string VCLockSpan { get; set; }
        public string IsAdministrator { get; set; }
        /// <summary>
        /// This is the only numeric member, and it defaults to 0 when never set. Every other member
        /// defaults to null.
        /// </summary>
        public int CanFax { get; set; }
        public string IsPermittedFileDownload { get; set; }
        public string IsFilePrintEnabled { get; set; }
        public string CanEmailTransactions { get; set; }
        public string IsVoiceTabEnabled { get; set; }
        public string IsFormsTabEnabled { get; set; }
        public string IsDownloadsTabEnabled { get; set; }
        public string IsFaxTabEnabled { get; set; }
        public string IsPatientsTabEnabled { get; set; }
        public string CanDeleteAllCallM { get; set; }
        public string CanDeleteAllCallD { get; set; }
        public string CanDeleteAutoCall { get; set; }
        public string CanDeleteMonCall { get; set; }
        public string CanDeleteGaltaTec { get; set; }
        public string CanDeleteForms { get; set; }
        public string CanDeletePCCall { get; set; }
        public string CanDeleteVoiCentral { get; set; }
        public string FaxTabPagingMode { get; set; }
        public string CanSplitInboundFax { get; set; }
        public string IsReadOnlyTrackerUser { get; set; }
        public string CanAccessManagersReport { get; set; }
        public string CanViewAllHospitals { get; set; }
        public string IsIndexRequiredForFaxComplete { get; set; }
        public string IsFaxValidationRequired { get; set; }
        public string CanAccessQualityAndCoaching { get; set; }
        public string IsToolsTabEnabled { get; set; }
        public string CanDeleteDocument { get; set; }
        public string IsRestrictingFaxDestinations { get; set; }
        public string CanDeleteDataQualityAndCoaching { get; set; }
        public string CanDeleteExistingScorecard { get; set; }
        public string CanAccessAudioSearchQualityAndCoaching { get; set; }
        public string CanOnlyAccessAudioSearchQualityAndCoaching { get; set; }
        public string CanSendTranscriptRequest { get; set; }
        public string CanUseSecureSend { get; set; }
        public string IsMarkFaxCompleteAfterReservation { get; set; }
        public string RequireOnlyTrustedDomains { get; set; }
        public string IsDashboardEnabled { get; set; }
        public string IsTextReminderEnabled { get; set; }
        public string IsFaxCoversheetRequired { get; set; }
        public string IsQualityModuleEnabled { get; set; }
        public string IsDirectViewAdmin { get; set; }
        public string IsDeleteDocPagesEnabled { get; set; }
        public string CanSendTextForPatientForms { get; set; }
        public string CanChangeCoversheetNotes { get; set; }
        public string CanAccessScreenshotViewer { get; set; }
        public string CanViewScreenRecordingsInWorklist { get; set; }
        public string UserAllowedToSaveManualPatient { get; set; }
        public string CanAccessIndexingRulesAdmin { get; set; }
        public string DisplayFindOrdersOption { get; set; }
        public string CannotSaveWorklists { get; set; }
        public string CanModifyCustomFields { get; set; }
        public string UserTeamSwitchesToTransactionTeam { get; set; }
    }
}
