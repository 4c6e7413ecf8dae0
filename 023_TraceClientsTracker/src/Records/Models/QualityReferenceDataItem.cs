/*
 * Quality review row keyed by a reference number rather than a tracking number. It carries a flag,
 * recorded and optional review dates, state and scorecard template. It also has the reference's
 * user, team and optional date, plus a display flag.
 */
using System;

namespace Trace.Clients.Tracker.Records.Models
{
    public class QualityReferenceDataItem
    {
        public bool Flagged { get; set; }
        public string ReferenceNumber { get; set; }
        public DateTime RecordedDate { get; set; }
        public DateTime? ReviewedDate { get; set; }
        public string ReviewedByName { get; set; }
        public int State { get; set; }
        public int TemplateId { get; set; }
        public string TemplateName { get; set; }
        public int ScorecardId { get; set; }
        public bool IsDisplayingReferenceSearch { get; set; }
        public string ReferenceUser { get; set; }
        public string ReferenceTeam { get; set; }
        public DateTime? ReferenceDate { get; set; }
    }
}
