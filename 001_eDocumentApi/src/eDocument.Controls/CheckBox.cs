using Newtonsoft.Json.Linq;

namespace eDocument.Controls
{
    /// <summary>A box whose value is "true" when ticked; a required box must be ticked.</summary>
    public class CheckBox : Field
    {
        public CheckBox(JObject json) : base(json)
        {
        }

        protected override bool IsEmpty(string value)
        {
            return !string.Equals(value?.Trim(), "true", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
