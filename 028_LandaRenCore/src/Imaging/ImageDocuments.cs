using System.Globalization;
using System.IO;
using System.Net;
using WebAlvetor.ABCpdf12;

namespace LandaRen.Core.Imaging
{
    /// <summary>
    /// TIFF images to PDF: one page per frame, each sized to the frame at its resolution.
    /// </summary>
    public static class TiffDocument
    {
        /// <summary>
        /// Leaves an existing PDF as it is unless overwrite is set.
        /// </summary>
        public static void ToPDF(string tiffFile, string pdfFile, bool overwrite = false)
        {
            if (!overwrite && File.Exists(pdfFile))
            {
                return;
            }

            ImagePages.ToPDF(tiffFile, pdfFile);
        }
    }

    /// <summary>
    /// A picture (BMP, JPEG, PNG, GIF) to a PDF page of the picture's size.
    /// </summary>
    public static class BitmapDocument
    {
        public static void ToPDF(string imageFile, string pdfFile)
        {
            ImagePages.ToPDF(imageFile, pdfFile);
        }
    }

    /// <summary>
    /// An HTML file laid out on letter pages with half-inch margins, as many pages as it takes.
    /// </summary>
    public static class HtmlDocument
    {
        public static void ToPDF(string htmlFile, string pdfFile)
        {
            ImagePages.HtmlToPDF(File.ReadAllText(htmlFile), pdfFile);
        }
    }

    /// <summary>
    /// A text file laid out line for line in a fixed-width font, as many pages as it takes.
    /// </summary>
    public static class TextDocument
    {
        public static void ToPDF(string textFile, string pdfFile)
        {
            var text = WebUtility.HtmlEncode(File.ReadAllText(textFile));
            ImagePages.HtmlToPDF("<html><body><pre style=\"white-space: pre-wrap; font-family: monospace; font-size: 10pt\">" + text + "</pre></body></html>", pdfFile);
        }
    }

    internal static class ImagePages
    {
        internal static void ToPDF(string imageFile, string pdfFile)
        {
            using (var image = new XImage())
            using (var doc = new Doc())
            {
                image.SetFile(imageFile);
                for (var frame = 1; frame <= image.FrameCount; frame++)
                {
                    image.Frame = frame;
                    var box = string.Format(CultureInfo.InvariantCulture, "0 0 {0:0.###} {1:0.###}",
                        image.Width * 72.0 / image.HRes, image.Height * 72.0 / image.VRes);
                    doc.Page = doc.AddPage();
                    doc.MediaBox.String = box;
                    doc.Rect.String = box;
                    doc.AddImageObject(image, false);
                }

                doc.Save(pdfFile);
            }
        }

        internal static void HtmlToPDF(string html, string pdfFile)
        {
            using (var doc = new Doc())
            {
                doc.Rect.Inset(36, 36);
                doc.Page = doc.AddPage();
                var id = doc.AddImageHtml(html);
                while (doc.Chainable(id))
                {
                    doc.Page = doc.AddPage();
                    id = doc.AddImageToChain(id);
                }

                doc.Save(pdfFile);
            }
        }
    }
}
