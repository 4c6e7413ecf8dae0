using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace InventorHelper.Tests
{
    /// <summary>
    /// Runs InventorHelper.exe and CIVProcessor.exe (under the X display the tests run with) as
    /// processes, each from a temporary folder beside its stand-in, whose print records go to
    /// that folder's "printed" subfolder.
    /// </summary>
    public class PrintTests : IDisposable
    {
        // Capitals in the folder name: the log path must be used as given.
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "Print-" + Guid.NewGuid().ToString("N"));

        public PrintTests()
        {
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        private string Doc(string name, params string[] lines)
        {
            string path = Path.Combine(m_Dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        private int Run(string exe, string standIn, params string[] args)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in new[] { exe, standIn })
                File.Copy(Path.Combine(bin, file), Path.Combine(m_Dir, file), true);
            File.WriteAllText(Path.Combine(m_Dir, standIn + ".config"),
                "<configuration><appSettings><add key=\"PrintFolder\" value=\"printed\" /></appSettings></configuration>");

            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(m_Dir, exe) + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false
            };
            using (Process p = Process.Start(psi))
            {
                Assert.True(p.WaitForExit(60000), exe + " did not end");
                return p.ExitCode;
            }
        }

        private string[][] Records()
        {
            string folder = Path.Combine(m_Dir, "printed");
            if (!Directory.Exists(folder))
                return new string[0][];
            return Directory.GetFiles(folder).OrderBy(f => f).Select(File.ReadAllLines).ToArray();
        }

        private string Log => File.Exists(Path.Combine(m_Dir, "log.htm")) ? File.ReadAllText(Path.Combine(m_Dir, "log.htm")) : "";

        private string Drawing(params string[] sheets)
        {
            return Doc("drawing.idw", new[] { "type=drawing" }.Concat(sheets.Select(s => "sheet=" + s)).ToArray());
        }

        [Fact]
        public void InventorHelperPrintsDrawingWithCopiesAndGrey()
        {
            string file = Drawing("420x297", "297x210");

            Assert.Equal(0, Run("InventorHelper.exe", "Inventor.dll", "print", file, "PDF", "2", "1", Path.Combine(m_Dir, "log.htm"), "0"));

            string[] record = Records().Single();
            Assert.Contains("printer=PDF", record);
            Assert.Contains("copies=2", record);
            Assert.Contains("colormode=kPrintGrayScale", record);
            Assert.Contains("scalemode=kPrintBestFitScale", record);
            Assert.Contains("pages=2", record);
            Assert.Contains("CloseApp(0)", Log);
        }

        [Fact]
        public void InventorHelperPrintsPartInColourWithoutScale()
        {
            string file = Doc("part.ipt", "type=part");

            Assert.Equal(0, Run("InventorHelper.exe", "Inventor.dll", "print", file, "PDF", "1", "0", "no", "0"));

            string[] record = Records().Single();
            Assert.Contains("colormode=kPrintColorPalette", record);
            Assert.DoesNotContain(record, l => l.StartsWith("scalemode="));
        }

        [Fact]
        public void InventorHelperRefusesMissingFileUnknownDocumentAndNoCopies()
        {
            string log = Path.Combine(m_Dir, "log.htm");

            Assert.Equal(1, Run("InventorHelper.exe", "Inventor.dll", "print", Path.Combine(m_Dir, "none.idw"), "PDF", "1", "0", log, "0"));
            Assert.DoesNotContain("ProcessInventorFile() - 7", Log);
            // Step 9 restores the silent flag and quits the instance the helper started.
            Assert.Contains("ProcessInventorFile() - 9", Log);
            Assert.Contains("CloseApp(1)", Log);

            Assert.Equal(1, Run("InventorHelper.exe", "Inventor.dll", "print", Doc("odd.dat", "type=odd"), "PDF", "1", "0", log, "0"));
            Assert.Equal(1, Run("InventorHelper.exe", "Inventor.dll", "print", Drawing("420x297"), "PDF", "0", "0", log, "0"));
            Assert.Empty(Records());
        }

        [Fact]
        public void CIVProcessorPrintsEachSheetRangeAsOneJob()
        {
            string file = Drawing("420x297", "297x210", "297x210", "297x210");

            Assert.Equal(0, Run("CIVProcessor.exe", "InventorApprentice.dll", "print", file, "PDF", "3", "1", "1,3-4", Path.Combine(m_Dir, "log.htm")));

            string[][] records = Records();
            Assert.Equal(2, records.Length);
            Assert.Contains("sheets=1-1", records[0]);
            Assert.Contains("sheets=3-4", records[1]);
            Assert.Contains("pages=2", records[1]);
            foreach (string[] record in records)
            {
                Assert.Contains("copies=3", record);
                Assert.Contains("colormode=kPrintGrayScale", record);
                Assert.Contains("orientation=kLandscapeOrientation", record);
                Assert.Contains("scalemode=kPrintBestFitScale", record);
            }
            Assert.Contains("CloseApp(success)", Log);
        }

        [Fact]
        public void CIVProcessorPrintsPartWholeWithoutDrawingSettings()
        {
            string file = Doc("part.ipt", "type=part");

            Assert.Equal(0, Run("CIVProcessor.exe", "InventorApprentice.dll", "print", file, "PDF", "1", "0", "2", "no"));

            string[] record = Records().Single();
            Assert.Contains("sheets=all", record);
            Assert.Contains("colormode=kPrintColorPalette", record);
            Assert.DoesNotContain(record, l => l.StartsWith("orientation=") || l.StartsWith("scalemode="));
        }

        [Fact]
        public void CIVProcessorRefusesMissingFileUnknownDocumentBadRangeAndNoCopies()
        {
            string log = Path.Combine(m_Dir, "log.htm");

            Assert.Equal(1, Run("CIVProcessor.exe", "InventorApprentice.dll", "print", Path.Combine(m_Dir, "none.idw"), "PDF", "1", "0", "all", log));
            Assert.Equal(1, Run("CIVProcessor.exe", "InventorApprentice.dll", "print", Doc("odd.dat", "type=odd"), "PDF", "1", "0", "all", log));
            Assert.Contains("CloseApp(FAIL)", Log);
            Assert.Equal(1, Run("CIVProcessor.exe", "InventorApprentice.dll", "print", Drawing("420x297"), "PDF", "1", "0", "x", log));
            Assert.Contains("CloseApp(!PagesRange.bPrintAll", Log);
            Assert.Equal(1, Run("CIVProcessor.exe", "InventorApprentice.dll", "print", Drawing("420x297"), "PDF", "0", "0", "all", log));
            Assert.Contains("CloseApp(nCopyesToPrint <= 0)", Log);
            Assert.Empty(Records());
        }
    }
}
