namespace Trace.Common.Indexing.Models
{
    public class PatientDeleteParams
    {
        /// <summary>
        /// Selects how the removal is attributed in audit history.
        /// </summary>
        public TransactionActivityEventProcessorTypes EventProcessorType { set; get; }

        /// <summary>
        /// The unique number that represents this patient for the specified TrackingNumber
        /// </summary>
        public int PatientNumber { set; get; }

        /// <summary>
        /// The id of the user[s] for audit tracking
        /// </summary>
        public int TraceUserId { set; get; }

        /// <summary>
        /// The transcription team the patient belongs to
        /// </summary>
        public int TrackingNumber { set; get; }

        /// <summary>
        /// The true username used for audit tracking
        /// </summary>
        public string UserId { set; get; }
    }
}
