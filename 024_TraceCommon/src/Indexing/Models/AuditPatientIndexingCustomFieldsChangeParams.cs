using System.Data.SqlClient;

namespace Trace.Common.Indexing.Models
{
    /// <summary>
    /// Audit input for custom field changes. It shares the caller's Transaction so the audit row
    /// and the field values commit or roll back together.
    /// </summary>
    internal class AuditPatientIndexingCustomFieldsChangeParams
    {
        /// <summary>
        /// Specifies if the transaction was from HL7 to further specify the history tracking of the change
        /// </summary>
        public bool IsHl7 { set; get; }
        /// <summary>
        /// The unique number that represents this patient for the specified TrackingNumber
        /// </summary>
        public int PatientNumber { set; get; }
        /// <summary>
        /// The transcription team the patient belongs to
        /// </summary>
        public int TrackingNumber { set; get; }
        /// <summary>
        /// Transaction to use for the insert
        /// </summary>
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
