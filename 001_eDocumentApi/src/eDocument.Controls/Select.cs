using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace eDocument.Controls
{
    /// <summary>A choice among "options" ([{ "value", "caption", "price" }]); the value is the chosen option's value.</summary>
    public class Select : Field
    {
        public Select(JObject json) : base(json)
        {
        }

        public IEnumerable<JObject> Options => (Json["options"] as JArray ?? new JArray()).OfType<JObject>();

        public JObject FindOption(string value)
        {
            return Options.FirstOrDefault(o => (string)o["value"] == value);
        }

        public override decimal GetPrice(string value)
        {
            if (IsEmpty(value)) return 0m;
            return FindOption(value)?["price"]?.ToObject<decimal?>() ?? base.GetPrice(value);
        }

        protected override void ValidateValue(string value, List<ValidationError> errors)
        {
            if (FindOption(value) == null) errors.Add(new ValidationError("option"));
        }
    }
}
