using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using TaskProcessor.Communicator;
using Utils;

namespace FCTaskProc
{
    /// <summary>
    /// The task processor: tells what each helper can do and runs print and convert tasks on the
    /// helpers. The types its callers exchange with it are nested here.
    /// </summary>
    public interface ITaskProc
    {
        ERetcode GetHelperInfo(EHelperID helperID, ref CHelperInfo info);
        ERetcode PrintFile(ref Print_DataExchange dataExchange);
        ERetcode PrintFiles(ref PrintList_DataExchange dataExchange);
        ERetcode ConvertFile(ref Convert_DataExchange dataExchange);

        /// <summary>
        /// Same numbers as Utils.HelperId; ID_PRINTING_IP_POD lets the processor choose a helper per
        /// file.
        /// </summary>
        public enum EHelperID
        {
            HID_ALL_HELPERS = HelperId.HID_ALL_HELPERS,
            HID_AdobeReader = HelperId.HID_AdobeReader,
            HID_MsOffice = HelperId.HID_MsOffice,
            HID_Outlook = HelperId.HID_Outlook,
            HID_ABCHelper = HelperId.HID_ABCHelper,
            HID_SolidEdge = HelperId.HID_SolidEdge,
            HID_Mathcad = HelperId.HID_Mathcad,
            HID_Inventor = HelperId.HID_Inventor,
            HID_InventorView = HelperId.HID_InventorView,
            HID_XmlConverter = HelperId.HID_XmlConverter,
            HID_GdiPlus = HelperId.HID_GdiPlus,
            HID_SumatraPdf = HelperId.HID_SumatraPdf,
            HID_PdfXChange = HelperId.HID_PdfXChange,
            HID_LibreOffice = HelperId.HID_LibreOffice,
            HID_WordPad = HelperId.HID_WordPad,
            HID_FoxitReader = HelperId.HID_FoxitReader,
            HID_InternetExplorer = HelperId.HID_InternetExplorer,
            HID_ImageViewer = HelperId.HID_ImageViewer,
            HID_ConvertToXps = HelperId.HID_ConvertToXps,
            ID_PRINTING_IP_POD = 100
        }

        /// <summary>
        /// Procedures (PROC_PrintFile, PROC_ConvertFile) and the features a print task may need; for a
        /// feature, GetHelperInfo lists the formats on which the helper offers it.
        /// </summary>
        public enum EProcID
        {
            PROC_PrintFile,
            PROC_ConvertFile,
            PROC_QueryPrinterCaps_Duplex,
            PROC_QueryPrinterCaps_PaperSizeID,
            PROC_QueryPrinterCaps_SelectSrcTray,
            PROC_QueryPrinterCaps_SelectSrcTrayByPaperSize,
            PROC_QueryPrinterCaps_PrintInGrayscale,
            PROC_QueryPrinterCaps_PagesCollage,
            PROC_PolicyFeature_PrintAsRaster,
            PROC_SinglePrintTask_PrintOnSeveralSrcTrays,
            PROC_SinglePrintTask_PrintZoomLevel
        }

        public enum ECollationMode { eDontCollate = 0, eCollate = 1 }

        public enum EPrinterColorMode { COLOR_MODE_DEFAULT = -1, COLOR_MODE_GRAY = 1, COLOR_MODE_COLOR = 2 }

        public enum EPrintOrder { NORMAL_ORDER = 0, REVERSE_ORDER = 1 }

        public enum EPageOrientation { PAGE_ORIENTATION_PORTRAIT = 1, PAGE_ORIENTATION_LANDSCAPE = 2, PAGE_ORIENTATION_AUTO = 3 }

        /// <summary> Same numbers as System.Drawing.Printing.Duplex. </summary>
        public enum EDuplexMode { UNKNOWN_DUPLEX_MODE = -1, SIMPLEX = 1, DUPLEX_LONG_EDGE = 2, DUPLEX_SHORT_EDGE = 3 }

        public enum EAutoRotation { DISABLE_AUTO_ROTATE = 0, ENABLE_AUTO_ROTATE = 1 }

        public enum EHAlign { ALIGN_LEFT = 0, ALIGN_HCENTER = 1, ALIGN_RIGHT = 2 }

        public enum EVAlign { ALIGN_TOP = 0, ALIGN_VCENTER = 1, ALIGN_BOTTOM = 2 }

        public enum EScaleMode { NO_SCALING = 0, FIT_TO_PAPER = 1, SHRINK_TO_PAPER = 2, ZOOM_FROM_INI_VALUE = 3 }

        public enum EPageRangeSelection { ALL_PAGES_OF_RANGE = 0, ODD_PAGES_OF_RANGE = 1, EVEN_PAGES_OF_RANGE = 2 }

        public class CHelperInfo
        {
            public EProcID procedureID;
            /// <summary> when set, a helper whose program or outside application is missing answers an error </summary>
            public bool checkInstalledApps;
            public List<FileType> srcFilesList;
            public List<FileType> dstFilesList;
            public List<AppId> externalAppsIDs;
        }

        public class CDataExchange
        {
            public string sFile;
            public EHelperID helperID;
            public HashSet<string> saPassword = new HashSet<string>();
        }

        public class Print_DataExchange : CDataExchange
        {
            public IniFile jobIniFile;
            public bool bStartNewPrintSession;
            public CPrintSettings PrintSettings = new CPrintSettings();
            public MacrosWrapper mw = new MacrosWrapper();
            /// <summary> -1 when the helper cannot count pages </summary>
            public int nPrintedPages = -1;
            /// <summary> cleared by the processor when another helper would fail the same way </summary>
            public bool bCanTryAnotherHelper = true;
        }

        public class Convert_DataExchange : CDataExchange
        {
            /// <summary> a CSaveSettings (or CXMLSaveSettings, CTEXTSaveSettings) </summary>
            public object SaveSettings;
            public List<CFileData> saOutFilesList = new List<CFileData>();
        }

        public class CFileData
        {
            public string sFilePath;
            public int nFileSize;

            public CFileData(string sFilePath, int nFileSize)
            {
                this.sFilePath = sFilePath;
                this.nFileSize = nFileSize;
            }
        }

        /// <summary>
        /// Where and how converted files are written. The name template takes %name% (source name
        /// without extension), %page%, %pages% and %sheet%; the extension follows dstFileType.
        /// </summary>
        public class CSaveSettings
        {
            public FileType dstFileType;
            public bool bOverwriteExistingFile;
            public string sOutFolder = "";
            public string sOutFileNameTemplate = "%name%";
        }

        public class CXMLSaveSettings : CSaveSettings
        {
            public CXMLSaveSettings() { dstFileType = FileType.FC_XML; }
        }

        public class CTEXTSaveSettings : CSaveSettings
        {
            public CTEXTSaveSettings() { dstFileType = FileType.FC_TXT; }
        }

        /// <summary>
        /// How the source is opened: the passwords to try.
        /// </summary>
        public class CLoadingSettings
        {
            public HashSet<string> saPassword = new HashSet<string>();
        }

        public class PrintList_DataExchange
        {
            /// <summary> nCopies and nCollate here tell how often, and how, the whole list is printed </summary>
            public CPrintSettings CommonPrintSettings = new CPrintSettings();
            public EHelperID helperID;
            public bool bPrintExtraEmptyEvenPageInDuplex;
            public bool bStartNewPrintSession;
            public List<CListItemData> itemsList = new List<CListItemData>();
            public string sPrintJobName;
        }

        public class CListItemData
        {
            public string sFilePath;
            public Dictionary<string, string> fileMacros = new Dictionary<string, string>();
            public CPrintSettings PrintSettings = new CPrintSettings();
            public int nSrcListItemIndex = -1;
            public int nPrintedPages = -1;
            public ERetcode printRetcode = ERetcode.UnknownError;

            /// <summary>
            /// Copies the file and its settings from another item; null gives an empty item.
            /// </summary>
            public CListItemData(CListItemData from)
            {
                if (from == null)
                    return;
                sFilePath = from.sFilePath;
                fileMacros = new Dictionary<string, string>(from.fileMacros);
                PrintSettings = from.PrintSettings;
                nSrcListItemIndex = from.nSrcListItemIndex;
            }
        }

        public class CPrintSettings
        {
            public string sPrinterName = "";
            public EPrinterColorMode nColorMode = EPrinterColorMode.COLOR_MODE_DEFAULT;
            public bool bPrintAsImage;
            public bool bVectorizeText;
            public string sPageRange = "all";
            public EPageRangeSelection nPageRangeSelection;
            public EPrintOrder nReverseOrder;
            public ECollationMode nCollate = ECollationMode.eCollate;
            public int nCopies = 1;
            public EPageOrientation nPageOrientation = EPageOrientation.PAGE_ORIENTATION_AUTO;
            public EDuplexMode nDuplexMode = EDuplexMode.UNKNOWN_DUPLEX_MODE;
            public int nPaperSizeID = unchecked((int)PaperSizeId.cNotDefined_NotSelected_DontUse);
            public int nSourceTrayID = (int)SourceTrayId.SelectByPaperSize;
            /// <summary> dots per inch when above zero, else a driver choice </summary>
            public int nResolutionID = -999;
            public EAutoRotation nAutoRotate = EAutoRotation.ENABLE_AUTO_ROTATE;
            public EHAlign nHorAlign;
            public EVAlign nVerAlign;
            public EScaleMode nScaleMode;
            public int nZoomPercent = 100;
            public int nHorOffset;
            public int nVerOffset;
            public bool bPrintCutMarks;
            public bool bOverprint;
            /// <summary> page range to tray number </summary>
            public Dictionary<string, int> TrayIDForPages;
            public CPagesCollage PagesCollage = new CPagesCollage();
            public CPrintTextWatermark printTextWatermark = new CPrintTextWatermark();

            /// <summary> a copy of the values; the objects held (collage, watermark, trays) are shared </summary>
            public CPrintSettings Clone() { return (CPrintSettings)MemberwiseClone(); }
        }

        public class CPagesCollage
        {
            public int nHorPagesOnTheSheet = 1;
            public int nVerPagesOnTheSheet = 1;
            public decimal horSpace;
            public decimal verSpace;
            public bool bDrawFrameRect;
            public SolidBrush sbFrameRectBrush;
            public CPrintTextWatermark printTextWatermark = new CPrintTextWatermark();
        }

        /// <summary>
        /// Text printed over the pages; nFontSize 0 means none.
        /// </summary>
        public class CPrintTextWatermark
        {
            public string sTemplate = "";
            public string sFontName = "";
            public int nFontSize;
            public SolidBrush fontBrush;
            public SolidBrush backgroundBrush;
            public int nRotAngle;
            public int nHorPosition;
            public int nVertPosition;
            public int nHorOffset;
            public int nVerOffset;
            public bool bIgnoreHardMarginsOnPage;

            public void SetFontBrush(Color color) { fontBrush = new SolidBrush(color); }

            public void SetBackgroundBrush(Color color) { backgroundBrush = new SolidBrush(color); }
        }

        public class CTextAnnotation
        {
            public string sPageRange;
            public string sLabelTextTemplate;
            public string sFontName;
            public decimal fontSizePercent;
            public Color fontColor;
            public CLogFont lFont;
            public bool underline;
            public int stampHorAlign;
            public int stampVertAlign;
            public decimal xShiftPercent;
            public decimal yShiftPercent;
            public Measurement.Unit shiftUnits;
            public int rotAngleGrad;
            public string sURL;
        }

        public class CTextWatermark : CTextAnnotation
        {
            public Color backColor;
        }

        public class CImageWatermark
        {
            public string sPageRange;
            public string sImageFilePath;
            public int stampHorAlign;
            public int stampVertAlign;
            public decimal xShiftPercent;
            public decimal yShiftPercent;
            public Measurement.Unit shiftUnits;
            public int rotAngleGrad;
            public decimal imageSizePercent;
            public string sURL;
        }

        public class CPageResize
        {
            public string sPageRange;
            public decimal width;
            public decimal height;
            public Measurement.Unit units;
            public bool bKeepProportions;
            public InterpolationMode nScaleMethod;
            public Tp_Scale tp_Scale;
        }
    }

    /// <summary>
    /// A font as the Windows LOGFONT describes it.
    /// </summary>
    public class CLogFont
    {
        [Flags]
        public enum FontFlags { eFontItalic = 1 }

        public enum FontWeight { eFontNormal = 400, eFontBold = 700 }

        public enum FontCharSet { eDefaultCharset = 1 }

        public string sFaceName;
        public bool bTrueType;
        public FontFlags nFlags;
        public FontWeight nWeight;
        public int nIitalicAngle;
        public FontCharSet nCharSet;
        public bool bVertical;
    }
}
