/*
 * Carries a single settable Message string; the type has no other members.
 */
namespace Trace.Common.OrderRequests
{
    public class OrderRequestStatusDetails
    {
        public string Message { get; set; }
    }
}
