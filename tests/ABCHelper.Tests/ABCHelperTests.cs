using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using LabelService;
using WebAlvetor.ABCpdf12;
using WebAlvetor.Tests;
using Xunit;

namespace ABCHelper.Tests
{
    /// <summary>
    /// Runs ABCHelper.exe as a process on files made here, printing to the tests' own CUPS printer.
    /// </summary>
    public class ABCHelperTests : IClassFixture<CupsPrinter>, IDisposable
    {
        private readonly CupsPrinter m_Cups;
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        public ABCHelperTests(CupsPrinter cups)
        {
            m_Cups = cups;
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        private string LogPath => Path.Combine(m_Dir, "log.htm");
        private string Log => File.Exists(LogPath) ? File.ReadAllText(LogPath) : "";

        private int RunExe(string exe, params string[] args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" -log \"" + LogPath + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false
            };
            psi.EnvironmentVariables["CUPS_SERVER"] = m_Cups.Socket;
            psi.EnvironmentVariables["MONO_PATH"] = Bin;
            using (Process p = Process.Start(psi))
            {
                Assert.True(p.WaitForExit(120000), "ABCHelper did not end");
                return p.ExitCode;
            }
        }

        private int Run(params string[] args) => RunExe(Path.Combine(Bin, "ABCHelper.exe"), args);

        private int PageCount => int.Parse(Regex.Match(Log, @"<!--data-->\s*PageCount=(\d+)\s*<!--/data-->").Groups[1].Value);

        /// <summary>
        /// The page stamps of the printed PostScript, in print order.
        /// </summary>
        private string[] PrintedStamps()
        {
            string ps = File.ReadAllText(m_Cups.Output, Encoding.GetEncoding(28591));
            return Regex.Matches(ps, @"^\[(.*)\]TJ$", RegexOptions.Multiline).Cast<Match>()
                .Select(m => string.Concat(Regex.Matches(m.Groups[1].Value, @"\(([^)]*)\)").Cast<Match>().Select(c => c.Groups[1].Value)))
                .ToArray();
        }

        private string Pdf(string name, int pages, string password = null)
        {
            string path = Path.Combine(m_Dir, name);
            using (Doc doc = new Doc())
            {
                for (int n = 1; n <= pages; n++)
                {
                    doc.Page = doc.AddPage();
                    doc.AddText("Page text " + n);
                }
                if (password != null)
                {
                    doc.Encryption.Type = 2;
                    doc.Encryption.Password = password;
                }
                doc.Save(path);
            }
            return path;
        }

        private string Source(string type)
        {
            switch (type)
            {
                case "pdf":
                    return Pdf("doc.pdf", 3);
                case "tif":
                    string tif = Path.Combine(m_Dir, "scan.tif");
                    File.WriteAllBytes(tif, GrayTiff.White(300, 200, 100, 3));
                    return tif;
                case "html":
                    string html = Path.Combine(m_Dir, "page.html");
                    File.WriteAllText(html, "<html><body><p>One</p><p style=\"page-break-before:always\">Two</p><p style=\"page-break-before:always\">Three</p></body></html>");
                    return html;
                default:
                    string txt = Path.Combine(m_Dir, "notes.txt");
                    File.WriteAllText(txt, "First line\r\nSecond line with <tags> & 'quotes'\r\n");
                    return txt;
            }
        }

        [Theory]
        [InlineData("pdf", 3, false)]
        [InlineData("tif", 3, false)]
        [InlineData("html", 3, false)]
        [InlineData("txt", 1, false)]
        [InlineData("pdf", 3, true)]
        public void PrintsEachPageWithCopiesAndPageNumbers(string type, int pages, bool prerender)
        {
            string src = Source(type);
            int jobs = m_Cups.JobsDone;

            Assert.Equal(0, Run("-verb", "print", "-src", src, "-prn", "PDF", "-copies", "2", "-prnasimg", "72",
                "-pnum", "Page %PAGENO% of %PAGESQTY%", "-prerender", prerender ? "1" : "0"));

            Assert.Equal(2 * pages, PageCount);
            Assert.Equal(2 * pages, m_Cups.WaitForJob(jobs));
            string ps = File.ReadAllText(m_Cups.Output);
            Assert.Equal(2 * pages, Regex.Matches(ps, "^%%Page: ", RegexOptions.Multiline).Count);
            // The pages rendered before printing (CGDIPrint) carry no stamp.
            IEnumerable<string> one = Enumerable.Range(1, pages).Select(n => "Page " + n + " of " + pages);
            Assert.Equal(prerender ? new string[0] : one.Concat(one).ToArray(), PrintedStamps());
        }

        [Fact]
        public void PasswordPdfOpensOnlyWithItsPassword()
        {
            string src = Pdf("locked.pdf", 2, "secret");

            Assert.Equal(1, Run("-verb", "getinfo", "-src", src));
            Assert.Contains("the password is incorrect", Log);

            File.Delete(LogPath);
            Assert.Equal(0, Run("-verb", "getinfo", "-src", src, "-spwd", "secret"));
            Assert.Equal(2, PageCount);
            Assert.DoesNotContain("secret", Log);
        }

        [Fact]
        public void FileWithoutExtensionOnALongPathIsRead()
        {
            // A path this long is read from a copy in the helper folder, whose name has a dot.
            string dir = Path.Combine(m_Dir, new string('a', 120), new string('b', 120));
            Directory.CreateDirectory(dir);
            string src = Path.Combine(dir, "scan");
            File.Move(Pdf("doc.pdf", 2), src);

            Assert.Equal(0, Run("-verb", "getinfo", "-src", src));
            Assert.Equal(2, PageCount);
        }

        [Fact]
        public void ZplLabelsAreReadThroughTheLabelService()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string exe = Path.Combine(m_Dir, "ABCHelper.exe");
            File.Copy(Path.Combine(Bin, "ABCHelper.exe"), exe);
            File.WriteAllText(exe + ".config", "<configuration><appSettings><add key=\"LabelServiceUrl\" value=\"http://127.0.0.1:" + port + "/v1/printers/\" /></appSettings></configuration>");
            string zpl = Path.Combine(m_Dir, "labels.zpl");
            File.WriteAllText(zpl, "^XA^FO50,50^FDParcel 1^FS^XZ\r\n^XA^FO50,50^FDParcel 2^FS^XZ\r\n^XA^FO50,50^FDParcel 3^FS^XZ\r\n");

            using (LabelServer server = new LabelServer("http://127.0.0.1:" + port + "/"))
            {
                server.Start();
                Assert.Equal(0, RunExe(exe, "-verb", "getinfo", "-src", zpl, "-zplwidth", "50", "-zplheight", "25"));
            }
            Assert.Equal(3, PageCount);
        }

        [Theory]
        [InlineData("-verb", "convert", "ABCHelperLoadCMD() failed: invalid action")]
        [InlineData("-src", "missing.pdf", "unable to open file")]
        [InlineData("-prn", "NoSuchPrinter", "printer 'NoSuchPrinter' not found")]
        public void RefusedRunsEndWithOneAndSayWhy(string name, string value, string reason)
        {
            var args = new Dictionary<string, string> { { "-verb", "print" }, { "-src", Pdf("doc.pdf", 1) }, { "-prn", "PDF" } };
            args[name] = value == "missing.pdf" ? Path.Combine(m_Dir, value) : value;

            Assert.Equal(1, Run(args.SelectMany(a => new[] { a.Key, a.Value }).ToArray()));
            Assert.Contains(reason, Log);
            Assert.DoesNotContain("<!--data-->", Log);
        }
    }
}
