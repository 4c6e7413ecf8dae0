/*
 * Adds an order status string and an integer status-change ID to EvaluatedData.
 */
namespace Trace.Common.OrderRequests
{
    public class EvaluatedDataStatusChange:EvaluatedData
    {
        public string OrderStatus { get; set; }
        public int OrderRequestsStatusChangeId { get; set; }

    }
}
