using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Helpers.Tests
{
    /// <summary>
    /// Runs a helper program (built beside the tests, with its stand-ins) in a temporary folder,
    /// printing into its "out" sub-folder, and reads back its exit code and log.
    /// </summary>
    public sealed class HelperRun : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "helpers-" + Guid.NewGuid().ToString("N"));
        public int ExitCode;
        public string Log;

        public HelperRun()
        {
            Directory.CreateDirectory(Dir);
        }

        public string Out => Path.Combine(Dir, "out");

        public string File(string sName) => Path.Combine(Dir, sName);

        /// <summary>
        /// Runs "helper.exe -log &lt;log&gt; args..." ("-log" is given first unless args hold it).
        /// </summary>
        public HelperRun Run(string sHelper, params string[] args)
        {
            if (!args.Contains("-log"))
                args = new[] { "-log", File("log.htm") }.Concat(args).ToArray();
            string sExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sHelper + ".exe");
            string sArgs = string.Join(" ", args.Select(a => "\"" + a + "\""));
            bool bMono = Type.GetType("Mono.Runtime") != null;
            ProcessStartInfo psi = new ProcessStartInfo(bMono ? "mono" : sExe, bMono ? "\"" + sExe + "\" " + sArgs : sArgs)
            {
                UseShellExecute = false,
                WorkingDirectory = Dir,
            };
            psi.EnvironmentVariables["PRINTER_OUTPUT_FOLDER"] = Out;
            using (Process p = Process.Start(psi))
            {
                p.WaitForExit(60000);
                ExitCode = p.ExitCode;
            }
            string sLog = args[Array.IndexOf(args, "-log") + 1];
            Log = System.IO.File.Exists(Path.Combine(Dir, sLog)) ? System.IO.File.ReadAllText(Path.Combine(Dir, sLog)) : "";
            return this;
        }

        /// <summary>
        /// The name=value lines between &lt;!--data--&gt; and &lt;!--/data--&gt;.
        /// </summary>
        public Dictionary<string, string> Data()
        {
            Match m = Regex.Match(Log, "<!--data-->(.*)<!--/data-->", RegexOptions.Singleline);
            Assert.True(m.Success, Log);
            return m.Groups[1].Value.Split('\n').Select(l => l.Trim()).Where(l => l.Contains("="))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1).Trim('"'));
        }

        public string[] Printed(string sPrinter) => Directory.GetFiles(Path.Combine(Out, sPrinter)).OrderBy(f => f).ToArray();

        public static int Pages(string sPdf)
        {
            using (PdfDocument doc = PdfReader.Open(sPdf, PdfDocumentOpenMode.Import))
                return doc.PageCount;
        }

        public string MakePdf(string sName, int nPages)
        {
            using (PdfDocument doc = new PdfDocument())
            {
                for (int i = 0; i < nPages; i++)
                    doc.AddPage();
                doc.Save(File(sName));
            }
            return File(sName);
        }

        /// <summary>
        /// A workbook with a visible sheet "Data" of nRows rows in two columns and a hidden sheet of one cell.
        /// </summary>
        public string MakeXlsx(string sName, int nRows)
        {
            const string ns = "xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"";
            const string rel = "xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"";
            StringBuilder rows = new StringBuilder();
            for (int r = 1; r <= nRows; r++)
                rows.Append($"<row r=\"{r}\"><c r=\"A{r}\" t=\"inlineStr\"><is><t>Item {r}</t></is></c><c r=\"B{r}\"><v>{r * 10}</v></c></row>");
            var parts = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/></Types>",
                ["_rels/.rels"] = $"<Relationships {rel}><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                ["xl/workbook.xml"] = $"<workbook {ns} xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Data\" sheetId=\"1\" r:id=\"rId1\"/><sheet name=\"Notes\" sheetId=\"2\" state=\"hidden\" r:id=\"rId2\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = $"<Relationships {rel}><Relationship Id=\"rId1\" Type=\"w\" Target=\"worksheets/sheet1.xml\"/><Relationship Id=\"rId2\" Type=\"w\" Target=\"worksheets/sheet2.xml\"/></Relationships>",
                ["xl/worksheets/sheet1.xml"] = $"<worksheet {ns}><sheetData>{rows}</sheetData></worksheet>",
                ["xl/worksheets/sheet2.xml"] = $"<worksheet {ns}><sheetData><row r=\"1\"><c r=\"A1\" t=\"inlineStr\"><is><t>note</t></is></c></row></sheetData></worksheet>",
            };
            using (ZipArchive zip = ZipFile.Open(File(sName), ZipArchiveMode.Create))
                foreach (var part in parts)
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                        w.Write(part.Value);
            return File(sName);
        }

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
