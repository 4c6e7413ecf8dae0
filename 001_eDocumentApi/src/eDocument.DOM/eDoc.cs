using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using eDocument.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eDocument.DOM
{
    /// <summary>
    /// A form as the designer writes it: { "id", "name" (the form id), "caption", "payment", "pages": [{ "name",
    /// "caption", "fields": [...] }] }. The names of its elements are unique within the form.
    /// </summary>
    public class eDoc
    {
        private readonly Dictionary<string, Control> _controls = new Dictionary<string, Control>();

        private eDoc(JObject json)
        {
            Json = json;
            Id = (string)json["id"];
            Name = (string)json["name"];
            Caption = (string)json["caption"];
        }

        public JObject Json { get; }
        public string Id { get; }
        public string Name { get; }
        public string Caption { get; }
        public List<Control> Pages { get; } = new List<Control>();

        /// <summary>The payment of the form: "amount" is its fixed part; the fields' prices add to it.</summary>
        public JObject Payment => Json["payment"] as JObject;

        public IEnumerable<Control> AllControls => _controls.Values;

        public Control FindControl(string name)
        {
            return name != null && _controls.TryGetValue(name, out Control control) ? control : null;
        }

        /// <summary>The form of the JSON; a FormatException tells what is wrong with it.</summary>
        public static eDoc JsonDeserialize(JObject json)
        {
            eDoc document = JsonDeserialize(json, out string[] errors);
            if (errors.Length > 0) throw new FormatException(string.Join(" ", errors));
            return document;
        }

        /// <summary>The form of the JSON, as far as it can be read, and what is wrong with it (nothing: an empty array).</summary>
        public static eDoc JsonDeserialize(JObject json, out string[] errors)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            var messages = new List<string>();
            var document = new eDoc(json);
            if (!(json["pages"] is JArray pages))
            {
                messages.Add("Skjemaet mangler sider (pages).");
                pages = new JArray();
            }
            foreach (JObject page in pages.OfType<JObject>())
            {
                var control = new Control(page);
                document.Pages.Add(control);
                document.Add(control, messages);
            }
            errors = messages.ToArray();
            return document;
        }

        /// <summary>The form's JSON, compressed.</summary>
        public byte[] BinarySerialize()
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new GZipStream(stream, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(Json.ToString(Formatting.None));
                    zip.Write(bytes, 0, bytes.Length);
                }
                return stream.ToArray();
            }
        }

        private void Add(Control control, List<string> messages)
        {
            if (!string.IsNullOrEmpty(control.Name))
            {
                if (_controls.ContainsKey(control.Name))
                    messages.Add($"Navnet '{control.Name}' er brukt mer enn én gang.");
                else
                    _controls.Add(control.Name, control);
            }
            else if (control is Field || control is RepeatingContainer)
            {
                messages.Add($"Et felt av typen '{control.Type}' i '{control.Parent?.Name ?? Name}' mangler navn.");
            }

            foreach (JObject child in (control.Json["fields"] as JArray ?? new JArray()).OfType<JObject>())
            {
                Control childControl = Control.Create(child);
                childControl.Parent = control;
                control.Children.Add(childControl);
                Add(childControl, messages);
            }
        }
    }
}
