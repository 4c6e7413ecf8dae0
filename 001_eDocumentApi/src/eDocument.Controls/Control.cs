using System;
using System.Collections.Generic;
using eDocument.Server.BLL.AbstractionLayer;
using Newtonsoft.Json.Linq;

namespace eDocument.Controls
{
    /// <summary>
    /// One element of a form as the designer writes it: "type", "name" (its id in the form and the model), "caption"
    /// (a text or a key of the template's resources) and, for containers, the child elements in "fields". A property
    /// may be given anew per workflow endpoint under "layers": { endpoint: { property: value } }; the layer of the
    /// current <see cref="ServerPropertyLayerManager"/> scope wins.
    /// </summary>
    public class Control
    {
        public Control(JObject json)
        {
            Json = json ?? throw new ArgumentNullException(nameof(json));
            Type = (string)json["type"];
            Name = (string)json["name"];
            Caption = (string)json["caption"];
        }

        public JObject Json { get; }
        public string Type { get; }
        public string Name { get; }
        public string Caption { get; }
        public Control Parent { get; internal set; }
        public List<Control> Children { get; } = new List<Control>();

        /// <summary>The nearest repeating container this control lies in, or null.</summary>
        public RepeatingContainer Repeat
        {
            get
            {
                for (Control c = Parent; c != null; c = c.Parent)
                    if (c is RepeatingContainer repeat) return repeat;
                return null;
            }
        }

        public T GetProperty<T>(string name, T defaultValue = default(T))
        {
            string layer = ServerPropertyLayerManager.Current;
            JToken token = null;
            if (!string.IsNullOrEmpty(layer)) token = Json["layers"]?[layer]?[name];
            if (token == null) token = Json[name];
            if (token == null || token.Type == JTokenType.Null) return defaultValue;
            return token.ToObject<T>();
        }

        /// <summary>The control for a "type": value fields, containers and the elements that only show something.</summary>
        internal static Control Create(JObject json)
        {
            switch ((string)json["type"])
            {
                case "page":
                case "section":
                    return new Control(json);
                case "table":
                    return new RowContainer(json);
                case "sectionGroup":
                    return new SectionGroup(json);
                case "label":
                case "html":
                case "image":
                    return new Control(json);
                case "number":
                    return new NumberField(json);
                case "date":
                    return new DateField(json);
                case "checkbox":
                    return new CheckBox(json);
                case "select":
                case "radio":
                    return new Select(json);
                case "autocomplete":
                    return new Autocomplete(json);
                case "map":
                    return new Map(json);
                default:
                    // A container of any other type holds fields; any other element holds a value.
                    return json["fields"] is JArray ? new Control(json) : new Field(json);
            }
        }
    }
}
