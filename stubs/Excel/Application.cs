// Stands in for Microsoft Excel (automation server "Excel.Application"): opens .xlsx workbooks
// (read straight from their XML parts) and comma-separated text, lays each worksheet out on pages
// of a fixed cell grid (48 rows by 9 columns in portrait, 32 by 13 in landscape, scaled by the
// zoom or the fit-to-pages setting), prints page ranges to job files and exports them to PDF with
// PDFsharp, and saves .xlsx copies. XPS and .xls output are not available here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Excel
{
    [ProgId("Excel.Application")]
    public class Application
    {
        static Application()
        {
            GlobalFontSettings.FontResolver = new FontResolver();
        }

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public string Version => "16.0";
        public int Hwnd => 0;
        public bool Visible { get; set; }
        public bool UserControl { get; set; }
        public bool Interactive { get; set; } = true;
        public bool AskToUpdateLinks { get; set; } = true;
        public bool DisplayAlerts { get; set; } = true;
        public bool EnableLargeOperationAlert { get; set; } = true;
        public bool AlertBeforeOverwriting { get; set; } = true;
        public int FeatureInstall { get; set; }
        public int AutomationSecurity { get; set; } = 1;
        public int FileValidation { get; set; }

        /// <summary>
        /// The printer that PrintOut uses when none is named.
        /// </summary>
        public string ActivePrinter { get; set; } = "Default";

        public Workbooks Workbooks { get; }

        /// <summary>
        /// The workbook opened last.
        /// </summary>
        public Workbook ActiveWorkbook => Workbooks.Count > 0 ? Workbooks.Item(Workbooks.Count) : null;

        public void Quit()
        {
            Workbooks.Close();
        }
    }

    public class Workbooks : IEnumerable
    {
        private readonly Application m_App;
        internal readonly List<Workbook> Open_ = new List<Workbook>();

        internal Workbooks(Application app)
        {
            m_App = app;
        }

        public int Count => Open_.Count;

        public Workbook Item(int nIndex)
        {
            return Open_[nIndex - 1];
        }

        public IEnumerator GetEnumerator()
        {
            return Open_.GetEnumerator();
        }

        /// <summary>
        /// Reads an .xlsx package; the options that follow the file name are accepted and not used.
        /// </summary>
        public Workbook Open(string sFilename, object o2 = null, object o3 = null, object o4 = null, object o5 = null, object o6 = null,
            object o7 = null, object o8 = null, object o9 = null, object o10 = null, object o11 = null, object o12 = null, object o13 = null)
        {
            Workbook wb = Workbook.ReadXlsx(m_App, this, sFilename);
            Open_.Add(wb);
            return wb;
        }

        /// <summary>
        /// Reads comma-separated text into one worksheet; the options that follow the file name are
        /// accepted and not used.
        /// </summary>
        public void OpenText(string sFilename, object o2 = null, object o3 = null, object o4 = null, object o5 = null, object o6 = null,
            object o7 = null, object o8 = null, object o9 = null, object o10 = null, object o11 = null, object o12 = null,
            object o13 = null, object o14 = null, object o15 = null, object o16 = null, object o17 = null, object o18 = null)
        {
            Worksheet ws = new Worksheet(Path.GetFileNameWithoutExtension(sFilename), -1);
            string[] lines = File.ReadAllLines(sFilename);
            for (int r = 0; r < lines.Length; r++)
            {
                string[] values = lines[r].Split(',');
                for (int c = 0; c < values.Length; c++)
                    ws.SetCell(r, c, values[c]);
            }
            Open_.Add(new Workbook(m_App, this, Path.GetFullPath(sFilename), new List<Worksheet> { ws }, 0));
        }

        public void Close()
        {
            Open_.Clear();
        }
    }

    public class Workbook
    {
        private readonly Workbooks m_Owner;
        private readonly string m_sFullName;
        private readonly List<Worksheet> m_Worksheets;
        private readonly int m_nActiveSheet;

        internal Workbook(Application app, Workbooks owner, string sFullName, List<Worksheet> worksheets, int nActiveSheet)
        {
            Application = app;
            m_Owner = owner;
            m_sFullName = sFullName;
            m_Worksheets = worksheets;
            m_nActiveSheet = nActiveSheet;
        }

        public Application Application { get; }
        public Worksheet ActiveSheet => m_Worksheets[m_nActiveSheet];
        public IEnumerable Worksheets => m_Worksheets;
        public bool Saved { get; set; } = true;

        public void Close(bool bSaveChanges = false)
        {
            m_Owner.Open_.Remove(this);
        }

        /// <summary>
        /// Type 0 (PDF) only: the pages From..To (1-based) of all visible worksheets.
        /// </summary>
        public void ExportAsFixedFormat(int nType, string sFilename, object oQuality = null, object oIncludeDocProperties = null,
            object oIgnorePrintAreas = null, object oFrom = null, object oTo = null, object oOpenAfterPublish = null)
        {
            if (nType != 0)
                throw new NotSupportedException("ExportAsFixedFormat(" + nType + "): only PDF (0) can be written.");

            List<KeyValuePair<Worksheet, int[]>> pages = new List<KeyValuePair<Worksheet, int[]>>();
            foreach (Worksheet ws in m_Worksheets.Where(w => w.Visible == -1))
                pages.AddRange(ws.PageSetup.Layout().Select(p => new KeyValuePair<Worksheet, int[]>(ws, p)));

            int nFrom = oFrom == null ? 1 : Convert.ToInt32(oFrom);
            int nTo = oTo == null ? pages.Count : Math.Min(Convert.ToInt32(oTo), pages.Count);
            using (PdfDocument pdf = new PdfDocument())
            {
                for (int i = nFrom; i <= nTo; i++)
                    pages[i - 1].Key.DrawPage(pdf, pages[i - 1].Value);
                if (pdf.PageCount == 0)
                    throw new InvalidOperationException("ExportAsFixedFormat(): nothing to export in pages " + nFrom + "-" + nTo + ".");
                pdf.Save(sFilename);
            }
        }

        /// <summary>
        /// Format 51 (.xlsx) of a workbook read from .xlsx only.
        /// </summary>
        public void SaveAs(string sFilename, int nFileFormat)
        {
            if (nFileFormat != 51 || !m_sFullName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("SaveAs('" + sFilename + "', " + nFileFormat + "): only an .xlsx workbook can be saved as .xlsx (51).");
            File.Copy(m_sFullName, sFilename, true);
        }

        internal static Workbook ReadXlsx(Application app, Workbooks owner, string sFilename)
        {
            using (ZipArchive zip = ZipFile.OpenRead(sFilename))
            {
                Func<string, XDocument> part = name =>
                {
                    ZipArchiveEntry e = zip.GetEntry(name);
                    if (e == null)
                        return null;
                    using (Stream s = e.Open())
                        return XDocument.Load(s);
                };
                Func<XElement, string> text = x => string.Concat(x.Descendants().Where(d => d.Name.LocalName == "t").Select(d => d.Value));

                XDocument book = part("xl/workbook.xml");
                XDocument rels = part("xl/_rels/workbook.xml.rels");
                XDocument shared = part("xl/sharedStrings.xml");
                List<string> sharedStrings = shared == null ? new List<string>()
                    : shared.Root.Elements().Where(e => e.Name.LocalName == "si").Select(text).ToList();

                List<Worksheet> worksheets = new List<Worksheet>();
                foreach (XElement sheet in book.Descendants().Where(e => e.Name.LocalName == "sheet"))
                {
                    string sRelId = sheet.Attributes().First(a => a.Name.LocalName == "id").Value;
                    string sTarget = rels.Root.Elements().First(r => (string)r.Attribute("Id") == sRelId).Attribute("Target").Value;
                    sTarget = sTarget.StartsWith("/") ? sTarget.Substring(1) : "xl/" + sTarget;

                    string sState = (string)sheet.Attribute("state");
                    Worksheet ws = new Worksheet((string)sheet.Attribute("name"), sState == "hidden" ? 0 : sState == "veryHidden" ? 2 : -1);
                    foreach (XElement c in part(sTarget).Descendants().Where(e => e.Name.LocalName == "c"))
                    {
                        string sRef = (string)c.Attribute("r");
                        int nCol = 0, nPos = 0;
                        for (; nPos < sRef.Length && char.IsLetter(sRef[nPos]); nPos++)
                            nCol = nCol * 26 + (char.ToUpper(sRef[nPos]) - 'A' + 1);
                        XElement v = c.Elements().FirstOrDefault(e => e.Name.LocalName == "v");
                        string sType = (string)c.Attribute("t");
                        string sValue = sType == "inlineStr" ? text(c) : v == null ? null : sType == "s" ? sharedStrings[int.Parse(v.Value)] : v.Value;
                        if (!string.IsNullOrEmpty(sValue))
                            ws.SetCell(int.Parse(sRef.Substring(nPos)) - 1, nCol - 1, sValue);
                    }
                    worksheets.Add(ws);
                }

                XElement view = book.Descendants().FirstOrDefault(e => e.Name.LocalName == "workbookView");
                int nActive = view?.Attribute("activeTab") == null ? 0 : (int)view.Attribute("activeTab");
                return new Workbook(app, owner, Path.GetFullPath(sFilename), worksheets, nActive);
            }
        }
    }

    public class Worksheet
    {
        private readonly Dictionary<long, string> m_Cells = new Dictionary<long, string>();

        internal Worksheet(string sName, int nVisible)
        {
            Name = sName;
            Visible = nVisible;
            PageSetup = new PageSetup(this);
        }

        public string Name { get; }

        /// <summary>
        /// -1 visible, 0 hidden, 2 very hidden.
        /// </summary>
        public int Visible { get; set; }

        public PageSetup PageSetup { get; }

        internal int Rows { get; private set; }
        internal int Columns { get; private set; }

        internal void SetCell(int nRow, int nCol, string sValue)
        {
            m_Cells[(long)nRow << 16 | (uint)nCol] = sValue;
            Rows = Math.Max(Rows, nRow + 1);
            Columns = Math.Max(Columns, nCol + 1);
        }

        /// <summary>
        /// One job with the pages From..To (1-based), Copies times, in collated or page-by-page order.
        /// </summary>
        public void PrintOut(object oFrom = null, object oTo = null, object oCopies = null, object oPreview = null,
            object oActivePrinter = null, object oPrintToFile = null, object oCollate = null)
        {
            List<int[]> pages = PageSetup.Layout();
            int nFrom = Math.Max(1, oFrom == null ? 1 : Convert.ToInt32(oFrom));
            int nTo = oTo == null ? pages.Count : Math.Min(Convert.ToInt32(oTo), pages.Count);
            int nCopies = oCopies == null ? 1 : Convert.ToInt32(oCopies);
            bool bCollate = oCollate == null || Convert.ToBoolean(oCollate);
            if (nFrom > nTo)
                return;

            using (PdfDocument pdf = new PdfDocument())
            {
                for (int i = 0; i < nCopies * (nTo - nFrom + 1); i++)
                {
                    int nPage = bCollate ? nFrom + i % (nTo - nFrom + 1) : nFrom + i / nCopies;
                    DrawPage(pdf, pages[nPage - 1]);
                }
                string sPrinter = oActivePrinter as string;
                pdf.Save(PrinterOutput.NewJobFile(string.IsNullOrEmpty(sPrinter) ? "" : sPrinter, Name, ".pdf"));
            }
        }

        /// <summary>
        /// Draws the cells of one laid-out page, {first row, first column, rows, columns}, in a grid.
        /// </summary>
        internal void DrawPage(PdfDocument pdf, int[] page)
        {
            PdfPage pdfPage = pdf.AddPage();
            if (PageSetup.Orientation == 2)
                pdfPage.Orientation = PdfSharp.PageOrientation.Landscape;
            using (XGraphics g = XGraphics.FromPdfPage(pdfPage))
            {
                XFont font = new XFont(FontResolver.Family, 9);
                double dCellWidth = (pdfPage.Width.Point - 72) / page[3], dCellHeight = (pdfPage.Height.Point - 72) / page[2];
                for (int r = 0; r < page[2]; r++)
                    for (int c = 0; c < page[3]; c++)
                        if (m_Cells.TryGetValue((long)(page[0] + r) << 16 | (uint)(page[1] + c), out string sValue))
                            g.DrawString(sValue, font, XBrushes.Black, new XRect(36 + c * dCellWidth, 36 + r * dCellHeight, dCellWidth, dCellHeight), XStringFormats.CenterLeft);
            }
        }
    }

    public class PageSetup
    {
        private readonly Worksheet m_Sheet;

        internal PageSetup(Worksheet sheet)
        {
            m_Sheet = sheet;
        }

        /// <summary>
        /// Percent, or false to fit to FitToPagesWide by FitToPagesTall pages (false there: no limit).
        /// </summary>
        public object Zoom { get; set; } = 100;
        public object FitToPagesTall { get; set; } = 1;
        public object FitToPagesWide { get; set; } = 1;

        /// <summary>
        /// 1 portrait, 2 landscape.
        /// </summary>
        public int Orientation { get; set; } = 1;

        public Pages Pages => new Pages(Layout().Count);

        /// <summary>
        /// The pages, down then over, each {first row, first column, rows, columns}.
        /// </summary>
        internal List<int[]> Layout()
        {
            int nRowsPerPage = Orientation == 2 ? 32 : 48, nColumnsPerPage = Orientation == 2 ? 13 : 9;
            double dScale;
            if (Zoom is bool)
            {
                double dWide = FitToPagesWide is bool ? 1 : Convert.ToInt32(FitToPagesWide) * nColumnsPerPage / (double)Math.Max(1, m_Sheet.Columns);
                double dTall = FitToPagesTall is bool ? 1 : Convert.ToInt32(FitToPagesTall) * nRowsPerPage / (double)Math.Max(1, m_Sheet.Rows);
                dScale = Math.Min(1, Math.Min(dWide, dTall));
            }
            else
            {
                dScale = Convert.ToInt32(Zoom) / 100.0;
            }
            int nRows = Math.Max(1, (int)Math.Round(nRowsPerPage / dScale)), nColumns = Math.Max(1, (int)Math.Round(nColumnsPerPage / dScale));

            List<int[]> pages = new List<int[]>();
            for (int c = 0; c < m_Sheet.Columns; c += nColumns)
                for (int r = 0; r < m_Sheet.Rows; r += nRows)
                    pages.Add(new[] { r, c, nRows, nColumns });
            return pages;
        }
    }

    public class Pages
    {
        internal Pages(int nCount)
        {
            Count = nCount;
        }

        public int Count { get; }
    }
}
