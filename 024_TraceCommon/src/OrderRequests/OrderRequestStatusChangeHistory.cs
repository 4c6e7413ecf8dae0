/*
 * Holds one transition of a status-change record, linked by OrderRequestsStatusChangeId, keeping
 * the enum status, the string OrderStatus and a UTC timestamp.
 */
using System;

namespace Trace.Common.OrderRequests
{
    public class OrderRequestStatusChangeHistory
    {
        public int OrderRequestStatusChangeHistoryId { get; set; }

        public int OrderRequestsStatusChangeId { get; set; }

        /// <summary>
        /// Nullable, as in OrderRequestHistory, so an entry may have no prior status.
        /// </summary>
        public OrderRequestStatus? PreviousStatus { get; set; }

        public OrderRequestStatus Status { get; set; }

        public string StatusText { get; set; }

        public string OrderStatus { get; set; }

        public OrderRequestStatusDetails StatusDetails { get; set; }

        public DateTime UpdatedOnUtc { get; set; }
    }
}
