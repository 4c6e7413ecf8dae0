// Stands in for Mathcad (automation server "Mathcad.Application"): opens a worksheet file and
// prints it; a printed worksheet is spooled as its file content (this stand-in does not lay out
// or compute worksheets).
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Runtime.InteropServices;

namespace Mathcad
{
    [ProgId("Mathcad.Application")]
    public class Application
    {
        private readonly Worksheets m_Worksheets = new Worksheets();

        public Worksheets Worksheets => m_Worksheets;

        public void Quit(int nSaveOption)
        {
            foreach (Worksheet ws in m_Worksheets.Open_.ToArray())
                ws.Close(nSaveOption);
        }
    }

    public class Worksheets
    {
        internal readonly List<Worksheet> Open_ = new List<Worksheet>();

        public Worksheet Open(string sFile)
        {
            Worksheet ws = new Worksheet(this, Path.GetFullPath(sFile), File.ReadAllBytes(sFile));
            Open_.Add(ws);
            return ws;
        }
    }

    public class Worksheet
    {
        private readonly Worksheets m_Owner;
        private readonly byte[] m_Content;

        internal Worksheet(Worksheets owner, string sFullName, byte[] content)
        {
            m_Owner = owner;
            FullName = sFullName;
            m_Content = content;
        }

        public string FullName { get; }

        /// <summary>
        /// One job on the default printer.
        /// </summary>
        public void PrintAll()
        {
            File.WriteAllBytes(PrinterOutput.NewJobFile("", FullName, ".prn"), m_Content);
        }

        public void Close(int nSaveOption)
        {
            m_Owner.Open_.Remove(this);
        }
    }
}
