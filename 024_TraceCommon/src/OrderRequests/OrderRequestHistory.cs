/*
 * Holds one status transition of an order request, linked to it by OrderRequestId, with a text
 * form and a UTC timestamp.
 */
using System;

namespace Trace.Common.OrderRequests
{
    public class OrderRequestHistory
    {
        public int OrderRequestHistoryId { get; set; }

        public int OrderRequestId { get; set; }

        /// <summary>
        /// Nullable, so an entry may carry no previous status.
        /// </summary>
        public OrderRequestStatus? PreviousStatus { get; set; }

        public OrderRequestStatus Status { get; set; }

        public string StatusText { get; set; }

        public OrderRequestStatusDetails StatusDetails { get; set; }

        public DateTime UpdatedOnUtc { get; set; }
    }
}
