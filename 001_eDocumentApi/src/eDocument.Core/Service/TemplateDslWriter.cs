using System;
using System.Linq;
using System.Text;
using eDocument.Controls;
using eDocument.DOM;
using Newtonsoft.Json.Linq;

namespace eDocument.Core.Service
{
    /// <summary>
    /// A form as text, one element a line, indented by its depth: type, name, caption (as text() gives it) and its
    /// other properties as name=value; the last line names where the form's JSON is served.
    /// </summary>
    public static class TemplateDslWriter
    {
        private static readonly string[] Structure = { "type", "name", "caption", "fields", "options", "layers" };

        public static string Write(eDoc form, Func<string, string> text, Uri source)
        {
            var dsl = new StringBuilder();
            dsl.AppendLine($"form {form.Name} \"{text(form.Caption)}\"{Properties(form.Json, text)}");
            foreach (Control page in form.Pages) Write(dsl, page, 1, text);
            if (source != null) dsl.AppendLine("json " + source.GetLeftPart(UriPartial.Path));
            return dsl.ToString();
        }

        private static void Write(StringBuilder dsl, Control control, int depth, Func<string, string> text)
        {
            dsl.Append(' ', depth * 2).AppendLine($"{control.Type ?? "page"} {control.Name} \"{text(control.Caption)}\"{Properties(control.Json, text)}");
            foreach (Control child in control.Children) Write(dsl, child, depth + 1, text);
        }

        private static string Properties(JObject json, Func<string, string> text)
        {
            var line = new StringBuilder();
            foreach (JProperty property in json.Properties().Where(p => !Structure.Contains(p.Name) && !(p.Value is JArray)))
            {
                if (property.Value is JObject) continue;
                line.Append(' ').Append(property.Name).Append('=').Append(property.Value.Type == JTokenType.String ? (string)property.Value : property.Value.ToString(Newtonsoft.Json.Formatting.None));
            }
            if (json["options"] is JArray options)
                line.Append(" options=").Append(string.Join("|", options.OfType<JObject>().Select(o => $"{o["value"]}:{text((string)o["caption"])}")));
            return line.ToString();
        }
    }
}
