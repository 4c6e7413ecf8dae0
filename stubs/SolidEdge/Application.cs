// Stands in for Solid Edge (automation server "SolidEdge.Application"): opens a document file,
// saves it under another name and prints it. This stand-in does not read Solid Edge models: it
// takes the document file as text and lays its lines out on A4 pages with PDFsharp. SaveAs writes
// a PDF of those pages (.pdf) or the file itself (the document's own extension); other formats
// are not available here. A printed copy is a PDF job of the pages, in landscape when asked,
// whose Subject records the print settings (copy, orientation, colour as black, collate).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace SolidEdge
{
    [ProgId("SolidEdge.Application")]
    public class Application
    {
        private readonly Documents m_Documents = new Documents();

        static Application()
        {
            GlobalFontSettings.FontResolver = new FontResolver();
        }

        public bool DisplayAlerts { get; set; } = true;

        public Documents Documents => m_Documents;

        public void Activate()
        {
        }

        public void Quit()
        {
            m_Documents.Open_.Clear();
        }
    }

    public class Documents
    {
        internal readonly List<Document> Open_ = new List<Document>();

        public int Count => Open_.Count;

        public Document Open(string Filename, string AltPath = "", string AltName = "", bool FullPathName = true, int DocType = 0, bool ReadOnly = false)
        {
            if (string.IsNullOrEmpty(Filename) || !File.Exists(Filename))
                throw new FileNotFoundException("Document '" + Filename + "' not found.", Filename);
            Document doc = new Document(this, Path.GetFullPath(Filename), File.ReadAllBytes(Filename));
            Open_.Add(doc);
            return doc;
        }
    }

    public class Document
    {
        private readonly Documents m_Owner;
        private readonly byte[] m_Content;

        internal Document(Documents owner, string sFullName, byte[] content)
        {
            m_Owner = owner;
            FullName = sFullName;
            m_Content = content;
        }

        public string FullName { get; }

        /// <summary>
        /// A PDF of the document's pages (.pdf), or the document file itself under its own extension.
        /// </summary>
        public void SaveAs(string NewName)
        {
            if (string.Equals(Path.GetExtension(NewName), ".pdf", StringComparison.OrdinalIgnoreCase))
            {
                using (PdfDocument pdf = new PdfDocument())
                {
                    DrawPages(pdf, false);
                    pdf.Save(NewName);
                }
            }
            else if (string.Equals(Path.GetExtension(NewName), Path.GetExtension(FullName), StringComparison.OrdinalIgnoreCase))
                File.WriteAllBytes(NewName, m_Content);
            else
                throw new NotSupportedException("SaveAs('" + NewName + "'): only PDF or the document's own format can be written.");
        }

        /// <summary>
        /// One PDF job per copy on the named printer ("" for the default one). Orientation: 1
        /// portrait, 2 landscape, none for the printer's default (portrait).
        /// </summary>
        public void PrintOut(string Printer = "", int NumCopies = 1, object Orientation = null, bool ColorAsBlack = false, bool Collate = true)
        {
            int nOrientation = Orientation == null ? 0 : Convert.ToInt32(Orientation);
            for (int n = 1; n <= NumCopies; n++)
                using (PdfDocument pdf = new PdfDocument())
                {
                    pdf.Info.Subject = "copy=" + n + " of " + NumCopies + "; orientation=" + (nOrientation == 2 ? "landscape" : nOrientation == 1 ? "portrait" : "printer default")
                        + "; colorasblack=" + ColorAsBlack + "; collate=" + Collate;
                    DrawPages(pdf, nOrientation == 2);
                    pdf.Save(PrinterOutput.NewJobFile(Printer, FullName, ".pdf"));
                }
        }

        /// <summary>
        /// The document's text lines on A4 pages, 10-point type, long lines wrapped at the margin.
        /// </summary>
        private void DrawPages(PdfDocument pdf, bool bLandscape)
        {
            List<string> lines = Encoding.UTF8.GetString(m_Content).Replace("\r\n", "\n").Split('\n')
                .Select(l => new string(l.Select(c => char.IsControl(c) ? ' ' : c).ToArray())).ToList();
            XFont font = new XFont(FontResolver.Family, 10);
            int i = 0;
            do
            {
                PdfPage page = pdf.AddPage();
                page.Size = PdfSharp.PageSize.A4;
                if (bLandscape)
                    page.Orientation = PdfSharp.PageOrientation.Landscape;
                using (XGraphics g = XGraphics.FromPdfPage(page))
                    for (double y = 46; y <= page.Height.Point - 36 && i < lines.Count; y += 12)
                    {
                        string s = lines[i];
                        int nChars = Math.Min(s.Length, 200);
                        while (nChars > 1 && g.MeasureString(s.Substring(0, nChars), font).Width > page.Width.Point - 72)
                            nChars--;
                        g.DrawString(s.Substring(0, nChars), font, XBrushes.Black, 36, y);
                        if (nChars < s.Length)
                            lines[i] = s.Substring(nChars);
                        else
                            i++;
                    }
            } while (i < lines.Count);
        }

        public void Close(bool SaveChanges = false)
        {
            m_Owner.Open_.Remove(this);
        }
    }
}
