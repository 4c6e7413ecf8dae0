/*
 * Read model for GetTransactionQueues: a tracking number's placement in a queue, with optional
 * team or hospital association, creation date, queue name and retirement flag.
 */
using System;

namespace Trace.Common.Transactions.Queues.Models.Query
{
    public class WorkflowTransactionQuery
    {
        public int? AssociatedHospitalId { get; set; }
        public int? AssociatedTeamId { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsRetired { get; set; }
        public string QueueName { get; set; }
        public int TrackingNumber { get; set; }
        public int WorkflowQueueId { get; set; }
        public int WorkflowTransactionId { get; set; }
    }
}
