/*
 * Input for placing a tracking number in a queue; either association may be null, and
 * WorkflowTransactionId is not passed when creating.
 */
using System;

namespace Trace.Common.Transactions.Queues.Models.Table
{
    public class WorkflowTransactionItem
    {
        public int? AssociatedHospitalId { get; set; }
        public int? AssociatedTeamId { get; set; }
        public DateTime CreatedDate { get; set; }
        public int TrackingNumber { get; set; }
        public int WorkflowQueueId { get; set; }
        public int WorkflowTransactionId { get; set; }
    }
}
