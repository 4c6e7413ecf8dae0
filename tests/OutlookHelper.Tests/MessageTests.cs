using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using OpenMcdf;
using Xunit;

namespace OutlookHelper.Tests
{
    /// <summary>
    /// Runs OutlookHelper.exe as a process on a .msg file written here: a compound file holding a
    /// note's class, subject and body and two attachments, each property in its own stream.
    /// </summary>
    public class MessageTests : IDisposable
    {
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public MessageTests()
        {
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        private static void Property(Storage storage, string tag, byte[] value)
        {
            using (CfbStream s = storage.CreateStream("__substg1.0_" + tag))
                s.Write(value, 0, value.Length);
        }

        private static void Text(Storage storage, string tag, string value)
        {
            Property(storage, tag + "001F", Encoding.Unicode.GetBytes(value));
        }

        private string Message()
        {
            string path = Path.Combine(m_Dir, "mail.msg");
            using (RootStorage root = RootStorage.Create(path))
            {
                Text(root, "001A", "IPM.Note");
                Text(root, "0037", "Quarterly figures");
                Text(root, "1000", "Both files are attached.");
                string[] names = { "report.txt", "table.csv" };
                for (int n = 0; n < names.Length; n++)
                {
                    Storage attachment = root.CreateStorage("__attach_version1.0_#" + n.ToString("X8"));
                    Text(attachment, "3707", names[n]);
                    Property(attachment, "37010102", Encoding.ASCII.GetBytes("content of " + names[n]));
                }
            }
            return path;
        }

        private int Run(params string[] args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OutlookHelper.exe") + "\" " +
                string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false };
            using (Process p = Process.Start(psi))
            {
                Assert.True(p.WaitForExit(60000), "OutlookHelper did not end");
                return p.ExitCode;
            }
        }

        private string Log => File.ReadAllText(Path.Combine(m_Dir, "log.htm"));

        /// <summary>
        /// The lines between the data markers, trimmed.
        /// </summary>
        private string[] DataBlock()
        {
            return Log.Split('\n').Select(l => l.Trim()).SkipWhile(l => l != "<!--data-->").Skip(1).TakeWhile(l => l != "<!--/data-->").ToArray();
        }

        [Fact]
        public void UnpackWritesBodyAndAttachments()
        {
            string outFolder = Path.Combine(m_Dir, "out");

            Assert.Equal(0, Run("-log", Path.Combine(m_Dir, "log.htm"), "-verb", "unpack", "-src", Message(), "-outfolder", outFolder));

            string[] data = DataBlock();
            Assert.Equal(new[] { "PageCount=1", "FilesCount=3" }, data.Take(2));
            string body = data[2].Substring(4).Trim('"');
            Assert.Contains("Both files are attached.", File.ReadAllText(body));
            Assert.Equal("f2=\"" + Path.Combine(outFolder, "report.txt") + "\"", data[3]);
            Assert.Equal("content of table.csv", File.ReadAllText(Path.Combine(outFolder, "table.csv")));
        }

        [Fact]
        public void DownloadSavesAttachmentsUnderFreeNames()
        {
            string outFolder = Path.Combine(m_Dir, "out");
            Directory.CreateDirectory(outFolder);
            File.WriteAllText(Path.Combine(outFolder, "report.txt"), "older");

            Assert.Equal(0, Run("-log", Path.Combine(m_Dir, "log.htm"), "-verb", "download", "-src", Message(), "-outfolder", outFolder));

            Assert.Equal(new[] { "PageCount=0", "FilesCount=2",
                "f1=\"" + Path.Combine(outFolder, "report (1).txt") + "\"", "f2=\"" + Path.Combine(outFolder, "table.csv") + "\"" }, DataBlock());
            Assert.Equal("older", File.ReadAllText(Path.Combine(outFolder, "report.txt")));
            Assert.Equal("content of report.txt", File.ReadAllText(Path.Combine(outFolder, "report (1).txt")));
        }

        [Fact]
        public void MissingFileOrFolderExitsOneWithReason()
        {
            string log = Path.Combine(m_Dir, "log.htm");

            Assert.Equal(1, Run("-log", log, "-verb", "unpack", "-src", Path.Combine(m_Dir, "none.msg"), "-outfolder", m_Dir));
            Assert.Contains("message file not found", Log);
            Assert.Equal(1, Run("-log", log, "-verb", "download", "-src", Message()));
            Assert.Contains("-src and -outfolder are required", Log);
            Assert.Empty(DataBlock());
        }
    }
}
