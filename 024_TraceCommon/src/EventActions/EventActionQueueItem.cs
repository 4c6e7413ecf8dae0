/*
 * Queue row as returned by GetAll, carrying fax, remote ID and record details from its left joins.
 */
using System;


namespace Trace.Common.EventActions
{
    public class EventActionQueueItem
    {
        public int Id { get; set; }
        public string EventName { get; set; }
        public DateTime EventTimestamp { get; set; }
        public string EventSourceApp { get; set; }
        public int? TargetTrackingNumber { get; set; }
        public string TargetUserId { get; set; }
        public string TargetTeamId { get; set; }
        public string DestinationFaxNumber { get; set; }
        public string DestinationName { get; set; }
        public string RemoteID { get; set; }
        public string RemoteIDDescription { get; set; }
        /// <summary>
        /// Nullable because the AldaVo join may find no row.
        /// </summary>
        public DateTime? RecordDate { get; set; }
        public string ApplicationType { get; set; }
    }
}
