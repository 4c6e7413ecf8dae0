/*
 * Read model for GetTeamQueues(teamId): a queue-team link with display order and queue details,
 * lacking the TeamName that WorkflowQueueTeamsQuery carries.
 */
namespace Trace.Common.Transactions.Queues.Models.Query
{
    public class WorkflowQueueTeamQuery
    {
        public int DisplayOrder { get; set; }
        public bool IsRetired { get; set; }
        public string QueueDescription { get; set; }
        public string QueueName { get; set; }
        public int TeamId { get; set; }
        public int WorkflowQueueId { get; set; }
        public int WorkflowTeamQueueId { get; set; }
    }
}
