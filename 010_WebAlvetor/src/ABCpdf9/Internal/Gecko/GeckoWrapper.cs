/*
 * Bridges native render callbacks to pooled worker instances that run the Gecko engine, by default
 * in a separate process. A process-wide WorkerPool creates a temp directory and the worker pool on
 * demand. Every call holds a reference to it, so TerminateWorkers can tear both down only when no
 * call is in progress and no instance remains. GeckoCallback.Callback is called from native code:
 * it copies the option bytes, asks a pooled GeckoWorker to render the URL, and pins the returned
 * bytes so native code can read them until Dispose. GeckoWorker initializes the native engine
 * once, pushes profile, runtime-directory and pref-file settings, and turns selected status codes
 * into exceptions.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Threading;
using WebAlvetor.TaskGarden;



namespace WebAlvetor.ABCpdf9.Internal.Gecko
{
	#region GeckoCallback

	[PDF.Config.Removable]
    #pragma warning disable 618
    [SecurityPermission(SecurityAction.Demand, Flags=SecurityPermissionFlag.UnmanagedCode | SecurityPermissionFlag.SkipVerification)]
    #pragma warning restore 618
	internal sealed class GeckoCallback : IDisposable
	{
		#region Delegate

		/// <summary>
		/// Signature that native code invokes. The url arrives as a UTF-16 pointer. The out
		/// parameters return the command count and the pointer and length of the data that Callback
		/// pins.
		/// </summary>
		[UnmanagedFunctionPointer(XUtils.SafeCallConvExternal, CharSet=CharSet.Unicode)]
		public delegate void CallbackDelegate(
			IntPtr closure,
			ref CallbackResult result,
			IntPtr options,
			uint optionsLen,
			double widthInMm,
			double heightInMm,
			[MarshalAs(UnmanagedType.LPWStr)] string url,
			out uint outNumCommands,
			out IntPtr outData,
			out uint outDataLen);

		/// <summary>
		/// Filled in by Callback: success is marshalled as a one-byte bool and message as a BSTR,
		/// and message is null only when success is true.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		public struct CallbackResult
		{
			[MarshalAs(UnmanagedType.I1)] public bool success;
			[MarshalAs(UnmanagedType.BStr)] public string message;
		}
		
		#endregion

		#region Global worker pool

		/// <summary>
		/// Static, so a single pool, temp directory and reference count are shared by every
		/// GeckoCallback instance.
		/// </summary>
		private static readonly WorkerPool _workerPool = new WorkerPool();

		/// <summary>
		/// Every member except Pool and DecRef locks on the instance itself. _tempDir and _pool are
		/// created on demand and released together by TerminateWorkers.
		/// </summary>
		private sealed class WorkerPool
		{
			private TempDirectory _tempDir;
			private Pool<IGeckoWorker> _pool;
			/// <summary>
			/// Counts calls currently using the pool. It is changed with Interlocked in AddRef and
			/// DecRef, and read under the lock by TerminateWorkers.
			/// </summary>
			private int _refCount;

			private object SyncRoot
			{
				get { return this; }
			}

			public Pool<IGeckoWorker> Pool
			{
				get { return _pool; }
			}

			public bool PoolHasStarted
			{
				get
				{
					lock (SyncRoot)
					{
						return _pool != null;
					}
				}
			}

			public int WorkerCount
			{
				get
				{
					lock (SyncRoot)
					{
						return _pool != null ? _pool.CountStarted : 0;
					}
				}
			}

			[Conditional("DEBUG")]
			public void AssertIsReady()
			{
			}

			/// <summary>
			/// Returns the count from RecycleInstances. Teardown happens only when no reference is
			/// held and no non-null instance remains, so the next AddRef rebuilds the pool and temp
			/// directory. For example, with _refCount at 1 during a render, the pool survives even
			/// if every instance was recycled.
			/// </summary>
			public int TerminateWorkers(InstanceStateCondition condition)
			{
				lock (SyncRoot)
				{
					if (_pool == null) return 0;
					int n = _pool.RecycleInstances(condition);
					if (_refCount <= 0 && _pool.CountNonNull <= 0)
					{
						// Any negative count left by unbalanced DecRef calls is reset to zero
						// before teardown.
						_refCount = 0;
						if (_pool != null)
						{
							_pool.Dispose();
							_pool = null;
						}
						if (_tempDir != null)
						{
							_tempDir.Dispose();
							_tempDir = null;
						}
					}
					return n;
				}
			}

			/// <summary>
			/// Always increments the count, so the caller must call DecRef afterwards even when
			/// this returns false. It returns true only when this call created the pool. The temp
			/// directory is created first because the worker executable path lies inside it.
			/// </summary>
			public bool AddRef(HtmlManagedOptions managedOptions)
			{
				lock (SyncRoot)
				{
					if (_tempDir == null)
					{
						_tempDir = new TempDirectory("ABCGecko");
						_tempDir.AllowsDelay = true;
					}
					Interlocked.Increment(ref _refCount);
					if (_pool != null) return false;

					InstanceStartInfo startInfo = new InstanceStartInfo();
					// These are defaults; SetUpInstanceStartInfo may override any of them,
					// including RunIn.
					startInfo.RunIn = RunIn.NewProcess;
					startInfo.Communication = NSettings.TaskGardenIPC;
					startInfo.DeleteContainingFolderOnExit = true;

					if (managedOptions != null)
					{
						managedOptions.SetUpInstanceStartInfo(startInfo);
					}

					Template template = null;
					// An executable template inside the temp directory is needed only for
					// out-of-process workers; for in-process workers the template stays null.
					if (startInfo.RunIn != RunIn.CurrentProcess)
					{
						template = new Template(Path.Combine(_tempDir.Path, "ABCGeckoWP.exe"), Platform.x86, Framework.Current);
					}

					// The pool size comes from the "HtmlProcessPoolSize" preference.
					Pool<IGeckoWorker> pool = Pool<IGeckoWorker>.Create<GeckoWorker>(startInfo, template, NSettings.GetPrefInt("HtmlProcessPoolSize"));

					// The pool is fully configured before it is stored in _pool, which is what
					// PoolHasStarted checks.
					pool.Sequential = true;
					HtmlManagedOptions.SetUpPool(managedOptions, pool);

					_pool = pool;
					return true;
				}
			}

			/// <summary>
			/// Takes no lock and must balance exactly one earlier AddRef.
			/// </summary>
			public void DecRef()
			{
				Interlocked.Decrement(ref _refCount);
			}

			/// <summary>
			/// Uses the same lazy creation as AddRef, so the profile base path is available even
			/// before any pool exists.
			/// </summary>
			public string GetTempPath()
			{
				lock (SyncRoot)
				{
					if (_tempDir == null)
					{
						_tempDir = new TempDirectory("ABCGecko");
						_tempDir.AllowsDelay = true;
					}
					return _tempDir.Path;
				}
			}
		}

		#endregion

		#region Process-wide pool control
		public static bool PoolHasStarted
		{
			get { return _workerPool.PoolHasStarted; }
		}

		public static int WorkerCount
		{
			get { return _workerPool.WorkerCount; }
		}

		/// <summary>
		/// The AddRef and DecRef pair starts the pool without keeping a reference. The result is
		/// true when this call created the pool.
		/// </summary>
		public static bool StartPool(HtmlManagedOptions managedOptions)
		{
			bool wasRunning = _workerPool.AddRef(managedOptions);
			_workerPool.DecRef();
			return wasRunning;
		}

		/// <summary>
		/// Maps TaskState to InstanceStateCondition. An unknown value throws ArgumentException,
		/// which the catch below turns into a PDFException via Transcode; PDFExceptions are
		/// rethrown unchanged.
		/// </summary>
		public static int TerminateWorkers(TaskState condition)
		{
			try
			{
				// Translate condition
				InstanceStateCondition icondition;
				switch (condition)
				{
					case TaskState.None: icondition = InstanceStateCondition.None; break;
					case TaskState.Idle: icondition = InstanceStateCondition.Idle; break;
					case TaskState.AllWhenBecomeIdle: icondition = InstanceStateCondition.AllWhenBecomeIdle; break;
					case TaskState.All: icondition = InstanceStateCondition.All; break;
					default: throw new ArgumentException("Invalid HtmlTaskState.", "condition");
				}

				// Terminate workers
				return _workerPool.TerminateWorkers(icondition);
			}
			catch (PDFException)
			{
				throw;
			}
			catch (Exception exc)
			{
				throw PDFException.Transcode(exc);
			}
		}

		/// <summary>
		/// Returns the directory of the entry assembly. When GetEntryAssembly returns null, it
		/// falls back to the shared temp directory, creating it if needed.
		/// </summary>
		public static string GetDefaultProfileBase()
		{
			// This __needs__ to exist if there is not a profile already in the profile base.

			Assembly entry = Assembly.GetEntryAssembly();
			if (entry != null)
			{
				return Path.GetDirectoryName(entry.Location);
			}

			return _workerPool.GetTempPath();
		}
		#endregion

		#region GeckoEnvironment

		/// <summary>
		/// Null or empty values are returned unchanged, so unset preferences stay unset instead of
		/// resolving to a directory.
		/// </summary>
		private static string GetFullPath(string path)
		{
			if (string.IsNullOrEmpty(path)) return path;
			return XPath.GetFullPath(path);
		}
		#endregion

		#region Instance
		public GeckoCallback(NHtmlOptions options, HtmlManagedOptions managedOptions)
		{
			_options = options;
			_managedOptions = managedOptions;
		}

		public Exception Exception
		{
			get { return _exc; }
		}

        private NHtmlOptions _options;
        private HtmlManagedOptions _managedOptions;
        private byte[] _serializedData;
		/// <summary>
		/// Pins _serializedData so the pointer handed to native code stays valid; only Dispose
		/// frees it.
		/// </summary>
		private GCHandle _dataHandle;
		private Exception _exc;
		#endregion

		#region GetExceptionMessage
		/// <summary>
		/// Must run after AddRef, because it reads and writes _workerPool.Pool. Worker errors are
		/// logged only when workers run in the current process. The profile base is always the
		/// shared temp directory.
		/// </summary>
		private void SetUpPool(GeckoWorker.BaseOptions options)
		{
			options.LogError = _workerPool.Pool.Start_RunIn == RunIn.CurrentProcess;
			options.ProfileBase = _workerPool.GetTempPath();
			options.InstallDir = GetFullPath(NSettings.GetPrefString("InstallDir"));
			options.XULRunnerDirectory = GetFullPath(NSettings.GetPrefString("XULRunnerDirectory"));

			string geckoPrefFile = NSettings.GetPrefString("GeckoPrefFile");
			if (!string.IsNullOrEmpty(geckoPrefFile))
			{
				// The extension check is case-insensitive: "prefs.JS" is accepted, while
				// "prefs.txt" throws before anything reaches the worker.
				if (string.Compare(Path.GetExtension(geckoPrefFile), ".js", StringComparison.OrdinalIgnoreCase) != 0)
				{
					throw PDFException.Create("GeckoPrefFile was not a JavaScript file.");
				}
				geckoPrefFile = GetFullPath(geckoPrefFile);
			}
			options.GeckoPrefFile = geckoPrefFile;

			// Timeout is never below 120000 ms: a configured 30000 becomes 120000, while 300000 is
			// kept. A negative retry count becomes 0. Both values are set on the shared pool, so
			// the most recent caller's values apply to all work.
			_workerPool.Pool.Timeout = Math.Max(_options.Timeout, 120000); // 2 minute timeout
			_workerPool.Pool.AutoRetryCount = Math.Max(0, _options.RetryCount);
		}
		private string GetCollectiveExceptionMessage(string messagePrefix, CollectiveException exc)
		{
			return XUtils.GetTaskCollectiveExceptionMessage(messagePrefix, " (Possible causes: Out of memory or corrupted/incorrect version of XULRunner folder.)", exc, out _exc);
		}

		private string GetExceptionMessage(string messagePrefix, Exception exc)
		{
			return XUtils.GetTaskExceptionMessage(messagePrefix, "RPC to Gecko engine process failed.\r\n", exc, out _exc);
		}
		#endregion

		#region Public
		/// <summary>
		/// Holds a pool reference only for the duration of the RPC. RPC failures are wrapped with
		/// _exc as the inner exception. A non-success status is raised only after the reference has
		/// been released.
		/// </summary>
		public Version GetXULVersion()
		{
			GeckoWorker.BaseOptions options = new GeckoWorker.BaseOptions();

			_workerPool.AddRef(_managedOptions);
			int result;
			Version version;
			try
			{
				SetUpPool(options);
				try
				{
					result = _workerPool.Pool.Target.GetXULVersion(options, out version);
				}
				catch (CollectiveException exc)
				{
					string message = GetCollectiveExceptionMessage("Failed to get Gecko version: ", exc);
					throw PDFException.Create(message, _exc);
				}
				catch (Exception exc)
				{
					string message = GetExceptionMessage("Failed to get Gecko version: ", exc);
					throw PDFException.Create(message, _exc);
				}
			}
			finally
			{
				_workerPool.DecRef();
			}
			if (!GeckoResults.Succeeded(result))
			{
				throw PDFException.Create("Failed to get Gecko version: " + GeckoResults.MessageForStatus(result, options));
			}
			return version;
		}

		/// <summary>
		/// Called from native code. Outputs are reset first so a failure leaves a null pointer and
		/// zero lengths. Every exception is caught, stored in Exception and reported through
		/// result.message rather than propagated into native code. Success is true only when
		/// CallbackInternal returns null.
		/// </summary>
		public void Callback(
			IntPtr closure,
			ref CallbackResult result,
			IntPtr options,
			uint optionsLen,
			double widthInMm,
			double heightInMm,
			string url,
			out uint outNumCommands,
			out IntPtr outData,
			out uint outDataLen)
		{
			outNumCommands = 0;
			outData = IntPtr.Zero;
			outDataLen = 0;
			result.success = false;
			try
			{
				result.message = CallbackInternal(closure, options, optionsLen, widthInMm, heightInMm, url, out outNumCommands, out outData, out outDataLen);
				if (result.message == null) result.success = true;
			}
			catch (Exception exc)
			{
				_exc = exc;
				result.message = exc.Message;
			}
		}

		/// <summary>
		/// Returns null on success or an error message otherwise. Errors are returned as strings
		/// rather than thrown, except any exception from SetUpPool or the copy, which Callback
		/// catches.
		/// </summary>
		private string CallbackInternal(
			IntPtr closure,
			IntPtr options,
			uint optionsLen,
			double widthInMm,
			double heightInMm,
			string url,
			out uint outNumCommands,
			out IntPtr outData,
			out uint outDataLen)
		{
			outNumCommands = 0;
			outData = IntPtr.Zero;
			outDataLen = 0;

			GeckoWorker.AddImageUrlOptions workerOptions = new GeckoWorker.AddImageUrlOptions();

			_workerPool.AddRef(_managedOptions);
			int result;
			try
			{
				SetUpPool(workerOptions);

				// The native buffer is copied into a managed array because the options object is
				// serialized to the worker.
				workerOptions.Options = new byte[optionsLen];
				SafeUtils.Marshal_Copy(options, workerOptions.Options, 0, (int)optionsLen);
				try
				{
					// The result goes into a field rather than a local so the array stays
					// referenced while native code reads it.
					result = _workerPool.Pool.Target.AddImageUrl(url, widthInMm, heightInMm, workerOptions, out outNumCommands, out _serializedData);
				}
				catch (CollectiveException exc)
				{
					return GetCollectiveExceptionMessage("Failed to add HTML: ", exc);
				}
				catch (Exception exc)
				{
					return GetExceptionMessage("Failed to add HTML: ", exc);
				}
			}
			finally
			{
				_workerPool.DecRef();
			}
			// A status that the worker did not already throw for is reported here as a message.
			if (!GeckoResults.Succeeded(result))
			{
				return "Failed to add HTML: " + GeckoResults.MessageForStatus(result, workerOptions);
			}

			// Hold a strong reference to prevent data collection
			_dataHandle = SafeUtils.GCHandle_Alloc(_serializedData, GCHandleType.Pinned);
			// The address stays valid until Dispose frees the handle.
			outData = SafeUtils.GCHandle_AddrOfPinnedObject(ref _dataHandle);
			outDataLen = (uint)_serializedData.Length;

			return null;
		}
		#endregion

		#region IDisposable
		/// <summary>
		/// After this call, native code must not read outData. The finalizer runs the same cleanup.
		/// </summary>
		public void Dispose()
		{
			if (_dataHandle.IsAllocated) SafeUtils.GCHandle_Free(ref _dataHandle);
			GC.SuppressFinalize(this);
		}
		~GeckoCallback()
		{
			Dispose();
		}
		#endregion
	}
	#endregion

	#region GeckoWorker

	#pragma warning disable 618
	[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.SerializationFormatter)]
	#pragma warning restore 618
	internal sealed class GeckoWorker : IGeckoWorker, IDisposable
	{

		#region Nested Types

		/// <summary>
		/// None until the first options arrive; Initialized after native setup; Started after the
		/// first AddImageUrl; Disposed after Retire.
		/// </summary>
		private enum State
		{
			None = 0,
			Initialized,
			Started,
			Disposed
		}

		[Serializable]
		public class BaseOptions
		{

			public bool LogError;
			public string ProfileBase;
			public string InstallDir;
			public string XULRunnerDirectory;
			public string GeckoPrefFile;

		}

		[Serializable]
		public sealed class AddImageUrlOptions : BaseOptions
		{
			public byte[] Options;
		}
		#endregion

		#region Variables
		private State _state;
		private bool _logError;
		#endregion

		#region Instance
		public GeckoWorker()
		{
			_state = State.None;
		}

		/// <summary>
		/// Built fresh on each use. Logging is suppressed unless the most recent options set
		/// LogError.
		/// </summary>
		private PDFException.Options ExceptionOptions
		{
			get
			{
				PDFException.Options ret = new PDFException.Options();
				if (!_logError) ret.NoLog = true;
				return ret;
			}
		}
		#endregion

		#region Validity
		private const string ENGINE_HASH = "Õ\n0âTµ&BªS\u0003\u001FDíø'";
		private static bool? _validity;

		private static string XulModuleFileName
		{
			get
			{
				IntPtr module = SafePInvoke.GetModuleHandle("xul");
				if (module == IntPtr.Zero) return null;
				string moduleFileName = SafePInvoke.GetModuleFileName(module);
				if (moduleFileName == null) return null;
				return moduleFileName;
			}
		}

		/// <summary>
		/// The result is cached in _validity after the first file check. When the module is not
		/// loaded, it returns true without caching. The MD5 of the loaded module file is compared
		/// byte by byte with the constant, each char cast to a byte. A length mismatch is invalid,
		/// and failures to read the file are cached as valid.
		/// </summary>
		private static bool CheckGeckoRuntimeValidity()
		{
			if (_validity != null) return _validity.Value;

			string path = XulModuleFileName;
			if (path == null) return true; // No enforcement if it isn't in the right place in memory.

			try
			{
				byte[] xulHash;
				using (FileStream fs = File.OpenRead(path))
				using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
				{
					xulHash = md5.ComputeHash(fs);
				}
				if (xulHash.Length != ENGINE_HASH.Length)
				{
					_validity = false;
				}
				else
				{
					_validity = true;
					for (int i = 0; i < xulHash.Length; i++)
					{
						if (xulHash[i] != (byte)ENGINE_HASH[i])
						{
							_validity = false;
							break;
						}
					}
				}
			}
			catch (Exception)
			{
				_validity = true; // Failed to check the integrity of the runtime
			}
			return _validity.Value;
		}

		/// <summary>
		/// Only statuses 5, 7 and 4 produce a message; any other status returns null so the caller
		/// can return it as is. For 5, a failed runtime check replaces the generic message with one
		/// naming the module's directory.
		/// </summary>
		private static string GetErrorMessage(int result, BaseOptions options)
		{
			if (result == 5)
			{
				if (!CheckGeckoRuntimeValidity())
				{
					return string.Format(
						CultureInfo.InvariantCulture,
						"Gecko engine encountered a fatal error: corrupt/incorrect version of XULRunner runtime detected (Loaded from {0}). Please redeploy XULRunner folder from ABCpdf {1}.",
						Path.GetDirectoryName(XulModuleFileName),
						Assembly.GetExecutingAssembly().GetName().Version // N.B. ABCpdf version, expected xul.dll version may or may not be the same
						);
				}
			}
			switch (result)
			{
				case 5:
				case 7:
				case 4:
					return GeckoResults.MessageForStatus(result, options);
			}
			return null;
		}
		#endregion

		#region Get

		/// <summary>
		/// LogError is updated on every call. The first call preloads the native library from
		/// InstallDir and checks that the native version is 3, logging a mismatch but continuing.
		/// Settings are pushed only while the state is Initialized, so after the first AddImageUrl
		/// later option changes are ignored.
		/// </summary>
		private void SetBaseOptions(BaseOptions options)
		{
			_logError = options.LogError;

			if (_state == State.None)
			{
				#region Initialize
				GeckoPreloader.Instance.TryPreload(options.InstallDir);

			    int version = SafePInvoke.ABCGecko2_GetVersion();
				if (version != 3)
				{
					Log.Error(string.Format(CultureInfo.InvariantCulture, "{0} version number ({1}) is different from expected ({2}). HTML rendering might fail.", "ABCGecko.dll", version, 3));
				}
				_state = State.Initialized;
				#endregion
			}

			if (_state != State.Initialized) return;

			#region Set Options
			string profileBase = options.ProfileBase;
			// The default profile base is used only when neither the options nor the native engine
			// already have one.
			if (string.IsNullOrEmpty(options.ProfileBase) && string.IsNullOrEmpty(SafePInvoke.ABCGecko2_GetProfileBase()))
			{
				profileBase = GeckoCallback.GetDefaultProfileBase();
			}
			if (!string.IsNullOrEmpty(profileBase))
			{
				SafePInvoke.ABCGecko2_SetProfileBase(profileBase);
			}
			if (!string.IsNullOrEmpty(options.XULRunnerDirectory))
			{
				SafePInvoke.ABCGecko2_SetXULRunnerDirectory(options.XULRunnerDirectory);
			}
			if (!string.IsNullOrEmpty(options.GeckoPrefFile))
			{
				SafePInvoke.ABCGecko2_SetPrefFile(options.GeckoPrefFile);
			}
			#endregion
		}

		/// <param name="version">May return null on some platform/version combinations.</param>
		public int GetXULVersion(BaseOptions options, out Version version)
		{
			if (options == null) throw new ArgumentNullException("options");

			SetBaseOptions(options);

			version = null;
			int major, minor, patch, subPatch;
			int result = SafePInvoke.ABCGecko2_GetXULVersion(out major, out minor, out patch, out subPatch);
			string effective = GetErrorMessage(result, options);
			if (effective != null) throw ExceptionOptions.Create(effective);

			if (GeckoResults.Succeeded(result))
			{
				version = new Version(major, minor, patch, subPatch);
			}
			return result;
		}

		/// <summary>
		/// Status 7 becomes 9000 when the native side cannot detect printers; GetErrorMessage then
		/// gives null, so 9000 is returned rather than thrown.
		/// </summary>
		public int AddImageUrl(string url, double pageWidthMm, double pageHeightMm, AddImageUrlOptions options, out uint numCommands, out byte[] data)
		{
			if (options == null) throw new ArgumentNullException("options");

			SetBaseOptions(options);

			#region AddImageUrl
			numCommands = 0;
			data = null;

			int result;
			try
			{
				result = SafePInvoke.ABCGecko2_AddImageUrl(url, pageWidthMm, pageHeightMm, options.Options, out numCommands, out data);

				if (result == 7 && !SafePInvoke.ABCGecko2_CanDetectPrinters())
				{
					result = 9000;
				}
			}
			finally
			{
                // Runs in finally, so even a throwing native call marks the engine Started and
                // Dispose will still retire it.
                if (_state == State.Initialized)
					_state = State.Started;
			}

			string effective = GetErrorMessage(result, options);
			if (effective != null) throw ExceptionOptions.Create(effective);

			return result;
			#endregion
		}
		#endregion

		#region IDisposable
		/// <summary>
		/// Retires the native engine only if a render was attempted. Failures during Retire are
		/// ignored, and Dispose only reaches Disposed from Started.
		/// </summary>
		public void Dispose()
		{
			if (_state == State.Started)
			{
				try { SafePInvoke.ABCGecko2_Retire(); }
				catch (Exception) { /* Ignore - the logging server might not still be alve, it might have self-destructed after its watchdog timeout expired. */ }
				_state = State.Disposed;
			}
			GC.SuppressFinalize(this);
		}

		~GeckoWorker()
		{
			Dispose();
		}
		#endregion
	}
	#endregion

}
