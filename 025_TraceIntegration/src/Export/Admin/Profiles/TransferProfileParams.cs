/*
 * Carries one settings row's values from the caller to the Create and Update methods of
 * TransferProfileSettingsDataAccess, using typed enums where the stored row holds integers.
 */
using System;
using Trace.Common.CustomFields;

namespace Trace.Integration.Export.Admin.Profiles
{
    public class TransferProfileParams
    {
        /// <summary>
        /// Settings.Create replaces Guid.Empty here with a new id before saving; Update sends the
        /// value unchanged.
        /// </summary>
        public Guid TransferProfileSettingId { get; set; }
        public Guid TransferProfileId { get; set; }

        public ExportFileTypeEnum ExportFileType { get; set; }
        public ProcessingModeEnum ProcessingMode { get; set; }
        public TransactionTypes IncludeTransactionTypes { get; set; }
        public PatientDetailTypes IncludePatientTypes { get; set; }

        public string ConversionCss { get; set; }
        public string OutputDirectory { get; set; }
        public string TagFileNamePattern { get; set; }
        public string ImageFileNamePattern { get; set; }
        public int? DocTypeFieldId { get; set; }
        /// <summary>
        /// Null here is sent as a database NULL; enum values travel as their underlying numbers.
        /// </summary>
        public FieldTypeEnum? DocTypeFieldType { get; set; }

        public TransferMethodEnum TransferMethod { get; set; }
        public string FtpAddress { get; set; }
        public string FtpDirectory { get; set; }
        public string FtpUserId { get; set; }
        public string FtpPassword { get; set; }

        public bool IncludeOutboundFaxConfirmation { get; set; }
        public bool IncludeOutboundFaxConfirmationAndFirstPageOnly { get; set; }
        public bool IncludeTagFile { get; set; }
        /// <summary>
        /// Not sent on the CreateWithoutMarkFax and UpdateWithoutMarkFax fallback paths.
        /// </summary>
        public bool MarkFaxInDoneAfterExport { get; set; }
    }
}
