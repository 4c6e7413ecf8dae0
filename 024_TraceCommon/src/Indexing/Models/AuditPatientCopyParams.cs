/*
 * Internal values for auditing a patient copy from a source patient and team into a target
 * TrackingNumber, run inside Transaction.
 */
using System.Data.SqlClient;

namespace Trace.Common.Indexing.Models
{
    internal class AuditPatientCopyParams
    {
        public string AuditUserId { set; get; }
        public int SourcePatientNumber { set; get; }
        public int SourceTrackingNumber { set; get; }
        public int TrackingNumber { set; get; }
        public SqlTransaction Transaction { set; get; }
    }
}
