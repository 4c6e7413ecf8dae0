namespace Trace.Common.Indexing.Models
{
    /// <summary>
    /// Has no TraceUserId or rules flag. The service passes it to the repository unchanged.
    /// </summary>
    public class PatientManualUpdateParams
    {
        /// <summary>
        /// The user updating the patient. Required for history tracking AuditType = User
        /// </summary>
        public string UserId { set; get; }

        /// <summary>
        /// The unique ID for this transaction
        /// </summary>
        public int VisitId { set; get; }

        /// <summary>
        /// Specifies if the transaction was from HL7 to further specify the history tracking of the change
        /// </summary>
        public bool IsHl7 { set; get; }

        /// <summary>
        /// The fields that will be updated for the transaction
        /// </summary>
        public PatientStandardFields PatientInfo { set; get; }
    }
}
