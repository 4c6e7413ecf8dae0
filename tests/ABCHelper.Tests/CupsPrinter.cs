using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace ABCHelper.Tests
{
    /// <summary>
    /// A CUPS scheduler of the tests' own, in a temporary folder, reached through the socket that
    /// CUPS_SERVER names. Its default printer "PDF" has the CUPS-PDF driver and writes each job's
    /// PostScript to out.ps; the page log tells when a job is done and how many sheets it had.
    /// </summary>
    public class CupsPrinter : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "cups-" + Guid.NewGuid().ToString("N"));
        private readonly Process m_Cupsd;

        public string Socket => Path.Combine(Dir, "cups.sock");
        public string Output => Path.Combine(Dir, "out.ps");
        private string PageLog => Path.Combine(Dir, "log", "page_log");

        public CupsPrinter()
        {
            foreach (string sub in new[] { "root/ppd", "spool", "tmp", "cache", "state", "log" })
                Directory.CreateDirectory(Path.Combine(Dir, sub));
            Process.Start("chmod", "-R 777 " + Dir).WaitForExit();
            string root = Path.Combine(Dir, "root");
            File.WriteAllText(Path.Combine(root, "cupsd.conf"), "Listen " + Socket + "\nLogLevel warn\n<Location />\nOrder allow,deny\nAllow all\n</Location>\n");
            File.WriteAllText(Path.Combine(root, "cups-files.conf"), string.Join("\n",
                "ServerRoot " + root, "RequestRoot " + Dir + "/spool", "TempDir " + Dir + "/tmp", "CacheDir " + Dir + "/cache",
                "StateDir " + Dir + "/state", "ErrorLog " + Dir + "/log/error_log", "PageLog " + Dir + "/log/page_log",
                "AccessLog " + Dir + "/log/access_log", "FileDevice Yes", ""));
            File.Copy("/usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd", Path.Combine(root, "ppd", "PDF.ppd"));
            File.WriteAllText(Path.Combine(root, "printers.conf"),
                "<DefaultPrinter PDF>\nDeviceURI file://" + Output + "\nState Idle\nAccepting Yes\n</DefaultPrinter>\n");

            m_Cupsd = Process.Start(new ProcessStartInfo("cupsd", "-f -c " + root + "/cupsd.conf -s " + root + "/cups-files.conf") { UseShellExecute = false });
            for (int i = 0; i < 100 && !File.Exists(Socket); i++)
                Thread.Sleep(100);
        }

        public int JobsDone => File.Exists(PageLog) ? File.ReadAllLines(PageLog).Length : 0;

        /// <summary>
        /// Waits for the job after the first nJobsBefore to end; returns the sheets of its page-log line.
        /// </summary>
        public int WaitForJob(int nJobsBefore)
        {
            for (int i = 0; i < 300 && JobsDone <= nJobsBefore; i++)
                Thread.Sleep(100);
            string line = File.ReadAllLines(PageLog)[nJobsBefore];
            return int.Parse(line.Split(new[] { " total " }, StringSplitOptions.None)[1].Split(' ')[0]);
        }

        public void Dispose()
        {
            if (!m_Cupsd.HasExited)
                m_Cupsd.Kill();
            m_Cupsd.WaitForExit();
            Directory.Delete(Dir, true);
        }
    }
}
