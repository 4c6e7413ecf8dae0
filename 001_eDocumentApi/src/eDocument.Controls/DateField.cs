using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace eDocument.Controls
{
    /// <summary>A date, written yyyy-MM-dd or dd.MM.yyyy.</summary>
    public class DateField : Field
    {
        public static readonly string[] Formats = { "yyyy-MM-dd", "dd.MM.yyyy", "d.M.yyyy" };

        public DateField(JObject json) : base(json)
        {
        }

        protected override void ValidateValue(string value, List<ValidationError> errors)
        {
            if (!DateTime.TryParseExact(value.Trim(), Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                errors.Add(new ValidationError("date"));
        }
    }
}
