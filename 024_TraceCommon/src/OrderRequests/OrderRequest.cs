/*
 * Plain data holder for an order request's identifiers, enum status with details, order id,
 * evaluated data and last update time in UTC; it has no logic.
 */
using System;

namespace Trace.Common.OrderRequests
{
    public class OrderRequest
    {
        public int OrderRequestId { get; set; }

        public int TrackingNumber { get; set; }

        public int PatientNumber { get; set; }

        public OrderRequestStatus Status { get; set; }

        public OrderRequestStatusDetails StatusDetails { get; set; }

        public string OrderId { get; set; }

        public EvaluatedData EvaluatedData { get; set; }

        public DateTime LastUpdatedUtc { get; set; }
    }
}
