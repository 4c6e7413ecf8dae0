/*
 * Drives a Solid Edge print or convert job from the command line. SolidEdgeLoadCMD must run first:
 * it sets the log path, fills the public settings fields from switches, and accepts only the
 * print, get-info or convert verbs. ProcessSolidEdgeFile then attaches to a running Solid Edge or
 * starts one through late-bound COM calls. It opens the document, dispatches on the verb, closes
 * the document, and quits Solid Edge only if it started it. ConvertSEFile saves a copy into the
 * helper folder and then copies it to the requested output path. Main runs these steps in order
 * and hands the result to CloseHelperApp.
 */
using System;

using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace SEHelper
{
    public partial class CSolidEdgeProcessor : CCommon
    {
        
        /// <summary>
        /// Passed to the base constructor as this helper's identifier.
        /// </summary>
        private const string m_sHelperID = "SEHelper";

        
		public string m_sPrinterName;
        
		public int m_nCopiesToPrint;
        
		/// <summary>
		/// Typed as object but assigned a boolean, from the constructor and from the -collate
		/// switch.
		/// </summary>
		public object m_bCollatePrintedCopies;
        
		public EPageOrientation m_nPageOrientation;
        
		public bool m_bColorAsBlack;
        
		public string m_sOutputFilePath;
        
		public bool m_bOwervriteExistingFile;
        
		public string m_sDocFile;
        
		/// <summary>
		/// These defaults stand until SolidEdgeLoadCMD runs. It reuses the orientation,
		/// black-and-white and overwrite values as fallbacks, but supplies its own fallbacks for
		/// the other switches.
		/// </summary>
		public CSolidEdgeProcessor() : base(m_sHelperID)
		{
            m_sPrinterName = null;
            m_nCopiesToPrint = 0;
            m_bCollatePrintedCopies = true;
            m_nPageOrientation = EPageOrientation.PrinterDefault;
            m_bColorAsBlack = false;
            m_sOutputFilePath = null;
            m_bOwervriteExistingFile = false;
            m_sDocFile = null;

		}
        
		public bool SolidEdgeLoadCMD()
		{
            bool SolidEdgeLoadCMD = default;
            CCmdLineParser oCmdParser;
            oCmdParser = new CCmdLineParser(Environment.GetCommandLineArgs());
            // The log path is set before anything else so the messages below reach the file.
            // Without -log the value "no" disables logging.
            SetLogFilePath(oCmdParser.GetFeatureValue("-log", "no"));

            SpannedMsgToLog("SolidEdgeLoadCMD() begins");
            SpannedMsgToLog("SolidEdgeLoadCMD() command line: " + oCmdParser.GetCommandLine());
            SpannedMsgToLog("SolidEdgeLoadCMD() parsed features list: " + oCmdParser.GetFeaturesList());

            m_sHelperAction = oCmdParser.GetFeatureValue("-verb", "");
            m_sDocFile = oCmdParser.GetFeatureValue("-src", "");
            m_sPrinterName = oCmdParser.GetFeatureValue("-prn", "");
            m_nCopiesToPrint = oCmdParser.GetIntegerFeatureValue("-copies", 1);
            m_bCollatePrintedCopies = oCmdParser.GetBooleanFeatureValue("-collate", true);
            // The integer switch is cast to the enum as is, and the current field value is the
            // fallback.
            m_nPageOrientation =  (EPageOrientation) oCmdParser.GetIntegerFeatureValue("-pageorient", (int) m_nPageOrientation);
            m_bColorAsBlack = oCmdParser.GetBooleanFeatureValue("-bw", m_bColorAsBlack);
            m_sOutputFilePath = oCmdParser.GetFeatureValue("-outfile", "");
            m_bOwervriteExistingFile = oCmdParser.GetBooleanFeatureValue("-overwrite", m_bOwervriteExistingFile);
            // Only the three listed verbs set the result to true. Any other verb, including an
            // empty one, leaves it false and logs a failure.
            switch (m_sHelperAction)
            {
                case m_sPRINT:
                case m_sGETINFO:
                case m_sCONVERT:
                    {
                        SolidEdgeLoadCMD = true;
                        break;
                    }
            }
            if (SolidEdgeLoadCMD)
            {
                SpannedMsgToLog("SolidEdgeLoadCMD() succeed.");
            }
            else
            {
                ErrorMsgToLog("SolidEdgeLoadCMD() failed.");
            }

            return SolidEdgeLoadCMD;
		}
        
		public bool ProcessSolidEdgeFile()
		{
            bool ProcessSolidEdgeFile = default;
            // Records whether Solid Edge was started here, so that only an instance this method
            // created is quit afterwards.
            bool nNewInst = false;
            object seApp = null;
            object seDoc = null;

            SpannedMsgToLog("ProcessSolidEdgeFile(): Attempt to process document file '" + m_sDocFile + "'.");

            try
            {
                // GetActiveObject attaches to an already running Solid Edge. If that throws,
                // CreateObject starts a new instance, and if that fails too the method logs and
                // returns false.
                seApp = Marshal.GetActiveObject("SolidEdge.Application");
            }
            catch (Exception ex)
            {

                try
                {
                    seApp = Interaction.CreateObject("SolidEdge.Application");
                    nNewInst = true;
                }
                catch (Exception ex2)
                {

                    ErrorMsgToLog("ProcessSolidEdgeFile(): 'SolidEdge.Application' instance creation failed! Exception message: '" + ex2.Message + "'.");
                    ProcessSolidEdgeFile = false;
                    return ProcessSolidEdgeFile;
                }
            }
            try
            {
                // Activate and DisplayAlerts are set before opening. A failure here is only
                // logged, and processing continues.
                NewLateBinding.LateCall(seApp, null, "Activate", new object[] { }, null, null, null, true);
                NewLateBinding.LateSet(seApp, null, "DisplayAlerts", new object[] { false }, null, null);
            }
            catch (Exception ex)
            {
                ErrorMsgToLog("ProcessSolidEdgeFile(): Uncble to change SE preferences! Exception message: '" + ex.Message + "'.");
            }
            string sFile = default;
            sFile = GetProcessableDocumentFile(ref m_sDocFile);

            string sLinkToTmp = "";
            string sLinkToFileName = "";
            bool bFullPathDocName = true;
            int nDocType = 0;
            bool bReadOnly = true;

            try
            {

                // Calls Documents.Open with six positional arguments in the order of the locals
                // above. The copy-back array marks all six as eligible to receive values written
                // back by the call.
                seDoc = NewLateBinding.LateGet(NewLateBinding.LateGet(seApp, null, "Documents", new object[] { }, null, null, null), null, "Open", new object[] { sFile, sLinkToTmp, sLinkToFileName, bFullPathDocName, nDocType, bReadOnly }, null, null, new bool[] { true, true, true, true, true, true });
            }
            catch (Exception ex)
            {

                ErrorMsgToLog("ProcessSolidEdgeFile(): Unable to open file '" + sFile + "'. Exception message: '" + ex.Message + "'.");
                // On an open failure, Solid Edge is quit only if this run started it, and the
                // method returns false.
                if (nNewInst)
                {
                    QuitSE(ref seApp);
                }
                ProcessSolidEdgeFile = false;
                return ProcessSolidEdgeFile;
            }
            bool bRes = false;
            // Only print and convert have branches here. Any other verb, m_sGETINFO included, is
            // logged as invalid and leaves the result false.
            switch (m_sHelperAction)
            {
                case m_sPRINT:
                    {
                        bRes = PrintSEFile(seDoc);
                        break;
                    }
                case m_sCONVERT:
                    {
                        bRes = ConvertSEFile(seDoc);
                        break;
                    }

                default:
                    {
                        ErrorMsgToLog("ProcessSolidEdgeFile() error: Invalid action name: '" + m_sHelperAction + "'!");
                        break;
                    }
            }
            try
            {
                // The document is closed whether or not the action succeeded, and errors from
                // Close are ignored.
                NewLateBinding.LateCall(seDoc, null, "Close", new object[] { false }, null, null, null, true);
            }
            catch (Exception ex)
            {

            }
            
            
            if (nNewInst)
            {
                QuitSE(ref seApp);
            }

            ProcessSolidEdgeFile = bRes;
         
            return ProcessSolidEdgeFile;
		}
        
		/// <summary>
		/// Errors from Quit are ignored. The caller's reference is cleared through ref in every
		/// case.
		/// </summary>
		public void QuitSE(ref object se)
		{
            try
            {
                NewLateBinding.LateCall(se, null, "Quit", new object[] { }, null, null, null, true);
            }
            catch (Exception ex)
            {

            }
            se = null;
		}
        
		public bool ConvertSEFile(object _objDoc)
		{
            bool ConvertSEFile = default;
            string sDestFile;
            sDestFile = m_sOutputFilePath;
            // Without overwrite, the destination path is first passed through
            // CreateUnicueFileName.
            if (m_bOwervriteExistingFile == false)
            {
                sDestFile = CreateUnicueFileName(ref sDestFile, true);
            }
            string sFile, sFilePath;
            // The export goes into the helper folder under the destination's file name and
            // extension, and is only copied to sDestFile later.
            sFilePath = CombinePath(GetHelperFolderPath(), GetFileNameExt(ref sDestFile));

            sFile = CreateUnicueFileName(ref sFilePath, true);
            try
            {
                object[] saveArgs = new object[] { sFile };
                bool[] saveCopyBack = new bool[] { true };
                // If the copy-back flag is set after the call, sFile takes the value SaveAs wrote
                // back to its argument.
                NewLateBinding.LateCall(_objDoc, null, "SaveAs", saveArgs, null, null, saveCopyBack, true);
                if (saveCopyBack[0])
                {
                    sFile = Conversions.ToString(saveArgs[0]);
                }
                ConvertSEFile = true;
            }
            catch (Exception ex)
            {

                // After an exception the result keeps its default of false, so the export-failed
                // branch below runs.
                ErrorMsgToLog("  ConvertSEFile(): Document SaveAs() attempt failed!'");
            }
            if (ConvertSEFile)
            {
                SpannedMsgToLog("  ConvertSEFile(): Document is exported to '" + sFile + "' (" + GetFileLength(ref sFile).ToString() + " bytes).");
                // The overall result is that of copying the exported file to the destination path.
                ConvertSEFile = CopyFile(ref sFile, ref sDestFile);
            }
            else
            {
                ErrorMsgToLog("  ConvertSEFile(): Document export attempt failed!'");
            }
            return ConvertSEFile;
		}
    }

    static class Module1
	{
        
		/// <summary>
		/// The single-threaded apartment is set for the COM automation calls made on this thread.
		/// </summary>
		[STAThread()]
        public static void Main()
		{
            CSolidEdgeProcessor seHelper;
            seHelper = new CSolidEdgeProcessor();
            if (seHelper.SolidEdgeLoadCMD() == true)
            {
                // The processing result is passed to CloseHelperApp only when the command line was
                // accepted. The call with false below follows in either case.
                seHelper.CloseHelperApp(seHelper.ProcessSolidEdgeFile());
            }
            seHelper.CloseHelperApp(false);
		}
	}
}
