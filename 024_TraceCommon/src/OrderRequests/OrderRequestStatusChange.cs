/*
 * Mirrors the order request fields for a status-change record, with EvaluatedDataStatusChange as
 * its evaluated data type; it has no logic.
 */
using System;

namespace Trace.Common.OrderRequests
{
    public class OrderRequestStatusChange
    {
        public int OrderRequestsStatusChangeId { get; set; }

        public int OrderRequestId { get; set; }

        public int TrackingNumber { get; set; }

        public int PatientNumber { get; set; }

        /// <summary>
        /// Kept as a string, separate from the enum Status below.
        /// </summary>
        public string OrderStatus { get; set; }

        public OrderRequestStatus Status { get; set; }

        public OrderRequestStatusDetails StatusDetails { get; set; }

        public string OrderId { get; set; }

        public EvaluatedDataStatusChange EvaluatedData { get; set; }

        public DateTime LastUpdatedUtc { get; set; }
    }
}
