using System.IO;
using System.Linq;
using eDocument.Core.ResponseGen.AcroPdf;
using Newtonsoft.Json.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using Xunit;

namespace eDocument.Tests
{
    /// <summary>The AcroForm PDFs of PdfController: fields listed, filled and read back.</summary>
    public class AcroPdfTests
    {
        /// <summary>A page with the text field person.name, the check box agree and the choice color (red, green).</summary>
        private static byte[] MakeForm()
        {
            using (var document = new PdfDocument())
            {
                PdfPage page = document.AddPage();
                var annotations = new PdfArray(document);
                page.Elements["/Annots"] = annotations;

                PdfDictionary Add(PdfDictionary dictionary)
                {
                    document.Internals.AddObject(dictionary);
                    return dictionary;
                }
                PdfDictionary Widget(string name, string type, int top)
                {
                    var widget = Add(new PdfDictionary(document));
                    widget.Elements["/Type"] = new PdfName("/Annot");
                    widget.Elements["/Subtype"] = new PdfName("/Widget");
                    widget.Elements["/T"] = new PdfString(name);
                    if (type != null) widget.Elements["/FT"] = new PdfName(type);
                    widget.Elements["/Rect"] = new PdfArray(document, new PdfInteger(50), new PdfInteger(top - 20), new PdfInteger(250), new PdfInteger(top));
                    widget.Elements["/P"] = page.Reference;
                    annotations.Elements.Add(widget.Reference);
                    return widget;
                }

                var person = Add(new PdfDictionary(document));
                person.Elements["/T"] = new PdfString("person");
                PdfDictionary name = Widget("name", "/Tx", 700);
                name.Elements["/Parent"] = person.Reference;
                person.Elements["/Kids"] = new PdfArray(document, name.Reference);

                PdfDictionary agree = Widget("agree", "/Btn", 650);
                var states = new PdfDictionary(document);
                states.Elements["/Yes"] = Add(new PdfDictionary(document)).Reference;
                states.Elements["/Off"] = Add(new PdfDictionary(document)).Reference;
                agree.Elements["/AP"] = new PdfDictionary(document) { Elements = { ["/N"] = states } };
                agree.Elements["/AS"] = new PdfName("/Off");

                PdfDictionary color = Widget("color", "/Ch", 600);
                color.Elements["/Opt"] = new PdfArray(document, new PdfString("red"), new PdfString("green"));

                var form = Add(new PdfDictionary(document));
                form.Elements["/Fields"] = new PdfArray(document, person.Reference, agree.Reference, color.Reference);
                document.Internals.Catalog.Elements["/AcroForm"] = form.Reference;
                using (var stream = new MemoryStream())
                {
                    document.Save(stream, false);
                    return stream.ToArray();
                }
            }
        }

        private static PdfField[] Fields(byte[] pdf)
        {
            using (var read = new Pdf(new MemoryStream(pdf), false, null))
                return read.GetFields().ToArray();
        }

        private static byte[] Fill(byte[] pdf, JObject data, bool flatten, out string[] errors)
        {
            using (var output = new MemoryStream())
            {
                using (var form = new Pdf(new MemoryStream(pdf), flatten, output))
                {
                    errors = form.Fill(data).ToArray();
                    form.Close();
                }
                return output.ToArray();
            }
        }

        [Fact]
        public void Fields_AreListedFilledAndReadBack()
        {
            byte[] pdf = MakeForm();

            PdfField[] fields = Fields(pdf);
            Assert.Equal(new[] { "person.name", "agree", "color" }, fields.Select(f => f.FullName));
            Assert.Equal(new[] { "name", "agree", "color" }, fields.Select(f => f.Id));
            Assert.Equal(new[] { "text", "checkbox", "choice" }, fields.Select(f => f.Type));
            Assert.Equal(new[] { "Yes" }, fields[1].Options);
            Assert.Equal(new[] { "red", "green" }, fields[2].Options);

            byte[] filled = Fill(pdf, JObject.Parse("{ 'name': 'Kari Nordmann', 'agree': true, 'color': 'green' }"), false, out string[] errors);

            Assert.Empty(errors);
            Assert.Equal(new[] { "Kari Nordmann", "Yes", "green" }, Fields(filled).Select(f => f.Value));
        }

        [Fact]
        public void Fill_ReportsUnknownFieldsAndValuesOutsideTheOptions_AndFlattenRemovesTheFields()
        {
            byte[] pdf = MakeForm();

            Fill(pdf, JObject.Parse("{ 'phone': '12345678', 'agree': 'maybe', 'color': 'blue', 'person.name': 'Kari' }"), false, out string[] errors);
            Assert.Equal(3, errors.Length);
            Assert.Contains("'phone' does not exist", errors[0]);
            Assert.Contains("'agree' takes true, false or one of: Yes", errors[1]);
            Assert.Contains("'color' takes one of: red, green", errors[2]);

            byte[] flat = Fill(pdf, JObject.Parse("{ 'person.name': 'Kari' }"), true, out errors);
            Assert.Empty(errors);
            Assert.Empty(Fields(flat));
        }
    }
}
