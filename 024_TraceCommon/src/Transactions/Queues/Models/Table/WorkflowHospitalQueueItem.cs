/*
 * Input for Create and UpdateDisplayOrder on a queue-hospital link, carrying queue, hospital and
 * display order.
 */
namespace Trace.Common.Transactions.Queues.Models.Table
{
    public class WorkflowHospitalQueueItem
    {
        public int DisplayOrder { get; set; }
        public int HospitalId { get; set; }
        public int WorkflowQueueId { get; set; }
        public int WorkflowTeamQueueId { get; set; }
    }
}
