using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FCTaskProc;
using Utils;
using Helpers.Tests;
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
        readonly HelperRun files = new HelperRun();
        readonly string dir;
        readonly CTaskProc tp = new CTaskProc();

        public PrintTests()
        {
            dir = files.Dir;
            Environment.SetEnvironmentVariable("PRINTER_OUTPUT_FOLDER", Path.Combine(dir, "printed"));
            tp.sWorkFolder = Path.Combine(dir, "work");
            tp.sHelperLogFile = Path.Combine(dir, "work", "tphelpers.log.html");
        }

        public void Dispose()
        {
            files.Dispose();
        }

        int[] Printed(string printer, string document)
        {
            return Directory.GetFiles(Path.Combine(dir, "printed", printer), document + "-*").OrderBy(x => x).Select(HelperRun.Pages).ToArray();
        }

        [Fact]
        public void PrintFileRunsTheHelperOfTheFormatAndGivesTheResultIni()
        {
            var stat = new List<Tuple<string, FileType, int>>();
            foreach (var job in new[] { Tuple.Create(files.MakePdf("doc.pdf", 5), EHelperID.HID_AdobeReader, FileType.FC_PDF),
                                        Tuple.Create(files.MakeXlsx("book.xlsx", 100), EHelperID.HID_MsOffice, FileType.FC_XLSX) })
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
            foreach (string file in new[] { files.MakePdf("a.pdf", 2), Path.Combine(dir, "missing.pdf"), files.MakeXlsx("b.xlsx", 100) })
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
