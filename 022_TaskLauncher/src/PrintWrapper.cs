/*
 * Prints one document through a chain of external print helpers, optionally adds generated cover
 * pages and prints attachments extracted from the document, and reports what was printed as an ini
 * "Result" section. PrintFile reads the job's Query settings into fields that PrintCoverPage and
 * TryPrintAttachments also use, then sends each file through PrintSingleFile. PrintSingleFile gets
 * an ordered helper list from GetPrintAccessOrder and GetPrintHelpersForFormat, which filter the
 * lazily built FormatsAndHelpers cache by the features the job asks for, and tries the helpers in
 * turn until one succeeds. Helpers that print by conversion go through PrintOnHelper and
 * DoRasterize, which first convert the file to PDF or XPS in a temporary folder. Each successful
 * print appends an entry to a shared stat list, which PrintFile writes out at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FCTaskProc;
using Utils;
using TaskLauncher.TaskProcessor.Communicator;
using ETask = FCTaskProc.ITaskProc.EProcID;
using EHelperId = FCTaskProc.ITaskProc.EHelperID;
using static Utils.Func;
using LongFile = Utils.LongFile;
using LongPath = Utils.LongPath;
using System.Drawing.Printing;
using System.Drawing;
using System.Windows;
using Tuple3 = System.Tuple<string, Utils.FileType, int>;
using static Utils.Paper;
using Utils.Archive;
using TaskProcessor.Communicator;

namespace TaskLauncher
{
    class PrintWrapper
    {
        /// <summary>
        /// Tray id sentinels. These negative values are not tray ids. -3 is read from CoversTrayID
        /// and makes the cover reuse the document's SourceTrayID. -2 is the default SourceTrayID
        /// and needs the select-by-paper-size feature. -1 leaves the tray as set in the driver's
        /// dialog, so GetPrintHelpersForFormat asks for no tray feature.
        /// </summary>
        const int sourceTrayId_AsInOtherPages = -3;
        const int sourceTrayId_SelectByPaperSize = -2;
        const int sourceTrayId_AsInDriversDialog = -1;

        /// <summary>
        /// Main window that supplies the helper engine (tpImpl), file type detection, conversion,
        /// the temp folder and the console. It is set once, in the constructor.
        /// </summary>
        MainWindow mw;
        MainWindow.TPLog /*from IXLogger*/ log;
        /// <summary>
        /// Copy of the job ini that PrintFile takes before attachments or copy loops edit the
        /// working ini. Cover pages, CustomText and the macro list item number are read from it,
        /// and the attachments-first path rebuilds the working ini from it.
        /// </summary>
        IniFile originalIni;
        /// <summary>
        /// PrintFile sets these job-level values and PrintCoverPage, TryPrintAttachments and
        /// PrintSingleFile read them, so PrintFile must run first for each job. copies is the
        /// requested copy count that the individual-cover loops repeat. cpm is the cover page mode
        /// after PrintFile has adjusted it.
        /// </summary>
        int copies;
        CoverPageMode cpm;
        bool printCoverPage;
        string coverPageTemplate;
        /// <summary>
        /// Backing field for the cache. It stays null until the property is first read, and is then
        /// built once and reused for the life of this object.
        /// </summary>
        Dictionary<FileType, List<HelperId>> formatsAndHelpers;
        /// <summary>
        /// Maps each printable file type to its helper ids in try order. On first read it adds the
        /// helpers that print the type directly, then SumatraPdf for every non-PDF type the main
        /// window can convert to PDF, then reorders each list. Types that no helper can print get
        /// no key, which GetPrintHelpersForFormat reports as FileFormatNotSupported.
        /// </summary>
        internal Dictionary<FileType, List<HelperId>> FormatsAndHelpers
        {
            get
            {
                if (formatsAndHelpers == null)
                {
                    formatsAndHelpers = new Dictionary<FileType, List<HelperId>>();
                    foreach (EHelperId hid in mw.GetEnabledHelperIdList())
                    {
                        // Asks each enabled helper which source formats it can print, using
                        // procedure PROC_PrintFile with checkInstalledApps set. A helper whose
                        // query does not return OK contributes nothing.
                        var hi = new FCTaskProc.ITaskProc.CHelperInfo()
                        {
                            procedureID = ETask.PROC_PrintFile,
                            checkInstalledApps = true,
                        };
                        if (mw.tpImpl.GetHelperInfo(hid, ref hi) == ERetcode.OK)
                        {
                            // Walks every FileType value and keeps those in the helper's
                            // srcFilesList. A null list counts as no formats.
                            foreach (FileType fileType in Enum.GetValues(typeof(FileType)))
                            {
                                if (hi.srcFilesList?.Contains(fileType) ?? false)
                                {
                                    if (!formatsAndHelpers.ContainsKey(fileType))
                                    {
                                        formatsAndHelpers[fileType] = new List<HelperId>();
                                    }
                                    formatsAndHelpers[fileType].Add((HelperId)hid);
                                }
                            }
                        }
                    }
                    // Formats that can be converted to PDF may be printed through PDF
                    foreach (FileType fileType in Enum.GetValues(typeof(FileType)))
                    {
                        // SumatraPdf, added here after the direct helpers, stands for converting
                        // to PDF and then printing. PrintSingleFile sends it through PrintOnHelper
                        // rather than calling it directly.
                        if (fileType != FileType.FC_PDF && mw.CanConvert(fileType, FileType.FC_PDF))
                        {
                            if (!formatsAndHelpers.ContainsKey(fileType))
                            {
                                formatsAndHelpers[fileType] = new List<HelperId>();
                            }
                            formatsAndHelpers[fileType].Add(HelperId.HID_SumatraPdf);
                        }
                    }
                    foreach (KeyValuePair<FileType, List<HelperId>> pair in formatsAndHelpers)
                    {
                        // Lists of zero or one helper are left as they are. For the others, the
                        // named helpers move to the front in the given order, unnamed ones keep
                        // their relative order behind them, and named helpers that are absent are
                        // skipped.
                        if (pair.Value.Count <= 1)
                            continue;
                        switch (pair.Key)
                        {
                            case FileType.FC_DOC:
                            case FileType.FC_DOCX:
                                OrderByPriority(pair.Value, HelperId.HID_MsOffice, HelperId.HID_PdfXChange, HelperId.HID_LibreOffice, HelperId.HID_WordPad, HelperId.HID_SumatraPdf);
                                break;
                            case FileType.FC_XLS:
                            case FileType.FC_XLSX:
                                OrderByPriority(pair.Value, HelperId.HID_GdiPlus, HelperId.HID_SumatraPdf, HelperId.HID_LibreOffice, HelperId.HID_PdfXChange);
                                break;
                            case FileType.FC_PS:
                            case FileType.FC_HTML:
                            case FileType.FC_MHT:
                            case FileType.FS_OXPS:
                                OrderByPriority(pair.Value, HelperId.HID_SumatraPdf);
                                break;
                            case FileType.FC_PDF:
                                OrderByPriority(pair.Value, HelperId.HID_AdobeReader, HelperId.HID_PdfXChange, HelperId.HID_FoxitReader);
                                break;
                            case FileType.FC_EML:
                                OrderByPriority(pair.Value, HelperId.HID_MsOffice, HelperId.HID_LibreOffice, HelperId.HID_FoxitReader, HelperId.HID_SumatraPdf, HelperId.HID_Outlook, HelperId.HID_InternetExplorer);
                                break;
                            case FileType.FC_PPTX:
                            case FileType.FC_PPS:
                            case FileType.FC_PPSX:
                            case FileType.FC_ODP:
                                OrderByPriority(pair.Value, HelperId.HID_LibreOffice);
                                break;
                            case FileType.FC_PPT:
                                OrderByPriority(pair.Value, HelperId.HID_LibreOffice, HelperId.HID_MsOffice);
                                break;
                            case FileType.FC_TXT:
                            case FileType.FC_XML:
                                OrderByPriority(pair.Value, HelperId.HID_SumatraPdf, HelperId.HID_InternetExplorer);
                                break;
                            case FileType.FC_SVG:
                                OrderByPriority(pair.Value, HelperId.HID_SumatraPdf, HelperId.HID_PdfXChange, HelperId.HID_InternetExplorer);
                                break;
                            default:
                                // All raster image formats share one priority list. Any other
                                // format keeps the order in which its helpers were found.
                                if (FilesInfo.IsRaster(pair.Key))
                                {
                                    OrderByPriority(pair.Value, HelperId.HID_ImageViewer, HelperId.HID_PdfXChange, HelperId.HID_AdobeReader, HelperId.HID_LibreOffice);
                                }
                                break;
                        }
                    }
                }
                return formatsAndHelpers;
            }
        }
        /// <summary>
        /// Shared printer settings. Before any helper selection, PrintFile points them at the job's
        /// printer, and GetPrintHelpersForFormat compares the requested duplex mode and tray with
        /// this printer's current duplex and default paper source.
        /// </summary>
        PrinterSettings printerSettings = new PrinterSettings();
        internal PrintWrapper()
        {
            // Requires the application's main window to be a MainWindow. Otherwise the as-cast
            // gives null and reading its log throws.
            mw = Application.Current.MainWindow as MainWindow;
            log = mw.log;
        }
        /// <summary>
        /// Returns "Result" section of ini. Inside you can see:
        /// Retcode: return code
        /// PrintedFiles: Number of printed documents.
        /// Section F_# holds, for the i-th printed file:
        /// Path: Full path to the file. This path may differ from the srcPath passed in the ini file.
        /// Type: Type of the file. Same constants as for the "filetype" entry in FileInfo.exe.
        /// Pages: Number of printed pages. -1 = helper app can't get page count.
        /// </summary>
        /// <param name="ini"></param>
        /// <param name="result"></param>
        /// <param name="errorDetails"></param>
        /// <returns></returns>
        internal ERetcode PrintFile(IniFile ini, ref string result, ref string errorDetails)
        {
            string printerName = ini.GetString("Query", "PrinterName", "");
            // Retargets the shared PrinterSettings to this job's printer so that later duplex and
            // tray checks read that printer's values.
            if (printerSettings.PrinterName != printerName)
            {
                printerSettings.PrinterName = printerName;
            }
            printCoverPage = ini.GetBool("Query", "PrintCoverPage", false);
            // The template is read only when a cover is requested. Otherwise it is null, and
            // PrintCoverPage then treats the job as having no cover.
            coverPageTemplate = printCoverPage ? ini.GetBlob("Query", "CoverPageTemplate")?.ToUnicodeString() : null;
            var printAttachments = (PrintAttachments)ini.GetInt("Query", "PrintAttachments", (int)(PrintAttachments.PrintAttachmentsAfter));
            bool printServicePagesOnly = ini.GetBool("Query", "PrintServicePagesOnly");
            // Service-pages-only prints the cover pages but neither the document nor its
            // attachments.
            if (printServicePagesOnly)
            {
                printAttachments = PrintAttachments.DontPrint;
            }
            copies = ini.GetInt("Query", "Copies", 1);
            cpm = (CoverPageMode)ini.GetInt("Query", "CoverPageMode", (int)(CoverPageMode.NotSelected));
            // Individual-for-each means a cover before every copy. With a single copy, no cover
            // flag or no template it falls back to NotSelected, so at most one cover comes before
            // a document printed with all its copies in one job.
            if (cpm == CoverPageMode.IndividualForEach &&
                (copies == 1 || !printCoverPage || coverPageTemplate.IsNullOrEmpty())
                )
            {
                cpm = CoverPageMode.NotSelected;
            }
            string filepath = ini.GetString("Query", "Filepath", "");
            // Cloned before any step edits ini, so originalIni keeps the caller's values for
            // covers and restores.
            originalIni = ini.Clone();
            // Apps may print rasterized document or convert it to PDF or TIFF and print that file.
            // And we return list of 3 parameters: path to printed file (may differ from passed to
            // TaskLauncher), the format of that file, and number of printed pages
            var stat = new List<Tuple3>();
            int attCount = 0;

            ERetcode rc = ERetcode.UnknownError;

            // In attachments-first and attachments-only modes the attachments print before the
            // document. TryPrintAttachments overwrites Filepath and Copies in ini, so ini is
            // rebuilt from originalIni afterwards.
            if (printAttachments == PrintAttachments.PrintAttachmentsFirst ||
                printAttachments == PrintAttachments.PrintAttachmentsOnly)
            {
                rc = TryPrintAttachments(ini, stat, ref errorDetails, out attCount);
                if (rc != ERetcode.OK)
                    return rc;

                ini = originalIni.Clone();
            }

            // Attachments-only stops after the attachments and goes straight to writing the
            // result. A document with no attachments gives NoAttachments instead.
            if (printAttachments == PrintAttachments.PrintAttachmentsOnly)
            {
                if (attCount == 0) //Print Attachments Only, no attachments
                {
                    return ERetcode.NoAttachments;
                }
                goto writeResult;
            }

            // Each copy becomes its own one-copy job with a cover in front. For example, Copies=3
            // prints cover, document, cover, document, cover, document, and Copies is then set
            // back to 3 for the attachment pass.
            if (printCoverPage && cpm == CoverPageMode.IndividualForEach)
            {
                ini.SetInt("Query", "Copies", 1);
                // In service-pages-only mode this loop prints only the covers, one per copy.
                for (int i = 0; i < copies; i++)
                {
                    rc = PrintCoverPage(filepath, stat, ref errorDetails);
                    if (rc != ERetcode.OK)
                        return rc;
                    if (!printServicePagesOnly)
                    {
                        rc = PrintSingleFile(ini, stat, ref errorDetails);
                        if (rc != ERetcode.OK)
                            return rc;
                    }
                }
                ini.SetInt("Query", "Copies", copies);
            }
            else
            {
                // One cover whose own ini has no Copies entry, so it prints once, followed by the
                // document with all its copies in one job.
                if (printCoverPage)
                {
                    rc = PrintCoverPage(filepath, stat, ref errorDetails);
                    if (rc != ERetcode.OK)
                        return rc;
                }

                if (!printServicePagesOnly)
                {
                    rc = PrintSingleFile(ini, stat, ref errorDetails);
                    if (rc != ERetcode.OK)
                        return rc;
                }
            }

            if (printAttachments == PrintAttachments.PrintAttachmentsAfter)
            {
                int x;
                // Attachments-after reuses the same ini, and the attachment count is not needed
                // here.
                rc = TryPrintAttachments(ini, stat, ref errorDetails, out x);
                if (rc != ERetcode.OK)
                    return rc;
            }

            // Every failure path above returns early. Here rc holds the last step's result, or its
            // initial UnknownError if no print step ran. The ini is reused as the output buffer
            // and loses the query.
            writeResult:
            ini.Clear();
            ini.SetInt("Result", "Retcode", (int)rc);
            ini.SetInt("Result", "PrintedFiles", stat.Count);
            int count = 0;
            foreach (Tuple3 t in stat)
            {
                // One section per printed item, covers included, numbered F_0, F_1 and so on in
                // print order. A printed path that differs from the requested file, such as a
                // cover or an attachment extracted to a temp folder, is reported under the
                // requested file's folder with its own name. For example, requested dir\mail.eml
                // and printed tmp\x\note.pdf give dir\note.pdf.
                string num = $"F_{count++}";
                if (filepath == t.Item1)
                {
                    ini.SetString(num, "Path", t.Item1);
                }
                else
                {
                    ini.SetString(num, "Path", LongPath.Combine(LongPath.GetDirectoryName(filepath), LongPath.GetFileName(t.Item1)));
                }
                ini.SetInt(num, "Type", (int)t.Item2);
                ini.SetInt(num, "Pages", t.Item3);
            }
            // The caller gets the serialized ini. The method returns OK once it gets here, and the
            // job's code is stored under Retcode.
            result = ini.ToString();
            return ERetcode.OK;
        }
        /// <summary>
        /// Prints one cover page for filepath and appends it to stat. When no cover is configured
        /// it does nothing and returns OK.
        /// </summary>
        private ERetcode PrintCoverPage(string filepath, List<Tuple3> stat, ref string errorDetails)
        {
            if (!printCoverPage || coverPageTemplate.IsNullOrEmpty())
                return ERetcode.OK;
            ERetcode rc = ERetcode.PrintError;

            string coverFilepath = null;
            try
            {
                // A template that starts with '*' names an existing cover file, which is printed
                // as it is. Any other template is macro text, expanded for this document and
                // written as UTF-8 HTML to the temp folder as the document's name plus
                // ".cover.html".
                if (coverPageTemplate.StartsWith("*"))
                    coverFilepath = coverPageTemplate.TrimStart('*');
                else
                {
                    coverFilepath = LongPath.Combine(mw.tempFolderPath, LongPath.GetFileNameWithoutExtension(filepath) + ".cover.html");
                    // The macros see the document path, the job's custom text from the original
                    // ini and the total copy count.
                    string txt = new MacrosWrapper
                    {
                        srcFilepath = filepath,
                        customText = originalIni.GetString("Query", "CustomText", ""),
                        copies = copies
                    }.Expand(coverPageTemplate);
                    LongFile.WriteAllText(coverFilepath, txt, System.Text.Encoding.UTF8);
                }
                // A fresh ini keeps the cover apart from the document's settings. Only page 1
                // prints, on the same printer and devmode, and ThisIsAdditionalPage makes
                // DoRasterize size the page from AdditionalPaperSize. With no Copies entry the
                // cover prints once per call.
                var ini = new IniFile();
                ini.SetString("Query", "Filepath", coverFilepath);
                ini.SetBool("Query", "ThisIsAdditionalPage", true);
                ini.SetString("Query", "PageRange", "1");
                ini.CopyEntryFrom(originalIni, "Query", "PrinterName");
                ini.CopyEntryFrom(originalIni, "Query", "PrinterRawDevmode");
                // CoversTrayID can pick a separate tray for covers. When it is missing or -3, the
                // document's SourceTrayID is used, and that defaults to select-by-paper-size.
                SourceTrayId firstPageTray = (SourceTrayId)originalIni.GetInt("Query", "CoversTrayID", sourceTrayId_AsInOtherPages);
                if ((int)firstPageTray == sourceTrayId_AsInOtherPages)
                {
                    ini.SetInt("Query", "SourceTrayID", originalIni.GetInt("Query", "SourceTrayID", sourceTrayId_SelectByPaperSize));
                }
                else
                {
                    ini.SetInt("Query", "SourceTrayID", (int)firstPageTray);
                }
                ini.CopyEntryFrom(originalIni, "Query", "AdditionalPaperSize");

                return PrintSingleFile(ini, stat, ref errorDetails);
            }
            catch (Exception ex)
            {
                // An exception is added to errorDetails and the method returns PrintError instead
                // of throwing.
                errorDetails += ex.ToString() + "\n";
            }
            finally
            {
                // The finally also runs after the return inside try, so a generated HTML cover is
                // deleted once it has printed. A '*' file belongs to the caller and is kept.
                if (!coverPageTemplate.StartsWith("*"))
                {
                    DeleteFile(coverFilepath);
                }
            }
            // Reached only when an exception was caught; a normal run returns PrintSingleFile's result
            // from inside the try.
            return rc;
        }
        /// <summary>
        /// Prints the document's attachments, each with a cover as configured, and appends them to
        /// stat. attCount reports how many attachments the document has. Returns OK without doing
        /// anything when the mode is DontPrint or the file type cannot hold attachments.
        /// </summary>
        private ERetcode TryPrintAttachments(IniFile ini, List<Tuple3> stat, ref string errorDetails, out int attCount)
        {
            attCount = 0;
            // The mode is read from ini again, with attachments-after as the default, the same as
            // PrintFile's default.
            PrintAttachments printAttachments = (PrintAttachments)ini.GetInt("Query", "PrintAttachments", (int)PrintAttachments.PrintAttachmentsAfter);
            if (printAttachments == PrintAttachments.DontPrint)
            {
                return ERetcode.OK;
            }

            string tempFolder = null;
            ERetcode rc = ERetcode.OK;
            try
            {
                var filepath = ini.GetString("Query", "Filepath", "");
                if (FilesInfo.CanHasAttachments(filepath))
                {
                    // The count comes from the main window before extraction. The out value stays
                    // set even if extraction or printing fails later.
                    attCount = mw.GetAttachmentsCount(filepath, ini);
                    if (attCount > 0)
                    {
                        List<Entry> entries;
                        // Extracts into a new temp folder using the job's passwords, include and
                        // exclude masks and sort order. The entries are then printed in the order
                        // in which they are returned.
                        rc = mw.ExtractContentToTempFolder(filepath, ini.GetStringList("Query", "SrcPwd"),
                                    out tempFolder, out entries,
                                    ini.GetStringList("Query", "ExtractIncludeMask"),
                                    ini.GetStringList("Query", "ExtractExcludeMask"),
                                    (SortAttachments)ini.GetInt("Query", "SortAttachments", (int)(SortAttachments.cAlphabetic)),
                                    printAttachments != PrintAttachments.PrintAttachmentsFirst
                                    );
                        // A failed extraction returns its code. An empty entry list returns OK
                        // without printing anything.
                        if (rc != ERetcode.OK || entries.IsNullOrEmpty())
                        {
                            return rc;
                        }
                        foreach (Entry entry in entries)
                        {
                            // Each entry follows the same cover rules as the main document, but
                            // the cover's macros and file name use the attachment's path. Filepath
                            // in the caller's ini is overwritten for each entry.
                            if (printCoverPage && cpm == CoverPageMode.IndividualForEach)
                            {
                                ini.SetInt("Query", "Copies", 1);
                                for (int i = 0; i < copies; i++)
                                {
                                    rc = PrintCoverPage(entry.path, stat, ref errorDetails);
                                    if (rc != ERetcode.OK)
                                        return rc;
                                    ini.SetString("Query", "Filepath", entry.path);
                                    rc = PrintSingleFile(ini, stat, ref errorDetails);
                                    if (rc != ERetcode.OK)
                                        return rc;
                                }
                                ini.SetInt("Query", "Copies", copies);
                            }
                            else
                            {
                                if (printCoverPage)
                                {
                                    rc = PrintCoverPage(entry.path, stat, ref errorDetails);
                                    if (rc != ERetcode.OK)
                                        return rc;
                                }
                                ini.SetString("Query", "Filepath", entry.path);
                                rc = PrintSingleFile(ini, stat, ref errorDetails);
                                if (rc != ERetcode.OK)
                                    return rc;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than added to errorDetails, and become PrintError.
                log?.Error(ex.ToString() + "\n");
                rc = ERetcode.PrintError;
            }
            finally
            {
                // Runs on every exit, early returns included. tempFolder is still null if
                // extraction never ran.
                DeleteFolder(tempFolder);
            }
            return rc;
        }


        /// <summary>
        /// Prints the file named by ini's Filepath by trying an ordered helper list until one
        /// succeeds, and appends one stat entry on success. On failure it returns the last code it
        /// got.
        /// </summary>
        private ERetcode PrintSingleFile(IniFile ini, List<Tuple3> stat, ref string errorDetails)
        {
            DateTime startTime = DateTime.Now;
            // Stays UnknownError only if no helper is tried, for example when an exception is
            // thrown before the loop.
            ERetcode rc = ERetcode.UnknownError;
            var tempFolders = new List<string>();
            try
            {
                string filepath = ini.GetString("Query", "Filepath", "");
                if (filepath.IsNullOrEmpty())
                {
                    return ERetcode.InvalidParameter;
                }

                FileType inputFileType;
                // The detected type selects the helper chain, and stat records it as this file's
                // type.
                mw.fileInfo.GetFileType(filepath, out inputFileType, false);
                List<HelperId> hlpList = null;
                // The empty suffix labels this as the first-level chain in the log. PrintOnHelper
                // uses "2" for its second-level chain.
                rc = GetPrintAccessOrder(inputFileType, out hlpList, "", ini);
                if (rc != ERetcode.OK)
                {
                    log?.Warning("TL.\"" + LongPath.GetFileName(filepath) + "\" can't detect print engine" + "\n");
                    return rc;
                }

                if (hlpList.IsNullOrEmpty())
                {
                    return ERetcode.FileFormatNotSupported;
                }

                log?.Info($"TL.Print \"{filepath}\" on \"{ini.GetString("Query", "PrinterName", "?")}\", Helper={hlpList[0]}\n");
                // Data passed to every helper call. pde is reused across attempts, so whatever one
                // attempt sets (helperID, scale, zoom) carries into the next.
                var pde = new FCTaskProc.ITaskProc.Print_DataExchange
                {
                    sFile = filepath,
                    jobIniFile = null,
                    bStartNewPrintSession = ini.GetBool("Query", "StartPrintSession"),
                    PrintSettings = GetPrintSettingsFromIni(ini),
                };
                pde.saPassword.UnionWithCheckNull(ini.GetStringList("Query", "SrcPwd"));
                string arch = ini.GetString("Query", "Archive", "");
                // When Archive is set, the macro source path names the file as if it were inside
                // the archive. For example, Archive "box.zip" and Filepath "tmp\a.pdf" give
                // "box.zip\a.pdf".
                pde.mw.srcFilepath = arch.IsNullOrEmpty() ? filepath : LongPath.Combine(arch, LongPath.GetFileName(filepath));
                pde.mw.customText = ini.GetString("Query", "CustomText", "");
                pde.mw.copies = copies;
                // listItemNo comes from the MacrosInfo section of the original ini and is -1 when
                // absent.
                pde.mw.listItemNo = originalIni.GetInt("MacrosInfo", "ListItemNo", -1);
                // The per-page tray map from TrayIdForPages replaces the default map only when it
                // holds entries.
                var trayIdForPages = ini.Get_StringIntPairsDict("Query", "TrayIdForPages", null);
                if (!trayIdForPages.IsNullOrEmpty())
                    pde.PrintSettings.TrayIDForPages = trayIdForPages;

                // Checked after pde is built. This return and the earlier ones skip the console
                // and UI reporting at the end, though the finally still runs.
                if (pde.PrintSettings.sPrinterName.IsNullOrEmpty())
                {
                    return ERetcode.InvalidPrinterName;
                }
                // Edit operations in EditOper_ sections take effect only through conversion,
                // because DoRasterize copies those sections into its convert query. That is why
                // ConvertToXps is moved, or inserted, to the front of the chain.
                if (!ini.EnumSections("EditOper_").IsNullOrEmpty())
                {
                    if (hlpList.Contains(HelperId.HID_ConvertToXps))
                    {
                        OrderByPriority(hlpList, HelperId.HID_ConvertToXps);
                    }
                    else
                    {
                        hlpList.Insert(0, HelperId.HID_ConvertToXps);
                    }
                }

                int i = 0;
                foreach (HelperId hid in hlpList)
                {
                    i++;
                    // Conversion helpers go through PrintOnHelper, which converts to PDF or XPS
                    // and prints the result with its own chain. If that fails, this loop moves on
                    // to the next helper without the password and bCanTryAnotherHelper checks
                    // below.
                    if (hid == HelperId.HID_SumatraPdf || hid == HelperId.HID_ConvertToXps)
                    {
                        log?.Info($"({i})Try print using {hid.ToString()}\n");
                        rc = PrintOnHelper(filepath, pde, inputFileType, hid, tempFolders, stat, ini);
                        if (rc != ERetcode.OK)
                            continue;
                        break;
                    }
                    pde.helperID = (EHelperId)hid;
                    // GdiPlus takes scale and zoom from the EXCEL section, and every other helper
                    // takes them from Query. They are set on each attempt because pde is shared
                    // across attempts.
                    if (pde.helperID == EHelperId.HID_GdiPlus)
                    {
                        pde.PrintSettings.nScaleMode = (FCTaskProc.ITaskProc.EScaleMode)ini.GetInt("EXCEL", "ScaleMode", 2);
                        pde.PrintSettings.nZoomPercent = ini.GetInt("EXCEL", "ZoomLevel", 100);
                    }
                    else
                    {
                        pde.PrintSettings.nScaleMode = (FCTaskProc.ITaskProc.EScaleMode)ini.GetInt("Query", "ScaleMode", 0);
                        pde.PrintSettings.nZoomPercent = ini.GetInt("Query", "ZoomLevel", 100);
                    }

                    log?.Info($"({i})Try print with {hid}\n");
                    // The helper's own log is cleared before each call and appended afterwards, so
                    // each attempt's helper output appears once in the task log.
                    log.ClearTPHelperLog();
                    rc = mw.tpImpl.PrintFile(ref pde);
                    log.AppendFromTPHelperLog(rc);
                    if (rc == ERetcode.OK)
                    {
                        // The helper fills nPrintedPages, and it ends up as Pages in the result
                        // section.
                        stat.Add(new Tuple3(filepath, inputFileType, pde.nPrintedPages));
                        break;
                    }
                    // The chain stops on a password error, when the helper clears
                    // bCanTryAnotherHelper, or at the last helper in the list. Otherwise it logs
                    // the error and tries the next helper.
                    if (rc == ERetcode.InvalidPassword || rc == ERetcode.PasswordRequired || !pde.bCanTryAnotherHelper || hid == hlpList.Last())
                    {
                        break;
                    }
                    log?.Warning("TL.Error: " + GetErrorCodeString(rc) + "\nTry another helper\n");
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is kept, whereas PrintCoverPage stores the full
                // exception text.
                errorDetails += "\n" + ex.Message;
                return ERetcode.UnhandledException;
            }
            finally
            {
                // Delete temporary folder for documents converted to png/rasterized
                tempFolders.ForEach(x => DeleteFolder(x));
            }

            // Reached after the helper loop. Success is reported with the elapsed time formatted
            // as hh:mm:ss.fff, and failure with errorDetails and the code's text.
            if (rc == ERetcode.OK)
            {
                mw.con.Ok(" Ok \n");
                log?.Info($"TL.Time spent: {DateTime.Now - startTime:hh\\:mm\\:ss\\.fff}\n");
            }
            else
            {
                mw.con.Error("TL.Error: " + errorDetails + "\n" + GetErrorCodeString(rc) + "\n");
            }
            mw.ForceRefreshUI();
            return rc;
        }
        /// <summary>
        /// Returns the helpers for fileType in try order. With autoSelectMostSuitableEngine set,
        /// each helper is checked against the features the job asks for. SumatraPdf is accepted
        /// unchecked, and a helper that fails a check is postponed. Postponed helpers come after
        /// all accepted ones, in their original order, and are still tried. For example, [A, B, C]
        /// where B cannot do a requested duplex gives [A, C, B].
        /// </summary>
        internal ERetcode GetPrintHelpersForFormat(IniFile ini, FileType fileType, out List<HelperId> result, string suffix, bool autoSelectMostSuitableEngine)
        {
            result = null;
            // result stays null when the format is unknown, so callers check the code before using
            // the list.
            if (!FormatsAndHelpers.ContainsKey(fileType))
            {
                return ERetcode.FileFormatNotSupported;
            }
            result = new List<HelperId>();
            if (autoSelectMostSuitableEngine)
            {
                // A new result list is built here, so the cache's own list is left unchanged on
                // this path.
                var postponed = new List<HelperId>();
                foreach (HelperId hid in FormatsAndHelpers[fileType])
                {
                    if (hid == HelperId.HID_SumatraPdf)
                    {
                        // Check and add immediately
                        log?.Info($"PrintHelper{suffix} \"{hid}\" accepted\n");
                        result.Add(hid);
                        continue;
                    }
                    // Check for specific features: duplex
                    var duplexMode = (FCTaskProc.ITaskProc.EDuplexMode)ini.GetInt("Query", "DuplexMode", (int)FCTaskProc.ITaskProc.EDuplexMode.UNKNOWN_DUPLEX_MODE);
                    // Duplex matters only when the job asks for a mode that differs from the
                    // printer's current mode. The two enums are compared by their integer values.
                    if (duplexMode != FCTaskProc.ITaskProc.EDuplexMode.UNKNOWN_DUPLEX_MODE && (int)printerSettings.Duplex != (int)duplexMode)
                    {
                        if (!HasFeatureForFormat(hid, ETask.PROC_QueryPrinterCaps_Duplex, fileType))
                        {
                            postponed.Add(hid);
                            log?.Warning($"PrintHelper{suffix} \"{hid}\" postponed due to: Duplex\n");
                            continue;
                        }
                    }
                    // PrintAsImage
                    bool bPrintAsImage = ini.GetBool("Query", "PrintAsImage", false);
                    // Once a helper fails a check, the later checks are not run for it, so the log
                    // names only the first missing feature.
                    if (bPrintAsImage && !HasFeatureForFormat(hid, ETask.PROC_PolicyFeature_PrintAsRaster, fileType))
                    {
                        postponed.Add(hid);
                        log?.Warning($"PrintHelper{suffix} \"{hid}\" postponed due to: PrintAsImage\n");
                        continue;
                    }
                    // PaperSizeID
                    var paperSizeID = (PaperSizeId)ini.GetInt("Query", "PaperSizeID", unchecked((int)(PaperSizeId.cNotDefined_NotSelected_DontUse)));
                    // Not-defined and custom paper sizes need no paper size feature.
                    if (paperSizeID != PaperSizeId.cNotDefined_NotSelected_DontUse && paperSizeID != PaperSizeId.cCustomPaperSize &&
                        !HasFeatureForFormat(hid, ETask.PROC_QueryPrinterCaps_PaperSizeID, fileType))
                    {
                        postponed.Add(hid);
                        log?.Warning($"PrintHelper{suffix} \"{hid}\" postponed due to: PaperSizeID\n");
                        continue;
                    }
                    // SourceTrayID
                    int sourceTrayID;
                    // The default tray value -2 needs the select-by-paper-size feature. -1 and the
                    // printer's current default paper source need no tray feature, and any other
                    // tray needs the select-tray feature.
                    if ((sourceTrayID = ini.GetInt("Query", "SourceTrayID", sourceTrayId_SelectByPaperSize)) == sourceTrayId_SelectByPaperSize)
                    {
                        if (!HasFeatureForFormat(hid, ETask.PROC_QueryPrinterCaps_SelectSrcTrayByPaperSize, fileType))
                        {
                            postponed.Add(hid);
                            log?.Warning($"PrintHelper{suffix} \"{hid}\" postponed due to: SelectSrcTrayByPaperSize\n");
                            continue;
                        }
                    }
                    else if (sourceTrayID != sourceTrayId_AsInDriversDialog && sourceTrayID != printerSettings.DefaultPageSettings.PaperSource.RawKind &&
                        !HasFeatureForFormat(hid, ETask.PROC_QueryPrinterCaps_SelectSrcTray, fileType))
                    {
                        postponed.Add(hid);
                        log?.Warning($"PrintHelper{suffix} \"{hid}\" postponed due to: SelectSrcTray\n");
                        continue;
                    }
                    // Print on several Src Trays
                    if (ini.EntryExists("Query", "TrayIdForPages") && !HasFeatureForFormat(hid, ETask.PROC_SinglePrintTask_PrintOnSeveralSrcTrays, fileType))
                    {
                        // Postponed when the job has a TrayIdForPages entry at all and the helper
                        // cannot print from several trays in one task.
                        postponed.Add(hid);
                        log?.Warning($"PrintHelper{suffix} \"{hid}\" postponed due to: PrintOnSeveralSrcTrays\n");
                        continue;
                    }
                    // Is Grayscale
                    if (ini.GetInt("Query", "ColorMode", -1) == (int)FCTaskProc.ITaskProc.EPrinterColorMode.COLOR_MODE_GRAY &&
                        !HasFeatureForFormat(hid, ETask.PROC_QueryPrinterCaps_PrintInGrayscale, fileType))
                    {
                        // Postponed when ColorMode asks for gray and the helper cannot print in
                        // grayscale. A missing ColorMode reads as -1 and never matches.
                        postponed.Add(hid);
                        log?.Warning($"PrintHelper{suffix} \"{hid}\" postponed due to: PrintInGrayscale\n");
                        continue;
                    }
                    // Pages Collage
                    Tp_PagesCollage pagesCollage = Tp_PagesCollage.FromIni(ini, "PagesCollage", "");
                    // The collage settings are parsed from the PagesCollage section again for each
                    // helper that reaches this check.
                    if (pagesCollage.enabled && !HasFeatureForFormat(hid, ETask.PROC_QueryPrinterCaps_PagesCollage, fileType))
                    {
                        postponed.Add(hid);
                        log?.Warning($"PrintHelper{suffix} \"{hid}\" postponed due to: PagesCollage\n");
                        continue;
                    }
                    // (Print at) XX% scale
                    if (ini.GetInt("Query", "ScaleMode", 0) == (int)FCTaskProc.ITaskProc.EScaleMode.ZOOM_FROM_INI_VALUE &&
                        !HasFeatureForFormat(hid, ETask.PROC_SinglePrintTask_PrintZoomLevel, fileType))
                    {
                        // Postponed only when ScaleMode is ZOOM_FROM_INI_VALUE and the helper
                        // cannot print at a zoom level.
                        postponed.Add(hid);
                        log?.Warning($"PrintHelper{suffix} \"{hid}\" postponed due to: PrintZoomLevel\n");
                        continue;
                    }
                    // So if helper has passed all checks, finally, add it to our collection
                    result.Add(hid);
                    log?.Info($"PrintHelper{suffix} \"{hid}\" accepted\n");
                }
                // Accepted helpers come first, then postponed ones, so every helper that prints
                // the format stays in the chain.
                result.AddRange(postponed);
            }
            else
            {
                // Without auto-selection the cached list itself is returned, not a copy, so later
                // reordering by OrderByPriority or the XPS insertion in PrintSingleFile changes the
                // FormatsAndHelpers cache for every later job.
                result = FormatsAndHelpers[fileType];
                log?.Info("Auto select helpers is disabled");
            }

            var outStr = $"Helpers{suffix} chain: ";
            foreach (HelperId hid in result)
            {
                outStr += $"\"{hid}\" ";
            }
            log?.Info(outStr); //This string serves for a purpose. We may parse this via RegEx and gather statistics on what apps to use.
            return ERetcode.OK;
        }

        /// <summary>
        /// Returns TRUE, if hid has pid and supports fileType. 
        /// Returns FALSE, if hid doesn't have pid or doesn't support fileType format.
        /// </summary>
        /// <param name="hid"></param>
        /// <param name="pid"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        private bool HasFeatureForFormat(HelperId hid, ETask pid, FileType fileType)
        {
            // Each check queries the helper again with the given procedure id. A query that does
            // not return OK counts as no support, the same as a null format list.
            var hi = new FCTaskProc.ITaskProc.CHelperInfo()
            {
                procedureID = pid,
                checkInstalledApps = true,
            };
            var retcode = mw.tpImpl.GetHelperInfo((FCTaskProc.ITaskProc.EHelperID)hid, ref hi);
            if (retcode == ERetcode.OK)
            {
                return hi.srcFilesList?.Contains(fileType) ?? false;
            }
            return false;
        }

        /// <summary>
        /// Use this function to rearrange single/couple element(s) in <see cref="List{HelperId}"/>
        /// </summary>
        /// <param name="hids">Collection of elements to reorder</param>
        /// <param name="order">Explicit mention of order of <see cref="HelperId"/></param>
        private void OrderByPriority(List<HelperId> hids, params HelperId[] order)
        {
            // Changes the list in place. For example, hids [A, B, C, D] with order (C, A) collects
            // tmp [C, A], leaves [B, D], and ends as [C, A, B, D]. Only the first occurrence of
            // each named helper is moved.
            var tmp = new List<HelperId>();
            foreach (HelperId hid in order)
            {
                if (hids.Contains(hid))
                {
                    tmp.Add(hid);
                    hids.Remove(hid);
                }
            }
            hids.InsertRange(0, tmp);
        }
        /// <summary>
        /// Returns in the "Result" section the print helpers of every printable format
        /// and all external apps the helpers may use.
        /// </summary>
        /// <param name="ini"></param>
        /// <param name="result"></param>
        /// <param name="errorDetails"></param>
        /// <returns></returns>
        internal ERetcode GetPrintFormats(IniFile ini, ref string result, ref string errorDetails)
        {
            // The incoming ini serves only as the output buffer: it is cleared and then filled
            // with the result.
            ERetcode rc;
            var tmp_Apps = new HashSet<AppId>();
            // One info object is reused for every helper query, with checkInstalledApps off,
            // unlike the query that builds the cache.
            var helperInfo = new FCTaskProc.ITaskProc.CHelperInfo()
            {
                procedureID = ETask.PROC_PrintFile,
                checkInstalledApps = false,
            };
            // Collects the union of external app ids over every helper id except HID_ALL_HELPERS.
            // A helper whose query throws is logged and skipped.
            foreach (EHelperId hid in Enum.GetValues(typeof(EHelperId)))
            {
                if (hid == EHelperId.HID_ALL_HELPERS)
                {
                    continue;
                }
                try
                {
                    rc = mw.tpImpl.GetHelperInfo(hid, ref helperInfo);
                    if (rc == ERetcode.OK && helperInfo.externalAppsIDs != null)
                    {
                        foreach (AppId app in helperInfo.externalAppsIDs)
                        {
                            tmp_Apps.Add(app);
                        }
                    }
                }
                catch (Exception exc)
                {
                    log?.Error(exc.ToString());
                }
            }

            // An empty format cache is reported as InvalidParameter, and then nothing is written
            // to result.
            rc = FormatsAndHelpers.IsEmpty()
                ? ERetcode.InvalidParameter
                : ERetcode.OK;
            if (rc == ERetcode.OK)
            {
                mw.con.Ok(" Ok \n");
                ini.Clear();
                ini.SetInt("Result", "Retcode", (int)rc);
                foreach (KeyValuePair<FileType, List<HelperId>> pair in FormatsAndHelpers)
                {
                    // One entry per format, named F_ plus the FileType name (for example
                    // F_FC_PDF), lists its helpers in try order. AllPossibleApps is written only
                    // if some helper reported apps.
                    ini.SetEnumList<HelperId>("Result", $"F_{pair.Key.ToString()}", pair.Value);
                }
                if (!tmp_Apps.IsNullOrEmpty())
                {
                    ini.SetEnumList<AppId>("Result", "AllPossibleApps", tmp_Apps.ToList());
                }
                result = ini.ToString();
            }
            else
            {
                mw.con.Error("GetConversionsForFormat: \"" + GetErrorCodeString(rc) + "\"\n");
            }
            mw.ForceRefreshUI();
            return rc;
        }
        /// <summary>
        /// Builds helper print settings from the Query section, with a default for each missing
        /// entry. Copies is read here, so the one-copy passes of the individual-cover loops print
        /// one copy each. PrintSingleFile later overrides the tray map, scale and zoom.
        /// </summary>
        static internal FCTaskProc.ITaskProc.CPrintSettings GetPrintSettingsFromIni(IniFile ini)
        {
            var printSettings = new FCTaskProc.ITaskProc.CPrintSettings()
            {
                sPrinterName = ini.GetString("Query", "PrinterName", ""),
                nColorMode = (FCTaskProc.ITaskProc.EPrinterColorMode)ini.GetInt("Query", "ColorMode", (int)FCTaskProc.ITaskProc.EPrinterColorMode.COLOR_MODE_DEFAULT),
                bPrintAsImage = ini.GetBool("Query", "PrintAsImage", false),
                bVectorizeText = ini.GetBool("Query", "VectorizeText", false),
                sPageRange = ini.GetString("Query", "PageRange", "all"),
                nPageRangeSelection = (FCTaskProc.ITaskProc.EPageRangeSelection)ini.GetInt("Query", "PageRangeSelection", (int)FCTaskProc.ITaskProc.EPageRangeSelection.ALL_PAGES_OF_RANGE),
                nReverseOrder = (FCTaskProc.ITaskProc.EPrintOrder)ini.GetInt("Query", "ReverseOrder", (int)FCTaskProc.ITaskProc.EPrintOrder.NORMAL_ORDER),
                nCollate = (FCTaskProc.ITaskProc.ECollationMode)ini.GetInt("Query", "Collate", (int)FCTaskProc.ITaskProc.ECollationMode.eCollate),
                nCopies = ini.GetInt("Query", "Copies", 1),
                nPageOrientation = (FCTaskProc.ITaskProc.EPageOrientation)ini.GetInt("Query", "PageOrientation", (int)FCTaskProc.ITaskProc.EPageOrientation.PAGE_ORIENTATION_AUTO),
                nDuplexMode = (FCTaskProc.ITaskProc.EDuplexMode)ini.GetInt("Query", "DuplexMode", (int)FCTaskProc.ITaskProc.EDuplexMode.UNKNOWN_DUPLEX_MODE),
                nPaperSizeID = ini.GetInt("Query", "PaperSizeID", unchecked((int)PaperSizeId.cNotDefined_NotSelected_DontUse)),
                nSourceTrayID = ini.GetInt("Query", "SourceTrayID", sourceTrayId_SelectByPaperSize),
                nResolutionID = ini.GetInt("Query", "ResolutionID", -999),
                nAutoRotate = (FCTaskProc.ITaskProc.EAutoRotation)ini.GetInt("Query", "AutoRotate", (int)FCTaskProc.ITaskProc.EAutoRotation.ENABLE_AUTO_ROTATE),
                nHorAlign = (FCTaskProc.ITaskProc.EHAlign)ini.GetInt("Query", "HorAlign", (int)FCTaskProc.ITaskProc.EHAlign.ALIGN_LEFT),
                nVerAlign = (FCTaskProc.ITaskProc.EVAlign)ini.GetInt("Query", "VerAlign", (int)FCTaskProc.ITaskProc.EVAlign.ALIGN_TOP),
                nScaleMode = (FCTaskProc.ITaskProc.EScaleMode)ini.GetInt("Query", "ScaleMode", (int)FCTaskProc.ITaskProc.EScaleMode.NO_SCALING),
                nZoomPercent = ini.GetInt("Query", "ZoomLevel", 100),
                nHorOffset = ini.GetInt("Query", "HorOffset", 0),
                nVerOffset = ini.GetInt("Query", "VerOffset", 0),
                bPrintCutMarks = ini.GetBool("Query", "PrintCutMarks", false),
                bOverprint = ini.GetBool("Query", "Overprint", false),
            };

            // The collage fields and the collage watermark are copied only when the collage is
            // enabled, and its frame colour becomes a new SolidBrush.
            Tp_PagesCollage pagesCollage = Tp_PagesCollage.FromIni(ini, "PagesCollage", "");
            if (pagesCollage.enabled)
            {
                printSettings.PagesCollage.nHorPagesOnTheSheet = pagesCollage.horPagesOnTheSheet;
                printSettings.PagesCollage.nVerPagesOnTheSheet = pagesCollage.verPagesOnTheSheet;
                printSettings.PagesCollage.horSpace = pagesCollage.horSpace;
                printSettings.PagesCollage.verSpace = pagesCollage.verSpace;
                printSettings.PagesCollage.bDrawFrameRect = pagesCollage.drawFrameRect;
                printSettings.PagesCollage.sbFrameRectBrush = new SolidBrush(pagesCollage.frameRectColor.ToSystemDrawingColor());
                if (pagesCollage.printTextWatermark.enabled)
                {
                    pagesCollage.printTextWatermark.To_CPrintTextWatermark(printSettings.PagesCollage.printTextWatermark);
                }
            }
            // The page watermark is separate from the collage watermark. An enabled
            // PrintTextWatermark section also makes GetPrintAccessOrder send every non-PDF file
            // through PDF.
            Tp_TextWatermark printTextWatermark = Tp_TextWatermark.FromIni(ini, "PrintTextWatermark", "");
            if (printTextWatermark.enabled)
            {
                printTextWatermark.To_CPrintTextWatermark(printSettings.printTextWatermark);
            }
            return printSettings;
        }

        /// <summary>
        /// Prints by conversion. The file is converted to PDF for SumatraPdf or to XPS for
        /// ConvertToXps, and the converted file is printed with the chain for that format. The stat
        /// entry records the original path and type, not those of the converted file.
        /// </summary>
        private ERetcode PrintOnHelper(string filepath, FCTaskProc.ITaskProc.Print_DataExchange pde, FileType srcFileType,
            HelperId cnvHelper, List<string> tempFolders, List<Tuple3> stat, IniFile ini)
        {
            ERetcode rc;

            FileType intermediateFileFormat = cnvHelper == HelperId.HID_SumatraPdf ? 
                FileType.FC_PDF : FileType.FS_XPS;
            // On success DoRasterize replaces pde.sFile with the converted file's path. On failure
            // pde.sFile is left unchanged.
            if ((rc = DoRasterize(ref pde.sFile, intermediateFileFormat, tempFolders, ini)) != ERetcode.OK)
            {
                return rc;
            }

            List<HelperId> hlpList;
            if ((rc = GetPrintAccessOrder(intermediateFileFormat, out hlpList, "2", ini)) != ERetcode.OK)
            {
                log?.Warning("TL.\"" + LongPath.GetFileName(filepath) + "\" can't detect print engine-PDF-TIFF" + "\n");
                return rc;
            }

            // Unlike the loop in PrintSingleFile, this loop stops only on success or at the last
            // helper.
            foreach (HelperId hid in hlpList)
            {
                pde.helperID = (EHelperId)hid;
                log.ClearTPHelperLog();
                rc = mw.tpImpl.PrintFile(ref pde);
                log.AppendFromTPHelperLog(rc);
                if (rc == ERetcode.OK)
                {
                    stat.Add(new Tuple3(filepath, srcFileType, pde.nPrintedPages));
                    break;
                }
                else if (hid == hlpList.Last())
                    break;
                log?.Warning("TL.Error: " + GetErrorCodeString(rc) + "\nTry another helper\n");
            }
            // pde.sFile was replaced by the converted file in DoRasterize; it is restored so the
            // next helper in PrintSingleFile gets the original document.
            pde.sFile = filepath;
            return rc;
        }

        /// <summary>
        /// Converts filepath to dstFileType through the main window's ConvertFile. On success it
        /// replaces filepath with the first output file, and only that file is used. Returns
        /// NoOutputFiles when the conversion succeeds but produces no file.
        /// </summary>
        private ERetcode DoRasterize(ref string filepath, FileType dstFileType, List<string> tempFolders, IniFile ini)
        {
            ERetcode rc;
            string tmp_ExistingFileActions;
            // The folder is registered in tempFolders before conversion, so PrintSingleFile's finally
            // deletes it even when conversion fails.
            string whereToRasterize = GetUniqueFolder(mw.tempFolderPath, "prn", true);
            tempFolders.Add(whereToRasterize);
            tmp_ExistingFileActions = "";

            // The convert query carries over the job's rasterization resolution, passwords and
            // extract masks, and sets Grayscale when the job prints in gray.
            var convertQuery = new IniFile();
            convertQuery.SetString("Query", "Verb", "ConvertFile");
            convertQuery.SetString("Query", "OutFolder", whereToRasterize);
            convertQuery.SetFileType("Query", "OutFormat", mw.fileInfo, dstFileType);
            convertQuery.SetInt("Query", "ExistingFileActions", 0);
            convertQuery.CopyEntryFrom(ini, "Query", "RasterizationResolution");
            convertQuery.CopyEntryFrom(ini, "Query", "SrcPwd");
            convertQuery.CopyEntryFrom(ini, "Query", "ExtractIncludeMask");
            convertQuery.CopyEntryFrom(ini, "Query", "ExtractExcludeMask");
            convertQuery.SetString("Query", "Filepath", filepath);
            convertQuery.SetBool("Query", "Grayscale", ini.GetInt("Query", "ColorMode", -1) == (int)FCTaskProc.ITaskProc.EPrinterColorMode.COLOR_MODE_GRAY);
            // For additional pages such as covers, the created PDF page size comes from
            // AdditionalPaperSize, given in inches. A not-defined or custom size falls back to the
            // region's default paper.
            if (ini.GetBool("Query", "ThisIsAdditionalPage"))
            {
                PD paper = PD.FromIni(ini, "Query", "AdditionalPaperSize", "Default");
                if ((int)paper.format == (int)PaperFormatId.NotDefined_NotSelected_DontUse ||
                    (int)paper.format == (int)PaperFormatId.CustomPaperSize)
                {
                    paper = Paper.GetDefaultPaperForRegion().Clone();
                }
                convertQuery.SetFloat("Query", "Pdf.PageCreationWidth", paper.inchX);
                convertQuery.SetFloat("Query", "Pdf.PageCreationHeight", paper.inchY);
            }
            // Adding the EditOper_ sections here makes edit operations take effect on the
            // converted file.
            convertQuery.Add(ini.Clone("EditOper_"), true);
            var outFiles = new List<string>();
            log?.Info("Print-Convert2" + dstFileType.ToString() + " \"" + filepath + "\", out folder: \"" + whereToRasterize + "\"\n");
            List<Entry> entriesIfArchiveExpanded;
            rc = mw.ConvertFile(convertQuery, outFiles, ref tmp_ExistingFileActions, out entriesIfArchiveExpanded);
            if (rc != ERetcode.OK)
                return rc;
            if (outFiles.IsNullOrEmpty())
                return ERetcode.NoOutputFiles;
            // The ref parameter is updated only on success, so a failed conversion leaves the
            // caller's path as it was.
            filepath = outFiles[0];
            return ERetcode.OK;
        }
        /// <summary>
        /// Returns the helper try order for srcFileType, applying the watermark rule and any
        /// per-format helper preference set in the Query section.
        /// </summary>
        private ERetcode GetPrintAccessOrder(FileType srcFileType, out List<HelperId> hlpList, string suffix, IniFile ini)
        {
            hlpList = null;
            if (srcFileType != FileType.FC_PDF && ini.GetBool("PrintTextWatermark", "Enabled"))
            {
                // If there's PrintTextWatermark options then native formats are disabled, because we rasterize one page, so we can't print multipaged doc.
                hlpList = new List<HelperId>() { HelperId.HID_SumatraPdf };
                return ERetcode.OK;
            }

            HelperId helperPreference = HelperId.HID_ALL_HELPERS;
            bool preferHelperRecommendationNotOnlyMentioned = true;
            // Entries named SetHelper_ plus a type name set a preferred helper. Substring(10)
            // drops the ten-character "SetHelper_" prefix, and the rest is compared with the
            // FileType name ignoring case, as in SetHelper_FC_PDF. The first matching entry wins.
            var names = ini.EnumNames("Query", "SetHelper_");
            if (names != null)
            {
                foreach (string key in names)
                {
                    if (srcFileType.ToString().Equals(key.Substring(10), StringComparison.InvariantCultureIgnoreCase))
                    {
                        helperPreference = ini.GetEnum<HelperId>("Query", key, HelperId.HID_ALL_HELPERS);
                        // The bool read from the same key (default true) becomes
                        // autoSelectMostSuitableEngine. False skips the feature checks and returns
                        // the cached list.
                        preferHelperRecommendationNotOnlyMentioned = ini.GetBool("Query", key, true, 1);
                        break;
                    }
                }
            }
            // The preferred helper moves to the front only if the chosen list contains it. With no
            // matching entry the preference stays HID_ALL_HELPERS.
            ERetcode rc = GetPrintHelpersForFormat(ini, srcFileType, out hlpList, suffix, preferHelperRecommendationNotOnlyMentioned);
            if (rc == ERetcode.OK && hlpList.Contains(helperPreference))
                OrderByPriority(hlpList, helperPreference);

            return rc;
        }
    }
}
