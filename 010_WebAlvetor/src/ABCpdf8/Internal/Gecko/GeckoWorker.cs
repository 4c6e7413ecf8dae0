/*
 * Wraps the native ABCGecko library inside a pooled worker. The constructor preloads the library,
 * logs a version mismatch, and sets a profile directory if none is set. AddImageUrl renders one
 * URL into a serialized command buffer and returns it as a serializable ReturnValue, so the result
 * can cross the process boundary back to GeckoCallback. Native output memory is copied into a
 * managed array and then released with ABCGecko2_Free. Dispose calls ABCGecko2_Retire only after a
 * render has been attempted.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using WebAlvetor.TaskGarden.EnvironmentSpecific;

namespace WebAlvetor.ABCpdf8.Internal.Gecko
{
	internal class GeckoWorker : IGeckoWorker, IDisposable
	{
		#region NativeMethods

		/// <summary>
		/// P/Invoke entry points, all Cdecl, into kAbcGeckoDllName.
		/// </summary>
		public static class NativeMethods
		{
			[DllImport(kAbcGeckoDllName, CallingConvention = CallingConvention.Cdecl)]
			public static extern int ABCGecko2_GetVersion();

			[DllImport(kAbcGeckoDllName, CallingConvention = CallingConvention.Cdecl)]
			public static extern void ABCGecko2_Crash();

			[DllImport(kAbcGeckoDllName, CallingConvention = CallingConvention.Cdecl)]
			public static extern int ABCGecko2_AddImageUrl(
             [MarshalAs(UnmanagedType.LPWStr),In()] string url,
             double pageWidthMm,
             double pageHeightMm,
             IntPtr serializedOptions,
             UInt32 serializedOptionsLen,
             out UInt32 numCommands,
             out IntPtr outSerializedData, out UInt32 outSerializedDataLen);

			[DllImport(kAbcGeckoDllName, CallingConvention = CallingConvention.Cdecl)]
			public static extern void ABCGecko2_Free(IntPtr mem);

			[DllImport(kAbcGeckoDllName, CallingConvention = CallingConvention.Cdecl)]
			public static extern int ABCGecko2_Retire();

			[DllImport(kAbcGeckoDllName, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr ABCGecko2_GetProfileBase();

			[DllImport(kAbcGeckoDllName, CallingConvention = CallingConvention.Cdecl)]
			public static extern int ABCGecko2_SetProfileBase([MarshalAs(UnmanagedType.LPWStr)] string val);

			[DllImport(kAbcGeckoDllName, CallingConvention = CallingConvention.Cdecl)]
			[return: MarshalAs(UnmanagedType.I1)]
			public static extern bool ABCGecko2_CanDetectPrinters();

			/// <summary>
			/// The native side returns a UTF-16 pointer; a zero pointer converts to null, which the
			/// constructor's IsNullOrEmpty check covers.
			/// </summary>
			public static string ABCGecko2_GetProfileBaseString()
			{
				return Marshal.PtrToStringUni(ABCGecko2_GetProfileBase());
			}
		}

		#endregion

		#region ReturnValue
		// must be serializable
		[Serializable]
		internal class ReturnValue : ISerializable
		{

			/// <summary>
			/// Deserialization constructor; its keys must match those written in GetObjectData.
			/// </summary>
			private ReturnValue(SerializationInfo info, StreamingContext context)
			{
				this.Result = info.GetInt32("Result");
				this.NumCommands = info.GetUInt32("NumCommands");
				// Can be null when the render did not succeed, because AddImageUrl only copies
				// data on success.
				this.SerializedData = (byte[])info.GetValue("SerializedData", typeof(byte[]));
			}

			public readonly int Result;
			public readonly uint NumCommands;
			public readonly byte[] SerializedData;

			public ReturnValue(int result, uint numCommands, byte[] data)
			{
				Result = result;
				NumCommands = numCommands;
				SerializedData = data;
			}

			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.AddValue("Result", this.Result);
				info.AddValue("NumCommands", this.NumCommands);
				info.AddValue("SerializedData", this.SerializedData);
			}
		}
		#endregion

		const int kExpectedABCGeckoVersion = 2;// Needs to be incremented everytime there is an incompatible change to the native abcgecko.dll in the Gecko folder.

		const string kAbcGeckoDllName = "ABCGecko.dll";
		/// <summary>
		/// Becomes true after the first AddImageUrl attempt, even a failed one, and tells Dispose
		/// to retire the library.
		/// </summary>
		bool _started = false;

		#region temp profile dir
		/// <summary>
		/// Static, so every worker in the same process reuses one temp profile directory.
		/// </summary>
		static TempDirectory sTempProfile;
		#endregion

		public GeckoWorker()
		{
			GeckoPreloader.TryPreload();

			// Check version number
			int version = NativeMethods.ABCGecko2_GetVersion();
			// A mismatch is only logged; construction still goes on.
			if (version != kExpectedABCGeckoVersion)
			{
				Log.Error(String.Format(CultureInfo.InvariantCulture,
					"{0} version number ({1}) is different from expected ({2}). HTML rendering might fail.",
					kAbcGeckoDllName, version, kExpectedABCGeckoVersion));
			}

			// A profile base is only set when the library reports none.
			if (String.IsNullOrEmpty(NativeMethods.ABCGecko2_GetProfileBaseString()))
			{
				var entryAssembly = Assembly.GetEntryAssembly();

				string profileBase;

				if (entryAssembly == null)
				{
					// In ASP .Net Entry assembly is NULL so use temp dir.
					if (sTempProfile == null)
					{
						sTempProfile = new TempDirectory("ABCGecko");
					}
					profileBase = sTempProfile.Path;
				}
				else
				{
					// Uses the folder that holds the entry executable.
					profileBase = Path.GetDirectoryName(entryAssembly.Location);
				}

				NativeMethods.ABCGecko2_SetProfileBase(profileBase);
			}
		}

		public ReturnValue AddImageUrl(
			string url,
			double pageWidthMm,
			double pageHeightMm,
			byte[] serializedOpts)
		{
			uint numCommands = 0;
			IntPtr	serializedData = IntPtr.Zero;
			uint serializedDataLen = 0;

			var retVal = 0;
			byte[] copiedSerializedData = null;

			// Pinned so the native call can read the options at a fixed address; the pin is freed
			// in finally.
			var optsHandle = GCHandle.Alloc(serializedOpts, GCHandleType.Pinned);
			try
			{
				// Test URLs are answered by GeckoTester instead of the native library.
				if (GeckoTester.IsTestUrl(url))
				{
					retVal = GeckoTester.Test(url, out numCommands, out serializedData, out serializedDataLen);
				}
				else
				{
					retVal = NativeMethods.ABCGecko2_AddImageUrl(url, pageWidthMm,
						pageHeightMm, optsHandle.AddrOfPinnedObject(), (uint)serializedOpts.Length,
						out numCommands, out serializedData, out serializedDataLen);
				}
				if (GeckoResults.Succeeded(retVal))
				{
					// Important to copy the bytes to managed memory before we free.
					copiedSerializedData = new byte[serializedDataLen];
					Marshal.Copy(serializedData, copiedSerializedData, 0, (int)serializedDataLen);
				}
				else if (retVal == GeckoResults.Status_DetectError && !NativeMethods.ABCGecko2_CanDetectPrinters())
				{
					retVal = GeckoResults.Status_DetectPrintersUnsupported;
				}
			}
			finally
			{
				_started = true; // stuff has been loaded: need to free if this instance is closed.
				optsHandle.Free();
				// Native output is freed on success and on failure alike, once its bytes are
				// copied.
				if (serializedData != IntPtr.Zero)
					NativeMethods.ABCGecko2_Free(serializedData); // We are dealing with unmanaged memory, so pass control back to calling code that allocated it.
			}

			// Statuses 5, DetectError and 4 are thrown inside the worker. Other failure statuses
			// come back in ReturnValue with null data, and GeckoCallback turns them into a
			// PDFException.
			switch (retVal)
			{
				case 5:
				case GeckoResults.Status_DetectError:
				case 4:
					throw new Exception(GeckoResults.MessageForStatus(retVal));
				default:
					break;
			}

			return new ReturnValue(retVal, numCommands, copiedSerializedData);
		}

		#region IDisposable implementation

		public void Dispose()
		{
			if (_started)
			{
				// This causes the abcgecko library process to terminate. Make sure it waits until this happens
				// before release the temp folder.
				try
				{
					// Errors are swallowed, so Dispose and the finalizer never throw.
					NativeMethods.ABCGecko2_Retire();
				}
				catch (Exception)
				{
				}
				_started = false;
			}

			GC.SuppressFinalize(this);
		}

		~GeckoWorker()
		{
			Dispose();
		}

		#endregion
	}
}
