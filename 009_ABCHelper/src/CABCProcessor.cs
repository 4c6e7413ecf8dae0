using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using Microsoft.VisualBasic;
using WebAlvetor.ABCpdf12;

namespace ABCHelper
{
    /// <summary>
    /// One run of the helper: reads the command line, reads the document and prints it or reports
    /// its page count, then ends the process with 0 (success) or 1.
    /// </summary>
    public class CABCProcessor
    {
        private const string m_sHelperID = "ABCHelper";
        public const string m_sPRINT = "print";
        public const string m_sGETINFO = "getinfo";

        public CABCHelperData m_Data;
        public int m_ProcessedPagesCounter;
        public DateTime m_HelperStartTime;

        public CABCProcessor()
        {
            m_Data = new CABCHelperData();
            m_ProcessedPagesCounter = 0;
            m_HelperStartTime = DateTime.Now.ToLocalTime();
        }

        /// <summary>
        /// Reads "-name value" pairs; booleans are integers (-1 or any non-zero is true). Returns
        /// true for the print and getinfo verbs.
        /// </summary>
        public bool ABCHelperLoadCMD()
        {
            string sMsg;
            CCmdLineParser oCmdParser = new CCmdLineParser(Environment.GetCommandLineArgs());
            m_Data.SetLogFilePath(oCmdParser.GetFeatureValue("-log", "no"));

            sMsg = "ABCHelperLoadCMD() begins";
            m_Data.SpannedMsgToLog(ref sMsg);
            sMsg = "ABCHelperLoadCMD() parsed features list: " + oCmdParser.GetFeaturesList();
            m_Data.SpannedMsgToLog(ref sMsg);

            CCmdSet cmd = m_Data.m_cmdSet;
            try
            {
                cmd.m_sHelperAction = oCmdParser.GetFeatureValue("-verb", "");
                cmd.m_sSrcDocFile = oCmdParser.GetFeatureValue("-src", "");
                // An unprotected document opens with the empty password, tried first.
                cmd.m_SrcPasswords.Add("");
                string sPassword = oCmdParser.GetFeatureValue("-spwd", "");
                if (sPassword.Length > 0)
                    cmd.m_SrcPasswords.Add(sPassword);
                cmd.m_bValidateSignatures = oCmdParser.GetBooleanFeatureValue("-validatesig", cmd.m_bValidateSignatures);
                cmd.m_sPrinterName = oCmdParser.GetFeatureValue("-prn", "");
                cmd.m_nCopiesToPrint = oCmdParser.GetIntegerFeatureValue("-copies", cmd.m_nCopiesToPrint);
                cmd.m_bCollatePrintedCopies = oCmdParser.GetBooleanFeatureValue("-collate", cmd.m_bCollatePrintedCopies);
                cmd.m_nPaperSizeID = oCmdParser.GetIntegerFeatureValue("-papersize", cmd.m_nPaperSizeID);
                cmd.m_nPageOrientation = (EPageOrientation)oCmdParser.GetIntegerFeatureValue("-pageorient", (int)cmd.m_nPageOrientation);
                cmd.m_nDuplexMode = oCmdParser.GetIntegerFeatureValue("-duplex", cmd.m_nDuplexMode);
                cmd.m_nPaperSourceTray = oCmdParser.GetIntegerFeatureValue("-tray", cmd.m_nPaperSourceTray);
                cmd.m_nHorOffset = oCmdParser.GetIntegerFeatureValue("-hoffset", cmd.m_nHorOffset);
                cmd.m_nVerOffset = oCmdParser.GetIntegerFeatureValue("-voffset", cmd.m_nVerOffset);
                cmd.m_nScaleMode = oCmdParser.GetIntegerFeatureValue("-scale", cmd.m_nScaleMode);
                cmd.m_bAutoRotate = oCmdParser.GetBooleanFeatureValue("-autorotate", true);
                cmd.m_bCenter = oCmdParser.GetBooleanFeatureValue("-center", true);
                cmd.m_nPrintAsImage = oCmdParser.GetIntegerFeatureValue("-prnasimg", cmd.m_nPrintAsImage);
                cmd.m_nCS = oCmdParser.GetIntegerFeatureValue("-cs", cmd.m_nCS);
                cmd.m_nBPC = oCmdParser.GetIntegerFeatureValue("-bpc", 8);
                cmd.m_bFlattenPage = oCmdParser.GetBooleanFeatureValue("-flatten", cmd.m_bFlattenPage);
                cmd.m_bDisplayPrintArea = oCmdParser.GetBooleanFeatureValue("-printarea", false);
                cmd.m_bPrintCutMarks = oCmdParser.GetBooleanFeatureValue("-cutmarks", cmd.m_bPrintCutMarks);
                cmd.m_bRenderBeforePrinting = oCmdParser.GetBooleanFeatureValue("-prerender", cmd.m_bRenderBeforePrinting);

                // Page stamp: no template, no stamp.
                CPageNumber pn = cmd.m_PageNumber;
                pn.m_sTemplate = oCmdParser.GetFeatureValue("-pnum", "");
                pn.m_sFontName = oCmdParser.GetFeatureValue("-pnumfont", pn.m_sFontName);
                pn.m_nFontSize = pn.m_sTemplate.Length == 0 ? 0 : oCmdParser.GetIntegerFeatureValue("-pnumsize", 10);
                pn.m_nHorPosition = oCmdParser.GetPositionFeatureValue("-pnumhpos", "center");
                pn.m_nVertPosition = oCmdParser.GetPositionFeatureValue("-pnumvpos", "bottom");
                pn.m_FontBrush = new SolidBrush(oCmdParser.GetColorFeatureValue("-pnumcolor", Color.Black));

                cmd.zpl_dpmm = oCmdParser.GetIntegerFeatureValue("-zpldpmm", cmd.zpl_dpmm);
                cmd.zpl_width = oCmdParser.GetDoubleFeatureValue("-zplwidth", cmd.zpl_width);
                cmd.zpl_height = oCmdParser.GetDoubleFeatureValue("-zplheight", cmd.zpl_height);
            }
            catch (Exception ex)
            {
                sMsg = "ABCHelperLoadCMD() failed: invalid value. Exception message: " + ex.Message;
                m_Data.ErrorMsgToLog(ref sMsg);
                return false;
            }

            if (cmd.m_sHelperAction != m_sPRINT && cmd.m_sHelperAction != m_sGETINFO)
            {
                sMsg = "ABCHelperLoadCMD() failed: invalid action '" + cmd.m_sHelperAction + "'.";
                m_Data.ErrorMsgToLog(ref sMsg);
                return false;
            }

            sMsg = "ABCHelperLoadCMD() succeed.";
            m_Data.SpannedMsgToLog(ref sMsg);
            return true;
        }

        /// <summary>
        /// Reads the source into a document in a helper folder of its own; getinfo counts its
        /// pages, print prints them all.
        /// </summary>
        public bool ProcessABCFile()
        {
            string sMsg;
            CCmdSet cmd = m_Data.m_cmdSet;

            try
            {
                return ProcessABCItem();
            }
            catch (Exception ex)
            {
                sMsg = "ProcessABCFile() failed on '" + cmd.m_sSrcDocFile + "'. Exception message: " + ex.Message;
                m_Data.ErrorMsgToLog(ref sMsg);
                return false;
            }
        }

        private bool ProcessABCItem()
        {
            string sMsg;
            CCmdSet cmd = m_Data.m_cmdSet;

            m_Data.m_hlpVars.m_sHelperFolder = CFileTools2.GetProcessableFolder(m_sHelperID);

            CABCListItem abcItem = new CABCListItem();
            abcItem.m_sSrcFilePath = cmd.m_sSrcDocFile;
            abcItem.m_sLoadedFilePath = CFileTools2.GetProcessableDocumentFile(cmd.m_sSrcDocFile, m_Data.m_hlpVars.m_sHelperFolder);
            if (Information.IsNothing(abcItem.m_sLoadedFilePath))
            {
                sMsg = "ProcessABCFile() failed: unable to open file '" + cmd.m_sSrcDocFile + "'.";
                m_Data.ErrorMsgToLog(ref sMsg);
                return false;
            }

            CABCFileReader reader = new CABCFileReader(ref m_Data);
            abcItem.m_abcDoc = reader.ReadFile(abcItem.m_sLoadedFilePath);
            if (Information.IsNothing(abcItem.m_abcDoc))
            {
                if (m_Data.m_hlpVars.m_nErrorCode == iRetcode.irc_IncorrectPassword)
                {
                    sMsg = "ProcessABCFile() failed: the password is incorrect.";
                    m_Data.ErrorMsgToLog(ref sMsg);
                }
                return false;
            }

            try
            {
                m_Data.m_hlpVars.m_nPagesQty = abcItem.m_abcDoc.PageCount;
                sMsg = "ProcessABCFile(): '" + cmd.m_sSrcDocFile + "' has " + m_Data.m_hlpVars.m_nPagesQty.ToString() + " page(s).";
                m_Data.SpannedMsgToLog(ref sMsg);
                if (m_Data.m_hlpVars.m_nPagesQty == 0)
                {
                    sMsg = "ProcessABCFile() failed: the document has no pages.";
                    m_Data.ErrorMsgToLog(ref sMsg);
                    return false;
                }

                if (cmd.m_sHelperAction == m_sGETINFO)
                {
                    m_ProcessedPagesCounter = m_Data.m_hlpVars.m_nPagesQty;
                    return true;
                }

                return PrintABCItem(ref abcItem);
            }
            finally
            {
                abcItem.m_abcDoc.Dispose();
            }
        }

        /// <summary>
        /// Prints every page of the item on the printer of the command line (the default printer
        /// when none is named).
        /// </summary>
        public bool PrintABCItem(ref CABCListItem abcItem)
        {
            string sMsg;
            PrintDocument pd = new PrintDocument();
            m_Data.m_hlpVars.m_sOldPrinterName = pd.PrinterSettings.PrinterName;
            // Mono fails on a printer name it does not know, so the name is looked up first.
            string sPrinterName = m_Data.m_cmdSet.m_sPrinterName.Length > 0 ? m_Data.m_cmdSet.m_sPrinterName : pd.PrinterSettings.PrinterName;
            if (!PrinterSettings.InstalledPrinters.Cast<string>().Contains(sPrinterName))
            {
                sMsg = "PrintABCItem() failed: printer '" + sPrinterName + "' not found.";
                m_Data.ErrorMsgToLog(ref sMsg);
                return false;
            }
            pd.PrinterSettings.PrinterName = sPrinterName;
            m_Data.m_hlpVars.m_PD = pd;

            CListOfPages listOfPages = new CListOfPages();
            for (int nPage = 1; nPage <= abcItem.m_abcDoc.PageCount; nPage++)
                listOfPages.Add(nPage);

            if (m_Data.m_cmdSet.m_bRenderBeforePrinting)
                m_ProcessedPagesCounter = new CGDIPrint(ref m_Data).DoWork(ref abcItem, ref listOfPages);
            else
                m_ProcessedPagesCounter = new CGDISTREAMPrint(ref m_Data).DoWork(ref abcItem, ref listOfPages);

            pd.Dispose();
            return m_ProcessedPagesCounter > 0;
        }

        /// <summary>
        /// Removes the helper folder and ends the process: 0 with the data block (PageCount) in
        /// the log on success, 1 otherwise.
        /// </summary>
        public void CloseHelperApp(bool rc = false)
        {
            string sMsg = "CloseHelperApp() begins";
            m_Data.SpannedMsgToLog(ref sMsg);

            if (!Information.IsNothing(m_Data.m_hlpVars.m_sHelperFolder))
                CFileTools2.RemoveFolder(ref m_Data.m_hlpVars.m_sHelperFolder);

            sMsg = "TimeSpent= " + (DateTime.Now.ToLocalTime() - m_HelperStartTime).TotalSeconds.ToString() + " sec";
            m_Data.SpannedMsgToLog(ref sMsg);

            if (rc)
            {
                sMsg = "<!--data-->";
                m_Data.TextMsgToLog(ref sMsg);
                sMsg = "PageCount=" + m_ProcessedPagesCounter.ToString();
                m_Data.TextMsgToLog(ref sMsg);
                sMsg = "<!--/data-->";
                m_Data.TextMsgToLog(ref sMsg);
                sMsg = "CloseHelperApp( 'success' )";
                m_Data.SpannedMsgToLog(ref sMsg);
                Environment.Exit(0);
            }
            else
            {
                sMsg = "CloseHelperApp( 'FAIL!' )";
                m_Data.SpannedMsgToLog(ref sMsg);
                Environment.Exit(1);
            }
        }
    }
}
