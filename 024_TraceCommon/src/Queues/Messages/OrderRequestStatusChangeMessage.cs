/*
 * Queue message reporting an order request's new status text, with its tracking and patient
 * numbers.
 */
namespace Trace.Common.Queues.Messages
{
    public class OrderRequestStatusChangeMessage
    {
        public int OrderRequestId { get; set; }

        public int TrackingNumber { get; set; }

        public int PatientNumber { get; set; }

        public string OrderStatus { get; set; }
    }
}
