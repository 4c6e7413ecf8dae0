/*
 * Read model for the parameterless GetTeamQueues, with the same fields as WorkflowQueueTeamQuery
 * plus TeamName, the team's display name.
 */
namespace Trace.Common.Transactions.Queues.Models.Query
{
    public class WorkflowQueueTeamsQuery
    {
        public int DisplayOrder { get; set; }
        public bool IsRetired { get; set; }
        public string QueueDescription { get; set; }
        public string QueueName { get; set; }
        public int TeamId { get; set; }
        public string TeamName { get; set; }
        public int WorkflowQueueId { get; set; }
        public int WorkflowTeamQueueId { get; set; }
    }
}
