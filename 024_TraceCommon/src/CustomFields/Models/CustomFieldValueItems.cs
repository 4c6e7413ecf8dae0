using System;

namespace Trace.Common.CustomFields.Models
{
    public class CustomFieldBooleanItem
    {
        public bool? BoolValue { get; set; }
    }

    public class CustomFieldDateItem
    {
        public DateTime? DateValue { get; set; }
    }

    public class CustomFieldNumberItem
    {
        public double? NumberValue { get; set; }
    }

    public class CustomFieldSelectItem
    {
        public string SelectValue { get; set; }
    }

    public class CustomFieldTextItem
    {
        public string TextValue { get; set; }
    }
}
