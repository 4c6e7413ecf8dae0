/*
 * Adds a web page or HTML string to a document through a native call, which calls back into
 * managed code to fetch resources and, optionally, to render in a separate worker process.
 * AddUrlHtml stores the URL or HTML and hands DownloadResource, and for public callers
 * RenderOutProc, to NDoc.AddImageUrl. Errors come back as the _err text and the _exc exception,
 * which CreateException combines. RenderOutProc starts one static WorkerPool, guarded by a lock on
 * typeof(WorkerPool). That pool runs RemoteRender in a child process, which renders with this same
 * class in-process, writes the result to a temp file, and streams it back through
 * NDoc.GenericCallback. Both callbacks pass values to native code by writing into a parameters
 * block.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using WebAlvetor.ABCpdf10.Internal.ManagedResource;
using WebAlvetor.ABCpdf10.Internal.MSHtml;
using WebAlvetor.TaskGarden;
using WebAlvetor.TaskGarden.Core;

namespace WebAlvetor.ABCpdf10.Internal.MSHtml
{
	/// <summary>
	/// _url and _html are set by AddUrlHtml and read later by RenderOutProc when native code
	/// invokes it. The callbacks write failures into _exc.
	/// </summary>
	internal sealed class DocAddMSHtml
	{
		/// <summary>
		/// The return value is marshalled as a one-byte bool, and the strings as UTF-16 pointers.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public delegate bool DownloadResourceDelegate(
			IntPtr data,
			IntPtr parameters,
			[MarshalAs(UnmanagedType.LPWStr)] String url,
			[MarshalAs(UnmanagedType.LPWStr)] String userAgent
		);

		private const int CMDefault = 0;
		private const int CMOutProcLoadIE8 = 1;
		private const int CMHookRegistry = 2;
		private const int CMUpdateRegistry = 3;
		private const int CMInProcLoadIE8 = 4;
		private const int CMNone = 5;
		/// <summary>
		/// Passed by PrepareRegistry to NSettings.ConfigureMSHtml.
		/// </summary>
		private const int CMPrepareRegistry = 64;
		private const int CMQueryCanInProcLoadIE8 = 65;
		/// <summary>
		/// Shared by every instance. It is assigned once, under the typeof(WorkerPool) lock, in
		/// RenderOutProc.
		/// </summary>
		private static WorkerPool _workerPool;

		private NDoc _doc;
		private NHtmlOptions _options;
		private HtmlManagedOptions _managedOptions;
		string _url;
		string _html;
		private bool _paged;
		private int _width;
		private bool _disableCache;
		private string _err;
		private Exception _exc;

		public DocAddMSHtml(NDoc doc, HtmlManagedOptions managedOptions, bool paged, int width, bool disableCache) {
			_doc = doc;
			_options = new NHtmlOptions(_doc);
			_managedOptions = managedOptions;
			_paged = paged;
			_width = width;
			_disableCache = disableCache;
		}

		public static bool PoolHasStarted {
			get {
				// Locks the same object that guards creation of the pool in RenderOutProc.
				lock (typeof(WorkerPool)) {
					return _workerPool != null;
				}
			}
		}

		public static int WorkerCount {
			get {
				lock (typeof(WorkerPool)) {
					// Returns 0 until the first out-of-process render has created the pool.
					return _workerPool == null ? 0 : _workerPool.Pool.CountStarted;
				}
			}
		}

		public String Error {
			get { return _err; }
		}

		public Exception CreateException() {
			// Returns null when the last add reported no error text.
			return _err == null ? null : PDFException.Create(_err, _exc);
		}

		/// <summary>
		/// Public callers pass rendersOutProc true. RemoteRender passes false together with a file
		/// stream, so inside the worker no operation callback is supplied and output goes to
		/// cacheItemStream.
		/// </summary>
		int AddUrlHtml(string url, string html, Stream cacheItemStream, bool rendersOutProc) {
			_url = url;
			_html = html;
			ManagedResourceManager.InvokeDelegate cacheItemDelegate = null;
			if (cacheItemStream != null) {
				// The stream is wrapped so native code can drive it through the Invoke delegate.
				ManagedStream cacheItemManagedStream = new ManagedStream(cacheItemStream);
				cacheItemDelegate = cacheItemManagedStream.Invoke;
			}
			OperationCallbackDelegate operationCallback = null;
			if (rendersOutProc)
				operationCallback = RenderOutProc;
			return _doc.AddImageUrl(url, html, _paged, _width, _disableCache, cacheItemDelegate, DownloadResource, operationCallback, out _err);
		}

		public int AddUrl(String url) {
			return AddUrlHtml(url, null, null, true);
		}

		public int AddHtml(String html) {
			return AddUrlHtml(null, html, null, true);
		}

		/// <summary>
		/// Returns true only when the native callback returns non-zero. On any exception it stores
		/// the exception in _exc and returns false, writing the HTTP status into the first Int32 of
		/// parameters when a response exists.
		/// </summary>
		private bool DownloadResource(IntPtr data, IntPtr parameters, String url, String userAgent) {
			HttpWebResponse headResp = null;
			try {
                // Remove post body from URL
                UrlRequestMethodType urlMethod = (UrlRequestMethodType)this._options.RequestMethod;
                int postBodyLocation = urlMethod != UrlRequestMethodType.Post ? -1 : url.IndexOf('?');
                if (postBodyLocation >= 0) {
                    Uri uri2 = new Uri(url);
                    var str2 = uri2.Scheme;
                    // For any other scheme the position is reset to -1, so the URL is requested
                    // unchanged as a GET.
                    if (!(str2 == Uri.UriSchemeHttp || str2 == Uri.UriSchemeHttps || str2 == Uri.UriSchemeFtp || str2 == Uri.UriSchemeFile || str2 == Uri.UriSchemeGopher)) {
                        postBodyLocation = -1;
                    }
                }

				WebRequest webReq = WebRequest.Create(postBodyLocation < 0 ? url : url.Substring(0, postBodyLocation));
				// UseNoCache takes precedence over ReloadPage.
				webReq.CachePolicy = new RequestCachePolicy(this._options.UseNoCache ? RequestCacheLevel.NoCacheNoStore : this._options.ReloadPage ? RequestCacheLevel.Reload : RequestCacheLevel.Default);
				webReq.Proxy = null; // Don't use auto-detection; it reduces performance when used on multiple threads in parallel.
				webReq.Timeout = this._options.Timeout;

				bool isRegularHttp = false;
				HttpWebRequest httpReq = webReq as HttpWebRequest;
				if (httpReq != null) {
					isRegularHttp = true;
					httpReq.ServicePoint.Expect100Continue = false; // Expect100Continue can also be set through the AppDomain config. I'll let consumers do this.
					if (userAgent != null)
						httpReq.UserAgent = userAgent;
				}

				string logonName = this._options.LogonName;
				if (!String.IsNullOrEmpty(logonName)) {
					string logonPassword = this._options.LogonPassword;
					if (!String.IsNullOrEmpty(logonPassword))
						webReq.Credentials = new NetworkCredential(logonName, logonPassword);
				}

				string headers = this._options.HttpAdditionalHeaders;
				if (!String.IsNullOrEmpty(headers)) {
					int headerStart = 0;
					// Headers are separated by CRLF, and empty segments are skipped. For "A:
					// 1\r\n\r\nB: 2", "A: 1" is added in the loop, the empty segment is skipped,
					// and "B: 2" is added after the loop.
					int headerEnd = headers.IndexOf("\r\n", StringComparison.Ordinal);
					while (headerEnd >= headerStart) {
						if (headerEnd > headerStart) {
							webReq.Headers.Add(headers.Substring(headerStart, headerEnd - headerStart));
							// The length test keeps String.Compare inside the string. A Cookie
							// header clears isRegularHttp, so no CookieContainer is attached
							// alongside it.
							if (isRegularHttp && headers.Length - headerStart >= "Cookie:".Length &&
								String.Compare(headers, headerStart, "Cookie:", 0, "Cookie:".Length, StringComparison.OrdinalIgnoreCase) == 0)
								isRegularHttp = false;
						}
						headerStart = headerEnd + "\r\n".Length;
						headerEnd = headers.IndexOf("\r\n", headerStart, StringComparison.Ordinal);
					}
					if (headerStart < headers.Length) {
						webReq.Headers.Add(headers.Substring(headerStart));
						if (isRegularHttp && headers.Length - headerStart >= "Cookie:".Length &&
							String.Compare(headers, headerStart, "Cookie:", 0, "Cookie:".Length, StringComparison.OrdinalIgnoreCase) == 0)
							isRegularHttp = false;
					}
				}

				if (isRegularHttp)
					httpReq.CookieContainer = new CookieContainer(); // Try to recreate cookieCollection. The one used by ABCpdf through mshtml will be different.

                // POST
                if (postBodyLocation >= 0) {
                    webReq.Method = "POST";
                    webReq.ContentType = "application/x-www-form-urlencoded" + ";charset=UTF-8";
                    string postBody = url.Substring(postBodyLocation + 1);
                    // A StreamWriter created without an encoding writes UTF-8 without a BOM, so
                    // this byte count matches what is sent.
                    webReq.ContentLength = Encoding.UTF8.GetByteCount(postBody);
                    var writer = new StreamWriter(webReq.GetRequestStream());
                    writer.Write(postBody);
                    writer.Close();
                }

  				// The block holds the status as Int32 at offset 0, then three pointers: the stream
  				// delegate, the content type and the final URI. With 8-byte pointers they sit at
  				// offsets 4, 12 and 20.
  				using (WebResponse webResp = webReq.GetResponse()) {
					headResp = webResp as HttpWebResponse;
					if (headResp != null)
						SafeUtils.Marshal_WriteInt32(parameters, (int)headResp.StatusCode); // parameters[0]
					ManagedStream ms = new ManagedStream(webResp.GetResponseStream());
					ManagedResourceManager.InvokeDelegate msInvoke = ms.Invoke;
					int offset = Marshal.SizeOf(typeof(Int32));
					SafeUtils.Marshal_WriteIntPtr(parameters, offset, SafeUtils.Marshal_GetFunctionPointerForDelegate(msInvoke)); // parameters[1]
					offset += Marshal.SizeOf(typeof(IntPtr));

					// A default GCHandle is unallocated, which lets the finally block free only
					// the handles that were actually taken.
					GCHandle contentTypeHandle = new GCHandle(); // To keep pinned strings alive
					GCHandle uriHandle = new GCHandle(); // To keep pinned strings alive
					try {
						if (!String.IsNullOrEmpty(webResp.ContentType)) {
							// The handles are freed in the finally block, so native code must not
							// keep the string addresses after GenericCallback returns.
							contentTypeHandle = SafeUtils.GCHandle_Alloc(webResp.ContentType, GCHandleType.Pinned); // Only for duration of call
							SafeUtils.Marshal_WriteIntPtr(parameters, offset, SafeUtils.GCHandle_AddrOfPinnedObject(ref contentTypeHandle)); // parameters[2]
						}
						offset += Marshal.SizeOf(typeof(IntPtr));
						
						string uriString = null;
						try {
							if (webResp.ResponseUri != null)
                                uriString = webResp.ResponseUri.ToString();
						} catch {
							// Silverlight throws if redirected to different domain
						}
						if (!String.IsNullOrEmpty(uriString)) {
							uriHandle = SafeUtils.GCHandle_Alloc(uriString, GCHandleType.Pinned); // Only for duration of call
							SafeUtils.Marshal_WriteIntPtr(parameters, offset, SafeUtils.GCHandle_AddrOfPinnedObject(ref uriHandle)); // parameters[3];
						}

						bool res = NDoc.GenericCallback(data, parameters) != IntPtr.Zero;
						// Keeps the delegate alive while native code may still call through its
						// function pointer.
						GC.KeepAlive(msInvoke);
						return res;
					} finally {
						if (contentTypeHandle.IsAllocated)
							SafeUtils.GCHandle_Free(ref contentTypeHandle);
						if (uriHandle.IsAllocated)
							SafeUtils.GCHandle_Free(ref uriHandle);
					}
				}
			} catch (WebException exc) {
				_exc = exc;
				// An HTTP error status arrives as a WebException, and its response still carries
				// the status code.
				headResp = exc.Response as HttpWebResponse;
				if (headResp != null)
					SafeUtils.Marshal_WriteInt32(parameters, (int)headResp.StatusCode); // parameters[0]
			} catch (Exception exc) {
				_exc = exc;
			}
			return false;
		}

		private string GetCollectiveExceptionMessage(string messagePrefix, CollectiveException exc) {
			return XUtils.GetTaskCollectiveExceptionMessage(messagePrefix, " (Possible cause: Out of memory.)", exc, out _exc);
		}

		private string GetExceptionMessage(string messagePrefix, Exception exc) {
			return XUtils.GetTaskExceptionMessage(messagePrefix, "RPC to MSHTML engine process failed.\r\n", exc, out _exc);
		}

		/// <summary>
		/// Writes a marker to a temp file, asks a pooled worker to render into that file, and
		/// treats a file still equal to the marker as no output. It makes up to five attempts,
		/// recycling worker instances between them. If a worker process terminates, it retries. Any
		/// other render exception sends a BSTR message through the first pointer of parameters and
		/// returns.
		/// </summary>
		private void RenderOutProc(IntPtr data, IntPtr parameters) {
			byte[] MagicSequence = Encoding.ASCII.GetBytes("x1234");
			WorkerPool workerPool;
			try {
				if (_workerPool == null) // Not locking the first time. Should be ok, because no thread ever writes null afterwards. This protection allows us to avoid a deadlock.
					lock (typeof(WorkerPool)) // Have to lock the rendering, if the init should be guaranteed to finish before the rendering for subsequent calls.
						if (_workerPool == null) {
							workerPool = new WorkerPool(_managedOptions);
							Thread.MemoryBarrier(); // See init of _default in SerializableStorage
							_workerPool = workerPool;
						}
				// Serialized options travel to the worker, where RemoteRender restores them with
				// FromData.
				byte[] optionsData = _options.ToData(true);
				using (TempFile tempFile = new TempFile(".dat")) {
					Action recreateFile = null;
					Func<bool> tryReadFile = null;
					string filePath = tempFile.Path;
					Exception lastExc = null;
					int tryIndex;
					// tryIndex reaches 5 only if no attempt produced output.
					for (tryIndex = 0; tryIndex < 5; tryIndex++) {
						if (recreateFile == null)
							recreateFile = (Action)delegate {
								File.WriteAllBytes(filePath, MagicSequence);
							};
						ClassicAspLiberator.Run(recreateFile);
						try {
							// The worker writes its output to filePath, replacing the marker.
							_workerPool.Pool.Target.Render(_url, _html, _paged, _width, true, optionsData, 4, filePath);
						} catch (RemoteProcessTerminatedException exc) {
							// Recycling all instances means the next attempt starts in a fresh
							// process.
							_workerPool.Pool.RecycleInstances(InstanceStateCondition.All);
							lastExc = exc;
							continue;
						} catch (CollectiveException exc) {
							_workerPool.Pool.RecycleInstances(InstanceStateCondition.All);
							string err = GetCollectiveExceptionMessage("Failed to add HTML: ", exc);
							SafeUtils.Marshal_WriteIntPtr(parameters, SafeUtils.Marshal_StringToBSTR(err)); // parameters[0];
							return;
						} catch (Exception exc) {
							_workerPool.Pool.RecycleInstances(InstanceStateCondition.All);
							string err = GetExceptionMessage("Failed to add HTML: ", exc);
							SafeUtils.Marshal_WriteIntPtr(parameters, SafeUtils.Marshal_StringToBSTR(err)); // parameters[0];
							return;
						}
						if (tryReadFile == null)
							tryReadFile = (Func<bool>) delegate {
								using (FileStream fileStream = File.OpenRead(filePath)) {
									// Only a file of exactly the marker's length and bytes counts
									// as no output.
									if (fileStream.Length == MagicSequence.Length) { // We may have received a few "x1234", maybe more, accidentally
										byte[] startBytes = new byte[MagicSequence.Length];
										if (fileStream.Read(startBytes, 0, startBytes.Length) == startBytes.Length && ByteArrayComparer.StaticEquals(startBytes, MagicSequence))
											return false;
										// Rewinds so the full content, including the bytes just
										// checked, is streamed.
										fileStream.Position = 0;
									}
									ManagedStream cachedOutputStream = new ManagedStream(fileStream);
									ManagedResourceManager.InvokeDelegate cachedOutputInvoke = cachedOutputStream.Invoke;
									// Here the stream delegate goes at pointer-size offset, unlike
									// DownloadResource, which places it after an Int32.
									SafeUtils.Marshal_WriteIntPtr(parameters, Marshal.SizeOf(typeof(IntPtr)), SafeUtils.Marshal_GetFunctionPointerForDelegate(cachedOutputInvoke)); // parameters[1]
									NDoc.GenericCallback(data, parameters);
									GC.KeepAlive(cachedOutputInvoke);
								}
								return true;
							};
						bool success = ClassicAspLiberator.Run(tryReadFile);
						if (success)
							break;
						// Reached when only the marker was found; the loop then retries with fresh
						// instances.
						_workerPool.Pool.RecycleInstances(InstanceStateCondition.All);
					}
					// _exc is set here only when all five attempts were used and at least one
					// ended in RemoteProcessTerminatedException.
					if (tryIndex >= 5 && lastExc != null)
						_exc = lastExc;
				}
			} catch (Exception exc) {
				_exc = exc;
			}
		}

		public static void PrepareRegistry() {
			string err = null;
			// The error text returned through err is not used.
			NSettings.ConfigureMSHtml(CMPrepareRegistry, out err);
		}

		private interface IRemoteRender
		{
			void Render(string url, string html, bool paged, int width, bool disableCache, byte[] options, int bootstrap, string filePath);
		}

		/// <summary>
		/// Runs in the process started by WorkerPool. It builds a fresh Doc from the serialized
		/// options and renders in-process into filePath. An error is thrown, so it reaches the
		/// caller of Render in RenderOutProc.
		/// </summary>
		private sealed class RemoteRender : IRemoteRender
		{
			public void Render(string url, string html, bool paged, int width, bool disableCache, byte[] options, int bootstrap, string filePath) {
				using (Doc doc = new Doc()) {
					doc.HtmlOptions.mOptions.FromData(options);
					doc.HtmlOptions.mOptions.MSHtmlBootstrap = bootstrap;
					using (FileStream fileStream = File.OpenWrite(filePath)) {
						DocAddMSHtml inst = new DocAddMSHtml(doc.mDoc, doc.mHtmlOptions.mManagedOptions, paged, width, disableCache);
						inst.AddUrlHtml(url, html, fileStream, false);
						// Keeps doc alive until the native add has finished, since only doc.mDoc
						// was passed on.
						GC.KeepAlive(doc);
						if (inst.Error != null)
							throw inst.CreateException();
					}
				}
			}
		}

		/// <summary>
		/// Creates the pool of child processes, using a temp directory that holds the worker
		/// executable and is deleted when the worker exits.
		/// </summary>
		private sealed class WorkerPool
		{

			public WorkerPool(HtmlManagedOptions managedOptions) {
				_tempDir = new TempDirectory("MSHtml");
				_tempDir.AllowsDelay = true;
				InstanceStartInfo sInfo = new InstanceStartInfo();
				sInfo.RunIn = RunIn.NewProcess;
				sInfo.Communication = NSettings.TaskGardenIPC;
				sInfo.FolderToDeleteOnExit = _tempDir.Path;
				if (managedOptions != null)
					managedOptions.SetUpInstanceStartInfo(sInfo);
				Template template = new Template(Path.Combine(_tempDir.Path, "MSHtmlWP.exe"), Platform.Current, Framework.Current, LoadingStrategy.LoadBytes); // Has to be loaded as bytes, whatever framework is being used; We don't know which of the .NET 2, .NET 4 or .NET 4x64 dlls we will get
				_pool = Pool<IRemoteRender>.Create<RemoteRender>(sInfo, template, true, 1);
				HtmlManagedOptions.SetUpPool(managedOptions, _pool);
			}

			public Pool<IRemoteRender> Pool {
				get { return _pool; }
			}

			private TempDirectory _tempDir;
			private Pool<IRemoteRender> _pool;
		}
	}
}
