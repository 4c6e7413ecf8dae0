using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Xml;
using eDocument.Controls;
using eDocument.Core.Security;
using eDocument.Core.Web;
using eDocument.DOM;
using Newtonsoft.Json.Linq;

namespace eDocument.Core.Model
{
    /// <summary>
    /// The model of a form instance. As JSON (what the viewer holds and posts back):
    /// { "meta": { "templateVersionId": { "v": .. }, "refId": { "v": .. }, "state": { "v": .. }, name: { "v": .. } },
    ///   "fields": { key: { "value": { "v": .. } }, container key: { "items": [ item ids ] } } }.
    /// The instance, submitter, task and autosave ids travel in "state", signed with the core model key, so a
    /// viewer cannot move a model to another instance or user. As XML (what is stored per instance and task), see
    /// <see cref="ExtractXml"/>.
    /// </summary>
    public class CoreModel : ICoreModel
    {
        private const string MetaTemplateVersionId = "templateVersionId";
        private const string MetaRefId = "refId";
        private const string MetaState = "state";
        private const string MetaStateDebug = "stateDebug";
        private const string MetaReadOnly = "readOnly";

        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly Dictionary<string, IList<string>> _items = new Dictionary<string, IList<string>>();

        public Guid eDocumentInstanceID { get; set; }
        public Guid eDocumentTemplateVersionID { get; set; }
        public string ReferenceNumber { get; set; }

        /// <summary>The hashed id of the user the instance is submitted by.</summary>
        public string SubmituserUsername { get; set; }

        /// <summary>The workflow task the model is edited in; null for the instance itself.</summary>
        public Guid? TaskId { get; set; }

        public Guid? AutosaveId { get; set; }
        public bool IsReadOnly { get; set; }
        public IAttachmentRepository AttachmentRepository { get; set; }

        /// <summary>The other meta values the viewer keeps in the model (e.g. "culture").</summary>
        public Dictionary<string, string> Meta { get; } = new Dictionary<string, string>();

        public IReadOnlyDictionary<string, string> Values => _values;
        public IReadOnlyDictionary<string, IList<string>> Items => _items;

        public string GetValue(string key)
        {
            return key != null && _values.TryGetValue(key, out string value) ? value : null;
        }

        public void SetValue(string key, string value)
        {
            _values[key] = value;
        }

        public IList<string> GetItems(string key)
        {
            return key != null && _items.TryGetValue(key, out IList<string> items) ? items : new List<string>();
        }

        /// <summary>Adds an item to a repeating container key and returns its id (the next number).</summary>
        public string AddItem(string key)
        {
            IList<string> items = GetItems(key);
            int next = items.Select(i => int.TryParse(i, out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
            var list = new List<string>(items) { next.ToString() };
            _items[key] = list;
            return next.ToString();
        }

        /// <summary>Removes an item of a repeating container key with every value and item list inside it.</summary>
        public bool RemoveItem(string key, string itemId)
        {
            IList<string> items = GetItems(key);
            if (!items.Contains(itemId)) return false;
            _items[key] = items.Where(i => i != itemId).ToList();
            string prefix = key + "/" + itemId + "/";
            foreach (string inner in _values.Keys.Where(k => k.StartsWith(prefix)).ToList()) _values.Remove(inner);
            foreach (string inner in _items.Keys.Where(k => k.StartsWith(prefix)).ToList()) _items.Remove(inner);
            return true;
        }

        /// <summary>
        /// Reads a model posted by the viewer: the values of the form's fields (others are left out) and the meta; the
        /// state is taken only when its signature holds (a SecurityException when it does not).
        /// </summary>
        public static CoreModel JsonDeserialize(JObject json, eDoc form, RSACryptoServiceProvider key, IAttachmentRepository attachmentRepository = null)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            if (form == null) throw new ArgumentNullException(nameof(form));
            var model = new CoreModel { AttachmentRepository = attachmentRepository };

            foreach (JProperty meta in (json["meta"] as JObject ?? new JObject()).Properties())
            {
                string value = ValueOf(meta.Value);
                switch (meta.Name)
                {
                    case MetaTemplateVersionId:
                        Guid.TryParse(value, out Guid versionId);
                        model.eDocumentTemplateVersionID = versionId;
                        break;
                    case MetaRefId:
                        model.ReferenceNumber = value;
                        break;
                    case MetaState:
                        if (key != null && !string.IsNullOrEmpty(value)) model.ReadState(SignedToken.Read(value, key));
                        break;
                    case MetaStateDebug:
                    case MetaReadOnly:
                        break;
                    default:
                        model.Meta[meta.Name] = value;
                        break;
                }
            }

            var fields = json["fields"] as JObject ?? new JObject();
            FieldSearcher.Walk(form.Pages, null,
                k => model._items[k] = ((fields[k] as JObject)?["items"] as JArray ?? new JArray())
                    .Select(i => (string)i).Where(i => !string.IsNullOrEmpty(i) && !i.Contains("/")).Distinct().ToList(),
                (control, containerId) =>
                {
                    if (!(control is Field)) return;
                    string k = FieldSearcher.GetKey(containerId, control.Name);
                    string value = ValueOf((fields[k] as JObject)?["value"]);
                    if (value != null) model._values[k] = value;
                });
            return model;
        }

        /// <summary>
        /// The model as the viewer gets it: every field of the form, in the form's order, with its value ("" when it
        /// has none). The state is signed with the key; with debug it is also written readable, as "stateDebug".
        /// </summary>
        public JObject JsonSerialize(eDoc form, RSACryptoServiceProvider key, bool debug = false)
        {
            var meta = new JObject();
            if (eDocumentTemplateVersionID != Guid.Empty) meta[MetaTemplateVersionId] = V(eDocumentTemplateVersionID.ToString());
            if (ReferenceNumber != null) meta[MetaRefId] = V(ReferenceNumber);
            foreach (KeyValuePair<string, string> entry in Meta) meta[entry.Key] = V(entry.Value);
            if (IsReadOnly) meta[MetaReadOnly] = V("true");
            JObject state = WriteState();
            if (state != null && key != null) meta[MetaState] = V(SignedToken.Create(state, key));
            if (state != null && debug) meta[MetaStateDebug] = V(state.ToString(Newtonsoft.Json.Formatting.None));

            var fields = new JObject();
            FieldSearcher.Walk(form.Pages, null, GetItems, (control, containerId) =>
            {
                string k = FieldSearcher.GetKey(containerId, control.Name);
                if (control is RepeatingContainer)
                    fields[k] = new JObject(new JProperty("items", new JArray(GetItems(k).ToArray<object>())));
                else if (control is Field)
                    fields[k] = new JObject(new JProperty("value", V(GetValue(k) ?? string.Empty)));
            });
            return new JObject(new JProperty("meta", meta), new JProperty("fields", fields));
        }

        /// <summary>
        /// The model as stored: &lt;eDocument version templateVersionId instanceId refId submitUser taskId autosaveId&gt;
        /// with &lt;meta name&gt; elements and &lt;fields&gt; holding &lt;items id&gt;&lt;item id/&gt;&lt;/items&gt; and &lt;field id&gt;value&lt;/field&gt;.
        /// </summary>
        public XmlDocument ExtractXml()
        {
            var document = new XmlDocument();
            XmlElement root = document.CreateElement("eDocument");
            document.AppendChild(root);
            SetAttribute(root, "version", XMLDocument.Version);
            SetAttribute(root, "templateVersionId", eDocumentTemplateVersionID == Guid.Empty ? null : eDocumentTemplateVersionID.ToString());
            SetAttribute(root, "instanceId", eDocumentInstanceID == Guid.Empty ? null : eDocumentInstanceID.ToString());
            SetAttribute(root, "refId", ReferenceNumber);
            SetAttribute(root, "submitUser", SubmituserUsername);
            SetAttribute(root, "taskId", TaskId?.ToString());
            SetAttribute(root, "autosaveId", AutosaveId?.ToString());
            foreach (KeyValuePair<string, string> entry in Meta)
            {
                XmlElement meta = document.CreateElement("meta");
                meta.SetAttribute("name", entry.Key);
                meta.InnerText = entry.Value ?? string.Empty;
                root.AppendChild(meta);
            }

            XmlElement fields = document.CreateElement("fields");
            root.AppendChild(fields);
            foreach (KeyValuePair<string, IList<string>> entry in _items)
            {
                XmlElement items = document.CreateElement("items");
                items.SetAttribute("id", entry.Key);
                foreach (string itemId in entry.Value)
                {
                    XmlElement item = document.CreateElement("item");
                    item.SetAttribute("id", itemId);
                    items.AppendChild(item);
                }
                fields.AppendChild(items);
            }
            foreach (KeyValuePair<string, string> entry in _values)
            {
                XmlElement field = document.CreateElement("field");
                field.SetAttribute("id", entry.Key);
                field.InnerText = entry.Value ?? string.Empty;
                fields.AppendChild(field);
            }
            return document;
        }

        /// <summary>Replaces the values and item lists with those of the fields of an XML model (<see cref="ExtractXml"/>).</summary>
        public void LoadFieldsXml(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            XmlElement fields = document.DocumentElement.Name == "fields" ? document.DocumentElement : document.DocumentElement["fields"];
            _values.Clear();
            _items.Clear();
            if (fields == null) return;
            foreach (XmlElement items in fields.GetElementsByTagName("items"))
                _items[items.GetAttribute("id")] = items.GetElementsByTagName("item").Cast<XmlElement>().Select(i => i.GetAttribute("id")).ToList();
            foreach (XmlElement field in fields.GetElementsByTagName("field"))
                _values[field.GetAttribute("id")] = field.InnerText;
        }

        /// <summary>
        /// The values and item lists that differ from the base model (all of them when there is none), as a model of
        /// the same instance: what a task changed.
        /// </summary>
        public ICoreModel ExtractChanges(ICoreModel baseModel)
        {
            var changes = new CoreModel
            {
                eDocumentInstanceID = eDocumentInstanceID,
                eDocumentTemplateVersionID = eDocumentTemplateVersionID,
                ReferenceNumber = ReferenceNumber,
                SubmituserUsername = SubmituserUsername,
                TaskId = TaskId,
                AutosaveId = AutosaveId
            };
            foreach (KeyValuePair<string, string> entry in _values)
                if (baseModel == null || baseModel.GetValue(entry.Key) != entry.Value) changes._values[entry.Key] = entry.Value;
            foreach (KeyValuePair<string, IList<string>> entry in _items)
                if (baseModel == null || !baseModel.GetItems(entry.Key).SequenceEqual(entry.Value)) changes._items[entry.Key] = entry.Value.ToList();
            return changes;
        }

        public void ApplyChanges(ICoreModel changes)
        {
            foreach (KeyValuePair<string, string> entry in changes.Values) _values[entry.Key] = entry.Value;
            foreach (KeyValuePair<string, IList<string>> entry in changes.Items) _items[entry.Key] = entry.Value.ToList();
        }

        public static string GetRefIdFromJsonModel(JObject json)
        {
            return ValueOf((json?["meta"] as JObject)?[MetaRefId]);
        }

        public static string GetTemplateVersionIdFromJsonModel(JObject json)
        {
            return ValueOf((json?["meta"] as JObject)?[MetaTemplateVersionId]);
        }

        /// <summary>
        /// The token that lets the user submit the instance of the model later (after a payment or a signing): it
        /// names the instance, the model's reference number, the user and when it expires.
        /// </summary>
        public static string CreateSubmitToken(Guid instanceId, JObject model, ApiUser apiUser, RSACryptoServiceProvider key, DateTime expires)
        {
            return SignedToken.Create(new JObject(
                new JProperty("instanceId", instanceId.ToString()),
                new JProperty("refId", GetRefIdFromJsonModel(model)),
                new JProperty("user", apiUser == null ? null : JObject.FromObject(apiUser)),
                new JProperty("expires", expires.ToUniversalTime().ToString("o"))), key);
        }

        /// <summary>
        /// Checks a token of <see cref="CreateSubmitToken"/> for the instance and model at the time now, and gives its
        /// user; a SecurityException when the token is not signed with the key, is for another instance or model, or
        /// has expired.
        /// </summary>
        public static void VerifySubmitToken(Guid instanceId, JObject model, out ApiUser apiUser, RSACryptoServiceProvider key, string submitToken, DateTime now)
        {
            JObject payload = SignedToken.Read(submitToken, key);
            if ((string)payload["instanceId"] != instanceId.ToString())
                throw new SecurityException("The submit token is for another instance.");
            if ((string)payload["refId"] != GetRefIdFromJsonModel(model))
                throw new SecurityException("The submit token is for another model.");
            DateTime expires = DateTime.Parse((string)payload["expires"], null, System.Globalization.DateTimeStyles.RoundtripKind);
            if (expires < now.ToUniversalTime())
                throw new SecurityException("The submit token has expired.");
            apiUser = ApiUser.FromJson(payload["user"] as JObject);
        }

        /// <summary>
        /// The model as the viewer gets it (see the overload above), without the state unless includeState (a copy that
        /// cannot be saved back), in the culture when one is given, and with fillDefaults the empty fields set to
        /// their default values.
        /// </summary>
        public JObject JsonSerialize(eDoc form, RSACryptoServiceProvider key, bool debug, bool includeState, string culture, bool fillDefaults)
        {
            JObject json = JsonSerialize(form, includeState ? key : null, debug && includeState);
            if (culture != null) json["meta"]["culture"] = V(culture);
            if (!fillDefaults) return json;
            FieldSearcher.Walk(form.Pages, null, GetItems, (control, containerId) =>
            {
                string k = FieldSearcher.GetKey(containerId, control.Name);
                if (control is Field field && string.IsNullOrEmpty(GetValue(k)) && field.DefaultValue != null)
                    json["fields"][k]["value"] = V(field.DefaultValue);
            });
            return json;
        }

        private JObject WriteState()
        {
            var state = new JObject();
            if (eDocumentInstanceID != Guid.Empty) state["instanceId"] = eDocumentInstanceID.ToString();
            if (SubmituserUsername != null) state["submitUser"] = SubmituserUsername;
            if (TaskId.HasValue) state["taskId"] = TaskId.Value.ToString();
            if (AutosaveId.HasValue) state["autosaveId"] = AutosaveId.Value.ToString();
            if (IsReadOnly) state["readOnly"] = true;
            return state.HasValues ? state : null;
        }

        private void ReadState(JObject state)
        {
            eDocumentInstanceID = Guid.TryParse((string)state["instanceId"], out Guid instanceId) ? instanceId : Guid.Empty;
            SubmituserUsername = (string)state["submitUser"];
            TaskId = Guid.TryParse((string)state["taskId"], out Guid taskId) ? taskId : null;
            AutosaveId = Guid.TryParse((string)state["autosaveId"], out Guid autosaveId) ? autosaveId : null;
            IsReadOnly = (bool?)state["readOnly"] ?? false;
        }

        private static JObject V(string value)
        {
            return new JObject(new JProperty("v", value));
        }

        private static string ValueOf(JToken entry)
        {
            JToken v = (entry as JObject)?["v"];
            return v == null || v.Type == JTokenType.Null || v is JContainer ? null : (string)v;
        }

        private static void SetAttribute(XmlElement element, string name, string value)
        {
            if (value != null) element.SetAttribute(name, value);
        }
    }
}
