/*
 * Bridges a native callback to a shared pool of Gecko worker processes. Native code calls the
 * pointer from CallbackFunc, and MyCallback runs MyCallbackImpl, which copies the option bytes
 * into managed memory, asks a pooled worker to render the URL, and hands back a pinned buffer
 * holding the result. The pool is static and shared by every instance; it is built on first use
 * under a lock. Each instance keeps its delegate and its last result buffer pinned until Dispose
 * or the finalizer frees them, so the native side must finish reading the returned pointer before
 * then.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using WebAlvetor.TaskGarden;
using WebAlvetor.TaskGarden.Core;

namespace WebAlvetor.ABCpdf8.Internal.Gecko
{
	internal sealed class GeckoCallback : IDisposable
	{
		/// <summary>
		/// Passed by ref across the native boundary: success is marshalled as a single byte, and
		/// message as fixed inline characters limited by kMessageSize, so a longer exception
		/// message does not fit in full.
		/// </summary>
		public struct CallbackResult
		{
			public const int kMessageSize = 1024;
			[MarshalAs(UnmanagedType.I1)]
			public bool success; /* out */
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = kMessageSize)]
			public string message; /* 1024 bytes */
		}


		/// <summary>
		/// Cdecl makes the pointer from GetFunctionPointerForDelegate match a native C-style
		/// caller; the parameter list must stay in step with MyCallback.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void CallbackDelegate(
			IntPtr closure,
			ref CallbackResult result,
			[In] IntPtr serializedOpts,
			UInt32 serializedOptsLen,
			double widthInMm,
			double heightInMm,
			[MarshalAs(UnmanagedType.LPStr)] string url,
			out UInt32 outNumCommands,
			out IntPtr outSerializedData,
			out UInt32 outSerializedDataLen);

		#region
		/// <summary>
		/// Shared by all instances and created once by MakeWorkerProcess; the worker executable
		/// path is built inside it.
		/// </summary>
		static TempDirectory sTempDir;
		#endregion

		#region Pool-related

		private static PooledInstance<IGeckoWorker> _pool = null;
		private static object sPoolSync = new object();
		/// <summary>
		/// The first get builds the pool under sPoolSync, and later gets return the same pool.
		/// MyCallbackImpl overwrites Timeout and AutoRetryCount on every call, so the options of
		/// the most recent caller apply to the whole shared pool.
		/// </summary>
		private static PooledInstance<IGeckoWorker> Pool
		{
			get
			{
				lock (sPoolSync)
				{
					if (_pool != null)
						return _pool;

					_pool = PooledInstance<IGeckoWorker>.Create<GeckoWorker>(
						new InstanceStartInfo() { RunIn = RunIn.NewProcess, DeleteContainingFolderOnExit = true },
						MakeWorkerProcess(), ProductRegistry.HtmlProcessPoolSize);
					_pool.Sequential = true;
					// Idle limit in milliseconds, so 600000 is ten minutes.
					_pool.IdleTimeLimit = 600000L;
					// Generally we would prefer not to re-use process when problems occur, but let's allow for the possibility of 
					// RPCs defied by Antivirus software or JIT failures etc.
					_pool.AutoRetryCount = 3;

					return _pool;
				}
			}
		}

		/// <summary>
		/// Only called from the Pool getter, which holds sPoolSync, so the temp directory is
		/// created once. The template is for abcgeckowp.exe inside that directory, run as x86.
		/// </summary>
		private static Template MakeWorkerProcess()
		{
			return ClassicAspLiberator.Run(delegate
			{
				if (sTempDir == null)
				{
					sTempDir = new TempDirectory("ABCGecko");
				}

				return new Template(
					System.IO.Path.Combine(sTempDir.Path, "abcgeckowp.exe"),
					Platform.x86, Framework.Current);
			});
		}

		#endregion

		XHtmlOptions _htmlOptions;
		byte[] _serializedData;
		System.Runtime.InteropServices.GCHandle _dataHandle;
		System.Runtime.InteropServices.GCHandle _callbackHandle;
		CallbackDelegate _del;
		IntPtr _callbackFunc = IntPtr.Zero;

		public GeckoCallback(XHtmlOptions htmlOptions)
		{
			_htmlOptions = htmlOptions;
		}

		public IntPtr CallbackFunc
		{
			get
			{
				// The first get creates the delegate and its native pointer; later gets return the
				// cached pointer.
				if (_callbackFunc == IntPtr.Zero)
				{
					// Store the delegate in a separate field so that it doesn't get garbage collected
					// and so it is not moved in memory.
					_del = MyCallback;
					// The native pointer is only valid while the delegate lives; this handle keeps
					// it alive until Dispose frees it.
					_callbackHandle = GCHandle.Alloc(_del);
					_callbackFunc = Marshal.GetFunctionPointerForDelegate(_del);
				}

				return _callbackFunc;
			}
		}

		public void MyCallback(
			IntPtr closure,
			ref CallbackResult result,
			[In] IntPtr serializedOpts,
			UInt32 serializedOptsLen,
			double widthInMm,
			double heightInMm,
			string url,
			out UInt32 outNumCommands,
			out IntPtr outSerializedData,
			out UInt32 outSerializedDataLen)
		{
			// Outputs are zeroed first, so a native caller sees an empty result when the call
			// fails.
			outNumCommands = 0;
			outSerializedData = IntPtr.Zero;
			outSerializedDataLen = 0;

			try
			{
				MyCallbackImpl(closure, serializedOpts, serializedOptsLen, widthInMm, heightInMm, url,
					out outNumCommands, out outSerializedData, out outSerializedDataLen);
				result.success = true;
			}
			catch (Exception ex)
			{
				// Exceptions must not escape into the native caller, so they become a false
				// success flag plus the message.
				result.success = false;
				result.message = ex.Message;
			}
		}

		public void MyCallbackImpl(
			IntPtr closure,
			IntPtr serializedOpts,
			UInt32 serializedOptsLen,
			double widthInMm,
			double heightInMm,
			string url,
			out UInt32 outNumCommands,
			out IntPtr outSerializedData,
			out UInt32 outSerializedDataLen)
		{
			// The native option buffer is only guaranteed during this call, so it is copied to a
			// managed array before the cross-process request.
			var serializedOptions = new byte[serializedOptsLen];
			Marshal.Copy(serializedOpts, serializedOptions, 0, (int)serializedOptsLen);

			GeckoWorker.ReturnValue result = null;
			// The timeout never drops below 120000 ms; for example, Timeout 30000 gives 120000. A
			// negative RetryCount gives 0 retries.
			Pool.Timeout = (int)Math.Max(_htmlOptions.Timeout, 120000);
			Pool.AutoRetryCount = (int)Math.Max(0, _htmlOptions.RetryCount);
			try
			{
				result = Pool.Target.AddImageUrl(url, widthInMm, heightInMm, serializedOptions);
			}
			catch (CollectiveException ex)
			{
				var sb = new StringBuilder();
				// Each inner exception from the pool is flattened into one combined message.
				foreach (var e in ex.Exceptions)
				{
					// These exceptions are relatively deep
					if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
					{
						sb.Append(e.InnerException.Message + "; ");
					}
					else if (e is RemoteProcessTerminatedException)
					{
						// Unlike the other branches, no "; " separator is added after this
						// message.
						sb.Append(e.Message + "(Possible cause: Out of memory)");
					}
					else
					{
						sb.Append(e.Message + "; ");
					}
				}
				throw PDFException.Create("Failed to add HTML:" + sb.ToString(), ex);
			}
			catch (Exception ex)
			{
				// These exceptions are relatively deep
				if (ex is System.Reflection.TargetInvocationException && ex.InnerException != null)
				{
					throw PDFException.Create("Failed to add HTML: " + ex.InnerException.Message, ex.InnerException);
				}
				throw PDFException.Create("Failed to add HTML: RPC to Gecko engine process failed." + ex.Message, ex);
			}

			// result is non-null here, because both catch blocks rethrow.
			if (!GeckoResults.Succeeded(result.Result))
			{
				throw PDFException.Create("Failed to add HTML: " + GeckoResults.MessageForStatus(result.Result));
			}

			outNumCommands = result.NumCommands;
			// Need to keep reference alive, otherwise it'll get collected and the memory will be free when
			// we call Copy().
			_serializedData = result.SerializedData;
			// Pinned so the address handed to native code stays fixed; the pin is released in
			// Dispose.
			_dataHandle = GCHandle.Alloc(result.SerializedData, GCHandleType.Pinned);
			outSerializedData = _dataHandle.AddrOfPinnedObject();
			outSerializedDataLen = (UInt32)result.SerializedData.Length;
		}

		#region IDisposable implementation

		public void Dispose()
		{
			if (_dataHandle.IsAllocated)
			{
				_dataHandle.Free();
			}

			if (_callbackHandle.IsAllocated)
			{
				_callbackHandle.Free();
			}

			GC.SuppressFinalize(this);
		}

		~GeckoCallback()
		{
			Dispose();
		}

		#endregion
	}
}
