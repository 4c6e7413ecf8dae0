/*
 * Read model for GetTransactionHistory, mirroring WorkflowTransactionQueueHistoryItem. It adds the
 * creator's name, the target team and hospital names, the queue name and whether that queue is
 * retired. Team and hospital IDs are nullable, and their names may then be empty.
 */
using System;

namespace Trace.Common.Transactions.Queues.Models.Query
{
    public class WorkflowTransactionHistoryQuery
    {
        public string CreatedByName { get; set; }
        public bool CreatedByTraceSystem { get; set; }
        /// <summary>
        /// Null for a system-made row, as on the table item.
        /// </summary>
        public int? CreatedByTraceUserId { get; set; }
        public DateTime CreatedDate { get; set; }
        public int? CreatedForHospitalId { get; set; }
        public string CreatedForHospitalName { get; set; }
        public int? CreatedForTeamId { get; set; }
        public string CreatedForTeamName { get; set; }
        /// <summary>
        /// Carries back the IsAssigning flag that the history Create overload writes.
        /// </summary>
        public bool IsAssigning { get; set; }
        public string QueueName { get; set; }
        public bool QueueRetired { get; set; }
        public int TrackingNumber { get; set; }
        public int WorkflowQueueId { get; set; }
        public int WorkflowTransactionQueueHistoryId { get; set; }
    }
}
