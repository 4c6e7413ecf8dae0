/*
 * Reads the helper's command line and prints one worksheet file, choosing the automation server by
 * the file's extension. For .mcdx the document is opened and saved as XPS in the helper folder;
 * the XPS is sent to the default print queue once per copy and then deleted. For .xmcd the
 * document is opened through the Worksheets collection and printed directly once per copy. Both
 * paths use late-bound COM calls, release their COM references explicitly, and log and return
 * false on failure.
 */
using System;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Printing;
using System.Runtime.InteropServices;
using System.Xml.Serialization;



namespace MCADHelper
{
    class CMCADProcessor: CCommon
    {
        const string m_sHelperID = "MCADHelper";
        public string m_sSrcFile;
        public int m_nCopiesToPrint;

        public CMCADProcessor() : base(m_sHelperID)
        {
            m_sSrcFile = null;
            m_nCopiesToPrint = 0;
        }

        /// <summary>
        /// Logging is configured first so that the following messages reach the log. This method
        /// always returns true, but a non-numeric -copies value makes Convert.ToInt32 throw out of
        /// it.
        /// </summary>
        public bool MCADHelperLoadCMD()
        {
            CCmdLineParser pCmdLine = new CCmdLineParser(Environment.GetCommandLineArgs());

            // Start Logging
            SetLogFilePath(pCmdLine.GetFeatureValue("-log", "no"));

            SpannedMsgToLog("MCADHelperLoadCMD() begins");

            SpannedMsgToLog("MCADHelperLoadCMD() command line: " + pCmdLine.GetCommandLine());
            SpannedMsgToLog("MCADHelperLoadCMD() parsed features list: " + pCmdLine.GetFeaturesList());

            m_sSrcFile = pCmdLine.GetFeatureValue("-src", "");

            m_nCopiesToPrint = pCmdLine.GetIntegerFeatureValue("-copies", 1);

            SpannedMsgToLog("MCADHelperLoadCMD() succeed.");
            return true;
        }

        public bool ProcessMCADFile()
        {
            bool rc;
            string sExt;

            // Lowercasing makes '.MCDX' match the same case as '.mcdx'.
            sExt = GetFileExt(ref m_sSrcFile).ToLower();

            switch (sExt)
            {
                case ".mcdx":
                    rc = ProcessMCDX();
                    break;
                case ".xmcd":
                    rc = ProcessXMCD();
                    break;
                default:
                    this.ErrorMsgToLog("ProcessMCADFile() failed: unsupported file extension: '" + sExt + "'");
                    rc = false;
                    break;
            }
            return rc;
        }

        /// <summary>
        /// Its only caller here is PrintXPS, which passes an empty name, so the default print queue
        /// is used.
        /// </summary>
        public PrintQueue GetPrintQueueObject(string sPrinter)
        {
            PrintQueue printQueue; // Define printQueue as a variable of type PrintQueue.

            if (sPrinter.Length == 0)  // Try to get default printer
            {
                new LocalPrintServer();

                // Get the default print queue
                printQueue = LocalPrintServer.GetDefaultPrintQueue();
            }
            else
            {
                string sHost = null;
                string sName = "";

                int nPos;

                // For '\\srv\queue' the last backslash is at index 5, so sHost becomes 'queue' and
                // sName becomes '\\srv', and the queue is looked up on that server. A name with no
                // backslash, or with one only at index 0, is looked up on the local server.
                nPos = sPrinter.LastIndexOf("\\");

                if (nPos > 0)
                {
                    sHost = sPrinter.Substring(nPos);
                    sName = sPrinter.Substring(0, sPrinter.Length-sHost.Length);

                    sHost = sHost.Trim("\\".ToCharArray());
                    sName = sName.TrimEnd("\\".ToCharArray());
                }

                // Try to get specific printer
                if (sName.Length == 0)
                {
                    LocalPrintServer printServer = new LocalPrintServer();
                    printQueue = printServer.GetPrintQueue(sPrinter);

                }
                else
                {
                    PrintServer printServer = new PrintServer(sName);
                    printQueue = printServer.GetPrintQueue(sHost);
                }
            }
            return printQueue;
        }

        public bool PrintXPS(string sFile)
        {
            var printQueue = GetPrintQueueObject("");
            if (printQueue == null)
            {
                this.ErrorMsgToLog("PrintXPS() failed");
                return false;
            }

            int nPos;
            bool rc;

            rc = false;
            // Adds one job per copy, so 2 copies add two jobs. Zero or fewer copies add none and
            // the result stays false, and a null job stops the loop with false.
            for (nPos = m_nCopiesToPrint; nPos > 0; --nPos)
            {
                // Uses the GetFileNameExt result as the job name and does not use fast copy.
                if (printQueue.AddJob(GetFileNameExt(ref sFile), sFile, false) == null)
                {
                    rc = false;
                    break;
                }
                rc = true;
            }

            printQueue.Dispose();

            return rc;
        }

        public bool ProcessMCDX()
        {
            bool rc;
            object oMathCad = null;
            
            rc = false;

            try
            {
                oMathCad = Interaction.CreateObject("MathcadPrime.Application");

                object doc;
                try
                {
                    doc = NewLateBinding.LateGet(oMathCad, null, "Open", new object[1] { m_sSrcFile }, null, null, null);
                }
                catch
                {
                    // The application started above is quit before the failure is logged.
                    NewLateBinding.LateCall(oMathCad, null, "Quit", new Object[] { 2 }, null, null, null, true);
                    throw;
                }
                string sXPS;

                // The XPS file is named after the source file and placed in the helper folder.
                sXPS = CombinePath(GetHelperFolderPath(), GetFileName(ref m_sSrcFile) + ".xps");

                if(doc != null)
                {
                    NewLateBinding.LateCall(doc, null, "SaveAs", new Object[] { sXPS }, null, null, null, true);

                    rc = true;
                }

                NewLateBinding.LateCall(oMathCad, null, "Quit", new Object[] { 2 }, null, null, null, true);

                if (Marshal.IsComObject(doc)) Marshal.ReleaseComObject(doc);
                if (Marshal.IsComObject(oMathCad)) Marshal.ReleaseComObject(oMathCad);

                // The final result is whatever PrintXPS returns, and the temporary XPS file is
                // then deleted.
                rc = PrintXPS(sXPS);
                RemoveFile(ref sXPS);
            }
            catch (Exception e)
            {
                this.ErrorMsgToLog("ProcessMCDX() failed. Exception message: '" + e.Message + "'");
            }
            return rc;
        }

        public bool ProcessXMCD()
        {
            bool rc;
            object oDoc=null;
            object oMathCad = null;

            rc = false;

            // A failure to create the server or get the collection returns at once, before the
            // cleanup stage below.
            try
            {
                oMathCad = Interaction.CreateObject("Mathcad.Application");
                oDoc = NewLateBinding.LateGet(oMathCad, null, "Worksheets", null, null, null, null);
            }
            catch (Exception e)
            {
                this.ErrorMsgToLog("ProcessXMCD() failed. Exception 1 message: '" + e.Message + "'");
                return false;
            }

            try
            {
                object doc = NewLateBinding.LateGet(oDoc, null, "Open", new object[] { m_sSrcFile }, null, null, null);

                // Copies are printed by repeated PrintAll calls. With 0 copies nothing is printed,
                // yet the result is still true.
                for (int i = 1; i <= m_nCopiesToPrint; i++)
                {
                    NewLateBinding.LateCall(doc, null, "PrintAll", null, null, null, null, true);
                }

                // The document is closed before the collection and the server are released below.
                NewLateBinding.LateCall(doc, null, "Close", new Object[] { 2 }, null, null, null, true);
                if (Marshal.IsComObject(doc)) Marshal.ReleaseComObject(doc);
                rc = true;
            }
            catch (Exception e)
            {
                this.ErrorMsgToLog("ProcessXMCD() failed. Exception 2 message: '" + e.Message + "'");
            }

            // Cleanup runs whether or not opening and printing succeeded. A failure here is logged
            // but does not change the result.
            try
            {
                if (Marshal.IsComObject(oDoc)) Marshal.ReleaseComObject(oDoc);

                NewLateBinding.LateCall(oMathCad, null, "Quit", new Object[] { 2 }, null, null, null, true);
                if (Marshal.IsComObject(oMathCad)) Marshal.ReleaseComObject(oMathCad);
            }
            catch (Exception e)
            {
                this.ErrorMsgToLog("ProcessXMCD() failed. Exception 3 message: '" + e.Message + "'");
            }
            return rc;
        }
    }
}
