/*
 * Queue message linking a tracking and patient number to an HL7 patient visit id.
 */
namespace Trace.Common.Queues.Messages
{
    public class UnassignedHl7PatientIndex
    {
        public int TrackingNumber { get; set; }
        public int Hl7PatientVisitId { get; set; }
        public int PatientNumber { get; set; }
    }
}
