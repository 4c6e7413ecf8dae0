/*
 * Order request states, from New, value 0, to SentToCustomer, value 4, with pending and failure
 * states between them.
 */
using Trace.Common.Clients;

namespace Trace.Common.OrderRequests
{
    public enum OrderRequestStatus
    {
        New = 0,
        FailedInService = 1,
        PendingIguana = 2,
        FailedInIguana = 3,
        SentToCustomer = 4,
    }
}
