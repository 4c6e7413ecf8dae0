/*
 * Queue message linking a tracking and patient number to an optional visit id.
 */
namespace Trace.Common.Queues.Messages
{
    public class ManualPatientIndex
    {
        public int TrackingNumber { get; set; }

        public int? PatientVisitId { get; set; }

        public int PatientNumber { get; set; }
    }
}
