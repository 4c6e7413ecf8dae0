using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Const;
using Utils;
using static FCTaskProc.ITaskProc;

namespace FCTaskProc
{
    /// <summary>
    /// The task processor. Each helper program of the package is started as a process with the
    /// command line its own parser reads; its exit code (0 success) and the data block at the end
    /// of its log (PageCount, FilesCount, f1..fN) give the result. The XML helper runs in process.
    /// Settings (appSettings of the host program, or the fields): FCTaskProc.HelpersFolder (folder
    /// of the helper programs; when empty they are looked for beside this assembly, then in the
    /// build output of their parts, &lt;part&gt;/bin/&lt;configuration&gt;/net48), FCTaskProc.WorkFolder
    /// (temporary files, default the temp folder's FCTaskProc), FCTaskProc.HelperTimeoutSec (600),
    /// FCTaskProc.InventorCloseWaitSec (5: how long InventorHelper waits for Inventor to close).
    /// </summary>
    public class CTaskProc : ITaskProc
    {
        public string sHelpersFolder;
        public string sWorkFolder;
        public int nHelperTimeoutSec = 600;
        public int nInventorCloseWaitSec = 5;
        /// <summary> the helpers' logs are gathered here; callers read and clear it </summary>
        public string sHelperLogFile;

        class CHelperDef
        {
            public EHelperID id;
            /// <summary> runs in this process instead of as a program </summary>
            public bool bInProcess;
            /// <summary> folders (from the root) whose build output holds the program, tried in order </summary>
            public string[] saBuildFolders;
            public string sExeName;
            public AppId[] apps = new AppId[0];
            public FileType[] printTypes = new FileType[0];
            public FileType[] convertSrcTypes = new FileType[0];
            public FileType[] convertDstTypes = new FileType[0];
            /// <summary> the EProcID features the helper's command line can carry out </summary>
            public EProcID[] features = new EProcID[0];
        }

        /// <summary>
        /// The helpers, in the order they are tried when the processor chooses (ID_PRINTING_IP_POD).
        /// </summary>
        static readonly List<CHelperDef> helpers = new List<CHelperDef>
        {
            new CHelperDef { id = EHelperID.HID_AdobeReader, saBuildFolders = new[] { "011_AcrobatHelper" }, sExeName = "AcrobatHelper.exe",
                apps = new[] { AppId.APP_Acrobat },
                printTypes = new[] { FileType.FC_PDF },
                convertSrcTypes = new[] { FileType.FC_PDF },
                convertDstTypes = new[] { FileType.FC_PDF, FileType.FC_DOC, FileType.FC_DOCX, FileType.FC_RTF, FileType.FC_XLSX,
                    FileType.FC_TIF, FileType.FC_HTML, FileType.FC_JPG, FileType.FC_PNG },
                features = new[] { EProcID.PROC_PolicyFeature_PrintAsRaster, EProcID.PROC_QueryPrinterCaps_SelectSrcTrayByPaperSize } },
            new CHelperDef { id = EHelperID.HID_MsOffice, saBuildFolders = new[] { "013_XLSHelper" }, sExeName = "XLSHelper.exe",
                apps = new[] { AppId.APP_Excel },
                printTypes = new[] { FileType.FC_XLS, FileType.FC_XLSX, FileType.FC_CSV },
                convertSrcTypes = new[] { FileType.FC_XLS, FileType.FC_XLSX, FileType.FC_CSV },
                convertDstTypes = new[] { FileType.FC_PDF, FileType.FS_XPS, FileType.FC_XLS, FileType.FC_XLSX },
                features = new[] { EProcID.PROC_SinglePrintTask_PrintZoomLevel } },
            new CHelperDef { id = EHelperID.HID_ABCHelper, saBuildFolders = new[] { "009_ABCHelper" }, sExeName = "ABCHelper.exe",
                printTypes = new[] { FileType.FC_PDF, FileType.FC_TIF, FileType.FC_JPG, FileType.FC_PNG, FileType.FC_BMP, FileType.FC_GIF,
                    FileType.FC_HTML, FileType.FC_MHT, FileType.FC_TXT, FileType.FC_ZPL } },
            new CHelperDef { id = EHelperID.HID_SolidEdge, saBuildFolders = new[] { "012_SEHelper" }, sExeName = "SEHelper.exe",
                apps = new[] { AppId.APP_SolidEdge },
                printTypes = new[] { FileType.FC_DFT },
                convertSrcTypes = new[] { FileType.FC_DFT },
                convertDstTypes = new[] { FileType.FC_PDF },
                features = new[] { EProcID.PROC_QueryPrinterCaps_PrintInGrayscale } },
            new CHelperDef { id = EHelperID.HID_Mathcad, saBuildFolders = new[] { "015_MCADHelper" }, sExeName = "MCADHelper.exe",
                apps = new[] { AppId.APP_Mathcad, AppId.APP_MathcadPrime },
                printTypes = new[] { FileType.FC_XMCD, FileType.FC_MCDX } },
            // InventorHelper runs where the Inventor program's assembly (Inventor.dll) sits beside it.
            new CHelperDef { id = EHelperID.HID_Inventor, saBuildFolders = new[] { "stubs/Inventor", "014_Inventor" }, sExeName = "InventorHelper.exe",
                apps = new[] { AppId.APP_Inventor },
                printTypes = new[] { FileType.FC_IDW, FileType.FC_DWG, FileType.FC_IPT, FileType.FC_IAM },
                features = new[] { EProcID.PROC_QueryPrinterCaps_PrintInGrayscale } },
            new CHelperDef { id = EHelperID.HID_InventorView, saBuildFolders = new[] { "018_CIVProcessor" }, sExeName = "CIVProcessor.exe",
                apps = new[] { AppId.APP_InventorApprentice },
                printTypes = new[] { FileType.FC_IDW, FileType.FC_DWG },
                features = new[] { EProcID.PROC_QueryPrinterCaps_PrintInGrayscale } },
            // OutlookHelper unpacks a message: its body as an HTML page, then its attachments.
            new CHelperDef { id = EHelperID.HID_Outlook, saBuildFolders = new[] { "020_OutlookHelper" }, sExeName = "OutlookHelper.exe",
                convertSrcTypes = new[] { FileType.FC_MSG }, convertDstTypes = new[] { FileType.FC_HTML } },
            new CHelperDef { id = EHelperID.HID_XmlConverter, bInProcess = true,
                convertSrcTypes = new[] { FileType.FC_XML }, convertDstTypes = new[] { FileType.FC_TXT, FileType.FC_XML } },
        };

        readonly FilesInfo fileInfo = new FilesInfo();
        readonly AppsInfo appsInfo = new AppsInfo();

        public CTaskProc()
        {
            sHelpersFolder = ConfigurationManager.AppSettings["FCTaskProc.HelpersFolder"];
            sWorkFolder = ConfigurationManager.AppSettings["FCTaskProc.WorkFolder"];
            if (string.IsNullOrEmpty(sWorkFolder))
                sWorkFolder = Path.Combine(Path.GetTempPath(), "FCTaskProc");
            int n;
            if (int.TryParse(ConfigurationManager.AppSettings["FCTaskProc.HelperTimeoutSec"], out n))
                nHelperTimeoutSec = n;
            if (int.TryParse(ConfigurationManager.AppSettings["FCTaskProc.InventorCloseWaitSec"], out n))
                nInventorCloseWaitSec = n;
            sHelperLogFile = Path.Combine(sWorkFolder, "tphelpers.log.html");
        }

        static CHelperDef FindDef(EHelperID id)
        {
            return helpers.Find(x => x.id == id);
        }

        public ERetcode GetHelperInfo(EHelperID helperID, ref CHelperInfo info)
        {
            CHelperDef def = FindDef(helperID);
            if (def == null)
                return ERetcode.HelperNotFound;
            info.externalAppsIDs = def.apps.ToList();
            info.srcFilesList = null;
            info.dstFilesList = null;
            if (info.checkInstalledApps)
            {
                if (!def.bInProcess && FindHelperExe(def) == null)
                    return ERetcode.HelperNotFound;
                // A helper needs one of its applications (Mathcad or Mathcad Prime, for instance).
                if (def.apps.Length > 0 && !def.apps.Any(appsInfo.IsInstalled))
                    return ERetcode.AppNotInstalled;
            }
            if (def.bInProcess)
            {
                using (var xh = new CXMLHelper(GetWorkFolder(), sHelperLogFile))
                    return xh.FillHelperInfo(appsInfo, info);
            }
            switch (info.procedureID)
            {
                case EProcID.PROC_PrintFile:
                    if (def.printTypes.Length == 0)
                        return ERetcode.UnsupportedFeature;
                    info.srcFilesList = def.printTypes.ToList();
                    return ERetcode.OK;
                case EProcID.PROC_ConvertFile:
                    if (def.convertSrcTypes.Length == 0)
                        return ERetcode.UnsupportedFeature;
                    info.srcFilesList = def.convertSrcTypes.ToList();
                    info.dstFilesList = def.convertDstTypes.ToList();
                    return ERetcode.OK;
                default:
                    if (!def.features.Contains(info.procedureID))
                        return ERetcode.UnsupportedFeature;
                    info.srcFilesList = def.printTypes.ToList();
                    return ERetcode.OK;
            }
        }

        /// <summary>
        /// Prints dataExchange.sFile on the helper named by helperID; ID_PRINTING_IP_POD or
        /// HID_ALL_HELPERS try every helper that prints the format until one succeeds. Sets
        /// nPrintedPages (-1 when the helper does not count) and bCanTryAnotherHelper.
        /// </summary>
        public ERetcode PrintFile(ref Print_DataExchange dataExchange)
        {
            dataExchange.nPrintedPages = -1;
            dataExchange.bCanTryAnotherHelper = true;
            if (!LongFile.Exists(dataExchange.sFile))
            {
                Log("PrintFile(): file not found '" + dataExchange.sFile + "'", true);
                dataExchange.bCanTryAnotherHelper = false;
                return ERetcode.FileNotFound;
            }
            if (string.IsNullOrEmpty(dataExchange.PrintSettings.sPrinterName))
            {
                dataExchange.bCanTryAnotherHelper = false;
                return ERetcode.InvalidPrinterName;
            }
            FileType type;
            fileInfo.GetFileType(dataExchange.sFile, out type, true);
            if (dataExchange.helperID != EHelperID.ID_PRINTING_IP_POD && dataExchange.helperID != EHelperID.HID_ALL_HELPERS)
                return PrintOnHelper(FindDef(dataExchange.helperID), type, dataExchange);

            ERetcode rc = ERetcode.FileFormatNotSupported;
            foreach (CHelperDef def in helpers.Where(x => x.printTypes.Contains(type)))
            {
                rc = PrintOnHelper(def, type, dataExchange);
                if (rc == ERetcode.OK || !dataExchange.bCanTryAnotherHelper)
                    break;
            }
            return rc;
        }

        ERetcode PrintOnHelper(CHelperDef def, FileType type, Print_DataExchange de)
        {
            if (def == null || def.printTypes.Length == 0)
                return ERetcode.HelperNotFound;
            if (!def.printTypes.Contains(type))
                return ERetcode.FileFormatNotSupported;
            CPrintSettings ps = de.PrintSettings;
            if (ps.printTextWatermark.nFontSize > 0 && !string.IsNullOrEmpty(ps.printTextWatermark.sTemplate))
                Log("PrintFile(): " + def.id + " prints no text watermark", true);

            string sFile = de.sFile;
            string sRunLog = NewRunLog(def);
            ERetcode rc;
            Dictionary<string, string> data;
            CSrcFileKeeper keeper;
            try
            {
                keeper = new CSrcFileKeeper(ref sFile, sHelperLogFile, GetWorkFolder());
            }
            catch (Exception ex)
            {
                Log("PrintFile(" + def.id + "): " + ex.Message, true);
                de.bCanTryAnotherHelper = false;
                return ERetcode.FileNotFound;
            }
            using (keeper)
            {
                var args = new List<string>();
                string sCopies = ps.nCopies.ToString();
                string sGray = ps.nColorMode == EPrinterColorMode.COLOR_MODE_GRAY ? "1" : "0";
                string sRange = string.IsNullOrEmpty(ps.sPageRange) ? "all" : ps.sPageRange;
                switch (def.id)
                {
                    case EHelperID.HID_Inventor:
                        args.AddRange(new[] { "print", sFile, ps.sPrinterName, sCopies, sGray, sRunLog, nInventorCloseWaitSec.ToString() });
                        break;
                    case EHelperID.HID_InventorView:
                        args.AddRange(new[] { "print", sFile, ps.sPrinterName, sCopies, sGray, sRange, sRunLog });
                        break;
                    case EHelperID.HID_Mathcad:
                        // MCADHelper prints on the default printer and reads no verb.
                        args.AddRange(new[] { "-log", sRunLog, "-src", sFile, "-copies", sCopies });
                        break;
                    default:
                        args.AddRange(new[] { "-log", sRunLog, "-verb", "print", "-src", sFile, "-prn", ps.sPrinterName,
                            "-copies", sCopies, "-collate", Bool(ps.nCollate == ECollationMode.eCollate) });
                        AddPrintOptions(def.id, ps, sRange, args);
                        break;
                }
                rc = RunHelper(def, args, sRunLog, out data);
            }
            if (rc != ERetcode.OK)
                return rc == ERetcode.HelperFailed ? ERetcode.PrintError : rc;
            int nPages;
            if (data.ContainsKey("PageCount") && int.TryParse(data["PageCount"], out nPages))
                de.nPrintedPages = nPages;
            return ERetcode.OK;
        }

        /// <summary>
        /// The print settings each -name value helper reads beyond file, printer and copies.
        /// </summary>
        static void AddPrintOptions(EHelperID id, CPrintSettings ps, string sRange, List<string> args)
        {
            string sOrient = ps.nPageOrientation == EPageOrientation.PAGE_ORIENTATION_PORTRAIT ? "0"
                : ps.nPageOrientation == EPageOrientation.PAGE_ORIENTATION_LANDSCAPE ? "1" : "-1";
            switch (id)
            {
                case EHelperID.HID_AdobeReader:
                    // -phandling: 1 none, 2 fit, 3 shrink; -prnasimg is both the switch and the dpi.
                    string sHandling = ps.nScaleMode == EScaleMode.FIT_TO_PAPER ? "2" : ps.nScaleMode == EScaleMode.SHRINK_TO_PAPER ? "3" : "1";
                    args.AddRange(new[] { "-prnasimg", ps.bPrintAsImage ? (ps.nResolutionID > 0 ? ps.nResolutionID : (int)StdRasterization.dpiRasterization).ToString() : "0",
                        "-phandling", sHandling,
                        "-traybysize", Bool(ps.nSourceTrayID == (int)SourceTrayId.SelectByPaperSize),
                        "-autorotate", Bool(ps.nAutoRotate == EAutoRotation.ENABLE_AUTO_ROTATE),
                        "-center", Bool(ps.nHorAlign == EHAlign.ALIGN_HCENTER || ps.nVerAlign == EVAlign.ALIGN_VCENTER),
                        "-prange", sRange, "-overprint", Bool(ps.bOverprint) });
                    break;
                case EHelperID.HID_MsOffice:
                    args.AddRange(new[] { "-prange", sRange, "-pageorient", sOrient });
                    if (ps.nScaleMode == EScaleMode.ZOOM_FROM_INI_VALUE)
                        args.AddRange(new[] { "-zoom", ps.nZoomPercent.ToString() });
                    else if (ps.nScaleMode == EScaleMode.FIT_TO_PAPER || ps.nScaleMode == EScaleMode.SHRINK_TO_PAPER)
                        args.AddRange(new[] { "-zoom", "fit-to-page" });
                    break;
                case EHelperID.HID_SolidEdge:
                    args.AddRange(new[] { "-pageorient", sOrient, "-bw", Bool(ps.nColorMode == EPrinterColorMode.COLOR_MODE_GRAY) });
                    break;
                case EHelperID.HID_ABCHelper:
                    // ABCHelper prints every page: it reads no page range.
                    args.AddRange(new[] { "-pageorient", sOrient,
                        "-prnasimg", ps.bPrintAsImage ? (ps.nResolutionID > 0 ? ps.nResolutionID : (int)StdRasterization.dpiRasterization).ToString() : "0",
                        "-autorotate", Bool(ps.nAutoRotate == EAutoRotation.ENABLE_AUTO_ROTATE),
                        "-center", Bool(ps.nHorAlign == EHAlign.ALIGN_HCENTER || ps.nVerAlign == EVAlign.ALIGN_VCENTER) });
                    break;
            }
        }

        /// <summary>
        /// Prints each item of the list with its own settings on the helper named by helperID (or the
        /// first one that manages, for ID_PRINTING_IP_POD). CommonPrintSettings.nCopies tells how often
        /// the list is printed: whole list after whole list when collated, else each item that many
        /// times at once. Every item gets its printRetcode and nPrintedPages (the sum over the
        /// passes). OK when at least one item was printed, else the first item's error.
        /// </summary>
        public ERetcode PrintFiles(ref PrintList_DataExchange dataExchange)
        {
            if (dataExchange.itemsList.IsNullOrEmpty())
                return ERetcode.InvalidParameter;
            int nTimes = Math.Max(1, dataExchange.CommonPrintSettings.nCopies);
            bool bCollate = dataExchange.CommonPrintSettings.nCollate == ECollationMode.eCollate;
            foreach (CListItemData item in dataExchange.itemsList)
            {
                item.nPrintedPages = -1;
                item.printRetcode = ERetcode.UnknownError;
            }
            for (int nPass = 0; nPass < (bCollate ? nTimes : 1); nPass++)
            {
                foreach (CListItemData item in dataExchange.itemsList)
                {
                    if (nPass > 0 && item.printRetcode != ERetcode.OK)
                        continue;
                    var pde = new Print_DataExchange
                    {
                        sFile = item.sFilePath,
                        helperID = dataExchange.helperID,
                        bStartNewPrintSession = dataExchange.bStartNewPrintSession,
                        PrintSettings = item.PrintSettings,
                    };
                    if (!bCollate)
                    {
                        pde.PrintSettings = item.PrintSettings.Clone();
                        pde.PrintSettings.nCopies *= nTimes;
                    }
                    string s;
                    if (item.fileMacros.TryGetValue("srcfilename", out s))
                        pde.mw.srcFilepath = s;
                    if (item.fileMacros.TryGetValue("customtext", out s))
                        pde.mw.customText = s;
                    pde.mw.listItemNo = item.nSrcListItemIndex + 1;
                    item.printRetcode = PrintFile(ref pde);
                    if (pde.nPrintedPages >= 0)
                        item.nPrintedPages = Math.Max(0, item.nPrintedPages) + pde.nPrintedPages;
                }
            }
            if (dataExchange.itemsList.Any(x => x.printRetcode == ERetcode.OK))
                return ERetcode.OK;
            return dataExchange.itemsList[0].printRetcode;
        }

        /// <summary>
        /// Converts dataExchange.sFile as its SaveSettings (a CSaveSettings) ask, on the helper named
        /// by helperID; the written files are added to saOutFilesList.
        /// </summary>
        public ERetcode ConvertFile(ref Convert_DataExchange dataExchange)
        {
            CHelperDef def = FindDef(dataExchange.helperID);
            if (def == null || def.convertSrcTypes.Length == 0)
                return ERetcode.HelperNotFound;
            if (!LongFile.Exists(dataExchange.sFile))
                return ERetcode.FileNotFound;
            CSaveSettings ss = dataExchange.SaveSettings as CSaveSettings;
            if (ss == null)
                return ERetcode.InvalidParameter;
            FileType type;
            fileInfo.GetFileType(dataExchange.sFile, out type, true);
            if (!def.convertSrcTypes.Contains(type) || !def.convertDstTypes.Contains(ss.dstFileType))
                return ERetcode.FileFormatNotSupported;
            if (!string.IsNullOrEmpty(ss.sOutFolder))
                Directory.CreateDirectory(ss.sOutFolder);
            if (def.bInProcess)
            {
                using (var xh = new CXMLHelper(GetWorkFolder(), sHelperLogFile))
                    return xh.ConvertFile(ref dataExchange, new CLoadingSettings { saPassword = dataExchange.saPassword });
            }

            string sExt = CCommon.GetFileExt(ss);
            // OutlookHelper names its files itself, in the out folder.
            string sOutFile = def.id == EHelperID.HID_Outlook ? "" : CCommon.GenerateFilePath(ss.sOutFileNameTemplate,
                new CPathGeneratorInfo(ss.bOverwriteExistingFile, dataExchange.sFile, sExt, 0, ss.sOutFolder ?? ""), sHelperLogFile);
            string sFile = dataExchange.sFile;
            string sRunLog = NewRunLog(def);
            ERetcode rc;
            Dictionary<string, string> data;
            CSrcFileKeeper keeper;
            try
            {
                keeper = new CSrcFileKeeper(ref sFile, sHelperLogFile, GetWorkFolder());
            }
            catch (Exception ex)
            {
                Log("ConvertFile(" + def.id + "): " + ex.Message, true);
                return ERetcode.FileNotFound;
            }
            using (keeper)
            {
                var args = new List<string> { "-log", sRunLog, "-verb", def.id == EHelperID.HID_Outlook ? "unpack" : "convert", "-src", sFile };
                if (def.id == EHelperID.HID_Outlook)
                    args.AddRange(new[] { "-outfolder", ss.sOutFolder, "-overwrite", ss.bOverwriteExistingFile ? "1" : "0" });
                else
                {
                    if (def.id != EHelperID.HID_SolidEdge)
                        args.AddRange(new[] { "-outfmt", ss.dstFileType == FileType.FS_XPS ? "xps" : sExt });
                    args.AddRange(new[] { "-outfile", sOutFile, "-overwrite", Bool(true) });
                }
                rc = RunHelper(def, args, sRunLog, out data);
            }
            if (rc != ERetcode.OK)
                return rc == ERetcode.HelperFailed ? ERetcode.ConvertError : rc;

            var outFiles = new List<string>();
            for (int i = 1; data.ContainsKey("f" + i); i++)
                outFiles.Add(data["f" + i]);
            if (outFiles.Count == 0 && sOutFile != "" && File.Exists(sOutFile))
                outFiles.Add(sOutFile);
            foreach (string f in outFiles.Where(File.Exists))
                dataExchange.saOutFilesList.Add(new CFileData(f, checked((int)new FileInfo(f).Length)));
            return dataExchange.saOutFilesList.Count > 0 ? ERetcode.OK : ERetcode.NoOutputFiles;
        }

        static string Bool(bool b)
        {
            return b ? "-1" : "0";
        }

        string GetWorkFolder()
        {
            Directory.CreateDirectory(sWorkFolder);
            return sWorkFolder;
        }

        /// <summary>
        /// A log path of its own for one helper run.
        /// </summary>
        string NewRunLog(CHelperDef def)
        {
            return Path.Combine(GetWorkFolder(), def.id + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".log.html");
        }

        void Log(string sMsg, bool bError)
        {
            GetWorkFolder();
            if (bError)
                CLogging.ErrorMsgToLog(ref sHelperLogFile, ref sMsg);
            else
                CLogging.SpannedMsgToLog(ref sHelperLogFile, ref sMsg);
        }

        /// <summary>
        /// The helper program: in sHelpersFolder when set, else beside this assembly, else in the
        /// build output of its part (the configuration of this assembly's own output first).
        /// </summary>
        string FindHelperExe(CHelperDef def)
        {
            if (!string.IsNullOrEmpty(sHelpersFolder))
            {
                string s = Path.Combine(sHelpersFolder, def.sExeName);
                return File.Exists(s) ? s : null;
            }
            // CodeBase, not Location: a shadow copy of this assembly sits elsewhere.
            string sOwnFolder = Path.GetDirectoryName(new Uri(typeof(CTaskProc).Assembly.CodeBase).LocalPath);
            string sBeside = Path.Combine(sOwnFolder, def.sExeName);
            if (File.Exists(sBeside))
                return sBeside;
            string sOwnConfig = new DirectoryInfo(sOwnFolder).Parent?.Name;
            for (DirectoryInfo dir = new DirectoryInfo(sOwnFolder); dir != null; dir = dir.Parent)
            {
                if (!Directory.Exists(Path.Combine(dir.FullName, def.saBuildFolders[0])))
                    continue;
                return def.saBuildFolders
                    .Select(x => Path.Combine(dir.FullName, x, "bin"))
                    .Where(Directory.Exists)
                    .SelectMany(x => Directory.GetDirectories(x).OrderBy(y => Path.GetFileName(y) == sOwnConfig ? 0 : 1))
                    .Select(x => Path.Combine(x, "net48", def.sExeName))
                    .FirstOrDefault(File.Exists);
            }
            return null;
        }

        /// <summary>
        /// Runs the helper and waits for it (nHelperTimeoutSec at most, then it is ended). Its log
        /// is added to sHelperLogFile and removed; the data block comes back as name/value pairs.
        /// </summary>
        ERetcode RunHelper(CHelperDef def, List<string> args, string sRunLog, out Dictionary<string, string> data)
        {
            data = new Dictionary<string, string>();
            string sExe = FindHelperExe(def);
            if (sExe == null)
            {
                Log("RunHelper(): " + def.sExeName + " not found", true);
                return ERetcode.HelperNotFound;
            }
            string sArgs = string.Join(" ", args.Select(Quote));
            var psi = new ProcessStartInfo { UseShellExecute = false, CreateNoWindow = true, WorkingDirectory = Path.GetDirectoryName(sExe) };
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                psi.FileName = sExe;
                psi.Arguments = sArgs;
            }
            else
            {
                // Elsewhere the helpers run on Mono, the runtime this process runs on.
                psi.FileName = Type.GetType("Mono.Runtime") != null ? Process.GetCurrentProcess().MainModule.FileName : "mono";
                psi.Arguments = Quote(sExe) + " " + sArgs;
            }
            Log("RunHelper(): " + sExe + " " + sArgs, false);
            int nExitCode;
            try
            {
                using (Process p = Process.Start(psi))
                {
                    if (!p.WaitForExit(nHelperTimeoutSec * 1000))
                    {
                        try { p.Kill(); } catch (Exception) { }
                        Log("RunHelper(): " + def.sExeName + " did not end in " + nHelperTimeoutSec + " s", true);
                        return ERetcode.HelperTimeout;
                    }
                    nExitCode = p.ExitCode;
                }
            }
            catch (Exception ex)
            {
                Log("RunHelper(): " + def.sExeName + " did not start: " + ex.Message, true);
                return ERetcode.HelperFailed;
            }
            if (File.Exists(sRunLog))
            {
                string[] lines = File.ReadAllLines(sRunLog);
                File.AppendAllLines(sHelperLogFile, lines, Encoding.UTF8);
                File.Delete(sRunLog);
                bool bInData = false;
                foreach (string sLine in lines.Select(x => x.Trim()))
                {
                    if (sLine == "<!--data-->")
                        bInData = true;
                    else if (sLine == "<!--/data-->")
                        bInData = false;
                    else if (bInData && sLine.IndexOf('=') > 0)
                        data[sLine.Substring(0, sLine.IndexOf('='))] = sLine.Substring(sLine.IndexOf('=') + 1).Trim('"');
                }
            }
            Log("RunHelper(): " + def.sExeName + " exit code " + nExitCode, nExitCode != 0);
            return nExitCode == 0 ? ERetcode.OK : ERetcode.HelperFailed;
        }

        /// <summary>
        /// One argument for a command line: in double quotes, quotes inside escaped, backslashes
        /// before a quote doubled.
        /// </summary>
        static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            int nSlashes = 0;
            foreach (char c in s)
            {
                if (c == '\\')
                {
                    nSlashes++;
                    continue;
                }
                sb.Append('\\', c == '"' ? nSlashes * 2 + 1 : nSlashes);
                nSlashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', nSlashes * 2);
            return sb.Append('"').ToString();
        }
    }
}
