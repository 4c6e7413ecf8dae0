// Stands in for Mathcad Prime (automation server "MathcadPrime.Application"): opens a worksheet
// file and saves it as an XPS document whose pages hold the worksheet's text, 60 lines a page,
// set in one TrueType font of this machine that the package carries. This stand-in does not lay
// out or compute worksheets: it takes the worksheet file as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace MathcadPrime
{
    [ProgId("MathcadPrime.Application")]
    public class Application
    {
        public Document Open(string sFile)
        {
            if (!File.Exists(sFile))
                throw new FileNotFoundException("Worksheet '" + sFile + "' not found.", sFile);
            return new Document(Path.GetFullPath(sFile), File.ReadAllText(sFile));
        }

        public void Quit(int nSaveOption)
        {
        }
    }

    public class Document
    {
        private readonly string m_sText;

        internal Document(string sFullName, string sText)
        {
            FullName = sFullName;
            m_sText = sText;
        }

        public string FullName { get; }

        /// <summary>
        /// Only XPS output (by the file's extension).
        /// </summary>
        public void SaveAs(string sFile)
        {
            if (!string.Equals(Path.GetExtension(sFile), ".xps", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("SaveAs('" + sFile + "'): only .xps is written.");

            // The text lines, long ones cut into lines of 90 characters.
            List<string> lines = new List<string>();
            foreach (string sLine in m_sText.Replace("\r\n", "\n").Split('\n'))
                for (int i = 0; i == 0 || i < sLine.Length; i += 90)
                    lines.Add(new string(sLine.Substring(i, Math.Min(90, sLine.Length - i)).Select(c => char.IsControl(c) ? ' ' : c).ToArray()));
            string sFont = PrinterOutput.FontFile();

            using (ZipArchive zip = ZipFile.Open(sFile, ZipArchiveMode.Create))
            {
                Add(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                    + "<Default Extension=\"ttf\" ContentType=\"application/vnd.ms-opentype\"/>"
                    + "<Default Extension=\"fdseq\" ContentType=\"application/vnd.ms-package.xps-fixeddocumentsequence+xml\"/>"
                    + "<Default Extension=\"fdoc\" ContentType=\"application/vnd.ms-package.xps-fixeddocument+xml\"/>"
                    + "<Default Extension=\"fpage\" ContentType=\"application/vnd.ms-package.xps-fixedpage+xml\"/></Types>");
                Add(zip, "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"R0\" Type=\"http://schemas.microsoft.com/xps/2005/06/fixedrepresentation\" Target=\"/FixedDocSeq.fdseq\"/></Relationships>");
                Add(zip, "FixedDocSeq.fdseq", "<FixedDocumentSequence xmlns=\"http://schemas.microsoft.com/xps/2005/06\"><DocumentReference Source=\"/Documents/1/FixedDoc.fdoc\"/></FixedDocumentSequence>");
                int nPages = Math.Max(1, (lines.Count + 59) / 60);
                Add(zip, "Documents/1/FixedDoc.fdoc", "<FixedDocument xmlns=\"http://schemas.microsoft.com/xps/2005/06\">"
                    + string.Concat(Enumerable.Range(1, nPages).Select(p => "<PageContent Source=\"/Documents/1/Pages/" + p + ".fpage\"/>")) + "</FixedDocument>");
                for (int p = 1; p <= nPages; p++)
                {
                    StringBuilder page = new StringBuilder("<FixedPage xmlns=\"http://schemas.microsoft.com/xps/2005/06\" Width=\"816\" Height=\"1056\" xml:lang=\"en-US\">");
                    for (int i = (p - 1) * 60; i < Math.Min(p * 60, lines.Count); i++)
                        if (lines[i].Trim().Length > 0)
                            page.Append("<Glyphs Fill=\"#FF000000\" FontUri=\"/Resources/Font.ttf\" FontRenderingEmSize=\"12\" OriginX=\"48\" OriginY=\"" + (60 + (i % 60) * 16)
                                + "\" UnicodeString=\"" + (lines[i].StartsWith("{") ? "{}" : "") + SecurityElement.Escape(lines[i]) + "\"/>");
                    Add(zip, "Documents/1/Pages/" + p + ".fpage", page + "</FixedPage>");
                    Add(zip, "Documents/1/Pages/_rels/" + p + ".fpage.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                        + "<Relationship Id=\"R0\" Type=\"http://schemas.microsoft.com/xps/2005/06/required-resource\" Target=\"/Resources/Font.ttf\"/></Relationships>");
                }
                zip.CreateEntryFromFile(sFont, "Resources/Font.ttf");
            }
        }

        private static void Add(ZipArchive zip, string sName, string sXml)
        {
            using (Stream s = zip.CreateEntry(sName).Open())
            {
                byte[] b = Encoding.UTF8.GetBytes(sXml);
                s.Write(b, 0, b.Length);
            }
        }
    }
}
