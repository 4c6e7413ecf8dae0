using System.Data.SqlClient;

namespace Trace.Common.Indexing.Models
{
    /// <summary>
    /// Audit input for creating an index. Inserting it on Transaction lets it roll back together
    /// with the create.
    /// </summary>
    internal class AuditPatientIndexingCreateParams
    {
        public string AuditUserId { set; get; }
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
        /// Visit Id of the patient
        /// </summary>
        public int VisitId { set; get; }
    }
}
