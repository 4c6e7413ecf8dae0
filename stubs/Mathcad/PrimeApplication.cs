// Stands in for Mathcad Prime (automation server "MathcadPrime.Application"): opens a worksheet
// file and saves it as a one-page XPS document (the page is blank: this stand-in does not lay out
// or compute worksheets).
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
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
            return new Document(Path.GetFullPath(sFile));
        }

        public void Quit(int nSaveOption)
        {
        }
    }

    public class Document
    {
        internal Document(string sFullName)
        {
            FullName = sFullName;
        }

        public string FullName { get; }

        /// <summary>
        /// Only XPS output (by the file's extension).
        /// </summary>
        public void SaveAs(string sFile)
        {
            if (!string.Equals(Path.GetExtension(sFile), ".xps", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("SaveAs('" + sFile + "'): only .xps is written.");

            using (ZipArchive zip = ZipFile.Open(sFile, ZipArchiveMode.Create))
            {
                Add(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                    + "<Default Extension=\"fdseq\" ContentType=\"application/vnd.ms-package.xps-fixeddocumentsequence+xml\"/>"
                    + "<Default Extension=\"fdoc\" ContentType=\"application/vnd.ms-package.xps-fixeddocument+xml\"/>"
                    + "<Default Extension=\"fpage\" ContentType=\"application/vnd.ms-package.xps-fixedpage+xml\"/></Types>");
                Add(zip, "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"R0\" Type=\"http://schemas.microsoft.com/xps/2005/06/fixedrepresentation\" Target=\"/FixedDocSeq.fdseq\"/></Relationships>");
                Add(zip, "FixedDocSeq.fdseq", "<FixedDocumentSequence xmlns=\"http://schemas.microsoft.com/xps/2005/06\"><DocumentReference Source=\"/Documents/1/FixedDoc.fdoc\"/></FixedDocumentSequence>");
                Add(zip, "Documents/1/FixedDoc.fdoc", "<FixedDocument xmlns=\"http://schemas.microsoft.com/xps/2005/06\"><PageContent Source=\"/Documents/1/Pages/1.fpage\"/></FixedDocument>");
                Add(zip, "Documents/1/Pages/1.fpage", "<FixedPage xmlns=\"http://schemas.microsoft.com/xps/2005/06\" Width=\"816\" Height=\"1056\" xml:lang=\"en-US\"/>");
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
