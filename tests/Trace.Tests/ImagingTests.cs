using System;
using System.Drawing;
using System.IO;
using System.Linq;
using BitMiracle.LibTiff.Classic;
using LandaRen.Core.Imaging;
using WebAlvetor.ABCpdf12;
using Xunit;

namespace Trace.Tests
{
    /// <summary>
    /// Rendering needs poppler-utils (pdftoppm) and HTML layout needs wkhtmltopdf.
    /// </summary>
    public sealed class ImagingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "trace-imaging-" + Guid.NewGuid().ToString("N"));

        public ImagingTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static byte[] MakePdf(params string[] pageBoxes)
        {
            using (var doc = new Doc())
            {
                foreach (var box in pageBoxes)
                {
                    doc.Page = doc.AddPage();
                    doc.MediaBox.String = box;
                    doc.Rect.String = box;
                    doc.AddText("Page " + doc.PageNumber);
                }

                return doc.GetData();
            }
        }

        private static string[] PageBoxes(string pdfFile)
        {
            using (var doc = new Doc())
            {
                doc.Read(pdfFile);
                return Enumerable.Range(1, doc.PageCount).Select(p => { doc.PageNumber = p; return doc.MediaBox.String; }).ToArray();
            }
        }

        [Fact]
        public void Parse_keeps_the_listed_pages_in_the_listed_order()
        {
            var pdf = MakePdf("0 0 612 792", "0 0 300 300", "0 0 400 200");

            var file = Path.Combine(folder, "picked.pdf");
            File.WriteAllBytes(file, PdfDocument.Parse(pdf, new[] { 3, 1, 3 }));

            Assert.Equal(new[] { "0 0 400 200", "0 0 612 792", "0 0 400 200" }, PageBoxes(file));
        }

        [Fact]
        public void Fax_tiff_is_group4_at_fax_resolution_and_converts_back_to_pages()
        {
            var tif = PdfDocument.ToFaxableTIFFBytes(MakePdf("0 0 612 792", "0 0 612 792"), "ErrorDiffusion");

            using (var tiff = Tiff.ClientOpen("fax", "r", new MemoryStream(tif), new TiffStream()))
            {
                Assert.Equal(2, tiff.NumberOfDirectories());
                Assert.Equal(Compression.CCITTFAX4, (Compression)tiff.GetField(TiffTag.COMPRESSION)[0].ToInt());
                Assert.Equal(1, tiff.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt());
                Assert.Equal(1700, tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt());
            }

            var tifFile = Path.Combine(folder, "fax.tif");
            var pdfFile = Path.Combine(folder, "fax.pdf");
            File.WriteAllBytes(tifFile, tif);
            File.WriteAllText(pdfFile, "kept");
            TiffDocument.ToPDF(tifFile, pdfFile);
            Assert.Equal("kept", File.ReadAllText(pdfFile));

            TiffDocument.ToPDF(tifFile, pdfFile, true);
            Assert.Equal(new[] { "0 0 612 792", "0 0 612 792" }, PageBoxes(pdfFile));
        }

        [Fact]
        public void Attachments_become_pages_of_one_document()
        {
            var png = Path.Combine(folder, "scan.png");
            using (var bitmap = new Bitmap(288, 144))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                }

                bitmap.Save(png);
            }

            var txt = Path.Combine(folder, "note.txt");
            File.WriteAllText(txt, string.Join(Environment.NewLine, Enumerable.Range(1, 150).Select(i => "line " + i + " <b>")));
            var html = Path.Combine(folder, "mail.html");
            File.WriteAllText(html, "<html><body><h1>Summary</h1></body></html>");

            var parts = new[] { "scan.pdf", "note.pdf", "mail.pdf" }.Select(n => Path.Combine(folder, n)).ToArray();
            BitmapDocument.ToPDF(png, parts[0]);
            TextDocument.ToPDF(txt, parts[1]);
            HtmlDocument.ToPDF(html, parts[2]);

            var combined = Path.Combine(folder, "combined.pdf");
            PdfDocument.Append(parts, combined);

            var boxes = PageBoxes(combined);
            var picture = boxes[0].Split(' ').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(picture[2], 2 * picture[3], 3);
            Assert.True(boxes.Length >= 4, "the text needs more than one page");
            Assert.All(boxes.Skip(1), b => Assert.Equal("0 0 612 792", b));
            Assert.Equal(boxes.Length - 2, PageBoxes(parts[1]).Length);
        }
    }
}
