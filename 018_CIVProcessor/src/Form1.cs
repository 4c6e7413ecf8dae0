using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Inventor;

namespace CIVProcessor
{
    /// <summary>
    /// Summary description for Form1.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
        #region Constants
        /// <summary>
        /// The verb is lower-cased before it is compared with this value.
        /// </summary>
        private const string m_cPRINT = "print";
        #endregion Constants

        #region Types
        /// <summary>
        /// Sheets range to print.
        /// </summary>
        public class PagesRangeType
        {
            /// <summary>
            /// Print all sheets.
            /// </summary>
            public bool bPrintAll;

            /// <summary>
            /// List of ranges.
            /// </summary>
            public List<RangeItemType> ranges = new List<RangeItemType>();

            #region Class constructor
            /// <summary>
            /// Default class constructor.
            /// </summary>
            public PagesRangeType()
            {
                // All sheets print unless LoadFromString gets a page list.
                bPrintAll = true;
            }
            #endregion Class constructor


            #region LoadFromString()
            /// <summary>
            /// Adds new range from string.
            /// </summary>
            /// <param name="substr">String parameters.</param>
            /// <returns>True if the range was added.</returns>
            private bool AppendRange(string substr)
            {
                // An empty item adds nothing.
                if (substr.Length <= 0)
                    return false;

                RangeItemType item = new RangeItemType();
                int dashPos = substr.IndexOf('-');

                // A part that is not a number makes Convert throw, and then only that item is
                // dropped. "-3" is dropped because the text before the dash is empty. Reversed
                // ranges such as "5-3" are stored as given.
                try
                {
                    // it is one page
                    if (dashPos < 0)
                    {
                        item.nPageFirst = item.nPageLast = Convert.ToInt32(substr);
                    }
                    else // range defined
                    {
                        item.nPageFirst = Convert.ToInt32(substr.Substring(0, dashPos));
                        item.nPageLast = Convert.ToInt32(substr.Substring(dashPos + 1));
                    }

                    ranges.Add(item);
                }
                catch
                {
                    return false;
                }

                return true;
            }
            /// <summary>
            /// Load range from string.
            /// </summary>
            /// <param name="str">"all" or a comma separated list of pages and ranges.</param>
            /// <returns>True if all pages are selected or any range was loaded.</returns>
            public bool LoadFromString(string str)
            {
                // "all" matches in any letter case.
                str = str.ToLower();
                if (str == "all")
                {
                    bPrintAll = true;
                    return true;
                }

                bPrintAll = false;
                int fromPos = 0;
                // The loop runs to n == Length so the last item, which has no comma after it, is
                // still added. For example, "1,3-5" gives {1,1} and {3,5}.
                for (int n = 0; n <= str.Length; n++)
                {
                    if (n == str.Length)
                    {
                        AppendRange(str.Substring(fromPos, n - fromPos));
                        break;
                    }

                    if (str[n] == ',')
                    {
                        AppendRange(str.Substring(fromPos, n - fromPos));
                        fromPos = n = n + 1;
                    }
                }

                // False means no item parsed. bPrintAll is already false by then, so the caller
                // checks the range count.
                return ranges.Count > 0;
            }
            #endregion LoadFromString()


            #region Class RangeItemType
            /// <summary>
            /// One range item.
            /// </summary>
            public class RangeItemType
            {
                /// <summary>
                /// Range first page.
                /// </summary>
                public int nPageFirst;
                /// <summary>
                /// Range last page.
                /// </summary>
                public int nPageLast;

                /// <summary>
                /// Class constructor.
                /// </summary>
                public RangeItemType()
                {
                    nPageFirst = nPageLast = 0;
                }
            };
            #endregion Class RangeItemType
        };

        #endregion Types

        #region Methods
        /// <summary>
        /// Add message to log file
        /// </summary>
        /// <param name="msg"></param>
        private void MsgToLog(string msg)
        {
            // "*" and "no" turn logging off. The path stays "no" until argument 7 is read, so any
            // message logged before that is not written.
            if (sLogFilePath == "*" || sLogFilePath == "no")
                return;

            // проверяем наличие файла
            bool fAppendFile = File.Exists(sLogFilePath);
            // A logging error is ignored so it never changes the exit code.
            try
            {
                // The file is appended to if it exists and created otherwise, in UTF-16.
                using (StreamWriter ws = new StreamWriter(sLogFilePath, fAppendFile, System.Text.Encoding.Unicode))
                {
                    ws.WriteLine("<span>{0}</span>", msg);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Close application with specified exit code.
        /// </summary>
        /// <param name="uExitCode">Exit code</param>
        /// <param name="sErr"></param>
        private void CloseApp(uint uExitCode, string sErr)
        {
            // ExitProcess ends the process and never returns, so the code after each CloseApp call
            // never runs; Form1_Load depends on this. Only 1 gives exit code 0; any other value
            // gives 1.
            MsgToLog("CloseApp(" + sErr + ")");

            // code = 1, if success
            if (uExitCode == 1)
                ExitProcess(0);

            ExitProcess(1); 
        }
        /// <summary>
        /// Close application with specified exit code.
        /// </summary>
        /// <param name="uExitCode"></param>
        private static void ExitProcess(uint uExitCode) => Environment.Exit((int)uExitCode);

        public void AddInventorPath()
        {
            string path = Environment.GetEnvironmentVariable("PATH");

            string path2Add = m_oserver.InstallPath;
            // A 32-bit process on 64-bit Windows uses the Bin32 folder. Otherwise Bin is used.
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                path2Add += "Bin32";
            else
                path2Add += "Bin";

            // The case-insensitive check stops the folder being added twice. The change only
            // affects this process's environment.
            if (path.ToLower().Contains(path2Add.ToLower()))
                return;

            path = path + ";" + path2Add;
            Environment.SetEnvironmentVariable("PATH", path); 
        }
        #endregion Methods


        #region Members
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Inventor Apprentice Server component object.
        /// </summary>
        private ApprenticeServerComponent m_oserver;
        /// <summary>
        /// Apprentice server document.
        /// </summary>
        private ApprenticeServerDocument m_odocument;

        /// <summary>
        /// Command line verb parameter.
        /// </summary>
        private string m_sVerb;
        /// <summary>
        /// Document file path/name.
        /// </summary>
        private string m_sDocumentFile;
        /// <summary>
        /// Printer name.
        /// </summary>
        private string m_sPrinterName;
        /// <summary>
        /// Grayscale mode.
        /// </summary>
        private bool m_bGrayscaleMode;
        /// <summary>
        /// Count of copyes to print.
        /// </summary>
        private int m_nCopyesToPrint;
        /// <summary>
        /// Log file path.
        /// </summary>
        private string sLogFilePath = "no";
        /// <summary>
        /// Page range to print.
        /// </summary>
        private PagesRangeType m_PagesRange = new PagesRangeType();
        /// <summary>
        /// Auto orientation mode for drawing.
        /// </summary>
        private bool m_bAutoOrientation = true;
        #endregion Members

        #region Class constructor
        /// <summary>
        /// Class constructor.
        /// </summary>
        public Form1()
        {
            try
            {
                m_oserver = new ApprenticeServerComponentClass();
                // This runs after the server is created because it reads InstallPath.
                AddInventorPath();
            }
            catch (SystemException ex)
            {
                MsgToLog("Failed to create an instance of ApprenticeServerComponent. Exception message:" + ex.Message);
                // On failure, the process exits with a failure code before InitializeComponent runs.
                CloseApp(0, "new ApprenticeServerComponentClass() failed");
                return;
            }

            m_odocument = null;

            // This attaches Form1_Load, which does all the work while the form loads.
            InitializeComponent();
        }
        #endregion Class constructor

        #region Standard code content
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(285, 213);
            this.Name = "Form1";
            this.Text = "Inventor File Display C# Demo";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }
        #endregion 
        #endregion Standard code content

        /// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
        static void Main() 
        {
            System.Windows.Forms.Application.Run(new Form1());
        }

        private void Form1_Load(object sender, System.EventArgs e)
        {
            // Index 0 is the executable, so the verb is at index 1.
            string[] argsCL = Environment.GetCommandLineArgs();
            if (argsCL.Length < 2)
                CloseApp(0, "");

            // get command line parameters
            m_sVerb = argsCL[1].ToLower();

            switch (m_sVerb)
            {
                // The arguments are: print, file, printer, copies, colormode, pagerange, logfile.
                // This is indexes 1 to 7, so at least 8 entries are needed.
                case m_cPRINT:
                    {
                        // file, printer, copies, colormode, pagerange, logfilepath
                        if (argsCL.Length < 8)
                            CloseApp(0, "");
                        m_sDocumentFile = argsCL[2];
                        if (!File.Exists(m_sDocumentFile))
                            CloseApp(0, "!File.Exists(" + m_sDocumentFile + ")");
                        m_sPrinterName = argsCL[3];

                        // If copies does not parse, grayscale is not read either. Copies then
                        // stays 0 and is rejected below, and grayscale stays false, which means
                        // colour.
                        try
                        {
                            m_nCopyesToPrint = Convert.ToInt32(argsCL[4]);
                            m_bGrayscaleMode = Convert.ToInt32(argsCL[5]) != 0;
                        }
                        catch
                        {
                        }

                        // page range
                        m_PagesRange.LoadFromString(argsCL[6]);
                        // The log path is set only here, so failures before this line are not
                        // logged.
                        sLogFilePath = argsCL[7];
                        
                        if (m_nCopyesToPrint <= 0)
                            CloseApp(0, "nCopyesToPrint <= 0");
                        // A page string that yields no valid item ends with failure instead of
                        // printing all sheets.
                        if (!m_PagesRange.bPrintAll && (m_PagesRange.ranges.Count == 0))
                            CloseApp(0, "!PagesRange.bPrintAll && (PagesRange.ranges.Count == 0)");
                        break;
                    }
                default:
                    CloseApp(0, "Wrong verb value: args[1].ToLower() = '" + m_sVerb + "'");
                    break;
            }

            // open document
            m_odocument = m_oserver.Open(m_sDocumentFile);

            // Print document.
            if (Print())
                CloseApp(1, "success");

            CloseApp(0, "FAIL");
        }

        /// <summary>
        /// Print current document by command line parameters.
        /// </summary>
        /// <returns>Operation result.</returns>
        private bool Print()
        {
            ApprenticePrintManager oprintmanager = m_odocument.PrintManager;

            // Only drawings get orientation, scale and sheet ranges. Other documents print with
            // printer, colour and copies only.
            switch (m_odocument.DocumentType)
            {
                // unknown or missing document - nothing to print
                case DocumentTypeEnum.kUnknownDocumentObject:
                case DocumentTypeEnum.kNoDocument:
                    return false;
                // drawings
                case DocumentTypeEnum.kDrawingDocumentObject:
                    ApprenticeServerDrawingDocument odrawing = (ApprenticeServerDrawingDocument)m_odocument;
                    ApprenticeDrawingPrintManager odrawingprintmanager = (ApprenticeDrawingPrintManager)oprintmanager;

                    // Set the printer.
                    odrawingprintmanager.Printer = m_sPrinterName;

                    // select auto orientation mode
                    if (m_bAutoOrientation)
                    {
                        // Sheets is 1-based. Only the first sheet's shape decides the orientation,
                        // and that orientation applies to every sheet printed.
                        if (odrawing.Sheets[1].Width > odrawing.Sheets[1].Height)
                            odrawingprintmanager.Orientation = PrintOrientationEnum.kLandscapeOrientation;
                        else
                            odrawingprintmanager.Orientation = PrintOrientationEnum.kPortraitOrientation;
                    }

                    // Set the scale mode to best fit.
                    odrawingprintmanager.ScaleMode = PrintScaleModeEnum.kPrintBestFitScale;

                    // Print in color or grayscale.
                    odrawingprintmanager.ColorMode = m_bGrayscaleMode ? PrintColorModeEnum.kPrintGrayScale : PrintColorModeEnum.kPrintColorPalette;

                    // Set the number of copies.
                    odrawingprintmanager.NumberOfCopies = m_nCopyesToPrint;

                    // set sheets to print property
                    if (m_PagesRange.bPrintAll)
                    {
                        odrawingprintmanager.PrintRange = PrintRangeEnum.kPrintAllSheets;

                        // Print
                        odrawingprintmanager.SubmitPrint();
                    }
                    else
                    {
                        odrawingprintmanager.PrintRange = PrintRangeEnum.kPrintSheetRange;

                        if (m_PagesRange.ranges.Count == 0)
                            CloseApp(0, "PagesRange.ranges.Count = 0");

                        // Each range is sent as its own print job with the full copy count. For
                        // example, "1-2,4" with 3 copies gives two jobs of 3 copies each.
                        for (int n = 0; n < m_PagesRange.ranges.Count; n++)
                        {
                            odrawingprintmanager.SetSheetRange(m_PagesRange.ranges[n].nPageFirst, m_PagesRange.ranges[n].nPageLast);

                            // Print
                            odrawingprintmanager.SubmitPrint();
                        }
                    }
                    break;
                // other Inventor documents
                default:
                    // Set the printer.
                    oprintmanager.Printer = m_sPrinterName;

                    // Print in color or grayscale.
                    oprintmanager.ColorMode = m_bGrayscaleMode ? PrintColorModeEnum.kPrintGrayScale : PrintColorModeEnum.kPrintColorPalette;

                    // Set the number of copies.
                    oprintmanager.NumberOfCopies = m_nCopyesToPrint;

                    // Print
                    oprintmanager.SubmitPrint();
                    break;
            }
            // True means the jobs were submitted, not that they have printed.
            return true;
        }
    }
}
