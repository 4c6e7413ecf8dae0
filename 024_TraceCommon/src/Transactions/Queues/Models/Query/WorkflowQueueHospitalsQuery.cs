/*
 * Read model for queue-hospital links from either GetHospitalQueues overload: link and queue IDs,
 * hospital name, display order, queue name, description and retirement flag.
 */
namespace Trace.Common.Transactions.Queues.Models.Query
{
    public class WorkflowQueueHospitalsQuery
    {
        public int DisplayOrder { get; set; }
        public int HospitalId { get; set; }
        public string HospitalName { get; set; }
        public bool IsRetired { get; set; }
        public string QueueDescription { get; set; }
        public string QueueName { get; set; }
        public int WorkflowQueueId { get; set; }
        public int WorkflowHospitalQueueId { get; set; }
    }
}
