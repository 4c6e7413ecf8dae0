using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using WebAlvetor.ABCpdf12;

namespace eDocument.Core.ResponseGen.AcroPdf
{
    /// <summary>A field of an AcroForm PDF.</summary>
    public class PdfField
    {
        /// <summary>The full name: the names of the field and its parents joined by '.'.</summary>
        public string FullName { get; set; }

        /// <summary>The short name: the last part of the full name without an index ("name[0]" → "name").</summary>
        public string Id { get; set; }

        /// <summary>text, checkbox, radio, choice, button or signature.</summary>
        public string Type { get; set; }

        public string Value { get; set; }

        /// <summary>The values the field takes: the options of a choice, the states of a check box or radio button.</summary>
        public List<string> Options { get; set; } = new List<string>();
    }

    /// <summary>
    /// An AcroForm PDF read from a stream, whose fields are listed and filled; Close writes the filled PDF to the
    /// output stream, with the values drawn into the pages and the fields removed when it is to be flattened. The
    /// PDF library of this code base does the reading, filling and flattening; the field types and options are
    /// read with PDFsharp.
    /// </summary>
    public class Pdf : IDisposable
    {
        private readonly Doc _doc = new Doc();
        private readonly bool _flatten;
        private readonly Stream _output;
        private readonly List<PdfField> _fields = new List<PdfField>();

        public Pdf(Stream input, bool flatten, Stream output)
        {
            _flatten = flatten;
            _output = output;
            byte[] data;
            using (var buffer = new MemoryStream())
            {
                input.CopyTo(buffer);
                data = buffer.ToArray();
            }
            _doc.Read(data);
            using (PdfDocument document = PdfReader.Open(new MemoryStream(data), PdfDocumentOpenMode.Import))
            {
                PdfArray fields = document.Internals.Catalog.Elements.GetDictionary("/AcroForm")?.Elements.GetArray("/Fields");
                if (fields != null) Collect(fields, string.Empty);
            }
        }

        /// <summary>The fields with their current values.</summary>
        public IEnumerable<PdfField> GetFields()
        {
            foreach (PdfField field in _fields) field.Value = _doc.Form[field.FullName]?.Value;
            return _fields;
        }

        /// <summary>The fields as JSON: [{ "name", "id", "type", "value", "options" }].</summary>
        public JArray ToJson()
        {
            return new JArray(GetFields().Select(f => new JObject(
                new JProperty("name", f.FullName),
                new JProperty("id", f.Id),
                new JProperty("type", f.Type),
                new JProperty("value", f.Value),
                new JProperty("options", new JArray(f.Options)))));
        }

        /// <summary>
        /// Fills the fields named by the properties of the data (full or short names). A check box takes true or
        /// false or one of its states, a choice or radio button one of its options. Returns what could not be filled.
        /// </summary>
        public IEnumerable<string> Fill(JObject data)
        {
            foreach (JProperty property in data?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                List<PdfField> fields = _fields.Where(f => f.FullName == property.Name).ToList();
                if (fields.Count == 0) fields = _fields.Where(f => f.Id == property.Name).ToList();
                if (fields.Count == 0)
                {
                    yield return $"Field '{property.Name}' does not exist in the PDF.";
                    continue;
                }

                string value = property.Value.Type == JTokenType.Null ? string.Empty : property.Value.ToString();
                foreach (PdfField field in fields)
                {
                    string error = Set(field, value);
                    if (error != null) yield return error;
                }
            }
        }

        /// <summary>Fills every text field with its name: its short name, or its full name where the short one is not unique.</summary>
        public void FillWithFieldNames()
        {
            foreach (PdfField field in _fields.Where(f => f.Type == "text"))
                _doc.Form[field.FullName].Value = _fields.Count(f => f.Id == field.Id) == 1 ? field.Id : field.FullName;
        }

        /// <summary>Writes the PDF to the output stream (none: nothing is written).</summary>
        public void Close()
        {
            if (_output == null) return;
            if (_flatten) _doc.Form.Stamp();
            _doc.Save(_output);
        }

        public void Dispose()
        {
            _doc.Dispose();
        }

        private string Set(PdfField field, string value)
        {
            switch (field.Type)
            {
                case "checkbox":
                    if (bool.TryParse(value, out bool on)) value = on ? field.Options.FirstOrDefault() ?? "Yes" : "Off";
                    if (value.Length == 0) value = "Off";
                    if (value != "Off" && !field.Options.Contains(value))
                        return $"Field '{field.FullName}' takes true, false or one of: {string.Join(", ", field.Options)}.";
                    break;
                case "radio":
                case "choice":
                    if (value.Length > 0 && !field.Options.Contains(value))
                        return $"Field '{field.FullName}' takes one of: {string.Join(", ", field.Options)}.";
                    if (value.Length == 0 && field.Type == "radio") value = "Off";
                    break;
                case "button":
                case "signature":
                    return $"Field '{field.FullName}' cannot be filled.";
            }
            _doc.Form[field.FullName].Value = value;
            return null;
        }

        private void Collect(PdfArray kids, string parent)
        {
            foreach (PdfItem item in kids.Elements)
            {
                if (!(Resolve(item) is PdfDictionary dictionary)) continue;
                string part = dictionary.Elements.GetString("/T");
                string name = part.Length == 0 ? parent : parent.Length == 0 ? part : parent + "." + part;
                PdfArray children = dictionary.Elements.GetArray("/Kids");
                if (children != null && children.Elements.Any(c => Resolve(c) is PdfDictionary child && child.Elements.ContainsKey("/T")))
                {
                    Collect(children, name);
                    continue;
                }

                var field = new PdfField { FullName = name, Id = Regex.Replace(name.Substring(name.LastIndexOf('.') + 1), @"\[\d+\]$", string.Empty), Type = TypeOf(dictionary) };
                if (field.Type == "choice")
                {
                    foreach (PdfItem option in (Inherited(dictionary, "/Opt") as PdfArray)?.Elements ?? Enumerable.Empty<PdfItem>())
                    {
                        PdfItem export = Resolve(option) is PdfArray pair && pair.Elements.Count > 0 ? Resolve(pair.Elements[0]) : Resolve(option);
                        field.Options.Add(export is PdfString text ? text.Value : export?.ToString());
                    }
                }
                else if (field.Type == "checkbox" || field.Type == "radio")
                {
                    foreach (PdfDictionary widget in new[] { dictionary }.Concat((children?.Elements ?? Enumerable.Empty<PdfItem>()).Select(Resolve).OfType<PdfDictionary>()))
                    {
                        PdfDictionary states = widget.Elements.GetDictionary("/AP")?.Elements.GetDictionary("/N");
                        foreach (string state in states?.Elements.Keys ?? Enumerable.Empty<string>())
                            if (state != "/Off" && !field.Options.Contains(state.TrimStart('/'))) field.Options.Add(state.TrimStart('/'));
                    }
                }
                _fields.Add(field);
            }
        }

        private static string TypeOf(PdfDictionary field)
        {
            string type = (Inherited(field, "/FT") as PdfName)?.Value;
            int flags = (Inherited(field, "/Ff") as PdfInteger)?.Value ?? 0;
            switch (type)
            {
                case "/Tx": return "text";
                case "/Ch": return "choice";
                case "/Sig": return "signature";
                case "/Btn": return (flags & (1 << 16)) != 0 ? "button" : (flags & (1 << 15)) != 0 ? "radio" : "checkbox";
                default: return "text";
            }
        }

        private static PdfItem Inherited(PdfDictionary dictionary, string key)
        {
            for (int depth = 0; dictionary != null && depth < 32; depth++)
            {
                PdfItem item = Resolve(dictionary.Elements[key]);
                if (item != null) return item;
                dictionary = Resolve(dictionary.Elements["/Parent"]) as PdfDictionary;
            }
            return null;
        }

        private static PdfItem Resolve(PdfItem item)
        {
            return item is PdfReference reference ? reference.Value : item;
        }
    }
}
