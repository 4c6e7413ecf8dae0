using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Linq;
using Dapper;
using LandaRen.Core;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Auditing
{
    /// <summary>
    /// History entries the Tracker writes for splits. A split is recorded twice, on the parent and
    /// on the child, as a "Fax Split" event (146); a patient copied onto a child is an "Index
    /// Patient" event (100). The notes of each entry say what happened and to which pages.
    /// </summary>
    public class TrackerAudit
    {
        private const short FaxSplitEvent = 146;
        private const short IndexPatientEvent = 100;
        private const short DeleteEvent = 76;

        private Server CurrentServer { get; }

        public TrackerAudit(Server currentServer)
        {
            CurrentServer = currentServer;
        }

        public void SplitTransactionToChild(string userId, int trackingNumber, int newTrackingNumber, IEnumerable<int> pages)
        {
            Insert(FaxSplitEvent, userId, trackingNumber, null, null,
                $"Split pages {FormatPages(pages)} to transaction {newTrackingNumber}");
        }

        public void SplitTransactionFromParent(string userId, int trackingNumber, int newTrackingNumber, IEnumerable<int> pages)
        {
            Insert(FaxSplitEvent, userId, newTrackingNumber, null, null,
                $"Created from pages {FormatPages(pages)} of transaction {trackingNumber}");
        }

        public void TransactionSplitToChildWithPatient(string userId, int trackingNumber, int newTrackingNumber, int patientNumber, int? visitId, int? hl7VisitId, IEnumerable<int> pages)
        {
            Insert(FaxSplitEvent, userId, trackingNumber, visitId, hl7VisitId,
                $"Split patient {patientNumber} (pages {FormatPages(pages)}) to transaction {newTrackingNumber}");
        }

        public void TransactionCreatedFromSplitWithPatient(string userId, int trackingNumber, int newTrackingNumber, int patientNumber, int? visitId, int? hl7VisitId, IEnumerable<int> pages)
        {
            Insert(FaxSplitEvent, userId, newTrackingNumber, visitId, hl7VisitId,
                $"Created for patient {patientNumber} from pages {FormatPages(pages)} of transaction {trackingNumber}");
        }

        public void ParentTransactionPatientCopiedToDestination(string userId, int trackingNumber, int patientNumber, int newTrackingNumber)
        {
            Insert(IndexPatientEvent, userId, newTrackingNumber, null, null,
                $"Patient {patientNumber} copied from transaction {trackingNumber}");
        }

        /// <summary>
        /// The transaction was removed from view by the user.
        /// </summary>
        internal void TransactionDeleted(string userId, int trackingNumber, ApplicationEnum application)
        {
            Insert(DeleteEvent, userId, trackingNumber, null, null, "Transaction deleted", application);
        }

        /// <summary>
        /// Pages as a comma list; a null page list (the whole file) reads "all".
        /// </summary>
        private static string FormatPages(IEnumerable<int> pages)
        {
            return pages == null ? "all" : string.Join(",", pages);
        }

        private void Insert(short auditEvent, string userId, int trackingNumber, int? visitId, int? hl7VisitId, string notes,
            ApplicationEnum application = ApplicationEnum.Tracker)
        {
            var changes = new XElement("Changes",
                new XElement("Change", new XAttribute("group", "Transaction")),
                new XElement("Notes", notes));

            using (var conn = new SqlConnection(CurrentServer.AldavoDb.SanitizeConnectionString()))
            {
                conn.Execute("Auditing_Insert", new
                {
                    DataElementId = auditEvent,
                    IsRecon = false,
                    IsChangingData = true,
                    AuditUserId = userId,
                    TrackingNumber = trackingNumber,
                    ApplicationId = (short)application,
                    VisitId = visitId,
                    HL7VisitId = hl7VisitId,
                    ChangeSet = changes.ToString(SaveOptions.DisableFormatting)
                }, commandType: CommandType.StoredProcedure);
            }
        }
    }
}
