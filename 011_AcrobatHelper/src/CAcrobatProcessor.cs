using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace AcrobatHelper
{
    class CAcrobatProcessor: CCommon
    {
        const string m_sHelperID = "AcrobatHelper";


        // ==========================AcrobatHelper commands section==========================
        public enum PagesHandling
        {
            none = 1,
            fit = 2,
            shrink = 3,
            tileLarge = 4,
            tileAll = 5,
            nUp = 6,
            booklet = 7,
        }

        public string m_sPrinterName;
        public int m_nCopiesToPrint;
        public bool m_bCollatePrintedCopies;
        public int m_nPrintAsImage;
        public PagesHandling m_nPagesHandling;
        public bool m_bCenterPages;
        public bool m_bAutorotatePages;
        public bool m_bChooseTrayBySize;
        public bool m_bOverPrint;
        public string m_sOutputFMT;
        public string m_sOutputFilePath;
        public bool m_bOwervriteExistingFile;


        // ==========================AcrobatHelper runtime section==========================
        public string m_sPDFFile;
        public CRangesCollection m_PagesRange;
        private List<string> m_saOutFilesList;



        // ==========================CAcrobatProcessor definition section==========================
        public CAcrobatProcessor():base("AcrobatHelper")
         {
            m_nCopiesToPrint = 0;
            m_nPagesHandling = PagesHandling.shrink;
            m_bCenterPages = true;
            m_bAutorotatePages = true;
            m_bChooseTrayBySize = true;
            m_bOverPrint = false;
            
            m_sOutputFMT = null;
            m_sOutputFilePath = null;

             // PDF handling section
            m_PagesRange = new CRangesCollection();

             // runtime caches
            m_saOutFilesList = new List<string>();
         }





        // ==========================AcrobatProcessor methods section==========================

        public bool AcrobatHelperLoadCMD()
        {
           // HELPER_NAME.exe -log [ 'filepath' | "no" ] -verb [ print | convert | quit ] -src pdf file name
           // -prn [ printer name ] 

            SpannedMsgToLog("AcrobatHelperLoadCMD() begins");
         
            // ################# prepare cmd line parser instance #################
            CCmdLineParser oCmdLine = new CCmdLineParser(System.Environment.GetCommandLineArgs());

            // ################# setup log section #####################
            // '-log' == Indicates where to place the session log. If this option is omitted, no logging is done
            // Specify this option as one of the following:
            // "no"- No logging
            // Otherwise, a name for filepath the internal log text files e.g "HELPER_NAME_.log"
            // Scripting example:
           // var launchSettings = {'-verb': 'convert', '-log': 'no'};
           // app.launchURL("HELPER_NAME.exe", launchSettings, true);
            SetLogFilePath(oCmdLine.GetFeatureValue("-log", "no"));
            
            SpannedMsgToLog("AcrobatHelperLoadCMD() command line:<br>\r\n" + oCmdLine.GetCommandLine());
            SpannedMsgToLog("AcrobatHelperLoadCMD() parsed features list:<br>\r\n" + oCmdLine.GetFeaturesList());

            // '-verb' == action to be performed with the pdf file
            // Specify either 'convert', 'print', or 'quit'.
            m_sHelperAction = oCmdLine.GetFeatureValue("-verb", "");

            // '-src' == name of the file to be processed, this is optional
            m_sPDFFile = oCmdLine.GetFeatureValue("-src", "");

            // '-prn' == define target printer to send the job, if this option is omitted, the default printer will be used
            m_sPrinterName = oCmdLine.GetFeatureValue("-prn", "");

            // '-copies' == number of copies to be printed, default is equal to 1
            m_nCopiesToPrint = oCmdLine.GetIntegerFeatureValue("-copies", 1);

            // '-collate' == used with option above, false value means 'fastprint', means faster printing but not support collate and slipsheet options, default is true
            m_bCollatePrintedCopies = oCmdLine.GetBooleanFeatureValue("-collate", true);

            // '-prnasimg' == print pages as image, default is 0
            m_nPrintAsImage = oCmdLine.GetIntegerFeatureValue("-prnasimg", 0);

            // '-phandling' == (page scaling) Specifies the type of scaling to perform for each page, based on the printer printable area.
                /* "None" ==    Doesn't scale the pages.
                    "Fit", == Scales pages to fit the printer's printable area.
                    "Shrink", is the default
                    "Tile Large Pages"
                    "Tile All Pages"
                    "N-up"
                    "Booklet"
                */
            m_nPagesHandling = (PagesHandling)oCmdLine.GetIntegerFeatureValue("-phandling", (int)PagesHandling.shrink);

            // '-traybysize' use of printer's paper tray selected based on its length of pdf page, default is true
            m_bChooseTrayBySize = oCmdLine.GetBooleanFeatureValue("-traybysize", true);

            // '-autorotate' automatically rotates each page to fit the target printer, default is true
            m_bAutorotatePages = oCmdLine.GetBooleanFeatureValue("-autorotate", true);

            // '-center' centers each page within the target paper, default is true
            m_bCenterPages = oCmdLine.GetBooleanFeatureValue("-center", true);

            // '-prange' comma separated range of pages contained in the file to be printed,
            // since we have not necessarily processed file yet, we just keep this string to be able to parse at the moment of real using
            m_PagesRange.Add(oCmdLine.GetFeatureValue("-prange", "all"));

            // '-outfmt' is the format of the target file, legal values are 'pdf', 'pdfa', 'pdfx', 'doc', 'docx', 'xlsx', 'rtf', 'jpg', 'png', 'tiff', 'html'
            m_sOutputFMT = oCmdLine.GetFeatureValue("-outfmt", "");

            // '-outfile' is the full path of the target file, its rightmost extension must keep pace with FMT
            m_sOutputFilePath = oCmdLine.GetFeatureValue("-outfile", "");

            // '-overwrite' overwrite existing target file, default is false
            m_bOwervriteExistingFile = oCmdLine.GetBooleanFeatureValue("-overwrite", false);

            // '-overprint' apply or not watermark-on-sample-print setting, default is false
            m_bOverPrint = oCmdLine.GetBooleanFeatureValue("-overprint", false);
            
            SpannedMsgToLog("AcrobatHelperLoadCMD() succeed.");
            return (true);
         }




        public bool AcrobatQuit(System.Object x)
        {
            NewLateBinding.LateCall(x, null, "Exit", new object[0], null, null, null, true);
            SpannedMsgToLog("AcrobatQuit() function succeed.");
            return true;
        }




        public bool ProcessAcrobatFile()
        {
         // declarations
         object app_obj = null;
         object avdoc_obj = null;
         object pdDoc_obj;
         int nPDFPages;
         object jsObj;
         bool bSucceedProcess = false;
         bool bDocReady;
         
            SpannedMsgToLog("ProcessAcrobatFile(): Attempt to process document file '" + m_sPDFFile + "'." );
            string sFilePath = GetProcessableDocumentFile(ref m_sPDFFile);

         // ************** Create and open Acrobat document **************
         try
            {
                string sAcroApp = "AcroExch.App";

                // this may cause Adobe Acrobat to start, as an external process
                app_obj = GetCOMServerObject(ref sAcroApp, AcrobatQuit);
            }
         catch(Exception e)
            {
              ErrorMsgToLog("ProcessAcrobatFile(): 'AcroExch.App' instance creation failed! Exception message: '" + e.Message + "'.");
              return(false);
            }


            // try to hide the application only in case it was created by us
         try
            {
                // The application is hidden only when this process created it, so an Acrobat
                // instance the user already had open stays visible.
                if (GetCOMServerCreationStatus() == iCOMServerCreationStatus.nCreateObject)
                {
                    // Hide the main menu.
                    NewLateBinding.LateCall(app_obj, null, "Hide", new object[0], null, null, null, true);
                }
            }
         catch(Exception e)
            {
               ErrorMsgToLog("ProcessAcrobatFile(): fail in changing application visibility. Exception message: '" + e.Message + "'.");
            }


         // ************** Create instance of AVDoc object **************
         try
         {
                SpannedMsgToLog("ProcessAcrobatFile(): Attempt to CreateObject('AcroExch.AVDoc')");
                avdoc_obj = Interaction.CreateObject("AcroExch.AVDoc", "");
         }
         catch (System.Exception e)
         {
                ErrorMsgToLog("ProcessAcrobatFile(): fail in CreateObject('AcroExch.AVDoc'). Exception message: '" + e.Message + "'.");
                ReleaseCOMServerObject();
                return(false);
         }
        
            // open document file
         try
         {
               SpannedMsgToLog("ProcessAcrobatFile(): Attempt to open file '" + sFilePath + "'.");

               object[] prms = new object[] { sFilePath, "" };
               bool[] bChanged = new bool[] {true, false};
               // The byref flag on the first argument lets Open hand back a changed path. The
               // second argument, the title, is not copied back.
               object bOpened = NewLateBinding.LateGet(avdoc_obj, null, "Open", prms, null, null, bChanged);
               if (bChanged[0])
               {
                   sFilePath = (string) Conversions.ChangeType(prms[0], typeof(string));
               }
               // Open returning false is turned into an exception so that the cleanup path below
               // runs once for both kinds of failure.
               if (Operators.ConditionalCompareObjectEqual(bOpened, false, false))
               {
                   throw (new Exception("AVDocument.Open('" + sFilePath + "') failed!"));
               };
         }
         catch (System.Exception e)
         {
               ErrorMsgToLog("ProcessAcrobatFile(): '" + sFilePath + "' file loading failed! Exception message: '" + e.Message + "'.");
               if (Marshal.IsComObject(avdoc_obj)) Marshal.FinalReleaseComObject(avdoc_obj);
               ReleaseCOMServerObject();
               return(false);
         }
         
         // Every step after this is gated by bDocReady, so one failure skips the rest while still
         // reaching ReleaseCOMServerObject.
         bDocReady = avdoc_obj != null;
         if(bDocReady)
         {
            SpannedMsgToLog("ProcessAcrobatFile(): Document is loaded: '" + sFilePath + "'.");
         }
         else
         {
               ErrorMsgToLog("ProcessAcrobatFile(): failed attempt in access to Acrobat document COM object!");
         }


            // ################# get the pointer to the pdf document inst #################
            // collect the doc pages amount
            pdDoc_obj = null;
            nPDFPages = 0;
            jsObj = null;
         if (bDocReady)
         {
            try
            {
                  SpannedMsgToLog("ProcessAcrobatFile(): Attempt to call 'AVDocument.GetPDDoc()'");
                  pdDoc_obj = NewLateBinding.LateGet(avdoc_obj, null, "GetPDDoc", new object[0], null, null, null);
            }
            catch (System.Exception e)
            {
                   ErrorMsgToLog("ProcessAcrobatFile(): 'AVDocument.GetPDDoc()' call failed! Exception message: '" + e.Message + "'.");
                   bDocReady = false;
            }
         }

         if (bDocReady)
         {
            try
            {
                   nPDFPages = Conversions.ToInteger(NewLateBinding.LateGet(pdDoc_obj, null, "GetNumPages", new object[0], null, null, null));
            }
            catch (System.Exception e)
            {
                   ErrorMsgToLog("ProcessAcrobatFile(): 'PDDocument.GetNumPages()' call failed! Exception message: '" + e.Message + "'.");
                   // The document is closed with true, which means without saving, before the
                   // object is released, so Acrobat does not keep the file open.
                   NewLateBinding.LateCall(avdoc_obj, null, "Close", new object[] {true}, null, null, null, true);
                   if (Marshal.IsComObject(avdoc_obj)) Marshal.FinalReleaseComObject(avdoc_obj);
                   bDocReady = false;
            }
         }


            // ################# get the instance of JS object #################
         if (bDocReady)
         {
            try
            {
                  SpannedMsgToLog("ProcessAcrobatFile(): Attempt to get access to JavaScript automation.");
                  jsObj = NewLateBinding.LateGet(pdDoc_obj, null, "GetJSObject", new object[0], null, null, null);
            }
            catch (System.Exception e)
            {
                   ErrorMsgToLog("ProcessAcrobatFile(): Attempt to get access to JavaScript automation failed! Exception message: '" + e.Message + "'.");
                   NewLateBinding.LateCall(avdoc_obj, null, "Close", new object[] {true}, null, null, null, true);
                   if (Marshal.IsComObject(avdoc_obj)) Marshal.FinalReleaseComObject(avdoc_obj);
                   bDocReady = false;
            }
         }


         // ************** Process document **************
         if (bDocReady)
         {
            try
            {

               // The action names come from shared constants. The print constant is also used
               // below as the name of the JavaScript method, so its value must stay "print".
               switch (m_sHelperAction)
               {
                  case m_sPRINT:
                     {
                         // http://livedocs.adobe.com/acrobat_sdk/9/Acrobat9_HTMLHelp/wwhelp/wwhimpl/common/html/wwhelp.htm?context=Acrobat9_SDK_HTML&file=common_acrobat_api_reference.042.05.html
                        bSucceedProcess = PrintAcrobatFile(ref jsObj, nPDFPages);
                        break;
                     }
                  case m_sCONVERT:
                     {
                        bSucceedProcess = ConvertAcrobatFile(ref jsObj, nPDFPages);
                        break;
                     }
                  case m_sGETINFO:
                     {
                        bSucceedProcess = GetAcrobatFileInfo(nPDFPages);
                        break;
                     }
                  default:
                     {
                        // An unknown verb leaves bSucceedProcess false, but the document is still
                        // closed below.
                        ErrorMsgToLog("ProcessAcrobatFile() error: Invalid action name: '" + m_sHelperAction + "'!");
                        break;
                     }
               }

               SpannedMsgToLog("ProcessAcrobatFile(): Attempt to close file '" + sFilePath + "'.");
                  // Close the document without saving.
               // AVDocClose should be before PDDocClose http://help.adobe.com/en_US/acrobat/cpsid_93331/index.html
               //IAVDoc.Close when you close a PDF document (by calling it's Close method) the PDDoc object is  freed as well.

                NewLateBinding.LateCall(avdoc_obj, null, "Close", new object[] {true}, null, null, null, true);
                if (Marshal.IsComObject(avdoc_obj)) Marshal.FinalReleaseComObject(avdoc_obj);
                      
            }
            catch (System.Exception e)
            {
                   ErrorMsgToLog("ProcessAcrobatFile(): failed attempt in accessing to Acrobat document! Exception message: '" + e.Message + "'.");
            }
         }
        
            // The server object is released on every path that reaches this point, including after
            // earlier failures.
            ReleaseCOMServerObject();
            return (bSucceedProcess);
        }



      //
      // function GetAcrobatFileInfo
      //
      private bool GetAcrobatFileInfo(int nPDFPages)
      {
         int nFirstPage;
         int nLastPage;
         CRange PagesRange;
         CRange curPagesRange;
         
         for (int rc = 0; rc <= (m_PagesRange.GetItemsQuantity() - 1); rc++)
         {
            // get integer page range from the loaded string
            PagesRange = m_PagesRange.GeItem(rc);
            nFirstPage = PagesRange.m_nFirst;
            nLastPage = PagesRange.m_nLast;

            // intersect PDF physical page range with ranges entered for printing
            curPagesRange = new CRange(nFirstPage, nLastPage).IntersectionWith(new CRange(1, nPDFPages));
            // compute finally processed pages
            if (!Information.IsNothing(curPagesRange))
               m_ProcessedPagesCounter += (curPagesRange.Length()*m_nCopiesToPrint);
         }

         // This returns true when the counter is positive, including pages counted earlier in the
         // run.
         return (m_ProcessedPagesCounter > 0);
      }


        public void AppendDirToList(ref List<string> srcFilesList, string sDirPath, string sFindMask, bool bScanSubfolders)
        {
            // in current folder
            DirectoryInfo dir = new DirectoryInfo(sDirPath);
            // Only the name and extension part of the mask is used, so any directory given in it
            // is ignored in favour of sDirPath.
            FileInfo[] fileInfoList = dir.GetFiles(GetFileNameExt(ref sFindMask));
            foreach (FileInfo fileInfo in fileInfoList)
            {
                srcFilesList.Add(fileInfo.FullName);
                // One dot is written per file as console progress.
                Console.Write(".");
            }

            // in sub folders
            if (bScanSubfolders == true)
            {
                DirectoryInfo[] subdirInfoList = dir.GetDirectories();
                foreach (DirectoryInfo subdirInfo in subdirInfoList)
                    AppendDirToList(ref srcFilesList, subdirInfo.FullName, sFindMask, bScanSubfolders);
            }
        }


     // ==========================================================================================================================================
     // function ConvertAcrobatFile
     //
     // http://help.adobe.com/en_US/acrobat/cpsid_93331/index.html
     // http://help.adobe.com/en_US/acrobat/cpsid_93331/index.html#AcroJS_HTMLHelp/AcrobatJSAPIReference/Doc/com/adobe/acrobat/doc.html
     //
     // Attempt to export to Microsoft Office or HTML: ".html", ".doc", ".docx", ".rtf", ".xlsx", ".jpg", ".jpeg", ".png", ".tif"
     // Supported conversions available only via 'SaveAs' function of Acrobat XI, only Adobe Acrobat Pro x64 version is suitable, but in Acrobat DC - implemented
     // 
     // Attempt to export to PDF: ".pdf"
     // Supported also adding conformance: PDF/A-1b conformance, PDF/X-1a conformance
     // Optionally, documents can be saved after converting them to conform to the PDF/A-1b , PDF/X-1a  standard. 
     // Only files with the .pdf extension are converted to PDF/A-1b, PDF/X-1a conforming documents; file types other than .pdf are not converted
     // to compliant PDF/A-1b documents.   Conversion is performed on the specified PDF file. 
     // http://www.acrobatusers.com/tips/create-pdfa/   // https://www.callassoftware.com/
     // http://www.acrobatusers.com/tutorials/callas/
     // http://livedocs.adobe.com/acrobat_sdk/9.1/Acrobat9_1_HTMLHelp/wwhelp/wwhimpl/common/html/wwhelp.htm?context=Acrobat9_1_SDK_HTML&file=interapp.157.5.html
     // http://livedocs.adobe.com/acrobat_help/acrobat_dc/Acrobat_DC_AIP_Guide.pdf
     // conversion is done with http://help.adobe.com/en_US/acrobat/standard/using/WS58a04a822e3e50102bd615109794195ff-7c4fa.html
     //
     private bool ConvertAcrobatFile(ref object jsObj, int nPDFPages)
      {
         string sConformance = "";
         string sOutputFilePath;
         string sSaveFileName;
         List<string> saOutputFilesList;
         string sCondPath;
            
         // select the conversion id for the requested output format
         switch (m_sOutputFMT.ToLower())
         {
            case "pdfa":
               {
                  sConformance = "com.callas.preflight.pdfa";
                  break;
               }
            case "pdfx":
               {
                  sConformance = "com.callas.preflight.pdfx";
                  break;
               }
            case "doc":
               {
                  sConformance = "com.adobe.acrobat.doc";
                  break;
               }
            case "docx":
               {
                  sConformance = "com.adobe.acrobat.docx";
                  break;
               }
            case "rtf":
               {
                  sConformance = "com.adobe.acrobat.rtf";
                  break;
               }
            case "xlsx":
               {
                  sConformance = "com.adobe.acrobat.xlsx";
                  break;
               }
            case "tif":
            case "tiff":
               {
                  sConformance = "com.adobe.acrobat.tiff";
                  break;
               }
            case "htm":
            case "html":
               {
                  sConformance = "com.adobe.acrobat.html";
                  break;
               }
            case "jpeg":
            case "jpg":
               {
                  sConformance = "com.adobe.acrobat.jpeg";
                  break;
               }
            case "png":
               {
                  sConformance = "com.adobe.acrobat.png";
                  break;
               }
            default:
               {
                  sConformance = "";
                  break;
               }
         }

         // optionaly change target output file name
         sOutputFilePath = m_sOutputFilePath; 
         // Unless overwriting is allowed, the target name is made unique so no existing file is
         // replaced.
         if (m_bOwervriteExistingFile == false)
            sOutputFilePath = CreateUnicueFileName(ref sOutputFilePath, false);

         // The export is first written into the helper folder under a unique name, and then moved
         // to the target directory afterwards.
         sCondPath = CombinePath(GetHelperFolderPath(), GetFileNameExt(ref sOutputFilePath));
         sSaveFileName = CreateUnicueFileName(ref sCondPath, false);


         saOutputFilesList = new List<string>();

         // Save PDF as another file.
         try
         {
            // With no conversion id the one-argument SaveAs is used, and Acrobat picks the format
            // from the file extension. Unknown -outfmt values, including "pdf", take this path.
            if (Operators.CompareString("", sConformance, false) == 0)
            {
               object[] prms = new object[] { sSaveFileName };
               bool[] bChanged = new bool[] { true };
               
               NewLateBinding.LateCall(jsObj, null, "SaveAs", prms, null, null, bChanged, true);
               if (bChanged[0])
               {
                  sSaveFileName = (string) Conversions.ChangeType(prms[0], typeof(string));
               }
            }
            else
            {
               object[] prms = new object[] { sSaveFileName, sConformance };
               bool[] bChanged = new bool[] { true, true };
               
               NewLateBinding.LateCall(jsObj, null, "SaveAs", prms, null, null, bChanged, true);
               if (bChanged[0])
               {
                  sSaveFileName = (string) Conversions.ChangeType(prms[0], typeof(string));
               }
               
               if (bChanged[1])
               {
                  sConformance = (string) Conversions.ChangeType(prms[1], typeof(string));
               }
            }

            // 'SaveAs' http://help.adobe.com/acrobat_sdk/10/Acrobat10_1_HTMLHelp/Acrobat10_1_SDK_HTML/JS_API_AcroJS.14.14.html#1401812
            // Deprecated:  http://help.adobe.com/en_US/acrobat/9.0/Professional/jsapiref/WS6D6619A3-86F0-44c4-910C-E9BCC8976E93.html
            // calling the function does not allow to tell the Acrobat in deep the precise file name is changed, we have to manualy enum files in target directory

            // Enumerate saved files
            saOutputFilesList = new List<string>();
            // SaveAs can write several files, for example one image per page, with names Acrobat
            // derives from the requested one. They are found by the mask name*ext in the helper
            // folder and sorted so the reported order is stable.
            string sOutputFilesMask = GetFileName(ref sSaveFileName) + "*" + GetFileExt(ref sSaveFileName);
            AppendDirToList(ref saOutputFilesList, GetHelperFolderPath(), sOutputFilesMask, false);
            saOutputFilesList.Sort();
         }
         catch (System.Exception e)
         {
            ErrorMsgToLog("ConvertAcrobatFile(): SaveAs('" + sSaveFileName + "', '" + sConformance + "') failed! Exception message: '" + e.Message + "'");
         }


         // Move the converted file to the required destination path
         if (saOutputFilesList.Count > 0)
         {
            foreach(string sSavedFilePath in saOutputFilesList)
            {
               string sFilePath = sSavedFilePath;
               SpannedMsgToLog("ConvertAcrobatFile(): Document is exported to '" + sFilePath + "' (" + GetFileLength(ref sFilePath).ToString() + " bytes)");
               
               // Move the converted file to the required destination path
               // 1st file name means base file name
               sCondPath = CombinePath(GetFileDirectory(ref sOutputFilePath), GetFileNameExt(ref sFilePath));
               // Each moved file gets a unique name in the destination. Only files that moved are
               // added to the output list.
               string sTargetFileName = CreateUnicueFileName(ref sCondPath, false);
               if (MoveFile(ref sFilePath, ref sTargetFileName))
                  m_saOutFilesList.Add(sTargetFileName);
            }
            
            // For a conversion the whole document counts once, whatever page range was given.
            m_ProcessedPagesCounter += nPDFPages;
         }
         else
         {
            ErrorMsgToLog("ConvertAcrobatFile(): Document export attempt failed!'");
         }

         // Success depends on the list for the whole run, so files from an earlier call also
         // count.
         return (m_saOutFilesList.Count > 0);
      }



      //
      // function PrintAcrobatFile
      //
      private bool PrintAcrobatFile(ref object jsObj, int nPDFPages)
      {
            // ************** Get access to PrintParams object(sets the printing context) **************
            // PrintParams object to configure printing context
            // http://livedocs.adobe.com/acrobat_help/acrobat_dc/Acrobat_DC_AIP_Guide.pdf
            object pp;

            // Copies below 1 are rejected before any print setting is touched.
            if (m_nCopiesToPrint < 1)
            {
                ErrorMsgToLog(" PrintAcrobatFile() failed: m_nCopiesToPrint = " + Conversions.ToString(m_nCopiesToPrint));
                return (false);
            }
         
         try
         {
               SpannedMsgToLog(" PrintAcrobatFile(): Attempt to get access to PrintParams object");
               pp = NewLateBinding.LateGet(jsObj, null, "getPrintParams", new object[0], null, null, null);
         }
         catch (System.Exception e)
         {
               ErrorMsgToLog(" PrintAcrobatFile(): Attempt to get access to PrintParams object failed! Exception message: '" + e.Message + "'.");
               return(false);
         }
         
         // ################# setup the printer and define printing flags #################
         try
         {
               SpannedMsgToLog(" PrintAcrobatFile(): Attempt to change printing preferences.");
               NewLateBinding.LateSet(pp, null, "printerName", new object[] {m_sPrinterName}, null, null);
               // Interaction is set to silent so print() shows no dialog, since this helper runs
               // without a user.
               NewLateBinding.LateSet(pp, null, "interactive", new object[] {NewLateBinding.LateGet(NewLateBinding.LateGet(NewLateBinding.LateGet(pp, null, "constants", new object[0], null, null, null), null, "interactionLevel", new object[0], null, null, null), null, "silent", new object[0], null, null, null)}, null, null);
               // The enum value is passed as its integer, 1..7, matching the order of the
               // pageHandling constants. A number outside that range from -phandling is passed
               // through unchanged.
               NewLateBinding.LateSet(pp, null, "pageHandling", new object[] {m_nPagesHandling}, null, null);

               if (m_nPrintAsImage > 0)
               {
                  NewLateBinding.LateSet(pp, null, "printAsImage", new object[] {true}, null, null);
                  // The -prnasimg value is used as both the switch and the bitmap DPI. For
                  // example, 300 turns image printing on at 300 DPI, and 0 or less turns it off.
                  NewLateBinding.LateSet(pp, null, "bitmapDPI", new object[] {m_nPrintAsImage}, null, null);
               }
               else
               {
                  NewLateBinding.LateSet(pp, null, "printAsImage", new object[] {false}, null, null);
               }
               
            object fl = NewLateBinding.LateGet(NewLateBinding.LateGet(pp, null, "constants", new object[0], null, null, null), null, "flagValues", new object[0], null, null, null);
               
               if (m_bCenterPages)
               {
                  // Flags are changed bit by bit on the current value. AND with NOT clears the
                  // bit, OR sets it, so flags that are not touched keep whatever Acrobat already
                  // had.
                  NewLateBinding.LateSet(pp, null, "flags", new object[] {Operators.AndObject(NewLateBinding.LateGet(pp, null, "flags", new object[0], null, null, null), Operators.NotObject(NewLateBinding.LateGet(fl, null, "suppressCenter", new object[0], null, null, null)))}, null, null);
               }
               else
               {
                  NewLateBinding.LateSet(pp, null, "flags", new object[] {Operators.OrObject(NewLateBinding.LateGet(pp, null, "flags", new object[0], null, null, null), NewLateBinding.LateGet(fl, null, "suppressCenter", new object[0], null, null, null))}, null, null);
               }
               
               if (m_bAutorotatePages)
               {
                  NewLateBinding.LateSet(pp, null, "flags", new object[] {Operators.AndObject(NewLateBinding.LateGet(pp, null, "flags", new object[0], null, null, null), Operators.NotObject(NewLateBinding.LateGet(fl, null, "suppressRotate", new object[0], null, null, null)))}, null, null);
                  NewLateBinding.LateSet(pp, null, "nUpAutoRotate", new object[] {true}, null, null);
               }
               else
               {
                  NewLateBinding.LateSet(pp, null, "flags", new object[] {Operators.OrObject(NewLateBinding.LateGet(pp, null, "flags", new object[0], null, null, null), NewLateBinding.LateGet(fl, null, "suppressRotate", new object[0], null, null, null))}, null, null);
                  NewLateBinding.LateSet(pp, null, "nUpAutoRotate", new object[] {false}, null, null);
               }
               
               if (m_bChooseTrayBySize)
               {
                  NewLateBinding.LateSet(pp, null, "flags", new object[] {Operators.OrObject(NewLateBinding.LateGet(pp, null, "flags", new object[0], null, null, null), NewLateBinding.LateGet(fl, null, "setPageSize", new object[0], null, null, null))}, null, null);
               }
               else
               {
                  NewLateBinding.LateSet(pp, null, "flags", new object[] {Operators.AndObject(NewLateBinding.LateGet(pp, null, "flags", new object[0], null, null, null), Operators.NotObject(NewLateBinding.LateGet(fl, null, "setPageSize", new object[0], null, null, null)))}, null, null);
               }
               
               if (m_bOverPrint)
               {
                  NewLateBinding.LateSet(pp, null, "flags", new object[] {Operators.OrObject(NewLateBinding.LateGet(pp, null, "flags", new object[0], null, null, null), NewLateBinding.LateGet(fl, null, "applyOverPrint", new object[0], null, null, null))}, null, null);
               }
               else
               {
                  NewLateBinding.LateSet(pp, null, "flags", new object[] {Operators.AndObject(NewLateBinding.LateGet(pp, null, "flags", new object[0], null, null, null), Operators.NotObject(NewLateBinding.LateGet(fl, null, "applyOverPrint", new object[0], null, null, null)))}, null, null);
               }
         }
         catch (System.Exception e)
         {
               ErrorMsgToLog(" PrintAcrobatFile(): Attempt to change printing preferences! Exception message: '" + e.Message + "'.");
               return(false);
         }
         

            // ################# select variant of collating #################
            bool result = false;
            if (m_bCollatePrintedCopies)
            {
                // one by one copies requested
                NewLateBinding.LateSet(pp, null, "NumCopies", new object[] { 1 }, null, null); // every time we print document forcefully being set to 1 - one copy
                // The result is overwritten on each pass, so only the last copy's outcome is
                // returned.
                for (int cc = 1; cc <= m_nCopiesToPrint; cc++)
                    result = PrintTheDocument(ref pp, ref jsObj, nPDFPages);
            }
            else
            {
                // all copies requested at once
                NewLateBinding.LateSet(pp, null, "NumCopies", new object[] { m_nCopiesToPrint }, null, null); // every time we print document forcefully being set to needed number of copies
                result = PrintTheDocument(ref pp, ref jsObj, nPDFPages);
            }

            return (result);
      }


      public bool PrintTheDocument(ref object pp, ref object jsObj, int nPDFPages)
      {
         int nFirstPage;
         int nLastPage;
         bool retVal = false;
                
         // ################# do print #################
         try
         {
                int n = m_PagesRange.GetItemsQuantity();
                if (n>0)
                {
                    for (int rc = 0; rc <= (n - 1); rc++)
                    {
                        // Pages are 1-based here. A negative page counts from the last one (-1 is
                        // the last page, -2 the one before it). Then a first page below 1 is raised
                        // to 1, and a last page still negative or beyond the document is cut down
                        // to the page count. For example, a range of 0..-1 on a 12-page file prints
                        // pages 1..12, and -2..-2 prints page 11.
                        nFirstPage = m_PagesRange.GeItem(rc).m_nFirst;
                        nFirstPage = Conversions.ToInteger(CMath.Maximum(1, nFirstPage < 0 ? nPDFPages + 1 + nFirstPage : nFirstPage));
                        nLastPage = m_PagesRange.GeItem(rc).m_nLast;
                        if (nLastPage < 0)
                            nLastPage = nPDFPages + 1 + nLastPage;

                        // This stops the loop for this range and for every range after it. Pages
                        // already printed from earlier ranges stay counted, and retVal stays true
                        // if any range printed.
                        if (nFirstPage > nPDFPages)
                        {
                            SpannedMsgToLog(" PrintAcrobatFile(): Pages range '" + Conversions.ToString(nFirstPage) + "-" + Conversions.ToString(nLastPage) + "' is out of the document!");
                            break;
                        }
                        if (nLastPage<0 || nLastPage>nPDFPages)
                            nLastPage = nPDFPages;

                        NewLateBinding.LateSet(pp, null, "firstPage", new object[] { nFirstPage - 1 }, null, null); // PrintParams range properties are zero-based
                        NewLateBinding.LateSet(pp, null, "lastPage", new object[] { nLastPage - 1 }, null, null);
                        SpannedMsgToLog(" PrintAcrobatFile(): try call print()");

                        object[] prms = null;
                        bool[] bChanged = null;
                        bChanged = new bool[] { true };
                        prms = new object[] { pp };
                        // Alert: value of 'pp' may be changed by the call, means it has to be marshalled back via 'pp = prms[0];'
                        NewLateBinding.LateCall(jsObj, null, m_sPRINT, prms, null, null, bChanged, true); 
                        if (bChanged[0])
                        {
                            pp = prms[0]; // marshalling to ByRef parameter
                        }

                        SpannedMsgToLog(" PrintAcrobatFile(): print() succeed");
                        // In collate mode this method runs once per copy and prints one copy;
                        // otherwise it prints all copies at once. 3 copies of pages 2..5 add
                        // (5-2+1)*3 = 12 either way.
                        m_ProcessedPagesCounter += (nLastPage - nFirstPage + 1) * (m_bCollatePrintedCopies ? 1 : m_nCopiesToPrint);
                        retVal = true;
                    }
                }
            }
         catch (System.Exception e)
         {
                ErrorMsgToLog(" PrintAcrobatFile(): Attempt to call 'print()' failed! Exception message: '" + e.Message + "'.");
                return(false);
         }

         return (retVal);
      }


      public void AcroCloseHelperApp(bool rc = false)
        {
            SpannedMsgToLog("AcroCloseHelperApp() begins");

            Clean();

            // Only convert writes the data block that the parent script reads. Every other action
            // goes through the common close.
            switch (m_sHelperAction)
            {
                // action output is text which will be passed to the parent 
                case m_sCONVERT:
                    {
                        double fTimeSpent = -1.0;
                        if (!Information.IsNothing(m_HelperStartTime) == true)
                            fTimeSpent = (DateAndTime.Now.ToLocalTime() - m_HelperStartTime).TotalSeconds;

                        Clean();

                        SpannedMsgToLog("TimeSpent= " + fTimeSpent.ToString() + " sec");
                        if (rc)
                        {
                            // The result block lists the page count, the file count and each file
                            // as f1, f2 and so on, between data markers, so the caller can parse
                            // it.
                            TextMsgToLog("<!--data-->");
                            TextMsgToLog("PageCount=" + Conversions.ToString(m_ProcessedPagesCounter));
                            TextMsgToLog("FilesCount=" + Conversions.ToString(m_saOutFilesList.Count));
                            int nFile = 1;
                            foreach(string sFilePath in m_saOutFilesList)
                            {
                                TextMsgToLog("f" + Conversions.ToString(nFile) + "=\"" + sFilePath + "\"");
                                nFile += 1;
                            }

                            TextMsgToLog("<!--/data-->");

                            SpannedMsgToLog("CloseHelperApp( 'success' )");
                            SpannedMsgToLog("------------------------------");
                            // The process exits here, so the common close below never runs for
                            // convert. The exit code is 0 on success and 1 on failure.
                            CCommon.ExitProcess(0);
                        }
                        else
                        {
                            SpannedMsgToLog("CloseHelperApp( 'FAIL!' )");
                            SpannedMsgToLog("------------------------------");

                            CCommon.ExitProcess(1);
                        }
                        return;
                    }
            }

            // exit with default msgs to log
            CloseHelperApp(rc);
        }

    }

}
