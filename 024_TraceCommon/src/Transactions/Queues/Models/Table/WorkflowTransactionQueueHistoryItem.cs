/*
 * Input for one queue history entry, which the history Create overload sends with every field
 * except WorkflowTransactionQueueHistoryId. Creator user and target team or hospital are nullable
 * and reach the procedure as NULL when unset.
 */
using System;

namespace Trace.Common.Transactions.Queues.Models.Table
{
    public class WorkflowTransactionQueueHistoryItem
    {
        public bool CreatedByTraceSystem { get; set; }
        public int? CreatedByTraceUserId { get; set; }
        public DateTime CreatedDate { get; set; }
        public int? CreatedForHospitalId { get; set; }
        public int? CreatedForTeamId { get; set; }
        public bool IsAssigning { get; set; }
        public int TrackingNumber { get; set; }
        public int WorkflowQueueId { get; set; }
        public int WorkflowTransactionQueueHistoryId { get; set; }
    }
}
