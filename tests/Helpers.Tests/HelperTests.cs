using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Helpers.Tests
{
    public class AcrobatHelperTests
    {
        [Fact]
        public void PrintsThePageRangeOncePerCollatedCopy()
        {
            using (HelperRun h = new HelperRun())
            {
                h.Run("AcrobatHelper", "-verb", "print", "-src", h.MakePdf("doc.pdf", 5), "-prn", "P1", "-copies", "2", "-prange", "2-3,5");

                Assert.Equal(0, h.ExitCode);
                Assert.Equal("6", h.Data()["PageCount"]);
                // Collated: one job per copy and per range, each of its own pages.
                Assert.Equal(new[] { 2, 1, 2, 1 }, h.Printed("P1").Select(HelperRun.Pages));
            }
        }

        [Fact]
        public void PrintsThePageCountedFromTheLastPage()
        {
            using (HelperRun h = new HelperRun())
            {
                h.Run("AcrobatHelper", "-verb", "print", "-src", h.MakePdf("doc.pdf", 5), "-prn", "P1", "-prange", "last-1");

                Assert.Equal(0, h.ExitCode);
                Assert.Equal("1", h.Data()["PageCount"]);
                Assert.Equal(1, HelperRun.Pages(h.Printed("P1").Single()));
            }
        }

        [Fact]
        public void ConvertsToPdfAndListsTheFile()
        {
            using (HelperRun h = new HelperRun())
            {
                h.Run("AcrobatHelper", "-verb", "convert", "-src", h.MakePdf("doc.pdf", 3), "-outfmt", "pdf", "-outfile", h.File("conv/doc.pdf"));

                Assert.Equal(0, h.ExitCode);
                var data = h.Data();
                Assert.Equal("3", data["PageCount"]);
                Assert.Equal("1", data["FilesCount"]);
                Assert.Equal(3, HelperRun.Pages(data["f1"]));
            }
        }

        [Fact]
        public void GetInfoCountsThePagesOfTheRangeInTheDocument()
        {
            using (HelperRun h = new HelperRun())
            {
                h.Run("AcrobatHelper", "-verb", "getinfo", "-src", h.MakePdf("doc.pdf", 4), "-prange", "3-9");

                Assert.Equal(0, h.ExitCode);
                Assert.Equal("2", h.Data()["PageCount"]);
            }
        }

        [Theory]
        [InlineData("last", "1")]
        [InlineData("last-2-last-1", "2")]
        public void GetInfoCountsARangeCountedFromTheLastPage(string sRange, string sPages)
        {
            using (HelperRun h = new HelperRun())
            {
                h.Run("AcrobatHelper", "-verb", "getinfo", "-src", h.MakePdf("doc.pdf", 5), "-prange", sRange);

                Assert.Equal(0, h.ExitCode);
                Assert.Equal(sPages, h.Data()["PageCount"]);
            }
        }
    }

    public class SEHelperTests
    {
        [Fact]
        public void PrintsEachCopyOnTheNamedPrinter()
        {
            using (HelperRun h = new HelperRun())
            {
                File.WriteAllText(h.File("part.dft"), "drawing");
                h.Run("SEHelper", "-verb", "print", "-src", h.File("part.dft"), "-prn", "Plotter", "-copies", "3", "-pageorient", "1");

                Assert.Equal(0, h.ExitCode);
                Assert.Equal("3", h.Data()["PageCount"]);
                Assert.Equal(3, h.Printed("Plotter").Length);
                // -pageorient 1 asks for landscape.
                using (PdfDocument job = PdfReader.Open(h.Printed("Plotter")[0], PdfDocumentOpenMode.Import))
                    Assert.True(job.Pages[0].Width.Point > job.Pages[0].Height.Point);
            }
        }

        [Fact]
        public void ConvertsWithoutOverwritingAnExistingFile()
        {
            using (HelperRun h = new HelperRun())
            {
                File.WriteAllText(h.File("part.dft"), "drawing");
                File.WriteAllText(h.File("part.pdf"), "older");
                h.Run("SEHelper", "-verb", "convert", "-src", h.File("part.dft"), "-outfile", h.File("part.pdf"));

                Assert.Equal(0, h.ExitCode);
                Assert.Equal("older", File.ReadAllText(h.File("part.pdf")));
                Assert.Equal(1, HelperRun.Pages(h.File("part (1).pdf")));
            }
        }
    }

    public class XLSHelperTests
    {
        [Fact]
        public void PrintsThePageRangeOfTheActiveSheetWithCopies()
        {
            using (HelperRun h = new HelperRun())
            {
                // 100 rows lay out on 3 pages; pages 2-3 twice, collated.
                h.Run("XLSHelper", "-verb", "print", "-src", h.MakeXlsx("book.xlsx", 100), "-prn", "P2", "-copies", "2", "-prange", "2-3");

                Assert.Equal(0, h.ExitCode);
                Assert.Equal("2", h.Data()["PageCount"]);
                Assert.Equal(4, HelperRun.Pages(h.Printed("P2").Single()));
            }
        }

        [Fact]
        public void ConvertsToPdfInTheFolderGivenWithAStar()
        {
            using (HelperRun h = new HelperRun())
            {
                h.Run("XLSHelper", "-verb", "convert", "-src", h.MakeXlsx("book.xlsx", 100), "-outfmt", "pdf", "-outfile", h.File("conv/*"));

                Assert.Equal(0, h.ExitCode);
                Assert.Equal("1", h.Data()["PageCount"]);
                Assert.Equal(3, HelperRun.Pages(h.File("conv/book.pdf")));
            }
        }

        [Fact]
        public void GetInfoCountsThePagesOfEverySheetHiddenOnesToo()
        {
            using (HelperRun h = new HelperRun())
            {
                h.Run("XLSHelper", "-verb", "getinfo", "-src", h.MakeXlsx("book.xlsx", 100), "-pageorient", "1");

                Assert.Equal(0, h.ExitCode);
                Assert.Equal("4", h.Data()["PageCount"]);
            }
        }
    }

    public class MCADHelperTests
    {
        [Theory]
        [InlineData("sheet.xmcd", ".prn")]
        [InlineData("sheet.mcdx", ".xps")]
        public void PrintsEachCopyOnTheDefaultPrinter(string sFile, string sJobExt)
        {
            using (HelperRun h = new HelperRun())
            {
                File.WriteAllText(h.File(sFile), "<worksheet/>");
                // A log path with no folder is written in the working folder.
                h.Run("MCADHelper", "-log", "run.htm", "-src", h.File(sFile), "-copies", "2");

                Assert.Equal(0, h.ExitCode);
                Assert.Equal("0", h.Data()["PageCount"]);
                Assert.Equal(2, h.Printed("Default").Count(f => f.EndsWith(sJobExt)));
            }
        }

        [Fact]
        public void PrintsWhenTheLogFolderCannotBeMade()
        {
            using (HelperRun h = new HelperRun())
            {
                File.WriteAllText(h.File("sheet.xmcd"), "<worksheet/>");
                // The log's folder would lie inside a file.
                h.Run("MCADHelper", "-log", h.File("sheet.xmcd/logs/run.htm"), "-src", h.File("sheet.xmcd"));

                Assert.Equal(0, h.ExitCode);
                Assert.Single(h.Printed("Default"));
            }
        }
    }

    public class RefusedTests
    {
        [Theory]
        [InlineData("AcrobatHelper", "print", "missing.pdf", "missing.pdf' not found.")]
        [InlineData("AcrobatHelper", "shred", "doc.pdf", "Invalid action name: 'shred'")]
        [InlineData("SEHelper", "print", "missing.dft", "missing.dft' not found.")]
        [InlineData("SEHelper", "shred", "doc.pdf", "SolidEdgeLoadCMD() failed.")]
        [InlineData("XLSHelper", "print", "missing.xlsx", "missing.xlsx' not found.")]
        [InlineData("XLSHelper", "shred", "doc.pdf", "XLSHelperLoadCMD() failed.")]
        [InlineData("MCADHelper", "print", "missing.xmcd", "ProcessXMCD() failed. Exception 2 message: 'Could not find file")]
        [InlineData("MCADHelper", "print", "doc.pdf", "unsupported file extension: '.pdf'")]
        public void FailsWithExitCodeOneAndSaysWhy(string sHelper, string sVerb, string sSrc, string sWhy)
        {
            using (HelperRun h = new HelperRun())
            {
                h.MakePdf("doc.pdf", 1);
                h.Run(sHelper, "-verb", sVerb, "-src", h.File(sSrc));

                Assert.Equal(1, h.ExitCode);
                Assert.Contains(sWhy, h.Log);
                Assert.Contains("CloseHelperApp( 'FAIL!' )", h.Log);
            }
        }
    }
}
