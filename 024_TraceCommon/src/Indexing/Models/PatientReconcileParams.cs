namespace Trace.Common.Indexing.Models
{
    public class PatientReconcileParams
    {
        /// <summary>
        /// Required: ReconcilePatient throws when this is null or empty.
        /// </summary>
        public string AppPerformanceConnectionString { get; set; }

        /// <summary>
        /// The unique ID of the visit that was created by the user who is reconciling 2 patient records
        /// </summary>
        public int OriginalVisitId { set; get; }

        /// <summary>
        /// The unique number that represents this patient for the specified TrackingNumber
        /// </summary>
        public int PatientNumber { set; get; }

        /// <summary>
        /// The id of the user for audit tracking   
        /// </summary>
        public int TraceUserId { set; get; }

        /// <summary>
        /// The transcription team the patient belongs to
        /// </summary>
        public int TrackingNumber { set; get; }

        /// <summary>
        /// The visit id of the visit that will now be used for the combined patient record. Visit tied to the LinkVisitId will be deleted.
        /// </summary>
        public int UpdatedVisitId { set; get; }

        /// <summary>
        /// The username true user running the reconcile operation
        /// </summary>
        public string UserId { set; get; }
    }
}
