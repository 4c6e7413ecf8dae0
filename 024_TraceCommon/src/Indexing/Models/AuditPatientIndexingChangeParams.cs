using System.Data.SqlClient;

namespace Trace.Common.Indexing.Models
{
    /// <summary>
    /// Audit input for a standard-field change. The Transaction keeps the audit row in the same
    /// commit as the change.
    /// </summary>
    internal class AuditPatientIndexingChangeParams
    {
        public bool IsHl7 { set; get; }
        public SqlTransaction Transaction { set; get; }
        /// <summary>
        /// The user updating the patient. Required for history tracking AuditType = User
        /// </summary>
        public string UserId { set; get; }
        /// <summary>
        /// The unique ID for this transaction
        /// </summary>
        public int VisitId { set; get; }
    }
}
