// Stands in for Solid Edge (automation server "SolidEdge.Application"): opens a document file,
// saves it under another name and prints it. This stand-in does not read or draw the document:
// SaveAs writes its content to the new file and a printed copy is spooled as that content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Runtime.InteropServices;

namespace SolidEdge
{
    [ProgId("SolidEdge.Application")]
    public class Application
    {
        private readonly Documents m_Documents = new Documents();

        public bool DisplayAlerts { get; set; } = true;

        public Documents Documents => m_Documents;

        public void Activate()
        {
        }

        public void Quit()
        {
            m_Documents.Open_.Clear();
        }
    }

    public class Documents
    {
        internal readonly List<Document> Open_ = new List<Document>();

        public int Count => Open_.Count;

        public Document Open(string Filename, string AltPath = "", string AltName = "", bool FullPathName = true, int DocType = 0, bool ReadOnly = false)
        {
            if (string.IsNullOrEmpty(Filename) || !File.Exists(Filename))
                throw new FileNotFoundException("Document '" + Filename + "' not found.", Filename);
            Document doc = new Document(this, Path.GetFullPath(Filename), File.ReadAllBytes(Filename));
            Open_.Add(doc);
            return doc;
        }
    }

    public class Document
    {
        private readonly Documents m_Owner;
        private readonly byte[] m_Content;

        internal Document(Documents owner, string sFullName, byte[] content)
        {
            m_Owner = owner;
            FullName = sFullName;
            m_Content = content;
        }

        public string FullName { get; }

        public void SaveAs(string NewName)
        {
            File.WriteAllBytes(NewName, m_Content);
        }

        /// <summary>
        /// One job file per copy on the named printer ("" for the default one).
        /// </summary>
        public void PrintOut(string Printer = "", int NumCopies = 1, object Orientation = null, bool ColorAsBlack = false, bool Collate = true)
        {
            for (int n = 0; n < NumCopies; n++)
                File.WriteAllBytes(PrinterOutput.NewJobFile(Printer, FullName, ".prn"), m_Content);
        }

        public void Close(bool SaveChanges = false)
        {
            m_Owner.Open_.Remove(this);
        }
    }
}
