using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace eDocument.Controls
{
    /// <summary>A number, with a comma or a point as decimal mark; "min" and "max" bound it, "price" is per unit.</summary>
    public class NumberField : Field
    {
        public NumberField(JObject json) : base(json)
        {
        }

        public static bool TryParse(string value, out decimal number)
        {
            return decimal.TryParse((value ?? string.Empty).Replace(" ", string.Empty).Replace('\u00a0'.ToString(), string.Empty).Replace(',', '.'),
                NumberStyles.Number, CultureInfo.InvariantCulture, out number);
        }

        public override decimal GetPrice(string value)
        {
            return TryParse(value, out decimal number) ? number * GetProperty("price", 0m) : 0m;
        }

        protected override void ValidateValue(string value, List<ValidationError> errors)
        {
            if (!TryParse(value, out decimal number))
            {
                errors.Add(new ValidationError("number"));
                return;
            }
            decimal? min = GetProperty<decimal?>("min");
            decimal? max = GetProperty<decimal?>("max");
            if (min.HasValue && number < min.Value) errors.Add(new ValidationError("min", min.Value));
            if (max.HasValue && number > max.Value) errors.Add(new ValidationError("max", max.Value));
        }
    }
}
