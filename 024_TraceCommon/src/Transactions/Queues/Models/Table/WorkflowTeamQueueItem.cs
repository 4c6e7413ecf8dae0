/*
 * Input for Create and UpdateDisplayOrder on a queue-team link; the link's own ID is not sent.
 */
namespace Trace.Common.Transactions.Queues.Models.Table
{
    public class WorkflowTeamQueueItem
    {
        public int DisplayOrder { get; set; }
        public int TeamId { get; set; }
        public int WorkflowQueueId { get; set; }
        public int WorkflowTeamQueueId { get; set; }
    }
}
