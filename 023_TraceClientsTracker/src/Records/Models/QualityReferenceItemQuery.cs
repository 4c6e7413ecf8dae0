/*
 * Filter for quality reference searches: a reference number and a date range plus optional flags,
 * counts and template id. Team and user can be given as nullable integer external ids or as the
 * strings TraceTeamId and TraceUserId, with an optional reference date.
 */
using System;

namespace Trace.Clients.Tracker.Records.Models
{
    public class QualityReferenceItemQuery
    {
        public string ReferenceNumber { get; set; }
        public bool? IsFlagged { get; set; }
        public bool? IsNotApplicable { get; set; }
        public int? Scored { get; set; }
        public bool? IsStatus { get; set; }
        public int? RandomSelectionCount { get; set; }
        public int? ScorecardTemplateId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsReviewedTypeSearch { get; set; }
        public int? ExternalTeamId { get; set; }
        public int? ExternalUserId { get; set; }
        public string TraceTeamId { get; set; }
        public string TraceUserId { get; set; }
        public DateTime? ReferenceDate { get; set; }
    }
}
