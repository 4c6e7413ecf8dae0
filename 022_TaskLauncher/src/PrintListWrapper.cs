/*
 * Prints a list of files described in an INI query and writes per-file results back into the same
 * INI object. PrintFileList reads a shared set of print settings plus one F_<n> section per file.
 * For each file it builds a list item with its own settings, from AddItemPrintSettingsFromIni, and
 * macro values. It then sends everything in one call to the main window's task processor. On
 * success the INI is cleared and refilled with a Result section, whose text is returned through
 * result. The wrapper relies on the application's main window, and that window's log, having been
 * set up before it is constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Utils;
using FCTaskProc;

namespace TaskLauncher
{
    class PrintListWrapper
    {
        MainWindow mw;
        MainWindow.TPLog log;

        /// <summary>
        /// Application.Current.MainWindow must already be a MainWindow. Otherwise the cast yields
        /// null and reading mw.log throws here.
        /// </summary>
        internal PrintListWrapper()
        {
            mw = Application.Current.MainWindow as MainWindow;
            log = mw.log;
        }

        /// <summary>
        /// Returns BadQueryFilename when FileListItems is 0 or absent, and PrinterNameNotDefined
        /// when the printer name is empty. It returns TaskRetInternalError when a file section has
        /// no Path, and TaskRetExceptionError after any exception, with its message appended to
        /// errorDetails. Otherwise it returns PrintFiles' own code.
        /// </summary>
        internal Utils.ERetcode PrintFileList(Utils.IniFile ini, ref string result, ref string errorDetails)
        {
            DateTime tm = DateTime.Now;

            // Only 0 is rejected. A negative count skips the loop and sends an empty item list.
            int filesInQueue = ini.GetInt("Query", "FileListItems", 0);
            if (filesInQueue == 0)
                return Utils.ERetcode.BadQueryFilename;

            ERetcode ret = ERetcode.TaskRetOtherError;
            try
            {
                ITaskProc.PrintList_DataExchange printData = new ITaskProc.PrintList_DataExchange()
                {
                    CommonPrintSettings = PrintWrapper.GetPrintSettingsFromIni(ini),    // Task-level option settings initialize first
                    helperID = ITaskProc.EHelperID.ID_PRINTING_IP_POD,
                    bPrintExtraEmptyEvenPageInDuplex = ini.GetBool("Query", "PrintExtraEmptyEvenPageInDuplex", true),
                    bStartNewPrintSession = ini.GetBool("Query", "StartPrintSession", false),
                    itemsList = new List<ITaskProc.CListItemData>()
                };
                // Checked right after the common settings are read, so no file section is touched
                // when the printer name is missing.
                if (printData.CommonPrintSettings.sPrinterName.IsNullOrEmpty())
                    return Utils.ERetcode.PrinterNameNotDefined;
                string jobName = ini.GetString("Query", "PrintJobName", null);
                if(!jobName.IsNullOrEmpty())
                    printData.sPrintJobName = jobName.MakeSafeFilename('_');

                for (int i = 0; i < filesInQueue; i++)
                {
                    // FileListItems=3 reads F_0, F_1 and F_2. The first section without Path
                    // aborts the whole list before anything is printed.
                    string section = "F_" + i;
                    string filePath = ini.GetString(section, "Path", null);
                    if (filePath != null)
                    {
                        ITaskProc.CListItemData item = new ITaskProc.CListItemData(null)
                        {
                            sFilePath = filePath,
                            fileMacros = new Dictionary<string,string>(),
                            PrintSettings = AddItemPrintSettingsFromIni(ini, section),
                            nSrcListItemIndex = ini.GetInt(section, "ListItemNo", -1) - 1
                        };
                        item.fileMacros["srcfilename"] = ini.GetString(section, "SrcFilename", "");
                        item.fileMacros["customtext"] = ini.GetString(section, "CustomText", "");
                        // Every item gets the same copies macro from the Query section, not from
                        // its own Copies key.
                        item.fileMacros["copies"] = ini.GetInt("Query", "Copies", 1).ToString();
                        item.fileMacros["listitemno"] = ini.GetInt(section, "ListItemNo", -1).ToString();
                        printData.itemsList.Add(item);
                    }
                    else
                    {
                        log.Error("TL.Internal data exchange error\n");
                        return Utils.ERetcode.TaskRetInternalError;
                    }
                }

                // Set only on CommonPrintSettings, after the items were built from their own
                // settings objects. PrintListTimes is the repeat count for the list, with
                // collation forced on.
                printData.CommonPrintSettings.nCopies = ini.GetInt("Query", "PrintListTimes", 1);
                printData.CommonPrintSettings.nCollate = ITaskProc.ECollationMode.eCollate;

                // The helper log is cleared first so that what is appended afterwards relates to
                // this PrintFiles call.
                log.ClearTPHelperLog();
                ret = mw.tpImpl.PrintFiles(ref printData);
                log.AppendFromTPHelperLog(ret, null);
                if (ret == Utils.ERetcode.OK)
                {
                    mw.con.Ok(" Ok \n");

                    // A run of 1.5 seconds is logged as 00:00:01.500.
                    log.Info(string.Format("TL.Time spent: {0:hh\\:mm\\:ss\\.fff}\n", DateTime.Now - tm));

                    // The query INI is emptied and reused as the reply. It holds the return code,
                    // the item count and one F_<n> key per item in input order.
                    ini.Clear();
                    ini.SetInt("Result", "Retcode", (int)ret);
                    ini.SetInt("Result", "Files", printData.itemsList.Count);
                    int index = 0;
                    foreach (ITaskProc.CListItemData itemInfo in printData.itemsList)
                    {
                        FileType srcFileType;
                        // The file type comes from the source filename macro, not from the printed
                        // file.
                        mw.fileInfo.GetFileType(itemInfo.fileMacros["srcfilename"], out srcFileType, false);
                        string section = string.Format("F_{0}", index++);
                        // The path joins the printed file's directory with the source filename.
                        // For example, sFilePath C:\tmp\a.pdf with srcfilename report.docx gives
                        // C:\tmp\report.docx. File type, printed pages, per-item return code and
                        // zero-based list index are then written as fields 1 to 4 of the same key.
                        ini.SetString("Result", section,
                            LongPath.Combine(LongPath.GetDirectoryName(itemInfo.sFilePath), itemInfo.fileMacros["srcfilename"]));
                        ini.SetInt("Result", section, (int)srcFileType, 1);
                        ini.SetInt("Result", section, itemInfo.nPrintedPages, 2);
                        ini.SetInt("Result", section, (int)itemInfo.printRetcode, 3);
                        ini.SetInt("Result", section, itemInfo.nSrcListItemIndex, 4);
                    }
                    result = ini.ToString();
                }
                else
                    mw.con.Error("TL.Error: " + errorDetails + "\n" + Func.GetErrorCodeString(ret) + "\n");
            }
            catch (Exception ex)
            {
                errorDetails += "\n" + ex.Message;
                return ERetcode.TaskRetExceptionError;
            }

            // Reached after PrintFiles whether it succeeded or failed. It is not reached on the
            // early returns or after an exception.
            mw.ForceRefreshUI();

            return ret;
        }

        /// <summary>
        /// Starts from the Query-level settings, then applies any recognised key present in the
        /// file's section. Unrecognised keys such as Path or SrcFilename are ignored.
        /// </summary>
        private static ITaskProc.CPrintSettings AddItemPrintSettingsFromIni(IniFile ini, string section)
        {
            ITaskProc.CPrintSettings printSettings = PrintWrapper.GetPrintSettingsFromIni(ini);

            if (ini.GetBool(section, "ThisIsAdditionalPage", false))
            {
                // Extra pages get a text watermark font size of 0.
                printSettings.printTextWatermark.nFontSize = 0;
                // A CoversTrayID of -3 is treated as absent. Any other stored value replaces the
                // source tray.
                if (ini.GetInt("Query", "CoversTrayID", -3) != -3)
                    printSettings.nSourceTrayID = ini.GetInt("Query", "CoversTrayID", -2);
            }

            // The overrides run after the extra-page block, so a SourceTrayID key in the section
            // wins over CoversTrayID. A null name list leaves the settings unchanged.
            List<string> itemKeywords = ini.EnumNames(section);
            if (itemKeywords != null)
                foreach (string keyword in itemKeywords)
                {
                    switch (keyword)
                    {
                        case "ColorMode":
                            printSettings.nColorMode = (ITaskProc.EPrinterColorMode)ini.GetInt(section, keyword, (int)ITaskProc.EPrinterColorMode.COLOR_MODE_DEFAULT);
                            break;
                        case "PrintAsImage":
                            printSettings.bPrintAsImage = ini.GetBool(section, keyword, false);
                            break;
                        case "VectorizeText":
                            printSettings.bVectorizeText = ini.GetBool(section, keyword, false);
                            break;
                        case "ReverseOrder":
                            printSettings.nReverseOrder = (ITaskProc.EPrintOrder)ini.GetInt(section, keyword, (int)ITaskProc.EPrintOrder.NORMAL_ORDER);
                            break;
                        case "Copies":
                            printSettings.nCopies = ini.GetInt(section, keyword, 1);
                            break;
                        case "PageOrientation":
                            printSettings.nPageOrientation = (ITaskProc.EPageOrientation)ini.GetInt(section, keyword, (int)ITaskProc.EPageOrientation.PAGE_ORIENTATION_AUTO);
                            break;
                        case "DuplexMode":
                            printSettings.nDuplexMode = (ITaskProc.EDuplexMode)ini.GetInt(section, keyword, (int)ITaskProc.EDuplexMode.UNKNOWN_DUPLEX_MODE);
                            break;
                        case "PaperSizeID":
                            printSettings.nPaperSizeID = ini.GetInt(section, keyword, -2);
                            break;
                        case "SourceTrayID":
                            printSettings.nSourceTrayID = ini.GetInt(section, keyword, (int)SourceTrayId.SelectByPaperSize);
                            break;
                        case "ResolutionID":
                            printSettings.nResolutionID = ini.GetInt(section, keyword, -999);
                            break;
                        case "AutoRotate":
                            printSettings.nAutoRotate = (ITaskProc.EAutoRotation)ini.GetInt(section, keyword, (int)ITaskProc.EAutoRotation.ENABLE_AUTO_ROTATE);
                            break;
                        case "HorAlign":
                            printSettings.nHorAlign = (ITaskProc.EHAlign)ini.GetInt(section, keyword, (int)ITaskProc.EHAlign.ALIGN_LEFT);
                            break;
                        case "VerAlign":
                            printSettings.nVerAlign = (ITaskProc.EVAlign)ini.GetInt(section, keyword, (int)ITaskProc.EVAlign.ALIGN_TOP);
                            break;
                        case "ScaleMode":
                            printSettings.nScaleMode = (ITaskProc.EScaleMode)ini.GetInt(section, keyword, (int)ITaskProc.EScaleMode.NO_SCALING);
                            break;
                        case "ZoomLevel":
                            // The INI key ZoomLevel fills nZoomPercent. For example, 150 means 150
                            // percent.
                            printSettings.nZoomPercent = ini.GetInt(section, keyword, 100);  // in percent
                            break;
                        case "HorOffset":
                            printSettings.nHorOffset = ini.GetInt(section, keyword, 0);
                            break;
                        case "VerOffset":
                            printSettings.nVerOffset = ini.GetInt(section, keyword, 0);
                            break;
                        case "PrintCutMarks":
                            printSettings.bPrintCutMarks = ini.GetBool(section, keyword, false);
                            break;
                        case "Overprint":
                            printSettings.bOverprint = ini.GetBool(section, keyword, false);
                            break;
                    }
                }
            return printSettings;
        }

    }
}
