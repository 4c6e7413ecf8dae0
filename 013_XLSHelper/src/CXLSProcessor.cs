/*
 * Drives a late-bound Excel automation session that opens one spreadsheet and then prints it,
 * exports it, or counts its pages, depending on the command line. XLSHelperLoadCMD must run first,
 * because it fills the public fields that ProcessExcelFile and the private print and export
 * methods read. ProcessExcelFile prepares printers and the Excel instance and opens the workbook.
 * It then dispatches to PrintExcelFile, which calls PrintWorksheet per sheet, or to
 * ConvertExcelFile, which calls ExportExcelFile per page range, and finally closes and releases
 * everything. Page ranges, zoom, orientation, copies and output settings are shared through
 * fields, and the processed-pages counter accumulates across these methods.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using static System.Threading.Thread;

namespace XLSHelper
{
    /// <summary>
    /// Logging, file helpers, COM server lifetime and the action names compared below are used here
    /// without being declared in this class, so they come from CCommon.
    /// </summary>
    internal class CXLSProcessor: CCommon
    {
        #region public constants
        /// <summary>
        /// Special zoom codes stored in m_nWSZoom. They are negative so they never clash with a
        /// positive zoom percentage held in the same field.
        /// </summary>
        public enum EFit // iWSzoom
        {
           fitWidth = -1,
           fitHeight = -2,
           fitToPage = -3
        }// end public enum EFit

        /// <summary>
        /// ExportAsFixedFormat takes the first two codes as its type, and SaveAs takes the last two
        /// as the file format. ExportExcelFile switches on these values to choose which call to
        /// make.
        /// </summary>
        public enum XlFixedFormatType // OutputFMT
        {
            xlTypePDF=0,
            xlTypeXPS=1,
            xlTypeXLS=56,
            xlTypeXLSX=51
        };// end public enum XlFixedFormatType
        /// <summary>
        /// Identifier handed to the CCommon base constructor.
        /// </summary>
        private const string m_sHelperID = "XLSHelper";
        /// <summary>
        /// Value of Worksheet.Visible for a shown sheet. PrintExcelFile skips any sheet whose
        /// Visible value differs from it.
        /// </summary>
        private const int xlSheetVisible = -1;
        private const int xlQualityStandard = 0;
        /// <summary>
        /// Values written to PageSetup.Orientation by PrintWorksheet.
        /// </summary>
        private const int xlLandscape = 2;
        private const int xlPortrait = 1;
        #endregion public constants

        #region public variables
        /// <summary>
        /// Target printer from -prn. GetPrinterDriverName may rewrite it through ref, and
        /// PrintOut's copy-back may rewrite it again.
        /// </summary>
        public string m_sPrinterName; //sPrinterName;
        /// <summary>
        /// Starts at zero in the constructor, so PrintExcelFile refuses to print until
        /// XLSHelperLoadCMD sets it (default 1).
        /// </summary>
        public int m_nCopiesToPrint; //iCopiesToPrint;
        public bool m_bCollatePrintedCopies; //bCollatePrintedCopies;
        /// <summary>
        /// When true, only the active sheet is printed and m_WSheetsRangeToPrint is ignored.
        /// </summary>
        public bool m_bPrintDefaultWSOnly; //bPrintACtiveWorksheetOnly;
        public CRangesCollection m_WSheetsRangeToPrint; //WorksheetsRangeToPrint;

        /// <summary>
        /// Holds either a zoom percentage or one of the negative EFit codes.
        /// </summary>
        public int m_nWSZoom; //iWSzoom;
        public ExcelFileFormat m_OutputFMT; // OutputFMT;
        public string m_sOutputFilePath; // sOutputFilePath;
        /// <summary>
        /// The constructor sets true, but XLSHelperLoadCMD replaces it with -overwrite, whose
        /// default is false.
        /// </summary>
        public bool m_bOwervriteExistingFile; // bOwervriteExistingFile;

        public string m_sSRCFile; // sSRCFile;
        /// <summary>
        /// Page ranges walked in turn by both PrintWorksheet and ConvertExcelFile.
        /// </summary>
        public CRangesCollection m_PagesRange; //oPagesRange;
        public EPageOrientation m_nPageOrientation; //iPageOrient;
        #endregion public variables

        #region DLL IMPORT

        // Import the necessary Win32 APIs
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ShowWindow",SetLastError = true)]
        public static extern int ShowWindow(IntPtr handle, int nCmdShow);

        #endregion DLL IMPORT

        #region public functions

        /// <summary>
        /// XLSHelperLoadCMD later reassigns the copies, active-sheet and overwrite values, appends
        /// to both range collections created here, and uses m_nPageOrientation as the fallback for
        /// -pageorient.
        /// </summary>
        public CXLSProcessor() : base(m_sHelperID)
        {
            // default values
            m_nCopiesToPrint=0;
            m_bPrintDefaultWSOnly=false;
            m_WSheetsRangeToPrint=new CRangesCollection();
            m_bOwervriteExistingFile =true;
            m_PagesRange=new CRangesCollection();
            m_nPageOrientation=EPageOrientation.PrinterDefault;
        }

        /// <summary>
        /// Reads every setting from the process command line into the fields, logging as it goes.
        /// The fields are filled whatever the verb is, but the method returns true only when -verb
        /// equals m_sPRINT, m_sGETINFO or m_sCONVERT.
        /// </summary>
        public bool XLSHelperLoadCMD()
        {
            // Create CMD parser and LOG
            bool bRetVal=false;
            CCmdLineParser oCMDLP=new CCmdLineParser(Environment.GetCommandLineArgs());
            // The log path is set before any logging so that the messages below reach the chosen
            // log.
            SetLogFilePath(oCMDLP.GetFeatureValue("-log","no"));
            SpannedMsgToLog("XLSHelperLoadCMD() begins");
            SpannedMsgToLog("XLSHelperLoadCMD() command line: "+oCMDLP.GetCommandLine());
            SpannedMsgToLog("XLSHelperLoadCMD() parsed features list: "+oCMDLP.GetFeaturesList());
            m_sHelperAction=oCMDLP.GetFeatureValue("-verb","");
            m_sSRCFile=oCMDLP.GetFeatureValue("-src","");

            // fill variables
            m_sPrinterName=oCMDLP.GetFeatureValue("-prn","");
            m_nCopiesToPrint=oCMDLP.GetIntegerFeatureValue("-copies",1);
            m_bCollatePrintedCopies=oCMDLP.GetBooleanFeatureValue("-collate",true);
            // Any value other than 'default' is passed to the worksheet range collection as
            // written, lower-cased. 'default' means print only the active sheet.
            string sValue=oCMDLP.GetFeatureValue("-srange","default").ToLower();
            if(sValue=="default")
            {
                m_bPrintDefaultWSOnly=true;
            }
            else
            {
                m_bPrintDefaultWSOnly=false;
                m_WSheetsRangeToPrint.Add(sValue);
            }
            // The page range defaults to 'all'. PrintWorksheet and ConvertExcelFile loop over
            // whatever entries the collection builds from it.
            m_PagesRange.Add(oCMDLP.GetFeatureValue("-prange","all"));
            sValue=oCMDLP.GetFeatureValue("-zoom","default").ToLower();
            switch(sValue)
            {
            case "fit-width":
                m_nWSZoom=(int)EFit.fitWidth;
                break;
            case "fit-height":
                m_nWSZoom=(int)EFit.fitHeight;
                break;
            case "fit-to-page":
                m_nWSZoom=(int)EFit.fitToPage;
                break;
            default:
                // Numeric text becomes the percentage, so '75' gives 75. Text that is not a
                // number, including the 'default' fallback, makes Convert.ToInt32 throw and yields
                // 100.
                try
                {
                    m_nWSZoom=Convert.ToInt32(sValue);
                }
                catch(Exception)
                {
                    m_nWSZoom=100;
                }
                break;
            }
            // Any unknown -outfmt value, like the pdf default, falls through to Pdf.
            sValue=oCMDLP.GetFeatureValue("-outfmt","pdf").ToLower();
            switch(sValue)
            {
            case "xps":
                m_OutputFMT=ExcelFileFormat.XPS;
                break;
             case "xls":
                m_OutputFMT=ExcelFileFormat.XLS;
                break;
            case "xlsx":
                m_OutputFMT=ExcelFileFormat.XLSX;
                break;
            default:
                m_OutputFMT=ExcelFileFormat.Pdf;
                break;
            }
            m_sOutputFilePath=oCMDLP.GetFeatureValue("-outfile","");
            m_bOwervriteExistingFile=oCMDLP.GetBooleanFeatureValue("-overwrite",false);
            try
            {
                // A failed driver lookup is only logged and does not stop loading. The lookup may
                // also rewrite m_sPrinterName through ref.
                CPrinterInfo pi= new CPrinterInfo();
                string sPrnDriverName=pi.GetPrinterDriverName(ref m_sPrinterName).ToLower();
                // For a printer whose driver name contains this converter string, any custom
                // percentage or fit code is reset to 100.
                if (sPrnDriverName.Contains("universal document converter") & (m_nWSZoom != 100))
                {
                    m_nWSZoom = 100;
                }
            }
            catch(Exception ex)
            {
                SpannedMsgToLog("XLSHelperLoadCMD() fail in printer driver name detection. Exception message: "+ex.ToString());
            }
            // The integer is cast without a range check. A value matching neither Landscape nor
            // Portright leaves the sheet's orientation untouched in PrintWorksheet.
            m_nPageOrientation=(EPageOrientation)oCMDLP.GetIntegerFeatureValue("-pageorient",(int)m_nPageOrientation);

            // accept only known actions
            if (m_sHelperAction == m_sPRINT || m_sHelperAction == m_sGETINFO || m_sHelperAction == m_sCONVERT)
                bRetVal = true;

            // Write log
            if(bRetVal)
                SpannedMsgToLog("XLSHelperLoadCMD() succeed.");
            else
                ErrorMsgToLog("XLSHelperLoadCMD() failed.");

            // Return value
            return bRetVal;
        }// end public bool XLSHelperLoadCMD()

        /// <summary>
        /// Registered with GetCOMServerObject as the quit callback. It calls Application.Quit
        /// late-bound and returns true when Quit does not throw; an exception from Quit reaches the
        /// caller.
        /// </summary>
        public bool ExcelQuit(object x)
        {
            Interaction.CallByName(x, "Quit", CallType.Method);
            SpannedMsgToLog("ExcelQuit() function succeed.");
            return true;
        }// end public bool ExcelQuit()
        /// <summary>
        /// Maps Excel's Version string to a release year by its major number. For '16.0',
        /// IndexOfAny gives 2 and Substring(0, 2) gives '16', so the result is 2016. Both ',' and
        /// '.' are accepted as the separator. A major number with no case, such as 13, returns -1,
        /// and ProcessExcelFile treats that as older than 2010.
        /// </summary>
        public int GetExcelVersion(object ExcelApp)
        {
            object arg = Interaction.CallByName(ExcelApp, "Version", CallType.Get);
            object[] objects = new object[1];
            objects[0] = new char[]{',', '.'};
            object Index = NewLateBinding.LateGet(arg, null, "IndexOfAny", objects, null, null, null);
            object N = NewLateBinding.LateGet(Interaction.CallByName(ExcelApp, "Version", CallType.Get), null, "Substring", new object[] { 0, Index }, null, null, null);
            switch (Conversions.ToInteger(Conversions.ToString(N)))
            {
                case 9:
                    return 2000;
                case 10:
                    return 2002;
                case 11:
                    return 2003;
                case 12:
                    return 2007;
                case 14:
                    return 2010;
                case 15:
                    return 2013;
                case 16:
                    return 2016;
                default:
                    return -1;
            }
        }// end public int GetExcelVersion()
        /// <summary>
        /// Makes the Excel process visible while keeping its window minimized. Every failure,
        /// including an unreadable Hwnd, is swallowed, so the caller cannot tell whether it worked.
        /// </summary>
        public void HideMainWindow(object ExcelApp)
        {
            try
            {
                // Hwnd is read late-bound and converted to an int before being wrapped as a window
                // handle.
                var xlHWND = new IntPtr(Conversions.ToInteger(Interaction.CallByName(ExcelApp, "Hwnd", CallType.Get)));
                // Command 6 minimizes the window first, so that setting Visible to true afterwards
                // starts Excel as a visible process while its window stays out of the user's way.
                // The return value is not checked.
                ShowWindow(xlHWND, 6);

                NewLateBinding.LateSet(ExcelApp, null, "Visible", new object[] { true }, null, null);
                
            }
            catch (Exception)
            {
            }
        }// end public void HideMainWindow()
        /// <summary>
        /// Runs the whole job for m_sSRCFile: default-printer setup, Excel creation, en-US culture,
        /// silent application settings, opening the file, dispatching on m_sHelperAction, then
        /// closing and releasing. It returns the action's result, or false when Excel cannot be
        /// created or the file fails to load.
        /// </summary>
        public bool ProcessExcelFile()
        {
            bool bRetVal = false; object itfXLApp=null; object itfXLWB=null; object itfWBs=null;

            SpannedMsgToLog("ProcessExcelFile(): Attempt to process document file '" + m_sSRCFile + "'.");
            // The file actually opened is sCorrectedFile, but the extension that selects the open
            // method is taken from m_sSRCFile.
            string sCorrectedFile=GetProcessableDocumentFile(ref m_sSRCFile);
            string sFileExt = GetFileExt(ref m_sSRCFile).ToLower();

            // try collect printers info
            try
            {
                SpannedMsgToLog(" ProcessExcelFile(): attempt to load list of available printers");
                CPrinterInfo printerInfo=new CPrinterInfo();
                var colPrinters=printerInfo.GetInstalledPrinters();
                SpannedMsgToLog(" ProcessExcelFile(): List of available printers is loaded");
                var sDefaultPrinterName = printerInfo.GetDefaultPrinterName();
                SpannedMsgToLog("Default printer name is: '"+sDefaultPrinterName+"'");
                //if could not detect default printer, set the first one from collection 'as default'
                if (colPrinters.Count>0 & Information.IsNothing(sDefaultPrinterName))
                {
                    SpannedMsgToLog("Try set as default printer: '" + colPrinters[0] + "'");
                    string sFirstPrinter = colPrinters[0];
                    printerInfo.SetDefaultPrinter(ref sFirstPrinter);
                    colPrinters[0] = sFirstPrinter;
                    SpannedMsgToLog("Default printer name NOW is: '" + printerInfo.GetDefaultPrinterName() + "'");
                }
            }
            catch(Exception ex)
            {
                SpannedMsgToLog("  ProcessExcelFile(): Printer info collection failed!' Exception message = '"+ex.Message+"'.");
            }
            // End try collect printers info

            // try create COM-server instance
            try
            {
                string sProgID = "Excel.Application";
                // ExcelQuit is registered so the COM helper can close Excel later. A creation
                // failure returns false before the culture is changed, so nothing needs restoring
                // on that exit.
                itfXLApp=GetCOMServerObject(ref sProgID,new COMServerQuit(ExcelQuit));
            }
            catch(Exception ex)
            {
                SpannedMsgToLog("ProcessExcelFile(): 'Excel.Application' instance creation failed! Exception message: '"+ex.Message+"'.");
                return bRetVal;
            }
            // End try create COM-server instance
            
            // Change culture to 'en-US' --- Workaround for reading of originaly localized built-in MS Excel document properties.
            // 'Show' process of the 'XLApp' and set application properties for 'no frendly' work.
            // Get current culture
            var itfCcurrentCulture = CurrentThread.CurrentCulture;
            // The original culture is kept in itfCcurrentCulture and restored on both the
            // load-failure exit and the normal end.
            CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            // Change Excel.Application process visibility, but save window invisible to user.
            try
            {
                // Visibility is changed only when this helper created the Excel process, so an
                // Excel that was already running stays as the user had it.
                if (GetCOMServerCreationStatus() == iCOMServerCreationStatus.nCreateObject) // change only if this helper is only process of Excel!
                    HideMainWindow(itfXLApp);
            }
            catch(Exception ex)
            {
                SpannedMsgToLog("ProcessExcelFile(): fail in changing application visibility. Exception message: '" + ex.Message+"'.");
            }

            //  Application.DisplayAlerts = False (No daialogs)
            //=========================================
            try
            {
                // All these setters share one try, so a failure in one skips the ones after it
                // while processing continues.
                NewLateBinding.LateSet(itfXLApp, null, "UserControl", new object[] { true }, null, null);
                NewLateBinding.LateSet(itfXLApp, null, "Interactive", new object[] { false }, null, null);
                NewLateBinding.LateSet(itfXLApp, null, "AskToUpdateLinks", new object[] { false }, null, null);
                NewLateBinding.LateSet(itfXLApp, null, "DisplayAlerts", new object[] { false }, null, null);
                NewLateBinding.LateSet(itfXLApp, null, "EnableLargeOperationAlert", new object[] { false }, null, null);
                NewLateBinding.LateSet(itfXLApp, null, "AlertBeforeOverwriting", new object[] { false }, null, null);
                NewLateBinding.LateSet(itfXLApp, null, "FeatureInstall", new object[] { msoFeatureInstallNone }, null, null);
            }
            catch(Exception ex)
            {
                SpannedMsgToLog("ProcessExcelFile(): fail in changing Excel application visibility. Exception message: '" + ex.Message + "'.");
            }
            //=========================================
            // Added for suppress "enable macros" dialog (Excel 2010 and more)
            if (GetExcelVersion(itfXLApp) >= 2010)
            {
                // These two settings are applied only when GetExcelVersion reports 2010 or later,
                // and they sit outside any try.
                NewLateBinding.LateSet(itfXLApp, null, "AutomationSecurity", new object[] { msoAutomationSecurityForceDisable }, null, null);
                NewLateBinding.LateSet(itfXLApp, null, "FileValidation", new object[] { msoFileValidationSkip }, null, null);
            }
            //=========================================
            // Read active printer
            //=========================================
            try
            {
                SpannedMsgToLog(" ProcessExcelFile(): attempt to read ActivePrinter value");
                // ActivePrinter is read for the log only; its value is not used.
                SpannedMsgToLog(Conversions.ToString(" ProcessExcelFile(): ExcelApp.ActivePrinter = " + NewLateBinding.LateGet(itfXLApp, null, "ActivePrinter", new object[] { }, null, null, null)));
            }
            catch (Exception ex)
            {
                SpannedMsgToLog("ProcessExcelFile(): fail in reading ActivePrinter value. Exception message: '" + ex.Message + "'.");
            }
            //=========================================
            // Open requested file in excel
            //=========================================
            try
            {
                SpannedMsgToLog("ProcessExcelFile(): Attempt to open file '" + sCorrectedFile + "'.");
                itfWBs=NewLateBinding.LateGet(itfXLApp, null, "Workbooks", new object[] { }, null, null, null);
                // A .csv file is loaded through OpenText; every other extension goes through Open.
                switch(sFileExt)
                {
                    case ".csv":
                        object[] LateCallArgs = { sCorrectedFile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing, true };
                        // Only the file name slot is offered for copy-back. If the late call
                        // reports it as written back, the new value in LateCallArgs[0] replaces
                        // sCorrectedFile.
                        bool[] argsCopyBack = new bool[] { true, false, false, false, false, false, false, false, false, false, false, false, false,
                            false, false ,false, false, false};
                        object nWBCountBefore = NewLateBinding.LateGet(itfWBs, null, "Count", new object[] { }, null, null, null);
                        NewLateBinding.LateCall(itfWBs, null, "OpenText", LateCallArgs, null, null, argsCopyBack, true);
                        if (argsCopyBack[0])
                        {
                            sCorrectedFile = (string)Conversions.ChangeType(LateCallArgs[0], typeof(string));
                        }
                        // OpenText returns no workbook, so success is judged by the Workbooks
                        // count having grown, and the active workbook is then taken as the loaded
                        // file.
                        bRetVal = Operators.ConditionalCompareObjectGreater(NewLateBinding.LateGet(NewLateBinding.LateGet(itfXLApp, null, "Workbooks", new object[] { }, null, null, null), null, "Count", new object[] { }, null, null, null), nWBCountBefore, false);
                        if (bRetVal)
                        {
                            itfXLWB = NewLateBinding.LateGet(itfXLApp, null, "ActiveWorkbook", new object[] { }, null, null, null);
                        }
                        break;
                    default:
                        // Workbooks.Open arguments: read-only true, ignore the read-only
                        // recommendation true, and add to the recent list false. All other
                        // arguments take Excel's defaults.
                        object[] openArgs = { sCorrectedFile, Type.Missing, true, Type.Missing, Type.Missing, Type.Missing, true,
                            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, false };
                        bool[] openArgsCopyBack = new bool[] { true, false, false, false, false, false, false, false, false, false, false, false, false };
                        itfXLWB = NewLateBinding.LateGet(itfWBs, null, "Open", openArgs, null, null, openArgsCopyBack);
                        if (openArgsCopyBack[0])
                        {
                            sCorrectedFile = (string)Conversions.ChangeType(openArgs[0], typeof(string));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // On a load exception the culture is restored and the COM server released before
                // returning the current bRetVal.
                string msg = "ProcessExcelFile(): '" + sCorrectedFile + "' file loading failed! Exception message: '" + ex.Message + "'.";
                SpannedMsgToLog(msg);
                CurrentThread.CurrentCulture = itfCcurrentCulture;
                // Release COM-server object
                ReleaseCOMServerObject();
                return bRetVal;
            }
            //==========================
            try
            {
                // A null workbook, such as a CSV whose OpenText added no workbook, skips both the
                // action and the workbook cleanup, and the method returns false.
                if (itfXLWB != null)
                {
                    SpannedMsgToLog("ProcessExcelFile(): Document is loaded: '" + sCorrectedFile + "'.");
                    // Take action depend on requested action.
                    if (m_sHelperAction == m_sPRINT)
                    {
                        bRetVal = PrintExcelFile(ref itfXLWB);
                    }
                    else if (m_sHelperAction == m_sCONVERT)
                    {
                        bRetVal = ConvertExcelFile(ref itfXLWB);
                    }
                    else
                    {
                        // Every other action, which covers get-info, adds PageSetup.Pages.Count
                        // for every worksheet, hidden ones included, to m_ProcessedPagesCounter.
                        // Success means the counter ends above zero.
                        foreach (object itfWS in (IEnumerable)NewLateBinding.LateGet(itfXLWB, null, "Worksheets", new object[] { }, null, null, null))
                        {
                            // Count pages of the worksheet
                            m_ProcessedPagesCounter = Conversions.ToInteger(Operators.AddObject(m_ProcessedPagesCounter, NewLateBinding.LateGet(NewLateBinding.LateGet(NewLateBinding.LateGet(itfWS, null, "PageSetup", new object[] { }, null, null, null), null, "Pages", new object[] { }, null, null, null), null, "Count", new object[] { }, null, null, null)));
                        }
                        bRetVal = m_ProcessedPagesCounter > 0;
                    }
                    // Suppress save dialogs
                    NewLateBinding.LateSet(itfXLWB, null, "Saved", new object[] { true }, null, null);
                    // Marking the workbook as saved and then calling Close(false) closes it
                    // without writing any changes that page setup or zoom made.
                    NewLateBinding.LateCall(itfXLWB, null, "Close", new object[] { false }, null, null, null, true);
                    if (Marshal.IsComObject(itfXLWB)) Marshal.FinalReleaseComObject(itfXLWB);
                    //+++++++++++++++++++++++=
                    if (GetCOMServerCreationStatus() == iCOMServerCreationStatus.nCreateObject)
                        NewLateBinding.LateCall(itfWBs, null, "Close", new object[] { }, null, null, null, true);
                    // Workbooks.Close runs only when this helper created Excel, so the other
                    // workbooks of a shared instance stay open. The collection's wrapper is
                    // released either way.
                    if (Marshal.IsComObject(itfWBs)) Marshal.FinalReleaseComObject(itfWBs);
                    // Call the garbage collector

                    GC.Collect();
                    // Collecting and then waiting for finalizers lets any remaining runtime
                    // wrappers drop their COM references before the server is released.
                    GC.WaitForPendingFinalizers();

                } // end if itfXLWB != null
            }
            catch (Exception ex)
            {
                SpannedMsgToLog("ProcessExcelFile(): failed attempt in accessing to Excel document! Exception message: '" + ex.Message + "'.");
            }
            // End 'take action'
            //+++++++++++
            CurrentThread.CurrentCulture = itfCcurrentCulture;
            // Release COM_server object
            ReleaseCOMServerObject();
            return bRetVal;
        }
        #endregion public functions

        #region private functions
        /// <summary>
        /// Prints either the active sheet alone or each visible worksheet whose 1-based position is
        /// in m_WSheetsRangeToPrint. It returns true when at least one sheet printed, and a copy
        /// count below 1 fails before any sheet is touched.
        /// </summary>
        private bool PrintExcelFile(ref object itfXLBook)
        {
            if (m_nCopiesToPrint < 1)
            {
                // to log
                SpannedMsgToLog(" PrintExcelFile() failed: m_nCopiesToPrint = " + Conversions.ToString(m_nCopiesToPrint));
                return false;
            }
            // Processing only default worksheet
            if (m_bPrintDefaultWSOnly)
            {
                object itfDefaultWk = NewLateBinding.LateGet(itfXLBook, null, "ActiveSheet", new object[] { }, null, null, null);
                var bRes = PrintWorksheet(ref itfDefaultWk);
                if(bRes)
                {
                    SpannedMsgToLog(" PrintExcelFile(): Active Worksheet - PrintWorksheet() succeed");
                }
                else
                {
                    SpannedMsgToLog(" PrintExcelFile(): Active Worksheet - PrintWorksheet() failed");
                }

                return bRes;
            }

            // The index counts every worksheet, hidden or not, so positions match workbook order.
            // For example, with sheets 1 to 3 requested and sheet 2 hidden, sheets 1 and 3 print
            // and the result is true.
            int nWKSheetsIndex = 0;
            int nPrintedSheets = 0;
            foreach (object itfWSItem in (IEnumerable)NewLateBinding.LateGet(itfXLBook, null, "Worksheets", new object[] { }, null, null, null))
            {
                object itfWS = itfWSItem;
                nWKSheetsIndex = checked(nWKSheetsIndex + 1);
                // Skip invisble worksheets
                if (Operators.ConditionalCompareObjectNotEqual(NewLateBinding.LateGet(itfWS, null, "Visible", new object[] { }, null, null, null), xlSheetVisible, false))
                {
                    SpannedMsgToLog(" PrintExcelFile(): Worksheet #" + Conversions.ToString(nWKSheetsIndex) + " is skiped because it is hidden");
                    continue; // next itn foreach
                }
                // Skip worksheets out of range
                if (!m_WSheetsRangeToPrint.IsItemInCollection(nWKSheetsIndex))
                {
                    SpannedMsgToLog(" PrintExcelFile(): Worksheet #" + Conversions.ToString(nWKSheetsIndex) + " is skiped because it is out of range");
                    continue; // next in foreach
                }
                if(PrintWorksheet(ref itfWS))
                {
                    nPrintedSheets = checked(nPrintedSheets + 1);
                    SpannedMsgToLog(" PrintExcelFile(): Worksheet #" + Conversions.ToString(nWKSheetsIndex) + " - PrintWorksheet() succeed");
                }
                else
                {
                    SpannedMsgToLog(" PrintExcelFile(): Worksheet #" + Conversions.ToString(nWKSheetsIndex) + " - PrintWorksheet() failed");
                }
            }// end foreach cycle in worksheets
            return (nPrintedSheets>0);
        }// end Function PrintExcelFile
        /// <summary>
        /// Applies orientation once, then for each page range sets zoom and calls PrintOut. The
        /// result becomes true once any range has printed, but an exception in any range turns the
        /// whole call false.
        /// </summary>
        private bool PrintWorksheet(ref object ws)
        {
            bool bRetVal=false;
            int nStartPage;
            int nEndPage;
            int nPagesRangeQuntity;
            // Only Landscape and Portright set Orientation; every other value keeps the sheet's
            // own setting.
            switch (m_nPageOrientation)
            {
                case EPageOrientation.Landscape:
                    NewLateBinding.LateSetComplex(NewLateBinding.LateGet(ws, null, "PageSetup", new object[] { }, null, null, null), null, 
                                          "Orientation", new object[] { xlLandscape }, null, null,
                                          false, true);
                    break;
                case EPageOrientation.Portright:
                    NewLateBinding.LateSetComplex(NewLateBinding.LateGet(ws, null, "PageSetup", new object[] { }, null, null, null), null,
                                          "Orientation", new object[] { xlPortrait }, null, null,
                                          false, true);
                    break;
                default:
                    break;
            }
            try
            {
                nPagesRangeQuntity=m_PagesRange.GetItemsQuantity();
                if(nPagesRangeQuntity >0)
                {
                    // This bound is used both to reject a range whose start is too high and to
                    // close a range that is open-ended.
                    const int xlUpperBoundLimit=32767; // x'7FFF' = 32 767 The maximum size of a workbook file.
                    for(int rngIndex=0;rngIndex<=(nPagesRangeQuntity-1);rngIndex++)
                    {
                        // take lower and upper limits from 'Port ranges' object
                        nStartPage = Conversions.ToInteger(CMath.Maximum(1, m_PagesRange.GeItem(rngIndex).m_nFirst));
                        nEndPage = m_PagesRange.GeItem(rngIndex).m_nLast;
                        //'--------------
                        if (nStartPage > xlUpperBoundLimit)
                        {
                            SpannedMsgToLog(" PrintWorksheet(): Pages range '" + Conversions.ToString(nStartPage) + "-" + Conversions.ToString(nEndPage) + "' is out of the document!");
                            // break rather than continue, so none of the ranges after an
                            // out-of-bounds start is processed.
                            break; // stop processing ranges
                        }

                        // A negative or oversize end becomes 32767, so a range with first 3 and
                        // last -1 asks PrintOut for pages 3 to 32767.
                        if (nEndPage < 0 | nEndPage > xlUpperBoundLimit)
                        {
                            nEndPage = xlUpperBoundLimit;
                        }

                        object itfPageSetup = NewLateBinding.LateGet(ws, null, "PageSetup", new object[] { }, null, null, null);

                        // Zoom document in conformance with parameter
                        switch (m_nWSZoom)
                        {
                            case (int)EFit.fitWidth:
                                NewLateBinding.LateSet(itfPageSetup, null, "Zoom", new object[] { false }, null, null);
      		                    NewLateBinding.LateSet(itfPageSetup, null, "FitToPagesTall", new object[] { false }, null, null);
      		                    NewLateBinding.LateSet(itfPageSetup, null,  "FitToPagesWide", new object[] { 1 }, null, null);
                                break;
                            case (int)EFit.fitHeight:
                                NewLateBinding.LateSet(itfPageSetup, null, "Zoom", new object[] { false }, null, null);
                                NewLateBinding.LateSet(itfPageSetup, null, "FitToPagesTall", new object[] { 1 }, null, null);
                                NewLateBinding.LateSet(itfPageSetup, null, "FitToPagesWide", new object[] { false }, null, null);
                                break;
                            case (int)EFit.fitToPage:
                                NewLateBinding.LateSet(itfPageSetup, null, "Zoom", new object[] { false }, null, null);
                                NewLateBinding.LateSet(itfPageSetup, null, "FitToPagesTall", new object[] { 1 }, null, null);
                                NewLateBinding.LateSet(itfPageSetup, null, "FitToPagesWide", new object[] { 1 }, null, null);
                                break;
                            default:
                                // (0,100) - zoom is in percent, >100 - (Excel zoom!). Excel zoom limits: 10 <= m_nWSZoom % <= 400
                                NewLateBinding.LateSet(itfPageSetup, null, "Zoom", new object[] { m_nWSZoom }, null, null);
                                break;
                        }// end switch (m_nWSZoom)

                        //=======================================
                        SpannedMsgToLog(" PrintWorksheet(): try call PrintOut( " + Conversions.ToString(nStartPage) + ", " + Conversions.ToString(nEndPage) + ", " + 
                            Conversions.ToString(m_nCopiesToPrint)  + ", 0, " + m_sPrinterName + ", " + Conversions.ToString(m_bCollatePrintedCopies) + " )");
                        // PrintOut arguments in order: from, to, copies, no preview, printer name,
                        // print-to-file left missing, and collate.
                        object[] LateCallArgs = { nStartPage, nEndPage, m_nCopiesToPrint, false, m_sPrinterName, Type.Missing, m_bCollatePrintedCopies };
                        // Slots marked here may be written back into the locals and fields below,
                        // so a change the call makes to m_nCopiesToPrint or m_sPrinterName carries
                        // into later ranges and sheets.
                        bool[] argsCopyBack = new bool[] { true, true, true, false, true, false, true };
                        
                        NewLateBinding.LateCall(ws, null, "PrintOut", LateCallArgs, null, null, argsCopyBack, true);
                        if(argsCopyBack[0])
                        {
                            nStartPage = (int)Conversions.ChangeType(LateCallArgs[0], typeof(int));
                        }
                        if (argsCopyBack[1])
                        {
                            nEndPage =  (int)Conversions.ChangeType(LateCallArgs[1], typeof(int));
                        }
                        if(argsCopyBack[2])
                        {
                            m_nCopiesToPrint =(int)Conversions.ChangeType(LateCallArgs[2], typeof(int));
                        }
                        if(argsCopyBack[4])
                        {
                            m_sPrinterName =(string)Conversions.ChangeType(LateCallArgs[4],typeof(string));
                        }
                        if (argsCopyBack[6])
                        {
                            m_bCollatePrintedCopies = (bool)Conversions.ChangeType(LateCallArgs[6], typeof(bool));
                        }

                        // The counter grows by the number of copies per range, not by pages, so
                        // two ranges at 3 copies add 6.
                        m_ProcessedPagesCounter +=1*m_nCopiesToPrint;
                        bRetVal = true;
                        //========================
                    }
                }
                else
                {
                    SpannedMsgToLog(" PrintWorksheet(): Document printing failed! No page ranges to print!");
                }
            }
            catch(Exception ex)
            {
                bRetVal=false;
                SpannedMsgToLog(" PrintWorksheet(): Document printing failed! Exception message = '" + ex.Message + "'.");
            }
            return bRetVal;
        }// end private bool PrintWorksheet(ref object ws)
        /// <summary>
        /// Exports the workbook once per page range through ExportExcelFile, after the same
        /// clamping to 32767 that PrintWorksheet uses. m_ProcessedPagesCounter counts successful
        /// exports, and a failed export moves on to the next range. The result is true when any
        /// export succeeded, unless an exception ends the loop.
        /// </summary>
        private bool ConvertExcelFile(ref object itfXLBook)
        {
            bool bRetVal=false;
            int nStartPage;
            int nEndPage;
            int nPagesRangeQuantity;

            try
            {

                nPagesRangeQuantity = m_PagesRange.GetItemsQuantity();
                if (nPagesRangeQuantity > 0)
                {
                    // short.MaxValue is 32767, the same bound that PrintWorksheet uses.
                    var nUpperRangeLimit = short.MaxValue; // x'7FFF' = 32 767 The maximum size of a workbook file.
                    for (int nRangeIndex = 0; nRangeIndex <= (nPagesRangeQuantity - 1); nRangeIndex++)
                    {
                        // take lower and upper limits from 'Port ranges' object
                        nStartPage = Conversions.ToInteger(CMath.Maximum(1, m_PagesRange.GeItem(nRangeIndex).m_nFirst));
                        nEndPage = m_PagesRange.GeItem(nRangeIndex).m_nLast;

                        if (nStartPage > nUpperRangeLimit)
                        {
                            SpannedMsgToLog(" ConvertExcelFile(): Pages range '" + Conversions.ToString(nStartPage) + "-" + Conversions.ToString(nEndPage) + "' is out of the document!");
                            break; // stop processing ranges
                        }

                        if (nEndPage < 0 | nEndPage > nUpperRangeLimit)
                        {
                            nEndPage = nUpperRangeLimit;
                        }

                        SpannedMsgToLog(" ConvertExcelFile(): try call ExportExcelFile()");
                        // call Export function
                        if (ExportExcelFile(ref itfXLBook, nStartPage, nEndPage))
                        {
                            bRetVal = true;
                            m_ProcessedPagesCounter += 1;
                            SpannedMsgToLog(" ConvertExcelFile(): ExportExcelFile() succeed");
                        }
                        else
                        {
                            SpannedMsgToLog(" ConvertExcelFile(): ExportExcelFile() failed!");
                            continue; // to next 
                        }
                    }
                }// end if No of rouges !=0
                else
                {
                    SpannedMsgToLog(" ConvertExcelFile(): Document converting failed! No page ranges to convert!");
                }
                
            }
            catch(Exception ex)
            {
                bRetVal=false;
                SpannedMsgToLog(" ConvertExcelFile(): Document converting failed! Exception message = '" + ex.Message + "'.");
            }
            return bRetVal;
        }// end private bool ConvertExcelFile(ref object itfXLBook)

        /// <summary>
        /// Writes one page range of the workbook: PDF and XPS go through ExportAsFixedFormat from
        /// nStart to nEnd, while XLS and XLSX go through SaveAs. Output is first written under the
        /// name from CreateUnicueFileName, and the result is whether MoveFile then moves it to the
        /// target.
        /// </summary>
        private bool ExportExcelFile(ref object itfXLBook, int nStart, int nEnd)
        {
            bool bRetVal=false; int nOutFMT;
            string ext;
            string sOutFile = m_sOutputFilePath;
            ext = null;
            // The extension chosen here is used only when -outfile ends with '*'.
            switch (m_OutputFMT)
            {
                case ExcelFileFormat.Pdf:
                    nOutFMT = (int)XlFixedFormatType.xlTypePDF; ext = "pdf";
                    break;
                case ExcelFileFormat.XPS:
                    nOutFMT = (int)XlFixedFormatType.xlTypeXPS; ext = "xps";
                    break;
                case ExcelFileFormat.XLS:
                    nOutFMT = (int)XlFixedFormatType.xlTypeXLS; ext = "xls";
                    break;
                default:
                    nOutFMT = (int)XlFixedFormatType.xlTypeXLSX; ext = "xlsx";
                    break;
            }
            // if '-outfile' ends with '*', use that folder with the source file name and the output format extension.
            if ((m_sOutputFilePath.Substring(m_sOutputFilePath.Length - 1) == "*"))
                sOutFile = CombinePath(m_sOutputFilePath.Substring(0, m_sOutputFilePath.Length - 1), GetFileName(ref this.m_sSRCFile) + "." + ext);

            // if -overwrite is true, remove the existing file
            if (m_bOwervriteExistingFile)
                this.RemoveFile(ref sOutFile);
            string sUnicueFileName = CreateUnicueFileName(ref sOutFile, true); // attach sufix if the file is already exists
                                                                               // Now attempt to Save the file

            try
            {
                SpannedMsgToLog(" ExportExcelFile(): attempt to read ActivePrinter value");
                // ActivePrinter is read for the log only. A failure here is logged and the export
                // still goes ahead.
                SpannedMsgToLog(Conversions.ToString(" ExportExcelFile(): itfXLBook.Application.ActivePrinter = " + NewLateBinding.LateGet(NewLateBinding.LateGet(itfXLBook, null, "Application", new object[] { }, null, null, null), null, "ActivePrinter", new object[] { }, null, null, null)));
            }
            catch (Exception ex)
            {
                SpannedMsgToLog("  ExportExcelFile(): ActivePrinter request failed!' Exception message = '" + ex.Message + "'.");
            }

            try
            {
                switch (nOutFMT)
                {
                    case (int)XlFixedFormatType.xlTypePDF:
                    case (int)XlFixedFormatType.xlTypeXPS:
                        SpannedMsgToLog(" ExportExcelFile(): try call ExportAsFixedFormat('" + sUnicueFileName + "', " + Conversions.ToString(nOutFMT) + ")");
                        //=======================================
                        NewLateBinding.LateCall(itfXLBook, null, "ExportAsFixedFormat", new object[] { nOutFMT, sUnicueFileName ,xlQualityStandard ,true, false ,nStart,nEnd,false }, null, null, null, true);
                        bRetVal = true;
                        break;// end case xlTypePDF, xlTypeXPS:
                    case (int)XlFixedFormatType.xlTypeXLS:
                    case (int)XlFixedFormatType.xlTypeXLSX:
                        SpannedMsgToLog(" ExportExcelFile(): try call SaveAs('" + sUnicueFileName + "', " + Conversions.ToString(nOutFMT) + ")");
                        //=======================================
                        
                        NewLateBinding.LateCall(itfXLBook, null, "SaveAs", new object[] { sUnicueFileName ,nOutFMT }, null, null, null, true);
                        bRetVal = true;
                        //'=============================================
                        break;// end case xlTypeXLS, xlTypeXLSX:
                }//select case eOutFmt
            }// end try saveas
            catch (Exception ex)
            {
                SpannedMsgToLog("  ExportExcelFile(): Document export attempt failed!' Exception message = '" + ex.Message + "'.");
                // An export exception returns false without moving anything.
                return bRetVal;
            }
            if (bRetVal)
            {
                SpannedMsgToLog("  ExportExcelFile(): Document is exported to '" + sUnicueFileName + "'.");
                // MoveFile decides the final result, so an export that was saved but cannot be
                // moved counts as failed.
                bRetVal = MoveFile(ref sUnicueFileName, ref sOutFile);
            }
            else
            {
                SpannedMsgToLog("  ExportExcelFile(): Document export attempt failed!'");
            }

            return bRetVal;
  
        }// end private bool ExportExcelFile(ref object itfXLBook, int nStart, int nEnd)

        #endregion private functions

    } // end class CXLSProcessor

} // end namespace
