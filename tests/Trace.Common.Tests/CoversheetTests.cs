using System;
using System.IO;
using System.Linq;
using System.Text;
using Trace.Common.Queues.Messages;
using Trace.Common.Transactions.Faxes;
using WebAlvetor.ABCpdf12;
using Xunit;
using Pig = UglyToad.PdfPig.PdfDocument;

namespace Trace.Common.Tests
{
    public class CoversheetTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "Trace.Common.Tests-" + Guid.NewGuid().ToString("N"));

        public CoversheetTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CoversheetFieldsAreFilledAndStamped()
        {
            using (var doc = new Doc())
            {
                doc.Read(CoversheetTemplate());
                var filled = doc;
                PdfFormHelper.SetFormFieldValue(ref filled, "FaxTo", "Dr Jane Roe");
                PdfFormHelper.SetFormFieldValue(ref filled, "NumPages", "3");
                // The template has no logo field: a name it lacks is skipped.
                PdfFormHelper.SetFormFieldValue(ref filled, "LOGO", "logo.png");

                Assert.Equal("Dr Jane Roe", PdfFormHelper.GetFormField(doc, "FaxTo").Value);
                Assert.Null(PdfFormHelper.GetFormField(doc, "LOGO"));

                doc.Form.Stamp();
                doc.Flatten();
                using (var pig = Pig.Open(doc.GetData()))
                {
                    var words = pig.GetPage(1).GetWords().Select(w => w.Text).ToList();
                    Assert.Contains("Roe", words);
                    Assert.Contains("3", words);
                }
            }
        }

        [Fact]
        public void NoCoversheetIsMadeWithoutSelectionOrData()
        {
            var template = Path.Combine(dir, "template.pdf");
            File.WriteAllBytes(template, CoversheetTemplate());
            var output = Path.Combine(dir, "coversheet.pdf");
            var message = new FaxForwardMessage { SendingTeam = "T1", SendingUser = "u1", Coversheet = new FaxCoverSheet { IsCoversheetSelected = false } };

            Assert.False(CoversheetGenerator.CreateCoversheet(message, 2, "5551234", output, template, dir, string.Empty));

            // A selected sheet whose team data cannot be read gives no sheet, and an old file of
            // that name is gone.
            File.WriteAllText(output, "stale");
            message.Coversheet.IsCoversheetSelected = true;
            Assert.False(CoversheetGenerator.CreateCoversheet(message, 2, "5551234", output, template, dir, string.Empty));
            Assert.False(File.Exists(output));
        }

        /// <summary>
        /// A one-page form with the text fields FaxTo and NumPages.
        /// </summary>
        private static byte[] CoversheetTemplate()
        {
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [4 0 R 5 0 R] /DA (/Helv 0 Tf 0 g) >> >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Annots [4 0 R 5 0 R] >>",
                "<< /Type /Annot /Subtype /Widget /FT /Tx /T (FaxTo) /P 3 0 R /Rect [100 600 400 630] /DA (/Helv 12 Tf 0 g) >>",
                "<< /Type /Annot /Subtype /Widget /FT /Tx /T (NumPages) /P 3 0 R /Rect [100 500 400 530] /DA (/Helv 12 Tf 0 g) >>",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new int[objects.Length];
            for (var i = 0; i < objects.Length; i++)
            {
                offsets[i] = pdf.Length;
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }

            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }

            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
