using System;

namespace Trace.Common.CustomFields.Models
{
    /// <summary>
    /// The stored value of one field for a tracking and patient number; only the column of the
    /// field's type is set.
    /// </summary>
    public class CustomFieldSummaryItem
    {
        public int FieldID { get; set; }
        public string StringValue { get; set; }
        public double? NumberValue { get; set; }
        public DateTime? DateValue { get; set; }
        public bool? BoolValue { get; set; }
    }
}
