/*
 * Renders a URL or an HTML string into an NDoc through the native AddImageUrl call, and passes it
 * managed callbacks for downloading resources and, when asked, for rendering in another process.
 * AddUrl and AddHtml go through AddUrlHtml with out-of-process rendering on, so native code may
 * call RenderOutProc. RenderOutProc creates one shared worker pool on first use, serializes the
 * options and asks the worker's RemoteRender to render into a temp file that holds a marker. In
 * the worker, RemoteRender builds its own Doc and DocAddMSHtml and renders in-process with that
 * file as the cache-item stream. If the marker survives, the attempt counts as failed, the
 * instances are recycled and it retries up to five times; otherwise the file is passed to the
 * native callback. Errors collect in _err and _exc until CreateException turns them into a
 * PDFException.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf11.Internal.ManagedResource;
using WebAlvetor.TaskGarden;
using WebAlvetor.TaskGarden.Core;

namespace WebAlvetor.ABCpdf11.Internal.MSHtml
{
    internal sealed class DocAddMSHtml
    {
        /// <summary>
        /// Mode codes for NSettings.ConfigureMSHtml; PrepareRegistry passes CMPrepareRegistry (64).
        /// </summary>
        private const int CMDefault = 0;
        private const int CMOutProcLoadIE8 = 1;
        private const int CMHookRegistry = 2;
        private const int CMUpdateRegistry = 3;
        private const int CMInProcLoadIE8 = 4;
        private const int CMNone = 5;
        private const int CMPrepareRegistry = 64; // Worker thread, Prepare Registry for IE8 out-proc mode
        private const int CMQueryCanInProcLoadIE8 = 65;

        #region RemoteRender
        /// <summary>
        /// Contract that Pool&lt;IRemoteRender&gt;.Target exposes to RenderOutProc; every argument
        /// is a string, int, bool or byte array.
        /// </summary>
        private interface IRemoteRender
        {
            void Render(string url, string html, bool paged,
                int width, bool disableCache, byte[] options, int bootstrap, string filePath);
        }

        private sealed class RemoteRender : IRemoteRender
        {
            /// <summary>
            /// Runs inside the worker process. It rebuilds the options from the blob and renders
            /// with out-of-process mode off, so the result goes into the file at filePath. Any
            /// error is thrown, so it reaches the catch blocks in RenderOutProc.
            /// </summary>
            public void Render(string url, string html, bool paged, int width, bool disableCache,
                byte[] options, int bootstrap, string filePath)
            {
                using (Doc doc = new Doc())
                {
                    // The blob comes from _options.ToData(true) in RenderOutProc; the bootstrap
                    // value given to Render (4 from RenderOutProc) then overrides the one restored
                    // here.
                    doc.HtmlOptions.mOptions.FromData(options);
                    // Use MSHtmlBootstrap option
                    doc.HtmlOptions.mOptions.MSHtmlBootstrap = bootstrap;

                    // OpenWrite writes from offset 0 over the five marker bytes RenderOutProc put
                    // there; if nothing is written, the marker stays and the caller sees a failed
                    // render.
                    using (FileStream file = System.IO.File.OpenWrite(filePath))
                    {
                        // Passing false gives the native call no out-of-process callback, so this
                        // render stays inside the worker.
                        DocAddMSHtml docAddHtml = new DocAddMSHtml(doc.mDoc,
                            doc.mHtmlOptions.mManagedOptions, paged, width, disableCache);
                        // Execute add request
                        int ipage = docAddHtml.AddUrlHtml(url, html, file, false);
                        // Keeps doc, the owner of mDoc, reachable until the native render has
                        // returned.
                        System.GC.KeepAlive(doc);
                        if (docAddHtml.Error != null)
                        {
                            throw docAddHtml.CreateException();
                        }
                    }
                }
            }
        }
        #endregion

        #region WorkerPool
        /// <summary>
        /// Holds the single process pool and the temp directory for its worker executable;
        /// RenderOutProc creates it once and stores it in the static _workerPool.
        /// </summary>
        private sealed class WorkerPool
        {
            /// <summary>
            /// One worker process; MaxProcesses reports this value before the pool is created.
            /// </summary>
            public const int PoolSize = 1;
            private TempDirectory _tempDir;
            private Pool<IRemoteRender> _pool;
            
            public WorkerPool(HtmlManagedOptions managedOptions)
            {
                // The same directory holds the worker executable path and is handed to the pool as
                // the folder to delete when the process exits.
                _tempDir = new TempDirectory("MSHtml");
                _tempDir.AllowsDelay = true;
                InstanceStartInfo startInfo = new InstanceStartInfo();
                startInfo.RunIn = RunIn.NewProcess;
                startInfo.Communication = NSettings.TaskGardenIPC;
                startInfo.FolderToDeleteOnExit = _tempDir.Path;
                startInfo.MethodForDeleteOnExit = TerminationDeleteMethod.CommandLineDelay;
                // Managed options are optional here; when present they can adjust the start info
                // before the pool is created.
                if (managedOptions != null)
                {
                    managedOptions.SetUpInstanceStartInfo(startInfo);
                }
                // The worker executable is named inside the temp directory and uses the current
                // platform and framework, loaded as bytes.
                Template template = new Template(
                    Path.Combine(_tempDir.Path, "MSHtmlWP.exe"),
                    Platform.Current, Framework.Current, LoadingStrategy.LoadBytes);
                _pool = Pool<IRemoteRender>.Create<RemoteRender>(
                    startInfo, template, true, PoolSize);
                HtmlManagedOptions.SetUpPool(managedOptions, _pool);
            }

            public Pool<IRemoteRender> Pool
            {
                get
                {
                    return _pool;
                }
            }
        }
        #endregion

        /// <summary>
        /// Shared by all instances and null until the first out-of-process render; the static
        /// properties read it under lock(typeof(WorkerPool)), the same lock RenderOutProc takes to
        /// create it.
        /// </summary>
        private static WorkerPool _workerPool;
        private NDoc _doc;
        private NHtmlOptions _options; // out-of-managed-scope options
        private HtmlManagedOptions _managedOptions;
        /// <summary>
        /// Set by AddUrlHtml before the native call, because RenderOutProc, which runs during that
        /// call, reads them.
        /// </summary>
        private String _url;
        private string _html;
        private bool _paged;
        private int _width;
        private bool _disableCache;
        /// <summary>
        /// _err receives the native error string; _exc holds the exception caught in a callback,
        /// which CreateException attaches as the inner cause.
        /// </summary>
        string _err;
        Exception _exc;

        public DocAddMSHtml(NDoc doc, HtmlManagedOptions managedOptions,
            bool paged, int width, bool disableCache)
        {
            _doc = doc;
            _options = new NHtmlOptions(_doc);
            _managedOptions = managedOptions;
            _paged = paged;
            _width = width;
            _disableCache = disableCache;
        }

        /// <summary>
        /// Returns PoolSize until the pool exists, then the pool's own Size; the setter always
        /// throws.
        /// </summary>
        public static int MaxProcesses
        {
            get
            {
                lock (typeof(WorkerPool))
                {
                    return (_workerPool == null) ? WorkerPool.PoolSize :
                        _workerPool.Pool.Size;
                }
            }
            set
            {
                throw PDFException.Create("The process pool size for the MSHtml engine cannot be changed.");
            }
        }

        public static bool PoolHasStarted
        {
            get
            {
                lock (typeof(WorkerPool))
                {
                    return _workerPool != null;
                }
            }
        }

        /// <summary>
        /// Zero before the pool exists, then the number of started worker instances.
        /// </summary>
        public static int WorkerCount
        {
            get
            {
                lock (typeof(WorkerPool))
                {
                    return (_workerPool == null) ? 0 : _workerPool.Pool.CountStarted;
                }
            }
        }

        public string Error
        {
            get
            {
                return _err;
            }
        }

        /// <summary>
        /// Returns null whenever _err is null, even if a callback stored an exception in _exc.
        /// </summary>
        public Exception CreateException()
        {
            if (_err == null)
            {
                return null;
            }
            return PDFException.Create(_err, _exc);
        }

        /// <summary>
        /// Stores url and html for RenderOutProc, wraps the optional stream for native access, then
        /// makes one native call. That call returns an int and writes any error text into _err.
        /// With rendersOutProc false, no out-of-process callback is passed.
        /// </summary>
        private int AddUrlHtml(string url, string html, Stream cacheItemStream, bool rendersOutProc)
        {
            _url = url;
            _html = html;
            ManagedResourceManager.InvokeDelegate cacheItemDelegate = null;
            if (cacheItemStream != null)
            {
                // ManagedStream exposes the stream to native code through its Invoke delegate.
                ManagedStream stream = new ManagedStream(cacheItemStream);
                cacheItemDelegate = stream.Invoke;
            }
            OperationCallbackDelegate outprocDelegate = null;
            if (rendersOutProc)
            {
                outprocDelegate = RenderOutProc;
            }
            return _doc.AddImageUrl(url, html, _paged, _width, _disableCache,
                cacheItemDelegate, new DownloadResourceDelegate(DownloadResource), outprocDelegate, out _err);
        }

        /// <summary>
        /// True lets native code hand the render to RenderOutProc; html is null, so the URL is
        /// rendered.
        /// </summary>
        public int AddUrl(string url)
        {
            return AddUrlHtml(url, null, null, true);
        }

        /// <summary>
        /// url is null here, so the HTML string is rendered, with out-of-process mode allowed.
        /// </summary>
        public int AddHtml(string html)
        {
            return AddUrlHtml(null, html, null, true);
        }

        /// <summary>
        /// Native signature: the bool result is marshalled as one byte and both strings as UTF-16
        /// pointers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool DownloadResourceDelegate(IntPtr data, IntPtr parameters,
            [MarshalAs(UnmanagedType.LPWStr)] string url,
            [MarshalAs(UnmanagedType.LPWStr)] string userAgent);

        /// <summary>
        /// Called by native code for each resource. It fills the parameter block: the HTTP status
        /// at offset 0, the stream function pointer at sizeof(int), then content-type and
        /// response-URI string pointers, one IntPtr apart. On a 64-bit process these sit at offsets
        /// 0, 4, 12 and 20. It returns false on any exception and stores that exception in _exc.
        /// </summary>
        private bool DownloadResource(IntPtr data, IntPtr parameters,
            string url, string userAgent)
        {
            HttpWebResponse response = null;
            try
            {
                UrlRequestMethodType requestMethod = _options.RequestMethod;
                int offset = (requestMethod == UrlRequestMethodType.Post) ?
                    url.IndexOf('?') : -1;
                if ((offset >= 0) && (url[offset] == '?'))
                {
                    Uri uri = new Uri(url);
                    string scheme = uri.Scheme;
                    // Schemes outside this list are requested with the full URL and no POST body.
                    if ((scheme != Uri.UriSchemeHttp) && (scheme != Uri.UriSchemeHttps) &&
                        (scheme != Uri.UriSchemeFtp) && (scheme != Uri.UriSchemeFile) &&
                        (scheme != Uri.UriSchemeGopher))
                    {
                        // Keep offset as scheme is unknown as to POST method.
                        offset = -1;
                    }
                }
                var request = WebRequest.Create((offset < 0) ? url : url.Substring(0, offset));
                // UseNoCache takes precedence (NoCacheNoStore), then ReloadPage (Reload);
                // otherwise the default cache level applies.
                request.CachePolicy = new System.Net.Cache.RequestCachePolicy(_options.UseNoCache ?
                    System.Net.Cache.RequestCacheLevel.NoCacheNoStore :
                    (_options.ReloadPage ? System.Net.Cache.RequestCacheLevel.Reload :
                    System.Net.Cache.RequestCacheLevel.Default));
                // No proxy is used; requests go directly to the host.
                request.Proxy = null;
                request.Timeout = _options.Timeout;
                bool hasCookieContainer = false;
                // Only HTTP(S) requests get the Expect100Continue change, the user agent and a
                // possible cookie container.
                HttpWebRequest requestHttp = request as HttpWebRequest;
                if (requestHttp != null)
                {
                    hasCookieContainer = true;
                    // POST bodies are sent without first waiting for a 100 Continue reply.
                    requestHttp.ServicePoint.Expect100Continue = false;
                    if (userAgent != null)
                    {
                        requestHttp.UserAgent = userAgent;
                    }
                }
                // Credentials are set only when both logon name and password are non-empty.
                string user = _options.LogonName;
                if (!string.IsNullOrEmpty(user))
                {
                    string logon = _options.LogonPassword;
                    if (!string.IsNullOrEmpty(logon))
                    {
                        request.Credentials = new NetworkCredential(user, logon);
                    }
                }
                // Splits the additional headers on Environment.NewLine and skips empty segments. A
                // last segment with no newline after it is added after the loop. For example, "A:
                // 1" + NewLine + "Cookie: x" adds "A: 1" in the loop, and "Cookie: x" is added
                // afterwards.
                string headers = _options.HttpAdditionalHeaders;
                if (!string.IsNullOrEmpty(headers))
                {
                    int offsetHeader = 0;
                    int offsetNext = headers.IndexOf(Environment.NewLine,
                        StringComparison.Ordinal);
                    // IndexOf returns -1 once no newline remains, which is below offsetHeader and
                    // ends the loop.
                    while (offsetNext >= offsetHeader)
                    {
                        if (offsetNext > offsetHeader)
                        {
                            request.Headers.Add(headers.Substring(offsetHeader, offsetNext - offsetHeader));
                            // An explicit Cookie: header stops a CookieContainer from being
                            // attached to the same request.
                            if (hasCookieContainer && (headers.Length - offsetHeader >= 7) &&
                                (string.Compare(headers, offsetHeader, "Cookie:", 0, 7,
                                    StringComparison.OrdinalIgnoreCase) == 0))
                            {
                                hasCookieContainer = false;
                            }
                        }
                        offsetHeader = offsetNext + Environment.NewLine.Length;
                        offsetNext = headers.IndexOf(Environment.NewLine, offsetHeader,
                            StringComparison.Ordinal);
                    }
                    if (offsetHeader < headers.Length)
                    {
                        request.Headers.Add(headers.Substring(offsetHeader));
                        if (hasCookieContainer && (headers.Length - offsetHeader >= 7) &&
                            (string.Compare(headers, offsetHeader, "Cookie:", 0, 7,
                                StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            hasCookieContainer = false;
                        }
                    }
                }
                // hasCookieContainer can only be true when requestHttp is non-null.
                if (hasCookieContainer)
                {
                    requestHttp.CookieContainer = new CookieContainer();
                }
                // ContentLength is the UTF-8 byte count of the body, which matches what the
                // StreamWriter writes with its default UTF-8 encoding without a BOM.
                if (offset >= 0)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";
                    string content = url.Substring(offset + 1);
                    request.ContentLength = System.Text.Encoding.UTF8.GetByteCount(content);
                    StreamWriter writer = new StreamWriter(request.GetRequestStream());
                    writer.Write(content);
                    writer.Close();
                }
                // The response, and so the stream handed to native code, is only valid until
                // GenericCallback returns and the using block disposes it.
                using (WebResponse currentResponse = request.GetResponse())
                {
                    response = currentResponse as HttpWebResponse;
                    // Non-HTTP responses, such as file or FTP, leave the status slot unwritten.
                    if (response != null)
                    {
                        SafeUtils.Marshal_WriteInt32(parameters, (int)response.StatusCode);
                    }
                    ManagedStream stream = new ManagedStream(
                        currentResponse.GetResponseStream());
                    ManagedResourceManager.InvokeDelegate invokeStream = stream.Invoke;
                    int offsetParameter = Marshal.SizeOf(typeof(int));
                    SafeUtils.Marshal_WriteIntPtr(parameters, offsetParameter,
                        SafeUtils.Marshal_GetFunctionPointerForDelegate(invokeStream));
                    int sizeOfParameter = Marshal.SizeOf(typeof(IntPtr));
                    offsetParameter += sizeOfParameter;
                    // Default handles let the finally block test IsAllocated and free only what
                    // was pinned.
                    GCHandle pinnedContentType = new GCHandle();
                    GCHandle pinnedUrl = new GCHandle();
                    try
                    {
                        // offsetParameter
                        if (!string.IsNullOrEmpty(currentResponse.ContentType))
                        {
                            // Pinning keeps the string's characters at a fixed address until the
                            // handle is freed after the callback.
                            pinnedContentType = SafeUtils.GCHandle_Alloc(currentResponse.ContentType,
                                GCHandleType.Pinned);
                            SafeUtils.Marshal_WriteIntPtr(parameters, offsetParameter,
                                SafeUtils.GCHandle_AddrOfPinnedObject(ref pinnedContentType));
                        }
                        // The offset moves on even when there is no content type, so the URI
                        // always sits in the fourth slot.
                        offsetParameter += sizeOfParameter;
                        string responseUrlString = null;
                        try
                        {
                            if (currentResponse.ResponseUri != null)
                            {
                                responseUrlString = currentResponse.ResponseUri.ToString();
                            }
                        }
                        catch
                        {
                            // Obtaining the information is optional thus fail silently.
                        }
                        if (!string.IsNullOrEmpty(responseUrlString))
                        {
                            pinnedUrl = SafeUtils.GCHandle_Alloc(responseUrlString,
                                GCHandleType.Pinned);
                            SafeUtils.Marshal_WriteIntPtr(parameters, offsetParameter,
                                SafeUtils.GCHandle_AddrOfPinnedObject(ref pinnedUrl));
                        }
                        // A non-zero return from the native callback means success.
                        bool bResult = (NDoc.GenericCallback(data, parameters) != IntPtr.Zero);
                        // Keeps the delegate behind the function pointer alive until native code
                        // has finished calling it.
                        System.GC.KeepAlive(invokeStream);
                        return bResult;
                    }
                    finally
                    {
                        if (pinnedContentType.IsAllocated)
                        {
                            SafeUtils.GCHandle_Free(ref pinnedContentType);
                        }
                        if (pinnedUrl.IsAllocated)
                        {
                            SafeUtils.GCHandle_Free(ref pinnedUrl);
                        }
                    }
                }
            }
            catch (WebException exc)
            {
                // For an error response such as 404, the status code is still written, so native
                // code sees it; the response is then closed.
                _exc = exc;
                response = exc.Response as HttpWebResponse;
                if (response != null)
                {
                    SafeUtils.Marshal_WriteInt32(parameters, (int)response.StatusCode);
                }
                if (exc.Response != null)
                {
                    exc.Response.Close();
                }
            }
            catch (Exception exc)
            {
                _exc = exc;
            }
            return false;
        }

        private string GetCollectiveExceptionMessage(string messagePrefix, CollectiveException exc)
        {
            return XUtils.GetTaskCollectiveExceptionMessage(messagePrefix,
                " (Possible cause: Out of memory.)", exc, out _exc);
        }

        private string GetExceptionMessage(string messagePrefix, Exception exc)
        {
            return XUtils.GetTaskExceptionMessage(messagePrefix, "RPC to MSHTML engine process failed.\r\n",
                exc, out _exc);
        }

        /// <summary>
        /// Native callback for out-of-process rendering; on an unrecoverable failure it writes a
        /// BSTR error message at offset 0 of parameters. After the render succeeds, it writes a
        /// stream function pointer at offset sizeof(IntPtr).
        /// </summary>
        private void RenderOutProc(IntPtr data, IntPtr parameters)
        {
            byte[] magicSequence = new byte[] {
                (byte)'x', (byte)'1', (byte)'2', (byte)'3', (byte)'4' };
            try
            {
                if (_workerPool == null)
                {
                    // Double-checked creation under the same lock the static properties use, so
                    // only one pool is created.
                    lock (typeof(WorkerPool))
                    {
                        if (_workerPool == null)
                        {
                            WorkerPool newPool = new WorkerPool(_managedOptions);
                            // Memory barrier is needed since multiple threads can access here.
                            System.Threading.Thread.MemoryBarrier();
                            _workerPool = newPool;
                        }
                    }
                }
                // This blob is restored by FromData inside the worker.
                byte[] optionBlob = _options.ToData(true);
                using (TempFile cacheFile = new TempFile(".dat"))
                {
                    string filePath = cacheFile.Path;
                    // Exception thrown from Pool.Execute is a CollectiveException that might
                    // include multiple RemoteProcessTerminatedException in several instances.
                    // Since hand-made synchronization is possible (only one render is executed
                    // at a time here), InstanceStateCondition.All can be used to recycle the
                    // broken instance or the all of instances that include the instance with
                    // the same exception.
                    Exception ee = null; // Exception to remember RemoteProcessTerminatedException
                    // Declared outside the loop so that, afterwards, i == maxTries shows that all
                    // five attempts were used.
                    int i = 0;
                    const int maxTries = 5;
                    for (; i < maxTries; i++)
                    {
                        ClassicAspLiberator.Run(() =>
                            {
                                // Rewriting the marker before each attempt means only this
                                // attempt's output can replace it.
                                File.WriteAllBytes(filePath, magicSequence);
                            });
                        try
                        {
                            // The worker always renders with caching disabled and bootstrap 4,
                            // whatever _disableCache holds.
                            _workerPool.Pool.Target.Render(_url, _html, _paged, _width, true, optionBlob, 4, filePath);
                        }
                        catch (RemoteProcessTerminatedException exc)
                        {
                            // A terminated worker is recycled and the attempt retried; the
                            // exception is kept in case every attempt fails.
                            _workerPool.Pool.RecycleInstances(InstanceStateCondition.All);
                            ee = exc;
                            // DO NOT RE-CREATE THE POOL TO TRY AGAIN. IT BREAKS THE TASKGARDEN.
                            continue;
                        }
                        catch (CollectiveException exc)
                        {
                            // Other failures end the render at once: the message is written as a
                            // BSTR at offset 0 of parameters and no retry follows.
                            _workerPool.Pool.RecycleInstances(InstanceStateCondition.All);
                            string messageForAddHtml = GetCollectiveExceptionMessage(
                                "Failed to add HTML: ", exc);
                            SafeUtils.Marshal_WriteIntPtr(parameters,
                                SafeUtils.Marshal_StringToBSTR(messageForAddHtml));
                            return;
                        }
                        catch (Exception exc)
                        {
                            _workerPool.Pool.RecycleInstances(InstanceStateCondition.All);
                            string messageForAddHtml = GetExceptionMessage(
                                "Failed to add HTML: ", exc);
                            SafeUtils.Marshal_WriteIntPtr(parameters,
                                SafeUtils.Marshal_StringToBSTR(messageForAddHtml));
                            return;
                        }
                        // The magic sequence left in the file means nothing was rendered.
                        bool bSucceeded = ClassicAspLiberator.Run<bool>(() =>
                            {
                                using (FileStream file = File.OpenRead(filePath))
                                {
                                    // Only a file exactly as long as the marker is compared. A
                                    // file of that length with different bytes is rewound to 0 and
                                    // used as output.
                                    if (file.Length == magicSequence.Length)
                                    {
                                        byte[] sequence = new byte[magicSequence.Length];
                                        if ((file.Read(sequence, 0, sequence.Length) == sequence.Length) &&
                                            ByteArrayComparer.StaticEquals(sequence, magicSequence))
                                        {
                                            return false;
                                        }
                                        file.Position = 0;
                                    }
                                    ManagedStream stream = new ManagedStream(file);
                                    ManagedResourceManager.InvokeDelegate invokeStream = stream.Invoke;
                                    // The output file's stream function pointer goes into the
                                    // second IntPtr slot before native code reads it.
                                    SafeUtils.Marshal_WriteIntPtr(parameters,
                                        Marshal.SizeOf(typeof(IntPtr)),
                                        SafeUtils.Marshal_GetFunctionPointerForDelegate(invokeStream));
                                    NDoc.GenericCallback(data, parameters);
                                    System.GC.KeepAlive(invokeStream);
                                }
                                return true;
                            });
                        if (bSucceeded)
                        {
                            break;
                        }
                        // The marker survived, so the instances are recycled before the next
                        // attempt.
                        _workerPool.Pool.RecycleInstances(InstanceStateCondition.All);
                    }
                    // ee is set only if some attempt ended with a terminated process; attempts
                    // that only left the marker record no exception.
                    if ((i >= maxTries) && (ee != null))
                    {
                        // If 5 attempts did not work, we need to "propagate" the exception.
                        _exc = ee;
                    }
                }
            }
            catch (Exception exc)
            {
                // This catch also covers pool creation and file I/O; such errors go to _exc and no
                // message is written to parameters.
                _exc = exc;
            }
        }

        /// <summary>
        /// Runs the native registry-preparation step; the output string is discarded.
        /// </summary>
        public static void PrepareRegistry()
        {
            string paramStringOut = null;
            NSettings.ConfigureMSHtml(CMPrepareRegistry, out paramStringOut);
        }
    }
}
