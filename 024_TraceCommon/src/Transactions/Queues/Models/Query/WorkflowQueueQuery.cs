/*
 * Read model for GetQueues, adding creator and retirer names and HasItemsMapped to the table
 * fields. IsRetired is a bool here, while WorkflowQueueItem holds an int, and retirement date and
 * user are nullable.
 */
using System;

namespace Trace.Common.Transactions.Queues.Models.Query
{
    public class WorkflowQueueQuery
    {
        public int WorkflowQueueId { get; set; }
        public int CreatedByTraceUserId { get; set; }
        public string CreatedByName { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsRetired { get; set; }
        public DateTime? RetireDate { get; set; }
        public int? RetiredByTraceUserId { get; set; }
        public string RetiredByName { get; set; }
        public string QueueName { get; set; }
        public string QueueDescription { get; set; }
        public bool HasItemsMapped { get; set; }
    }
}
