using System.Collections.Generic;
using System.Xml.Linq;
using LandaRen.Core;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using Trace.Common.Auditing;

namespace Trace.Clients.Tracker.Auditing
{
    /// <summary>
    /// History entries the Tracker writes for splits. A split is recorded twice, on the parent and
    /// on the child, as a "Fax Split" event (146); a patient copied onto a child is an "Index
    /// Patient" event (100). The notes of each entry say what happened and to which pages.
    /// </summary>
    public class TrackerAudit
    {
        private Server CurrentServer { get; }

        public TrackerAudit(Server currentServer)
        {
            CurrentServer = currentServer;
        }

        public void SplitTransactionToChild(string userId, int trackingNumber, int newTrackingNumber, IEnumerable<int> pages)
        {
            Insert(AuditChangeType.FaxSplit, userId, trackingNumber, null, null,
                $"Split pages {FormatPages(pages)} to transaction {newTrackingNumber}");
        }

        public void SplitTransactionFromParent(string userId, int trackingNumber, int newTrackingNumber, IEnumerable<int> pages)
        {
            Insert(AuditChangeType.FaxSplit, userId, newTrackingNumber, null, null,
                $"Created from pages {FormatPages(pages)} of transaction {trackingNumber}");
        }

        public void TransactionSplitToChildWithPatient(string userId, int trackingNumber, int newTrackingNumber, int patientNumber, int? visitId, int? hl7VisitId, IEnumerable<int> pages)
        {
            Insert(AuditChangeType.FaxSplit, userId, trackingNumber, visitId, hl7VisitId,
                $"Split patient {patientNumber} (pages {FormatPages(pages)}) to transaction {newTrackingNumber}");
        }

        public void TransactionCreatedFromSplitWithPatient(string userId, int trackingNumber, int newTrackingNumber, int patientNumber, int? visitId, int? hl7VisitId, IEnumerable<int> pages)
        {
            Insert(AuditChangeType.FaxSplit, userId, newTrackingNumber, visitId, hl7VisitId,
                $"Created for patient {patientNumber} from pages {FormatPages(pages)} of transaction {trackingNumber}");
        }

        public void ParentTransactionPatientCopiedToDestination(string userId, int trackingNumber, int patientNumber, int newTrackingNumber)
        {
            Insert(AuditChangeType.IndexPatient, userId, newTrackingNumber, null, null,
                $"Patient {patientNumber} copied from transaction {trackingNumber}");
        }

        /// <summary>
        /// The transaction was removed from view by the user.
        /// </summary>
        internal void TransactionDeleted(string userId, int trackingNumber, ApplicationEnum application)
        {
            Insert(AuditChangeType.TransactionDelete, userId, trackingNumber, null, null, "Transaction deleted", application);
        }

        /// <summary>
        /// Pages as a comma list; a null page list (the whole file) reads "all".
        /// </summary>
        private static string FormatPages(IEnumerable<int> pages)
        {
            return pages == null ? "all" : string.Join(",", pages);
        }

        private void Insert(AuditChangeType auditEvent, string userId, int trackingNumber, int? visitId, int? hl7VisitId, string notes,
            ApplicationEnum application = ApplicationEnum.Tracker)
        {
            var changes = new XElement("Changes",
                new XElement("Change", new XAttribute("group", "Transaction")),
                new XElement("Notes", notes));

            Audit.InsertAuditEvent(CurrentServer.AldavoDb, auditEvent, true, userId, trackingNumber, application, visitId, hl7VisitId,
                changes.GetXmlNode());
        }
    }
}
