/*
 * Filter for a quality review search by user, team and date range. The nullable flags and counts
 * can be null. MinimumDuration, both dates and IsReviewedTypeSearch always carry a value.
 */
using System;

namespace Trace.Clients.Tracker.Records.Models
{
    public class QualityQuery
    {
        public string UserId { get; set; }
        public string Team { get; set; }
        public string User { get; set; }
        public bool? IsRecordTypeAudio { get; set; }
        public bool? IsFlagged { get; set; }
        public bool? IsNotApplicable { get; set; }
        public int? Scored { get; set; }
        public bool? IsStatus { get; set; }
        public int? RandomSelectionCount { get; set; }
        public int MinimumDuration { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsReviewedTypeSearch { get; set; }
    }
}
