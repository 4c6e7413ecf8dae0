using eDocument.Controls;
using eDocument.Core.Applicative;
using eDocument.DOM;
using Newtonsoft.Json.Linq;

namespace eDocument.Api.Core.Handlers.Resources
{
    /// <summary>
    /// The texts the viewer shows a form with, as { key: text }: the culture's resources, and every caption of the
    /// form that they lack, as written in the form.
    /// </summary>
    public class ConvertToJsonHandler
    {
        public JObject Convert(CultureResource resource, eDoc form)
        {
            var json = new JObject();
            if (resource != null)
                foreach (var entry in resource.Values) json[entry.Key] = entry.Value;
            if (form == null) return json;

            AddCaption(json, form.Caption);
            foreach (Control control in form.Pages) AddCaption(json, control.Caption);
            foreach (Control control in form.AllControls)
            {
                AddCaption(json, control.Caption);
                foreach (JObject option in (control.Json["options"] as JArray ?? new JArray()).Children<JObject>())
                    AddCaption(json, (string)option["caption"]);
            }
            return json;
        }

        private static void AddCaption(JObject json, string caption)
        {
            if (!string.IsNullOrEmpty(caption) && json[caption] == null) json[caption] = caption;
        }
    }
}
