/*
 * Internal values for auditing a reconcile that moves a patient from OriginalVisitId to
 * UpdatedVisitId, run inside the given Transaction.
 */
using System.Data.SqlClient;

namespace Trace.Common.Indexing.Models
{
    internal class AuditPatientReconcileParams
    {
        public int OriginalVisitId { set; get; }
        public int PatientNumber { set; get; }
        public int TrackingNumber { set; get; }
        public SqlTransaction Transaction { set; get; }
        public int UpdatedVisitId { set; get; }
        public string UserId { set; get; }
    }
}
