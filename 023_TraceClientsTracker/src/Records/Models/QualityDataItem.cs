/*
 * One row in a quality review list: a recorded transaction identified by RowId and tracking
 * number. It carries group and entry details, an optional duration and review date, transaction
 * types, an integer State, and template and scorecard ids.
 */
using System;

namespace Trace.Clients.Tracker.Records.Models
{
    public class QualityDataItem
    {
        public Guid RowId { get; set; }
        public bool Flagged { get; set; }
        public int TrackingNumber { get; set; }
        public string Group { get; set; }
        public string GroupId { get; set; }
        public string EnteredBy { get; set; }
        public DateTime RecordedDate { get; set; }
        public int? DurationSeconds { get; set; }
        public DateTime? ReviewedDate { get; set; }
        public string ReviewedByName { get; set; }
        public string TranType { get; set; }
        public string SubTranType { get; set; }
        public int State { get; set; }
        public int TemplateId { get; set; }
        public string TemplateName { get; set; }
        public int ScorecardId { get; set; }
    }
}
