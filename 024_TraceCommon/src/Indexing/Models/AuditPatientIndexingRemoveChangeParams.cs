using System.Data.SqlClient;

namespace Trace.Common.Indexing.Models
{
    /// <summary>
    /// Audit input for removing indexing. It carries no visit id, only the patient and team
    /// numbers.
    /// </summary>
    internal class AuditPatientIndexingRemoveChangeParams
    {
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
    }
}
