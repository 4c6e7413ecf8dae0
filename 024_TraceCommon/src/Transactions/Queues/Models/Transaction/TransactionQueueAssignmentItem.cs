/*
 * Plain data carrier that pairs a transaction tracking number with a workflow queue and its owning
 * group.
 */
namespace Trace.Common.Transactions.Queues.Models.Transaction
{
    public class TransactionQueueAssignmentItem
    {
        public int groupId { get; set; }
        public bool isHospital { get; set; }
        public int trackingNumber { get; set; }
        public int workflowQueueId { get; set; }
    }
}
