/*
 * Saves a web page by crawling it on worker threads and writing the results to disk. Each public
 * Save method sets Action, checks the output path, creates a ThreadPoolThrottle from the thread
 * and attempt settings, queues the start URL to Download and blocks in the pool's WaitOne.
 * Download runs a UrlSpider that fetches the URL into the shared Visited dictionary and, for text,
 * lets HtmlParser report links back through GotAHREF to be queued. Afterwards the entries are
 * written as an .htm with its files, an .mht through MhtBuilder, or a single .htm or .txt; errors
 * are traced and rethrown, and Visited is cleared in a finally block.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf10.Internal {

    internal sealed class UrlExplorer : IDisposable {
        #region Types

        /// <summary>
        /// Work item given to Download: the URL and its save path relative to the output directory,
        /// "" for the main page.
        /// </summary>
        sealed class State {
            public Uri Url;
            public State(Uri u) : this(u, "") { }
            public string LocalPath = "";
            public State(Uri u, string path) {
                Url = u;
                LocalPath = path;
            }
        }

        /// <summary>
        /// Set by each Save method; Unknown makes ValidateOutputPath throw.
        /// </summary>
        public enum ActionType {
            SaveToWebArchive,
            SaveToCompleteWebPage,
            SaveToWebPage,
            SaveToTextFile,
            Unknown
        }
        #endregion

        #region Properties support
        /// <summary>
        /// Milliseconds, copied to HttpWebRequest.Timeout; 60000 is one minute.
        /// </summary>
        int _requestTimeout = 60000;
        public int RequestTimeout {
            get { return _requestTimeout; }
            set { _requestTimeout = value; }
        }

        /// <summary>
        /// Set from the output file name or the first parsed page title; used for the output file
        /// name and the "_files" folder prefix.
        /// </summary>
        string _title = "";
        public string Title {
            get { return _title; }
            set { _title = value; }
        }

        string _authenticationUser = "";
        public string AuthenticationUser {
            get { return _authenticationUser; }
            set { _authenticationUser = value; }
        }

        string _authenticationPassword = "";
        public string AuthenticationPassword {
            get { return _authenticationPassword; }
            set { _authenticationPassword = value; }
        }

        string _proxyUrl = "";
        public string ProxyUrl {
            get { return _proxyUrl; }
            set { _proxyUrl = value; }
        }

        string _proxyUser = "";
        public string ProxyUser {
            get { return _proxyUser; }
            set { _proxyUser = value; }
        }

        string _proxyPassword = "";
        public string ProxyPassword {
            get { return _proxyPassword; }
            set { _proxyPassword = value; }
        }

        string _userAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1)";
        public string UserAgent {
            get { return _userAgent; }
            set { _userAgent = value; }
        }

        /// <summary>
        /// When non-null, used for every file and all charset detection is skipped.
        /// </summary>
        Encoding _forcedEncoding = null;
        public Encoding ForcedEncoding {
            get { return _forcedEncoding; }
            set { _forcedEncoding = value; }
        }

        bool _addWebMark = true;
        public bool AddWebMark {
            get { return _addWebMark; }
            set { _addWebMark = value; }
        }

        /// <summary>
        /// Number passed as the pool's first constructor argument.
        /// </summary>
        short _simultaneousThreadNumber = 5;
        public short SimultaneousThreadNumber {
            get { return _simultaneousThreadNumber; }
            set { _simultaneousThreadNumber = value; }
        }

        /// <summary>
        /// Upper bound on a URL's stored attempt count in AddToTheQueue, and passed to the pool.
        /// </summary>
        short _downloadAttemptsNumber = 3;
        public short DownloadAttemptsNumber {
            get { return _downloadAttemptsNumber; }
            set { _downloadAttemptsNumber = value; }
        }
        #endregion

        /// <summary>
        /// Serializes trace reports from worker threads so multi-line messages do not interleave.
        /// </summary>
        object _reportLock = new object();
        /// <summary>
        /// Info level traces start, end and status codes; Error level traces exceptions.
        /// </summary>
        static readonly TraceSwitch traceSwitch = new TraceSwitch("UrlExplorerTraceSwitch", "URL Explorer");

        ThreadPoolThrottle _pool;
        /// <summary>
        /// Absolute URI of the first successful download, set by UrlSpider while it is null; only
        /// SaveToWebArchive resets it.
        /// </summary>
        public string StartPage;

        /// <summary>
        /// Keyed by absolute URI and shared with worker threads, which lock its SyncRoot; an entry
        /// may be a placeholder before its download succeeds.
        /// </summary>
        public Dictionary<string, WebFile> Visited = new Dictionary<string, WebFile>();
        public ActionType Action = ActionType.Unknown;

        #region Constructor
        public UrlExplorer() { }

        /// <summary>
        /// Also called by each Save method before creating a new pool, so one explorer can run
        /// several saves in turn.
        /// </summary>
        public void Dispose() {
            if (_pool != null) {
                _pool.Dispose();
                _pool = null;
            }
        }
        #endregion

        #region Public API
        public void SaveToCompleteWebPage(string url) {
            SaveToCompleteWebPage(url, Directory.GetCurrentDirectory());
        }

        public void SaveToCompleteWebPage(string url, string outputPath) {
            Action = ActionType.SaveToCompleteWebPage;
            Trace.WriteLineIf(UrlExplorer.traceSwitch.TraceInfo, String.Format("Start\t:\t{0}{1}", DateTime.Now, Environment.NewLine));
            try {
                // Null or empty paths throw; a path without extension that is not an existing
                // directory returns false, so nothing is downloaded and the method returns
                // quietly.
                if (ValidateOutputPath(outputPath)) {
                    State state = new State(new Uri(url));
                    Dispose();
                    _pool = new ThreadPoolThrottle(_simultaneousThreadNumber, _downloadAttemptsNumber);
                    // The start URL gets LocalPath "", which later marks it as the main page.
                    _pool.QueueUserWorkItem(new WaitCallback(Download), state, 0);
                    _pool.WaitOne();

                    // For a directory the file is named after the title, e.g. title "News" gives
                    // "News.htm" inside it; a path with an extension is used as given.
                    if (Path.HasExtension(outputPath) == false)
                        outputPath = Path.Combine(outputPath, ValidateFilename(HtmlParser.ConvertNCR(_title)) + ".htm");
                    // The main page goes to outputPath; every other entry holds a relative path
                    // such as "T_files/x.gif", placed beside the output file.
                    foreach (string uriString in Visited.Keys) {
                        WebFile tmp = Visited[uriString];
                        if (tmp.LocalPath == "")
                            tmp.LocalPath = outputPath;
                        else
                            tmp.LocalPath = Path.Combine(Path.GetDirectoryName(outputPath), tmp.LocalPath);
                        SaveToFile(tmp);
                    }
                }
            }
            catch (Exception e) {
                // Traced with an empty URI and rethrown to the caller.
                ReportError(this, "", e);
                throw;
            }
            finally {
                // Clearing here lets the next save start from an empty dictionary whatever the
                // outcome.
                Visited.Clear();
                Trace.WriteLineIf(UrlExplorer.traceSwitch.TraceInfo, String.Format("End\t:\t{0}{1}", DateTime.Now, Environment.NewLine));
            }
        }

        public void SaveToWebArchive(string url, string outputPath) {
            // Reset so the first address downloaded in this run becomes the archive's start page.
            StartPage = null;
            Action = ActionType.SaveToWebArchive;
            Trace.WriteLineIf(UrlExplorer.traceSwitch.TraceInfo, String.Format("Start\t:\t{0}{1}", DateTime.Now, Environment.NewLine));
            try {
                if (ValidateOutputPath(outputPath)) {
                    State state = new State(new Uri(url));
                    Dispose();
                    _pool = new ThreadPoolThrottle(_simultaneousThreadNumber, _downloadAttemptsNumber);
                    _pool.QueueUserWorkItem(new WaitCallback(Download), state, 0);
                    _pool.WaitOne();

                    if (Path.HasExtension(outputPath) == false)
                        outputPath = Path.Combine(outputPath, ValidateFilename(HtmlParser.ConvertNCR(_title))) + ".mht";

                    // The builder is given this explorer; Create runs before SaveToFile writes the
                    // result.
                    MhtBuilder mhtBuilder = new MhtBuilder(this);
                    mhtBuilder.Create();
                    mhtBuilder.SaveToFile(outputPath);
                }
            }
            catch (Exception e) {
                ReportError(this, "", e);
                throw;
            }
            finally {
                Visited.Clear();
                Trace.WriteLineIf(UrlExplorer.traceSwitch.TraceInfo, String.Format("End\t:\t{0}{1}", DateTime.Now, Environment.NewLine));
            }
        }
        public void SaveToWebArchive(string url) {
            SaveToWebArchive(url, Directory.GetCurrentDirectory());
        }

        public void SaveToWebPage(string url, string outputPath) {
            SaveToSingleFile(url, outputPath, ".htm");
        }

        public void SaveToWebPage(string url) {
            SaveToWebPage(url, Directory.GetCurrentDirectory());
        }

        public void SaveToText(string url, string outputPath) {
            SaveToSingleFile(url, outputPath, ".txt");
        }

        public void SaveToText(string url) {
            SaveToText(url, Directory.GetCurrentDirectory());
        }

        /// <summary>
        /// Saves only the requested page: with Action set to SaveToWebPage or SaveToTextFile,
        /// HtmlParser skips the link pass, so nothing else is queued.
        /// </summary>
        void SaveToSingleFile(string url, string outputPath, string ext) {
            WebFile tmp = new WebFile();
            // An explicit file name sets the extension, e.g. "out.txt" selects SaveToTextFile,
            // while "out.html" leaves Unknown and ValidateOutputPath throws.
            if (Path.HasExtension(outputPath)) {
                tmp.LocalPath = outputPath;
                ext = Path.GetExtension(outputPath);
            }
            Action = (ext == ".htm" ? ActionType.SaveToWebPage : (ext == ".txt" ? ActionType.SaveToTextFile : ActionType.Unknown));

            Trace.WriteLineIf(UrlExplorer.traceSwitch.TraceInfo, String.Format("Start\t:\t{0}{1}", DateTime.Now, Environment.NewLine));
            try {
                if (ValidateOutputPath(outputPath)) {
                    Uri uri = new Uri(url);
                    // Adds a placeholder entry for the requested address before the download
                    // starts.
                    Visited.Add(uri.AbsoluteUri, tmp);
                    Dispose();
                    _pool = new ThreadPoolThrottle(_simultaneousThreadNumber, _downloadAttemptsNumber);
                    // A new WebFile has one attempt, so 0 is passed to the pool.
                    _pool.QueueUserWorkItem(new WaitCallback(Download), new State(uri), tmp.DownloadAttempts - 1);
                    _pool.WaitOne();

                    // The entry under the requested address is looked up again after the wait and
                    // saved; without a path it is named after the title.
                    if (Visited.TryGetValue(uri.AbsoluteUri, out tmp)) {
                        if (tmp.LocalPath == "")
                            tmp.LocalPath = Path.Combine(outputPath, ValidateFilename(HtmlParser.ConvertNCR(_title))) + ext;
                        SaveToFile(tmp);
                    }
                }
            }
            catch (Exception e) {
                ReportError(this, "", e);
                throw;
            }
            finally {
                Visited.Clear();
                Trace.WriteLineIf(UrlExplorer.traceSwitch.TraceInfo, String.Format("End\t:\t{0}{1}", DateTime.Now, Environment.NewLine));
            }
        }
        #endregion

        #region Download methods
        /// <summary>
        /// Runs on a pool thread with a fresh UrlSpider per item, so each download has its own
        /// parser state.
        /// </summary>
        void Download(object state) {
            if (state != null)
                new UrlSpider(this) {
                    WebPage = ((State)state).Url
                }.Download(((State)state).LocalPath);
        }

        /// <summary>
        /// Entry point for parser and spider threads reporting a URL to fetch.
        /// </summary>
        internal void GotAHREF(Uri uri, string localPath, short downloadAttempts) {
            AddToTheQueue(uri, localPath, downloadAttempts);
        }
        /// <summary>
        /// A new URL is queued with 0. A known one is requeued only when downloadAttempts is at
        /// least 1: its stored count rises and it is queued while the count stays within the limit,
        /// e.g. with limit 3 a count of 1 allows two more downloads.
        /// </summary>
        void AddToTheQueue(Uri url, string localPath, short downloadAttempts) {
            WebFile tmp;
            lock (((ICollection)Visited).SyncRoot) {
                if (Visited.ContainsKey(url.AbsoluteUri) == false) {
                    _pool.QueueUserWorkItem(new WaitCallback(Download), new State(url, localPath), 0);
                }
                else if (downloadAttempts >= 1) {
                    tmp = Visited[url.AbsoluteUri];
                    tmp.DownloadAttempts++;
                    if (tmp.DownloadAttempts <= _downloadAttemptsNumber) {
                        _pool.QueueUserWorkItem(new WaitCallback(Download), new State(url, tmp.LocalPath), tmp.DownloadAttempts - 1);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Skips entries without a path or without bytes, such as failed downloads.
        /// </summary>
        void SaveToFile(WebFile file) {
            if (file.LocalPath == "" || file.ResponseBytes == null)
                return;
            FileStream output = null;
            string dir = Path.GetDirectoryName(file.LocalPath);
            try {
                // Creates the directory, e.g. the "_files" folder, when it does not exist yet.
                if (!String.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                output = new FileStream(file.LocalPath, FileMode.Create);
                BinaryWriter writer = new BinaryWriter(output);
                // Text is decoded with the detected encoding and written as characters, which
                // BinaryWriter encodes with its own UTF-8 default; bytes without an encoding, such
                // as images, are written unchanged.
                if (file.DetectedEncoding != null)
                    writer.Write(file.DetectedEncoding.GetChars(file.ResponseBytes));
                else
                    writer.Write(file.ResponseBytes);
            }
            finally {
                if (output != null)
                    output.Close();
            }
        }

        /// <summary>
        /// With an extension the file name becomes the title and true is returned; otherwise the
        /// result is whether the directory exists.
        /// </summary>
        bool ValidateOutputPath(string outputPath) {
            if (outputPath == null || outputPath == "" || Action == ActionType.Unknown)
                throw new ApplicationException("Invalid output path");
            if (Path.HasExtension(outputPath))
                _title = Path.GetFileNameWithoutExtension(outputPath);
            else
                return Directory.Exists(outputPath);
            return true;
        }

        /// <summary>
        /// The round trip through Encoding.Default replaces characters that the default code page
        /// cannot hold, then HtmlRegex.Filename matches become "_" and the result is trimmed.
        /// </summary>
        string ValidateFilename(string s) {
            return HtmlRegex.Filename.Replace(Encoding.Default.GetString(Encoding.Default.GetBytes(s)), "_").ToString().Trim();
        }

        #region Report
        internal void ReportStatusCode(string uriString, HttpStatusCode statusCode) {
            StringBuilder errorMessage;
            lock (_reportLock) {
                errorMessage = new StringBuilder("Uri :\t\t");
                errorMessage.Append(uriString).Append(Environment.NewLine).AppendFormat("Status Code :\t").Append((statusCode).ToString()).Append(Environment.NewLine);
                Trace.WriteLineIf(UrlExplorer.traceSwitch.TraceInfo, errorMessage.ToString());
            }
        }

        /// <summary>
        /// Traced at Error level; source.ToString() names the reporting object, for example the
        /// spider.
        /// </summary>
        internal void ReportError(object source, string uriString, Exception e) {
            StringBuilder errorMessage;
            lock (_reportLock) {
                errorMessage = new StringBuilder("Error reported by :\t");
                errorMessage.Append(source.ToString()).Append(Environment.NewLine)
                    .Append("Uri :\t\t\t").Append(uriString).Append(Environment.NewLine)
                    .Append("Exception :\t\t").Append(e.Message).Append(Environment.NewLine);
                Trace.WriteLineIf(UrlExplorer.traceSwitch.TraceError, errorMessage.ToString());
            }
        }
        #endregion

    }
}
