/*
 * Table-shaped queue record; Create sends only its creator, name and description. IsRetired is an
 * int here, unlike the bool on WorkflowQueueQuery, and name and description are nullable.
 */
using System;

namespace Trace.Common.Transactions.Queues.Models.Table
{
    public class WorkflowQueueItem
    {
        public int WorkflowQueueId { get; set; }
        public int CreatedByTraceUserId { get; set; }
        public DateTime CreatedDate { get; set; }
        public int IsRetired { get; set; }
        public DateTime? RetireDate { get; set; }
        public int? RetiredByTraceUserId { get; set; }
        public string? QueueName { get; set; }
        public string? QueueDescription { get; set; }
    }
}
