/*
 * Command-line helper that prints one Inventor file: Main has LoadCMD parse seven arguments into
 * static fields, attaches to or starts Inventor, opens the file silently and sends it to the
 * printer. It exits with code 0 once a print is submitted and 1 otherwise. Drawings use the
 * drawing print manager with best-fit scaling, and other documents use the general one.
 */
using Inventor;
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Threading;

namespace InventorHelper {
    [StandardModuleAttribute()]
    sealed internal class Module1 {
        #region 常量和变量

        private static int m_nCopyesToPrint = 0;
        private static bool m_bGrayPrint = false;
        /// <summary>
        /// Starts as "no", so every message logged before LoadCMD reads argument 6 is dropped; "*"
        /// also turns logging off.
        /// </summary>
        private static String m_sLogFilePath = "no";
        private static String m_sFileToPrint;
        private static String m_sPrinterName;
        /// <summary>
        /// Seconds to sleep after quitting an instance this helper started; it is multiplied by
        /// 1000 in a checked context, so values above 2147483 overflow.
        /// </summary>
        private static int m_nTimeForAppCloseWaiting;

        public enum iRetcode {
            irc_Ok = 0,
            irc_Error = 1
        }

        #endregion

        #region 方法

        private static void _Log(string logMessage, System.IO.TextWriter w) {
            w.WriteLine("  {0}", logMessage);
        }

        private static void MsgToLog(String msg) {
            if (Operators.CompareString(m_sLogFilePath.ToLower(), "no", false) == 0 | Operators.CompareString(m_sLogFilePath.ToLower(), "*", false) == 0) {
                return;
            }

            // Each call opens the file for appending as UTF-16 and closes it again; any write
            // error is swallowed, so logging cannot end the print run.
            try {
                using (System.IO.StreamWriter w = new System.IO.StreamWriter(m_sLogFilePath, true, System.Text.Encoding.Unicode)) {
                    _Log("<span>" + msg + "</span>", w);
                }
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Environment.Exit does not return, so every CloseApp call in Main ends the process at
        /// that point.
        /// </summary>
        private static void ExitProcess(long uExitCode) => Environment.Exit((int)uExitCode);

        private static void CloseApp(iRetcode rc = iRetcode.irc_Error) {
            MsgToLog("CloseApp(" + Conversions.ToString((int)rc) + ")");
            ExitProcess((int)rc);
        }

        private static bool LoadCMD() {
            MsgToLog("LoadCMD() - 1");
            string[] cmd = System.Environment.GetCommandLineArgs();
            MsgToLog("LoadCMD() - 2");

            if (cmd.Length < 8) {
                return false;
            } 

            MsgToLog("LoadCMD() - 3");
            if (Operators.CompareString(cmd.GetValue(1).ToString().ToLower(), "print", false) != 0) {
                return false;
            }

            MsgToLog("LoadCMD() - 4");
            m_sFileToPrint = Conversions.ToString(cmd.GetValue(2));
            m_sPrinterName = Conversions.ToString(cmd.GetValue(3));
            // Non-numeric values for copies, the gray flag or the wait time make Convert.ToInt32
            // throw, and neither LoadCMD nor Main catches that.
            m_nCopyesToPrint = Convert.ToInt32(cmd.GetValue(4));
            // Any nonzero integer selects grayscale, e.g. 1 gives true and 0 gives false.
            m_bGrayPrint = Convert.ToBoolean(Convert.ToInt32(cmd.GetValue(5)));
            // The log path is kept as given; MsgToLog compares it in lower case, so NO also turns
            // logging off.
            m_sLogFilePath = cmd.GetValue(6).ToString();
            m_nTimeForAppCloseWaiting = Convert.ToInt32(cmd.GetValue(7));
            MsgToLog("LoadCMD() - 5");
            return true;
        }

        /// <summary>
        /// Returns true only after SubmitPrint has been called; no-document and unknown types
        /// return false at once, and any exception is logged and gives false.
        /// </summary>
        private static bool PrintTheDocument(ref Inventor.Application app, ref Inventor.Document objDoc) {
            bool bret = false;

            Inventor.DocumentTypeEnum dType = objDoc.DocumentType;
            if (dType == DocumentTypeEnum.kNoDocument | dType == DocumentTypeEnum.kUnknownDocumentObject) {
                return bret;
            }

            try {
                if (dType == DocumentTypeEnum.kDrawingDocumentObject) {
                    // Drawings get the drawing-specific manager so the scale can be set to best
                    // fit; a failed cast lands in the catch below.
                    Inventor.DrawingPrintManager prn = ((Inventor.DrawingPrintManager)(objDoc.PrintManager));
                    prn.Printer = m_sPrinterName;
                    prn.NumberOfCopies = m_nCopyesToPrint;
                    prn.ScaleMode = PrintScaleModeEnum.kPrintBestFitScale;

                    if (m_bGrayPrint) {
                        prn.ColorMode = PrintColorModeEnum.kPrintGrayScale;
                    } else {
                        prn.ColorMode = PrintColorModeEnum.kPrintColorPalette;
                    }

                    prn.SubmitPrint();
                    prn = null;

                    bret = true;
                    return bret;
                }

                Inventor.PrintManager pm = objDoc.PrintManager;
                pm.Printer = m_sPrinterName;
                pm.NumberOfCopies = m_nCopyesToPrint;

                if (m_bGrayPrint) {
                    pm.ColorMode = PrintColorModeEnum.kPrintGrayScale;
                } else {
                    pm.ColorMode = PrintColorModeEnum.kPrintColorPalette;
                }

                pm.SubmitPrint();
                pm = null;

                bret = true;
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                MsgToLog(ex.Message);
                ProjectData.ClearProjectError();
            }

            return bret;
        }

        private static object ProcessInventorFile() {
            MsgToLog("ProcessInventorFile() - 1");

            // An empty file name is only logged; processing continues and Open receives the empty
            // string.
            if (StringType.StrCmp(m_sFileToPrint, "", false) == 0) {
                MsgToLog("ProcessInventorFile() - 2");
            }

            bool bSelfManager = false;
            bool mbpProcessResult = false;
            MsgToLog(m_sFileToPrint);

            try {
                Inventor.Application app;

                try {
                    MsgToLog("ProcessInventorFile() - 3");
                    // Attaches to a running instance first; if none is registered, GetActiveObject
                    // throws and the catch starts a new, hidden one.
                    app = ((Inventor.Application)(Marshal.GetActiveObject("Inventor.Application")));
                    bSelfManager = false;

                }
                catch (Exception ex) {
                    ProjectData.SetProjectError(ex);
                    MsgToLog("ProcessInventorFile() - 4");
                    MsgToLog("ProcessInventorFile() - 4-1");
                    app = ((Inventor.Application)(Interaction.CreateObject("Inventor.Application")));
                    MsgToLog("ProcessInventorFile() - 4-2");

                    // Records ownership, so only an instance started here is quit in the finally
                    // block and an already running session stays open.
                    bSelfManager = true;
                    app.Visible = false;

                    ProjectData.ClearProjectError();
                }

                MsgToLog("ProcessInventorFile() - 5");
                bool tmpSilentOperation = app.SilentOperation;
                app.SilentOperation = true;
                MsgToLog("ProcessInventorFile() - 6");
                try {

                Inventor.Document oInvDoc = app.Documents.Open(m_sFileToPrint, -1 != 0);
                MsgToLog("ProcessInventorFile() - 7");

                mbpProcessResult = PrintTheDocument(ref app, ref oInvDoc);
                MsgToLog("ProcessInventorFile() - 8");

                oInvDoc.Close(true);
                oInvDoc = null;
                } finally {
                app.SilentOperation = tmpSilentOperation;
                MsgToLog("ProcessInventorFile() - 9");

                if (bSelfManager) {
                    app.Quit();
                    app = null;
                    // E.g. a wait of 5 sleeps 5000 ms; an overflow or negative value throws here
                    // and is logged by the outer catch after the print result has already been
                    // stored.
                    Thread.Sleep(checked(m_nTimeForAppCloseWaiting * 1000));
                }
                }

                MsgToLog("ProcessInventorFile() - 10");
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                MsgToLog(ex.Message);
                ProjectData.ClearProjectError();
            }
            return mbpProcessResult;
        }


        #endregion

        [STAThread]
        public static void Main() {

            if (!LoadCMD()) {
                CloseApp(iRetcode.irc_Error);
            }

            MsgToLog("Main() - 2");
            if (m_nCopyesToPrint < 1) {
                CloseApp(iRetcode.irc_Error);
            }

            MsgToLog("Main() - 3");
            if (Conversions.ToBoolean(ProcessInventorFile())) {
                CloseApp(iRetcode.irc_Ok);
            }

            MsgToLog("Main() - 4");
            // Reached only when ProcessInventorFile returned false; the default code is irc_Error,
            // so the exit code is 1.
            CloseApp();
        }
    }
}
