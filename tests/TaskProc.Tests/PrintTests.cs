using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using FCTaskProc;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Utils;
using Xunit;
using static FCTaskProc.ITaskProc;

namespace TaskProc.Tests
{
    /// <summary>
    /// The processor runs AcrobatHelper and XLSHelper (on their stand-ins, which print to
    /// PRINTER_OUTPUT_FOLDER).
    /// </summary>
    public class PrintTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "tpprint" + Guid.NewGuid().ToString("N").Substring(0, 8));
        readonly CTaskProc tp = new CTaskProc();

        public PrintTests()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("PRINTER_OUTPUT_FOLDER", Path.Combine(dir, "printed"));
            tp.sWorkFolder = Path.Combine(dir, "work");
            tp.sHelperLogFile = Path.Combine(dir, "work", "tphelpers.log.html");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        string MakePdf(string name, int pages)
        {
            using (var doc = new PdfDocument())
            {
                for (int i = 0; i < pages; i++)
                    doc.AddPage();
                doc.Save(Path.Combine(dir, name));
            }
            return Path.Combine(dir, name);
        }

        /// <summary> a workbook of one sheet, "Data" (the name its print jobs get), with the given number of rows </summary>
        string MakeXlsx(string name, int rows)
        {
            const string ns = "xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"";
            const string rel = "xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"";
            var data = new StringBuilder();
            for (int r = 1; r <= rows; r++)
                data.Append($"<row r=\"{r}\"><c r=\"A{r}\"><v>{r}</v></c></row>");
            var parts = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"/>",
                ["_rels/.rels"] = $"<Relationships {rel}><Relationship Id=\"rId1\" Type=\"d\" Target=\"xl/workbook.xml\"/></Relationships>",
                ["xl/workbook.xml"] = $"<workbook {ns} xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Data\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = $"<Relationships {rel}><Relationship Id=\"rId1\" Type=\"w\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                ["xl/worksheets/sheet1.xml"] = $"<worksheet {ns}><sheetData>{data}</sheetData></worksheet>",
            };
            using (ZipArchive zip = ZipFile.Open(Path.Combine(dir, name), ZipArchiveMode.Create))
                foreach (var part in parts)
                    using (var w = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                        w.Write(part.Value);
            return Path.Combine(dir, name);
        }

        static int Pages(string pdf)
        {
            using (PdfDocument doc = PdfReader.Open(pdf, PdfDocumentOpenMode.Import))
                return doc.PageCount;
        }

        int[] Printed(string printer, string document)
        {
            return Directory.GetFiles(Path.Combine(dir, "printed", printer), document + "-*").OrderBy(x => x).Select(Pages).ToArray();
        }

        [Fact]
        public void PrintFileRunsTheHelperOfTheFormatAndGivesTheResultIni()
        {
            var stat = new List<Tuple<string, FileType, int>>();
            foreach (var job in new[] { Tuple.Create(MakePdf("doc.pdf", 5), EHelperID.HID_AdobeReader, FileType.FC_PDF),
                                        Tuple.Create(MakeXlsx("book.xlsx", 100), EHelperID.HID_MsOffice, FileType.FC_XLSX) })
            {
                var pde = new Print_DataExchange { sFile = job.Item1, helperID = job.Item2 };
                pde.PrintSettings.sPrinterName = "P1";
                pde.PrintSettings.nCopies = 2;
                pde.PrintSettings.sPageRange = "2-3";
                Assert.Equal(ERetcode.OK, tp.PrintFile(ref pde));
                stat.Add(Tuple.Create(job.Item1, job.Item3, pde.nPrintedPages));
            }
            Assert.Equal("2,2", string.Join(",", Printed("P1", "doc")));
            Assert.Equal("4", string.Join(",", Printed("P1", "Data")));
            Assert.Contains("<!--data-->", File.ReadAllText(tp.sHelperLogFile));

            // the [Result] section as PrintWrapper.PrintFile writes it
            var ini = new IniFile();
            ini.SetInt("Result", "Retcode", (int)ERetcode.OK);
            ini.SetInt("Result", "PrintedFiles", stat.Count);
            for (int i = 0; i < stat.Count; i++)
            {
                ini.SetString($"F_{i}", "Path", stat[i].Item1);
                ini.SetInt($"F_{i}", "Type", (int)stat[i].Item2);
                ini.SetInt($"F_{i}", "Pages", stat[i].Item3);
            }
            Assert.Equal($"[Result]\r\nRetcode=0\r\nPrintedFiles=2\r\n[F_0]\r\nPath={dir}/doc.pdf\r\nType=1\r\nPages=4\r\n" +
                         $"[F_1]\r\nPath={dir}/book.xlsx\r\nType=12\r\nPages=2\r\n", ini.ToString());
        }

        [Fact]
        public void PrintFilesPrintsTheListAsOftenAsAskedOnTheHelpersItChooses()
        {
            var list = new PrintList_DataExchange { helperID = EHelperID.ID_PRINTING_IP_POD };
            list.CommonPrintSettings.nCopies = 2;
            foreach (string file in new[] { MakePdf("a.pdf", 2), Path.Combine(dir, "missing.pdf"), MakeXlsx("b.xlsx", 100) })
            {
                var item = new CListItemData(null) { sFilePath = file };
                item.PrintSettings.sPrinterName = "P2";
                list.itemsList.Add(item);
            }
            Assert.Equal(ERetcode.OK, tp.PrintFiles(ref list));

            Assert.Equal(ERetcode.OK, list.itemsList[0].printRetcode);
            Assert.Equal(4, list.itemsList[0].nPrintedPages);
            Assert.Equal(ERetcode.FileNotFound, list.itemsList[1].printRetcode);
            Assert.Equal(-1, list.itemsList[1].nPrintedPages);
            Assert.Equal(ERetcode.OK, list.itemsList[2].printRetcode);
            Assert.Equal("2,2", string.Join(",", Printed("P2", "a")));
            Assert.Equal(2, Printed("P2", "Data").Length);
            // XLSHelper counts one per copy and page range: once in each pass
            Assert.Equal(2, list.itemsList[2].nPrintedPages);
        }
    }
}
