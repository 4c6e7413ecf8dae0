// Stands in for Adobe Acrobat's automation ("AcroExch.App", "AcroExch.AVDoc", the PDDoc and the
// document's JavaScript object): opens a PDF and counts its pages with PDFsharp, prints a page
// range (pages as they are: no scaling, rotation or rasterizing) to a job file, and saves the
// document as PDF. Other export formats are not available here.
using System;
using System.IO;
using System.Printing;
using System.Runtime.InteropServices;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Acrobat
{
    [ProgId("AcroExch.App")]
    public class AcroApp
    {
        public bool Hide()
        {
            return true;
        }

        public bool Exit()
        {
            return true;
        }
    }

    [ProgId("AcroExch.AVDoc")]
    public class AcroAVDoc
    {
        private AcroPDDoc m_PDDoc;

        /// <summary>
        /// False when the file is missing or is no PDF.
        /// </summary>
        public bool Open(string szFullPath, string szTempTitle)
        {
            if (string.IsNullOrEmpty(szFullPath) || !File.Exists(szFullPath))
                return false;
            try
            {
                m_PDDoc = new AcroPDDoc(Path.GetFullPath(szFullPath));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public AcroPDDoc GetPDDoc()
        {
            return m_PDDoc;
        }

        public bool Close(bool bNoSave)
        {
            m_PDDoc = null;
            return true;
        }
    }

    public class AcroPDDoc
    {
        private readonly int m_nPages;

        internal AcroPDDoc(string sFileName)
        {
            FileName = sFileName;
            using (PdfDocument doc = PdfReader.Open(sFileName, PdfDocumentOpenMode.Import))
                m_nPages = doc.PageCount;
        }

        public string FileName { get; }

        public int GetNumPages()
        {
            return m_nPages;
        }

        public JSDoc GetJSObject()
        {
            return new JSDoc(this);
        }
    }

    /// <summary>
    /// The document's JavaScript object.
    /// </summary>
    public class JSDoc
    {
        private readonly AcroPDDoc m_PDDoc;

        internal JSDoc(AcroPDDoc pdDoc)
        {
            m_PDDoc = pdDoc;
        }

        public PrintParams getPrintParams()
        {
            return new PrintParams(m_PDDoc.GetNumPages());
        }

        /// <summary>
        /// One job: pages firstPage..lastPage (0-based), NumCopies times, on printerName ("" is the
        /// default printer).
        /// </summary>
        public void print(PrintParams pp)
        {
            int nLast = Math.Min(pp.lastPage, m_PDDoc.GetNumPages() - 1);
            if (pp.firstPage < 0 || pp.firstPage > nLast)
                throw new ArgumentException("print(): invalid page range " + pp.firstPage + "-" + pp.lastPage + ".");

            using (PdfDocument src = PdfReader.Open(m_PDDoc.FileName, PdfDocumentOpenMode.Import))
            using (PdfDocument job = new PdfDocument())
            {
                for (int c = 0; c < Math.Max(1, pp.NumCopies); c++)
                    for (int i = pp.firstPage; i <= nLast; i++)
                        job.AddPage(src.Pages[i]);
                job.Save(PrinterOutput.NewJobFile(pp.printerName, m_PDDoc.FileName, ".pdf"));
            }
        }

        public void SaveAs(string cPath)
        {
            if (!string.Equals(Path.GetExtension(cPath), ".pdf", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("SaveAs('" + cPath + "'): only PDF can be written.");
            using (PdfDocument doc = PdfReader.Open(m_PDDoc.FileName, PdfDocumentOpenMode.Modify))
                doc.Save(cPath);
        }

        public void SaveAs(string cPath, string cConvID)
        {
            throw new NotSupportedException("SaveAs('" + cPath + "', '" + cConvID + "'): this conversion is not available.");
        }
    }

    public class PrintParams
    {
        internal PrintParams(int nPages)
        {
            lastPage = nPages - 1;
        }

        public string printerName { get; set; } = "";
        public int interactive { get; set; } = PrintConstants.Instance.interactionLevel.full;
        public int pageHandling { get; set; } = 3;
        public bool printAsImage { get; set; }
        public int bitmapDPI { get; set; } = 300;
        public int flags { get; set; }
        public bool nUpAutoRotate { get; set; }
        public int NumCopies { get; set; } = 1;
        public int firstPage { get; set; }
        public int lastPage { get; set; }
        public PrintConstants constants => PrintConstants.Instance;
    }

    public class PrintConstants
    {
        internal static readonly PrintConstants Instance = new PrintConstants();

        public InteractionLevel interactionLevel { get; } = new InteractionLevel();
        public FlagValues flagValues { get; } = new FlagValues();

        public class InteractionLevel
        {
            public int automatic => 0;
            public int full => 1;
            public int silent => 2;
        }

        public class FlagValues
        {
            public int applySoftProofSettings => 1;
            public int applyOverPrint => 2;
            public int suppressCenter => 4;
            public int suppressRotate => 8;
            public int setPageSize => 16;
        }
    }
}
