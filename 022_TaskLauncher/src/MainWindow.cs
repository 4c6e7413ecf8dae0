using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using FCTaskProc;
using Utils;
using Utils.Archive;
using EHelperId = FCTaskProc.ITaskProc.EHelperID;

namespace TaskLauncher
{
    /// <summary>
    /// The launcher window: shows what the tasks log and hands every task to the task processor
    /// (tpImpl). The task comes as an ini file named by the first argument ([Query] Verb = PrintFile,
    /// PrintFileList, GetPrintFormats or ConvertFile); the answer ([Result]) is written back to the
    /// same file. Without a window (second argument other than "1") the program ends after the task.
    /// Settings (appSettings): TempFolder, LogFile, EnabledHelpers (HelperId names, comma separated;
    /// empty = all) and the task processor's FCTaskProc.* settings.
    /// </summary>
    public class MainWindow : Window
    {
        internal CTaskProc tpImpl = new CTaskProc();
        internal FilesInfo fileInfo = new FilesInfo();
        internal string tempFolderPath;
        internal TPLog log;
        internal Con con;
        List<EHelperId> enabledHelpers;
        readonly TextBox output = new TextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

        public MainWindow()
        {
            Title = "TaskLauncher";
            Width = 640;
            Height = 400;
            Content = output;
            log = new TPLog(this);
            con = new Con(this);
            ContentRendered += (s, e) => RunQueryFromCommandLine();
        }

        internal void LoadSettings()
        {
            tempFolderPath = ConfigurationManager.AppSettings["TempFolder"];
            if (tempFolderPath.IsNullOrEmpty())
                tempFolderPath = LongPath.Combine(Path.GetTempPath(), "TaskLauncher");
            Directory.CreateDirectory(tempFolderPath);
            log.logFile = ConfigurationManager.AppSettings["LogFile"];
            if (log.logFile.IsNullOrEmpty())
                log.logFile = LongPath.Combine(tempFolderPath, "TaskLauncher.log");
            string names = ConfigurationManager.AppSettings["EnabledHelpers"];
            enabledHelpers = names.IsNullOrEmpty()
                ? Enum.GetValues(typeof(EHelperId)).Cast<EHelperId>().Where(x => x != EHelperId.HID_ALL_HELPERS && x != EHelperId.ID_PRINTING_IP_POD).ToList()
                : names.Split(',').Select(x => (EHelperId)Enum.Parse(typeof(EHelperId), x.Trim(), true)).ToList();
        }

        /// <summary>
        /// Gives the window its handle without showing it, then runs the task.
        /// </summary>
        internal void ShowInvisible()
        {
            new WindowInteropHelper(this).EnsureHandle();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                RunQueryFromCommandLine();
                Application.Current.Shutdown();
            }));
        }

        void RunQueryFromCommandLine()
        {
            string[] argv = Environment.GetCommandLineArgs();
            if (argv.Length < 2 || !File.Exists(argv[1]))
                return;
            var ini = new IniFile(File.ReadAllText(argv[1]));
            string result = "", errorDetails = "";
            ERetcode rc;
            try
            {
                rc = RunQuery(ini, ref result, ref errorDetails);
            }
            catch (Exception ex)
            {
                errorDetails += "\n" + ex.Message;
                rc = ERetcode.UnhandledException;
            }
            if (rc != ERetcode.OK)
            {
                var answer = new IniFile();
                answer.SetInt("Result", "Retcode", (int)rc);
                answer.SetString("Result", "ErrorDetails", errorDetails.Trim().Replace("\n", " "));
                result = answer.ToString();
            }
            File.WriteAllText(argv[1], result, Encoding.Unicode);
        }

        /// <summary>
        /// Runs the [Query] of the ini; on success result holds the [Result] text.
        /// </summary>
        internal ERetcode RunQuery(IniFile ini, ref string result, ref string errorDetails)
        {
            string verb = ini.GetString("Query", "Verb", "");
            log.Info("TL.Verb " + verb + "\n");
            switch (verb.ToLowerInvariant())
            {
                case "printfile":
                    return new PrintWrapper().PrintFile(ini, ref result, ref errorDetails);
                case "printfilelist":
                    return new PrintListWrapper().PrintFileList(ini, ref result, ref errorDetails);
                case "getprintformats":
                    return new PrintWrapper().GetPrintFormats(ini, ref result, ref errorDetails);
                case "convertfile":
                    var outFiles = new List<string>();
                    string existingFileActions = "";
                    List<Entry> entries;
                    ERetcode rc = ConvertFile(ini, outFiles, ref existingFileActions, out entries);
                    if (rc == ERetcode.OK)
                    {
                        ini.Clear();
                        ini.SetInt("Result", "Retcode", (int)rc);
                        ini.SetInt("Result", "Files", outFiles.Count);
                        for (int i = 0; i < outFiles.Count; i++)
                            ini.SetString("Result", "F_" + i, outFiles[i]);
                        result = ini.ToString();
                    }
                    return rc;
            }
            errorDetails += "Unknown verb '" + verb + "'";
            return ERetcode.InvalidParameter;
        }

        internal List<EHelperId> GetEnabledHelperIdList()
        {
            return enabledHelpers;
        }

        internal bool CanConvert(FileType src, FileType dst)
        {
            return ConvertersFor(src, dst).Any();
        }

        IEnumerable<EHelperId> ConvertersFor(FileType src, FileType dst)
        {
            foreach (EHelperId hid in enabledHelpers)
            {
                var hi = new ITaskProc.CHelperInfo { procedureID = ITaskProc.EProcID.PROC_ConvertFile, checkInstalledApps = true };
                if (tpImpl.GetHelperInfo(hid, ref hi) == ERetcode.OK && hi.srcFilesList.Contains(src) && hi.dstFilesList.Contains(dst))
                    yield return hid;
            }
        }

        /// <summary>
        /// Converts [Query] Filepath to OutFormat (an extension) into OutFolder (default: the
        /// source's folder) with the first enabled helper that manages. ExistingFileActions 1
        /// overwrites a file of the same name, 0 takes a free name. existingFileActions is passed on
        /// untouched; no archive is expanded, so entriesIfArchiveExpanded is null.
        /// </summary>
        internal ERetcode ConvertFile(IniFile ini, List<string> outFiles, ref string existingFileActions, out List<Entry> entriesIfArchiveExpanded)
        {
            entriesIfArchiveExpanded = null;
            string filepath = ini.GetString("Query", "Filepath", "");
            if (!LongFile.Exists(filepath))
                return ERetcode.FileNotFound;
            FileType src;
            fileInfo.GetFileType(filepath, out src, true);
            FileType dst = ini.GetFileType("Query", "OutFormat", fileInfo, FileType.FC_UNKNOWN);
            if (dst == FileType.FC_UNKNOWN)
                return ERetcode.InvalidParameter;
            ITaskProc.CSaveSettings ss = dst == FileType.FC_XML ? new ITaskProc.CXMLSaveSettings()
                : dst == FileType.FC_TXT ? new ITaskProc.CTEXTSaveSettings()
                : new ITaskProc.CSaveSettings { dstFileType = dst };
            ss.sOutFolder = ini.GetString("Query", "OutFolder", LongPath.GetDirectoryName(filepath));
            ss.bOverwriteExistingFile = ini.GetInt("Query", "ExistingFileActions", 0) == 1;
            ss.sOutFileNameTemplate = ini.GetString("Query", "OutFileNameTemplate", "%name%");

            ERetcode rc = ERetcode.FileFormatNotSupported;
            foreach (EHelperId hid in ConvertersFor(src, dst))
            {
                var cde = new ITaskProc.Convert_DataExchange { sFile = filepath, helperID = hid, SaveSettings = ss };
                cde.saPassword.UnionWithCheckNull(ini.GetStringList("Query", "SrcPwd"));
                log.ClearTPHelperLog();
                rc = tpImpl.ConvertFile(ref cde);
                log.AppendFromTPHelperLog(rc);
                if (rc == ERetcode.OK)
                {
                    outFiles.AddRange(cde.saOutFilesList.Select(x => x.sFilePath));
                    break;
                }
            }
            return rc;
        }

        /// <summary>
        /// Number of attachments (archive entries, message attachments) that pass the
        /// ExtractIncludeMask/ExtractExcludeMask of [Query].
        /// </summary>
        internal int GetAttachmentsCount(string filepath, IniFile ini)
        {
            string folder = Func.GetUniqueFolder(tempFolderPath, "cnt", true);
            try
            {
                ERetcode rc;
                return Extract(filepath, folder, ini.GetStringList("Query", "ExtractIncludeMask"), ini.GetStringList("Query", "ExtractExcludeMask"), out rc).Count;
            }
            finally
            {
                Func.DeleteFolder(folder);
            }
        }

        /// <summary>
        /// Extracts the attachments that pass the masks ("*.pdf"; no include mask takes all) into a
        /// new folder under tempFolderPath, sorted by name or left in stored order. The caller
        /// deletes tempFolder. afterDocument tells whether they print after the document itself.
        /// </summary>
        internal ERetcode ExtractContentToTempFolder(string filepath, List<string> passwords, out string tempFolder, out List<Entry> entries,
            List<string> includeMask, List<string> excludeMask, SortAttachments sort, bool afterDocument)
        {
            tempFolder = Func.GetUniqueFolder(tempFolderPath, "att", true);
            log.Info($"TL.Extract \"{filepath}\" to \"{tempFolder}\" (printed {(afterDocument ? "after" : "before")} the document)\n");
            ERetcode rc;
            entries = Extract(filepath, tempFolder, includeMask, excludeMask, out rc).Select(x => new Entry { path = x }).ToList();
            if (sort == SortAttachments.cAlphabetic)
                entries = entries.OrderBy(x => LongPath.GetFileName(x.path), StringComparer.OrdinalIgnoreCase).ToList();
            return rc;
        }

        /// <summary>
        /// Archives are unpacked here, one sub-folder per entry; messages are unpacked by the Outlook
        /// helper, whose first file is the message body and is left out.
        /// </summary>
        List<string> Extract(string filepath, string folder, List<string> includeMask, List<string> excludeMask, out ERetcode rc)
        {
            var files = new List<string>();
            FileType type;
            fileInfo.GetFileType(filepath, out type, false);
            rc = ERetcode.OK;
            if (type == FileType.FC_MSG)
            {
                var cde = new ITaskProc.Convert_DataExchange
                {
                    sFile = filepath,
                    helperID = EHelperId.HID_Outlook,
                    SaveSettings = new ITaskProc.CSaveSettings { dstFileType = FileType.FC_HTML, sOutFolder = folder }
                };
                rc = tpImpl.ConvertFile(ref cde);
                files.AddRange(cde.saOutFilesList.Skip(1).Select(x => x.sFilePath));
            }
            else
            {
                using (ZipArchive zip = ZipFile.OpenRead(filepath))
                {
                    int n = 0;
                    foreach (ZipArchiveEntry e in zip.Entries.Where(x => x.Name != ""))
                    {
                        string dir = LongPath.Combine(folder, (n++).ToString());
                        Directory.CreateDirectory(dir);
                        string path = LongPath.Combine(dir, e.Name);
                        e.ExtractToFile(path);
                        files.Add(path);
                    }
                }
            }
            return files.Where(x => Selected(LongPath.GetFileName(x), includeMask, excludeMask)).ToList();
        }

        static bool Selected(string name, List<string> includeMask, List<string> excludeMask)
        {
            Func<string, bool> match = mask => Regex.IsMatch(name, "^" + Regex.Escape(mask.Trim()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            return (includeMask.IsNullOrEmpty() || includeMask.Any(match)) && !(excludeMask?.Any(match) ?? false);
        }

        /// <summary>
        /// Lets the window draw what was written while a task runs.
        /// </summary>
        internal void ForceRefreshUI()
        {
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }

        void Write(string level, string text)
        {
            string line = $"{DateTime.Now:HH:mm:ss} {level} {text.TrimEnd('\n')}";
            try
            {
                File.AppendAllText(log.logFile, line + Environment.NewLine);
            }
            catch (Exception)
            {
            }
            Dispatcher.BeginInvoke(new Action(() => output.AppendText(line + "\n")));
        }

        /// <summary>
        /// The task log (file and window); it also takes in what the helpers logged.
        /// </summary>
        internal class TPLog
        {
            readonly MainWindow mw;
            internal string logFile;

            internal TPLog(MainWindow mw) { this.mw = mw; }

            internal void Info(string text) { mw.Write("INFO", text); }

            internal void Warning(string text) { mw.Write("WARN", text); }

            internal void Error(string text) { mw.Write("ERROR", text); }

            internal void ClearTPHelperLog() { Func.DeleteFile(mw.tpImpl.sHelperLogFile); }

            /// <summary>
            /// Adds the helpers' log (HTML, tags dropped) as info after success, as warnings else.
            /// </summary>
            internal void AppendFromTPHelperLog(ERetcode rc, string title = null)
            {
                if (!LongFile.Exists(mw.tpImpl.sHelperLogFile))
                    return;
                if (title != null)
                    Info(title);
                foreach (string line in File.ReadAllLines(mw.tpImpl.sHelperLogFile))
                {
                    string text = Regex.Replace(line, "<[^>]*>", "").Trim();
                    if (text.Length == 0)
                        continue;
                    if (rc == ERetcode.OK)
                        Info("TP." + text);
                    else
                        Warning("TP." + text);
                }
            }
        }

        /// <summary>
        /// Short task outcomes for the window.
        /// </summary>
        internal class Con
        {
            readonly MainWindow mw;

            internal Con(MainWindow mw) { this.mw = mw; }

            internal void Ok(string text) { mw.Write("OK", text); }

            internal void Error(string text) { mw.Write("ERROR", text); }
        }
    }
}
