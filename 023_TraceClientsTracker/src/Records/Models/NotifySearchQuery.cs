using System;

namespace Trace.Clients.Tracker.Records.Models
{
    /// <summary>
    /// Adds notification criteria to SearchQuery. For example, InboundDaysBack = 7 starts the
    /// search seven days before today.
    /// </summary>
    [Serializable]
    public class NotifySearchQuery : SearchQuery
    {
        public int? TrackingNumber { get; set; }

        /// <summary>
        /// Indicates what notification type to search.
        /// </summary>
        /// <example>Inbound, Failed</example>
        public NotificationSearchType SearchType { get; set; }

        /// <summary>
        /// If positive, calculates start date as 'today - InboundDaysBack'. If negative, no date backtrack is applied
        /// </summary>
        public int InboundDaysBack { get; set; }

        /// <summary>
        /// If positive, calculates start date as 'today - FailedDaysBack'. If negative, no date backtrack is applied
        /// </summary>
        public int FailedDaysBack { get; set; }
    }
}
