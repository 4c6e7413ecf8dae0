/*
 * Queue message holding a text message and phone number for a tracking number, patient and visit.
 */
namespace Trace.Common.Queues.Messages
{
    public class SendToPatientOrderNotificationText
    {
        public string PhoneNumber { get; set; }

        public string Message { get; set; }

        public int TrackingNumber { get; set; }

        public int PatientNumber { get; set; }

        public int VisitId { get; set; }
    }
}
