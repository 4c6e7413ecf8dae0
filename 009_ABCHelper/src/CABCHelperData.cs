using System.Collections.Generic;
using System.Drawing.Printing;
using Microsoft.VisualBasic;

namespace ABCHelper
{
    /// <summary>
    /// Settings of one run, as read from the command line.
    /// </summary>
    public class CCmdSet
    {
        public string m_sHelperAction;
        public string m_sSrcDocFile;
        /// <summary>
        /// Passwords tried in turn when a document is opened; the first is "" (no password).
        /// </summary>
        public List<string> m_SrcPasswords;
        public bool m_bValidateSignatures;
        public string m_sPrinterName;
        public int m_nCopiesToPrint;
        public bool m_bCollatePrintedCopies;
        /// <summary>
        /// RawKind of the paper; -1 keeps the printer's paper.
        /// </summary>
        public int m_nPaperSizeID;
        public EPageOrientation m_nPageOrientation;
        /// <summary>
        /// A System.Drawing.Printing.Duplex value; -1 keeps the printer's setting.
        /// </summary>
        public int m_nDuplexMode;
        /// <summary>
        /// RawKind of the paper source; -1 keeps the printer's source.
        /// </summary>
        public int m_nPaperSourceTray;
        /// <summary>
        /// Shift of the printed page in millimetres.
        /// </summary>
        public int m_nHorOffset;
        public int m_nVerOffset;
        /// <summary>
        /// 0 fits the page to the printable area, 1 only shrinks pages larger than it, 2 prints at
        /// actual size, 3 fits the page to the whole paper.
        /// </summary>
        public int m_nScaleMode;
        public object m_bAutoRotate;
        public object m_bCenter;
        /// <summary>
        /// 0 renders pages as metafiles, 1 as images at the printer's resolution, more than 1 as
        /// images at most at that many dots per inch.
        /// </summary>
        public int m_nPrintAsImage;
        /// <summary>
        /// Colour space of the rendered page (a ColorSpaceType value); -1 leaves it to the renderer.
        /// </summary>
        public int m_nCS;
        public object m_nBPC;
        public bool m_bFlattenPage;
        public object m_bDisplayPrintArea;
        public bool m_bPrintCutMarks;
        /// <summary>
        /// Pages are first rendered to files, several at a time (CGDIPrint), instead of one by one
        /// while printing (CGDISTREAMPrint).
        /// </summary>
        public bool m_bRenderBeforePrinting;
        public CPageNumber m_PageNumber;
        /// <summary>
        /// ZPL labels: printer density in dots per millimetre, label size in millimetres.
        /// </summary>
        public int zpl_dpmm;
        public double zpl_width;
        public double zpl_height;

        public CCmdSet()
        {
            m_sHelperAction = "";
            m_sSrcDocFile = "";
            m_SrcPasswords = new List<string>();
            m_bValidateSignatures = false;
            m_sPrinterName = "";
            m_nCopiesToPrint = 1;
            m_bCollatePrintedCopies = true;
            m_nPaperSizeID = -1;
            m_nPageOrientation = EPageOrientation.PrinterDefault;
            m_nDuplexMode = -1;
            m_nPaperSourceTray = -1;
            m_nHorOffset = 0;
            m_nVerOffset = 0;
            m_nScaleMode = 0;
            m_bAutoRotate = true;
            m_bCenter = true;
            m_nPrintAsImage = 0;
            m_nCS = -1;
            m_nBPC = 8;
            m_bFlattenPage = false;
            m_bDisplayPrintArea = false;
            m_bPrintCutMarks = false;
            m_bRenderBeforePrinting = false;
            m_PageNumber = new CPageNumber();
            zpl_dpmm = 8;
            zpl_width = 101.6;
            zpl_height = 152.4;
        }
    }

    /// <summary>
    /// State of the run shared by the reading and printing steps.
    /// </summary>
    public class CHelperVars
    {
        public iRetcode m_nErrorCode;
        public string m_sHelperFolder;
        public PrintDocument m_PD;
        public string m_sOldPrinterName;
        /// <summary>
        /// Pages of the loaded document (%PAGESQTY% of the page stamp).
        /// </summary>
        public int m_nPagesQty;

        public CHelperVars()
        {
            m_nErrorCode = iRetcode.irc_Ok;
            m_sHelperFolder = null;
            m_PD = null;
            m_sOldPrinterName = null;
            m_nPagesQty = 0;
        }

        /// <summary>
        /// Selects the paper source whose RawKind is nTray (-1 keeps the printer's) and, when given,
        /// the paper size, on the print document.
        /// </summary>
        public void SetPageSource(int nTray, PaperSize papSize)
        {
            if (nTray != -1)
            {
                foreach (PaperSource src in m_PD.PrinterSettings.PaperSources)
                {
                    if (src.RawKind == nTray)
                    {
                        m_PD.DefaultPageSettings.PaperSource = src;
                        break;
                    }
                }
            }

            if (!Information.IsNothing(papSize))
                m_PD.DefaultPageSettings.PaperSize = papSize;
        }
    }

    /// <summary>
    /// Settings and state of one run, and its HTML log.
    /// </summary>
    public class CABCHelperData
    {
        public CCmdSet m_cmdSet;
        public CHelperVars m_hlpVars;
        public string m_sLogFilePath;
        public string m_sLogDir;
        public bool m_bLoggingReady;

        public CABCHelperData()
        {
            m_cmdSet = new CCmdSet();
            m_hlpVars = new CHelperVars();
            m_sLogFilePath = null;
            m_sLogDir = null;
            m_bLoggingReady = false;
        }

        /// <summary>
        /// A copy for a rendering worker: the same settings, state and log.
        /// </summary>
        public CABCHelperData(ref CABCHelperData data)
        {
            m_cmdSet = data.m_cmdSet;
            m_hlpVars = data.m_hlpVars;
            m_sLogFilePath = data.m_sLogFilePath;
            m_sLogDir = data.m_sLogDir;
            m_bLoggingReady = data.m_bLoggingReady;
        }

        /// <summary>
        /// Sets the log file (a name without a folder is in the current folder); "no" or "*" turns
        /// logging off.
        /// </summary>
        public void SetLogFilePath(string sPath)
        {
            m_sLogFilePath = sPath.Trim(" \r\n".ToCharArray());
            m_sLogDir = CFileTools2.GetFileDirectory(ref m_sLogFilePath) ?? ".";
            m_bLoggingReady = CLogging.MakeLoggingReady(ref m_sLogFilePath, ref m_sLogDir);
        }

        public void TextMsgToLog(ref string msg)
        {
            if (m_bLoggingReady)
                CLogging.TextMsgToLog(ref m_sLogFilePath, ref msg);
        }

        public void SpannedMsgToLog(ref string msg)
        {
            if (m_bLoggingReady)
                CLogging.SpannedMsgToLog(ref m_sLogFilePath, ref msg);
        }

        public void ErrorMsgToLog(ref string msg)
        {
            if (m_bLoggingReady)
                CLogging.ErrorMsgToLog(ref m_sLogFilePath, ref msg);
        }

        public void WarningMsgToLog(ref string msg)
        {
            if (m_bLoggingReady)
                CLogging.WarningMsgToLog(ref m_sLogFilePath, ref msg);
        }
    }
}
