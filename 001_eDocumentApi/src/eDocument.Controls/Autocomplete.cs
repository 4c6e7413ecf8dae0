using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace eDocument.Controls
{
    /// <summary>A text field that suggests its "options" ([{ "value", "caption" }]) as the user types; any text is kept.</summary>
    public class Autocomplete : Field
    {
        public Autocomplete(JObject json) : base(json)
        {
        }

        public IEnumerable<JObject> Options => (Json["options"] as JArray ?? new JArray()).OfType<JObject>();

        /// <summary>The options whose value or caption (as text() shows it) holds the typed text; all of them for no text.</summary>
        public IEnumerable<JObject> Suggest(string typed, Func<string, string> text)
        {
            foreach (JObject option in Options)
            {
                string value = (string)option["value"];
                string caption = text((string)option["caption"] ?? value);
                if (string.IsNullOrWhiteSpace(typed)
                    || (value ?? string.Empty).IndexOf(typed.Trim(), StringComparison.OrdinalIgnoreCase) >= 0
                    || (caption ?? string.Empty).IndexOf(typed.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                    yield return new JObject(new JProperty("value", value), new JProperty("caption", caption));
            }
        }
    }
}
