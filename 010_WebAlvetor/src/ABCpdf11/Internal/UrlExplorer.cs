/*
 * Downloads a web page and the files it reaches into memory, then writes them out as a folder of
 * files, a single page or text file, or an MHT archive. Each public Save method sets Action,
 * checks the output path, replaces the thread pool, queues a download of the start URL and blocks
 * until the pool has no work left. Each work item runs a UrlSpider, which stores successful
 * downloads in Visited keyed by absolute URI; GotAHREF adds further URLs to the queue, skipping
 * ones already in Visited unless a retry is asked for. Visited is shared with the worker threads
 * and locked through its ICollection SyncRoot. After the wait, Visited is written to disk or
 * handed to MhtBuilder, and it is cleared whenever a Save call ends, normally or by exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;


namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed class UrlExplorer : IDisposable
    {
        public string StartPage = null;
        public int RequestTimeout
        {
            get
            {
                return _requestTimeout;
            }
            set
            {
                _requestTimeout = value;
            }
        }
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }
        public string AuthenticationUser
        {
            get
            {
                return _authenticationUser;
            }
            set
            {
                _authenticationUser = value;
            }
        }

        public string AuthenticationPassword
        {
            get
            {
                return _authenticationPassword;
            }
            set
            {
                _authenticationPassword = value;
            }
        }

        public string ProxyUrl
        {
            get
            {
                return _proxyUrl;
            }
            set
            {
                _proxyUrl = value;
            }
        }
        public string ProxyUser
        {
            get
            {
                return _proxyUser;
            }
            set
            {
                _proxyUser = value;
            }
        }
        public string ProxyPassword
        {
            get
            {
                return _proxyPassword;
            }
            set
            {
                _proxyPassword = value;
            }
        }
        public string UserAgent
        {
            get
            {
                return _userAgent;
            }
            set
            {
                _userAgent = value;
            }
        }

        System.Text.Encoding _forcedEncoding;
        public System.Text.Encoding ForcedEncoding
        {
            get { return _forcedEncoding; }
            set { _forcedEncoding = value; }
        }

        /// <summary>
        /// Maps absolute URI to its downloaded file; worker threads write it under the SyncRoot
        /// lock, and the Save methods read it without a lock once WaitOne has returned.
        /// </summary>
        public Dictionary<string, WebFile> Visited = new Dictionary<string, WebFile>();

        /// <summary>
        /// Info and error messages reach Trace only when this switch is configured at that level or
        /// higher.
        /// </summary>
        private static TraceSwitch traceSwitch = new TraceSwitch("UrlExplorerTraceSwitch", "URL Explorer");

        /// <summary>
        /// Set by each Save method before validation; ValidateOutputPath throws when it is still
        /// Unknown.
        /// </summary>
        public enum ActionType
        {
            SaveToWebArchive = 0,
            SaveToCompleteWebPage = 1,
            SaveToWebPage = 2,
            SaveToTextFile = 3,
            Unknown = 4
        }

        public ActionType Action = ActionType.Unknown;

        private object _reportLock = new object();
        private int _requestTimeout = 60 * 1000; // Default timeout 1 minute.
        private string _title = "";
        private string _authenticationUser = ""; // Default no authentication
        private string _authenticationPassword = ""; // Default no authentication
        private string _proxyUrl = ""; // Default no proxy server
        private string _proxyUser = ""; // Default no proxy server user
        private string _proxyPassword = ""; // Default no proxy server password
        private string _userAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1)";  // Default User Agent
        private bool _addWebMark = true; // Insert ABCpdf web site reference (Default true)
        /// <summary>
        /// Passed to ThreadPoolThrottle as the worker thread count, so it must be at least 1 or the
        /// pool constructor throws.
        /// </summary>
        private short _simultaneousThreadNumber = 5; // Maximum simultaneous thread number (Default 5)
        /// <summary>
        /// Also passed to the pool as its number of priority queues, one per attempt. Example with
        /// 3: the first fetch runs at priority 0 and retries at priorities 1 and 2, which exist; a
        /// fourth attempt is never queued.
        /// </summary>
        private short _downloadAttemptsNumber = 3; // Download attempts number (Default 3)

        public bool AddWebMark
        {
            get
            {
                return _addWebMark;
            }
            set
            {
                _addWebMark = value;
            }
        }

        public short SimultaneousThreadNumber
        {
            get
            {
                return _simultaneousThreadNumber;
            }
            set
            {
                _simultaneousThreadNumber = value;
            }
        }

        public short DownloadAttemptsNumber
        {
            get
            {
                return _downloadAttemptsNumber;
            }
            set
            {
                _downloadAttemptsNumber = value;
            }
        }

        private ThreadPoolThrottle _pool; // Queues the crawl process each page


        /// <summary>
        /// Work item given to Download: the URL to fetch and its local path relative to the output
        /// folder, where an empty path stands for the main output file.
        /// </summary>
        class State
        {
            public Uri Url;

            public State(Uri u)
                : this(u, "")
            {
            }

            public string LocalPath = "";

            public State(Uri u, string path)
            {
                this.Url = u;
                this.LocalPath = path;
            }
        }

        #region SaveToCompleteWebPage

        public void SaveToCompleteWebPage(string url)
        {
            SaveToCompleteWebPage(url, Environment.CurrentDirectory);
        }

        /// <summary>
        /// An outputPath with an extension is used as the main file and its name becomes the title;
        /// one without must be an existing folder, and the main file is then the title plus .htm
        /// inside it. If that folder does not exist, ValidateOutputPath returns false and nothing
        /// is downloaded or saved.
        /// </summary>
        public void SaveToCompleteWebPage(string url, string outputPath)
        {
            Action = ActionType.SaveToCompleteWebPage;
            Trace.WriteLineIf(traceSwitch.TraceInfo, "Start\t:\t" + System.DateTime.Now + Environment.NewLine);
            try
            {
                if (ValidateOutputPath(outputPath))
                {
                    State state = new State(new Uri(url));

                    // A fresh pool for each call; the earlier one is disposed first, so its
                    // worker threads are released.
                    Dispose();
                    // The second argument is the number of priority queues, one per allowed
                    // download attempt.
                    _pool = new ThreadPoolThrottle(_simultaneousThreadNumber, DownloadAttemptsNumber);
                    _pool.QueueUserWorkItem(Download, state);
                    // Returns only after the start page and every page queued while crawling have
                    // finished, because pages are queued by workers whose own items are still
                    // counted.
                    _pool.WaitOne();
                    // Save each file found to the specified file system directory.
                    // Userinterface title
                    if (!Path.HasExtension(outputPath))
                    {
                        // The title is run through ValidateFilename, so characters matched by
                        // HtmlRegex.Filename are replaced with underscores before .htm is added.
                        outputPath = Path.Combine(outputPath, this.ValidateFilename(HtmlParser.ConvertNCR(_title)) + ".htm");
                    }

                    foreach (string key in Visited.Keys)
                    {
                        WebFile file = (WebFile)Visited[key];
                        // Default localPath is the title of the website.
                        if (file.LocalPath == "")
                        {
                            file.LocalPath = outputPath;
                        }
                        else
                        {
                            // Relative paths found during the crawl are placed in the main file's
                            // folder.
                            file.LocalPath = Path.Combine(Path.GetDirectoryName(outputPath), file.LocalPath);
                        }
                        SaveToFile(file);

                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown; the finally block still clears Visited so the next call
                // starts empty.
                ReportError(this, "", ex);
                throw;
            }
            finally
            {
                Visited.Clear();
                Trace.WriteLineIf(traceSwitch.TraceInfo, "End\t:\t" + System.DateTime.Now + Environment.NewLine);
            }
        }

        #endregion

        #region SaveToWebArchive

        public void SaveToWebArchive(string url, string outputPath)
        {
            // Cleared so UrlSpider records the first page fetched in this call as StartPage.
            this.StartPage = null;
            Action = ActionType.SaveToWebArchive;
            Trace.WriteLineIf(traceSwitch.TraceInfo, "Start\t:\t" + System.DateTime.Now + Environment.NewLine);
            try
            {
                if (ValidateOutputPath(outputPath))
                {
                    State state = new State(new Uri(url));

                    Dispose();
                    _pool = new ThreadPoolThrottle(_simultaneousThreadNumber, DownloadAttemptsNumber);
                    _pool.QueueUserWorkItem(Download, state);
                    _pool.WaitOne();

                    if (!Path.HasExtension(outputPath))
                    {
                        // Path.Combine and the appended .mht give the same result as adding the
                        // extension to the file name first.
                        outputPath = Path.Combine(outputPath, this.ValidateFilename(HtmlParser.ConvertNCR(_title))) + ".mht";
                    }

                    // MhtBuilder is given this explorer; Visited is cleared only after the archive
                    // has been saved.
                    MhtBuilder mht = new MhtBuilder(this);
                    mht.Create();
                    mht.SaveToFile(outputPath);

                }
            }
            catch (Exception ex)
            {
                ReportError(this, "", ex);
                throw;
            }
            finally
            {
                Visited.Clear();
                Trace.WriteLineIf(traceSwitch.TraceInfo, "End\t:\t" + System.DateTime.Now + Environment.NewLine);
            }
        }

        public void SaveToWebArchive(string url)
        {
            SaveToWebArchive(url, Environment.CurrentDirectory);
        }

        #endregion

        #region SaveToSingleFile

        public void SaveToWebPage(string url, string outputPath)
        {
            SaveToSingleFile(url, outputPath, WebFile.HTM);
        }

        public void SaveToWebPage(string url)
        {
            SaveToWebPage(url, Environment.CurrentDirectory);
        }

        public void SaveToText(string url, string outputPath)
        {
            SaveToSingleFile(url, outputPath, WebFile.TXT);
        }

        public void SaveToText(string url)
        {
            SaveToText(url, Environment.CurrentDirectory);
        }

        /// <summary>
        /// The start URL is put into Visited before the crawl, so a link back to it is not queued
        /// as a new page. When outputPath has an extension, that extension picks the action by
        /// exact, case-sensitive comparison, so anything but .htm or .txt, including .html or .HTM,
        /// gives Unknown and ValidateOutputPath throws.
        /// </summary>
        void SaveToSingleFile(string url, string outputPath, string ext)
        {
            WebFile file = new WebFile();
            if (Path.HasExtension(outputPath))
            {
                file.LocalPath = outputPath;
                ext = Path.GetExtension(outputPath);
            }
            Action = (ext == WebFile.HTM ? ActionType.SaveToWebPage : (ext == WebFile.TXT ? ActionType.SaveToTextFile : ActionType.Unknown));
            Trace.WriteLineIf(traceSwitch.TraceInfo, "Start\t:\t" + System.DateTime.Now + Environment.NewLine);
            try
            {
                if (ValidateOutputPath(outputPath))
                {
                    Uri uri = new Uri(url);
                    Visited.Add(uri.AbsoluteUri, file);

                    Dispose();
                    _pool = new ThreadPoolThrottle(_simultaneousThreadNumber, DownloadAttemptsNumber);
                    // Queued as a State, at priority 0 (DownloadAttempts
                    // starts at 1), and no path is passed on.
                    _pool.QueueUserWorkItem(Download, new State(uri), file.DownloadAttempts - 1);
                    _pool.WaitOne();

                    // A successful fetch whose response URI matches replaces the pre-added entry
                    // with the worker's WebFile, which has the bytes and an empty LocalPath;
                    // otherwise the pre-added entry without bytes is found and SaveToFile skips
                    // it.
                    if (Visited.TryGetValue(uri.AbsoluteUri, out file))
                    {
                        // Default localPath is the title of the website.
                        if (file.LocalPath == "")
                        {
                            file.LocalPath = Path.Combine(outputPath, this.ValidateFilename(HtmlParser.ConvertNCR(_title))) + ext;
                        }
                        SaveToFile(file);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportError(this, "", ex);
                throw;
            }
            finally
            {
                Visited.Clear();
                Trace.WriteLineIf(traceSwitch.TraceInfo, "End\t:\t" + System.DateTime.Now + Environment.NewLine);
            }
        }

        /// <summary>
        /// Runs on a pool thread; each work item gets its own UrlSpider and so its own HtmlParser.
        /// </summary>
        private void Download(object state)
        {
            if (state != null)
            {
                UrlSpider spider = new UrlSpider(this);
                spider.WebPage = ((State)state).Url;
                spider.Download(((State)state).LocalPath);
            }
        }

        #endregion

        /// <summary>
        /// Also called at the start of each Save method to drop the previous pool; a second call
        /// does nothing because _pool is then null.
        /// </summary>
        public void Dispose()
        {
            if (_pool != null)
            {
                _pool.Dispose();
                _pool = null;
            }
        }

        #region AddtoTheQueue

        /// <summary>
        /// Called by UrlSpider after a 403 with the entry's current attempt count; 1 or more asks
        /// for a retry of a URL already in Visited.
        /// </summary>
        internal void GotAHREF(Uri uri, string localPath, short downloadAttempts)
        {
            AddToTheQueue(uri, localPath, downloadAttempts);
        }

        // This method is called to add new urls to the threadpool queue.
        // It adds new pages that have been "discovered", while it is recursively downloading
        // pages form the originally requested webpage.
        void AddToTheQueue(Uri url, string localPath, short downloadAttempts)
        {
            // Same lock UrlSpider holds while writing Visited, so the key check and the retry
            // counter see a consistent dictionary. Workers call this while their own item is still
            // counted, which keeps WaitOne from returning before the new page is queued.
            lock (((System.Collections.ICollection)Visited).SyncRoot)
            {
                if (!Visited.ContainsKey(url.AbsoluteUri))
                {
                    // New URLs are queued at priority 0 with the path given by the caller.
                    _pool.QueueUserWorkItem(Download, new State(url, localPath));
                }
                else
                {
                    if (downloadAttempts >= 1)
                    {
                        WebFile file = (WebFile)Visited[url.AbsoluteUri];
                        // Example with DownloadAttemptsNumber 3: an entry at attempt 1 goes to 2
                        // and is queued at priority 1, then to 3 at priority 2; the next call
                        // makes it 4 and nothing is queued. The counter rises even when no retry
                        // is queued.
                        if (++file.DownloadAttempts <= _downloadAttemptsNumber)
                        {
                            _pool.QueueUserWorkItem(Download, new State(url, file.LocalPath), file.DownloadAttempts - 1);
                        }
                    }
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Entries with no path or no bytes are skipped. With a detected encoding, the bytes are
        /// decoded to chars and BinaryWriter writes those chars in its own encoding, UTF-8;
        /// otherwise the raw bytes are written. FileMode.Create overwrites an existing file.
        /// </summary>
        void SaveToFile(WebFile file)
        {
            if (file.LocalPath == "" || file.ResponseBytes == null) return;

            FileStream fs = null;

            string folderPath = Path.GetDirectoryName(file.LocalPath);

            try
            {
                // Determine whether the folder exists.
                if (!String.IsNullOrEmpty(folderPath) && !Directory.Exists(folderPath))
                {
                    // Create the folder.
                    Directory.CreateDirectory(folderPath);
                }

                // Create a file to write to.
                fs = new FileStream(file.LocalPath, FileMode.Create);

                BinaryWriter Writer = new BinaryWriter(fs);

                if (file.DetectedEncoding != null)
                {
                    Writer.Write(file.DetectedEncoding.GetChars(file.ResponseBytes));
                }
                else
                {
                    Writer.Write(file.ResponseBytes);
                }
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Throws for a null or empty path or an Unknown action. A path with an extension is taken
        /// as a file name whose name becomes _title, and its folder is left for SaveToFile to
        /// create; a path without one must be an existing folder, else false is returned and the
        /// caller does nothing.
        /// </summary>
        bool ValidateOutputPath(string outputPath)
        {
            if (outputPath == null || String.Empty == outputPath || Action == ActionType.Unknown)
            {
                throw new ApplicationException("Invalid output path");
            }

            // Make sure we have an extension
            if (Path.HasExtension(outputPath))
            {
                _title = Path.GetFileNameWithoutExtension(outputPath);
            }
            else if (!Directory.Exists(outputPath))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Round-trips through Encoding.Default, so characters that encoding cannot hold are
        /// replaced by its fallback before HtmlRegex.Filename matches become underscores and the
        /// ends are trimmed.
        /// </summary>
        string ValidateFilename(string s)
        {
            return HtmlRegex.Filename.Replace(
                Encoding.Default.GetString(Encoding.Default.GetBytes(s)),
                "_").ToString().Trim();
        }
        #endregion

        #region Error reporting

        /// <summary>
        /// Serialized on _reportLock because worker threads report concurrently; written at info
        /// level.
        /// </summary>
        internal void ReportStatusCode(string uriString, System.Net.HttpStatusCode statusCode)
        {
            lock (_reportLock)
            {
                StringBuilder buff = new StringBuilder("Uri :\t\t");
                buff.Append(uriString).Append(Environment.NewLine)
                .AppendFormat("Status Code :\t", new object[0]).Append(statusCode.ToString()).Append(Environment.NewLine);
                Trace.WriteLineIf(traceSwitch.TraceInfo, buff.ToString());
            }
        }

        /// <summary>
        /// Written at error level, so it appears with the switch set to Error or higher; the
        /// source's ToString names the reporter.
        /// </summary>
        internal void ReportError(object source, string uriString, Exception e)
        {
            lock (_reportLock)
            {
                StringBuilder buff = new StringBuilder("Error reported by :\t");
                buff.Append(source.ToString()).Append(Environment.NewLine)
                .Append("Uri :\t\t\t").Append(uriString).Append(Environment.NewLine)
                .Append("Exception :\t\t").Append(e.Message).Append(Environment.NewLine);
                Trace.WriteLineIf(traceSwitch.TraceError, buff.ToString());
            }
        }
        #endregion
    }

}
