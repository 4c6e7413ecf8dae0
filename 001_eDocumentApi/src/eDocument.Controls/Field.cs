using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace eDocument.Controls
{
    /// <summary>
    /// An element that holds a value in the model. Its rules: "required", "maxCharacters", "pattern" (a regular
    /// expression the whole value matches). "default" is the value of a new field, "prefill" names where its value
    /// comes from (see <see cref="Prefill"/>), "price" what it adds to the form's payment.
    /// </summary>
    public class Field : Control
    {
        public Field(JObject json) : base(json)
        {
        }

        public bool Required => GetProperty("required", false);
        public string DefaultValue => GetProperty<string>("default");
        public string Prefill => GetProperty<string>("prefill");

        public IList<ValidationError> Validate(string value)
        {
            var errors = new List<ValidationError>();
            if (IsEmpty(value))
            {
                if (Required) errors.Add(new ValidationError("required"));
                return errors;
            }

            int? maxCharacters = GetProperty<int?>("maxCharacters");
            if (maxCharacters.HasValue && value.Length > maxCharacters.Value)
                errors.Add(new ValidationError("maxCharacters", maxCharacters.Value));

            string pattern = GetProperty<string>("pattern");
            if (!string.IsNullOrEmpty(pattern) && !Regex.IsMatch(value, "^(?:" + pattern + ")$"))
                errors.Add(new ValidationError("pattern"));

            ValidateValue(value, errors);
            return errors;
        }

        /// <summary>What the field adds to the payment for its value: its "price" when it has a value.</summary>
        public virtual decimal GetPrice(string value)
        {
            return IsEmpty(value) ? 0m : GetProperty("price", 0m);
        }

        protected virtual bool IsEmpty(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>The rules of the field's type, for a value that is not empty.</summary>
        protected virtual void ValidateValue(string value, List<ValidationError> errors)
        {
        }
    }
}
