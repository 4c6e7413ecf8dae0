/*
 * Wraps process-wide ABCpdfCE6.dll settings: license text, error logging, version number,
 * registration and key. None of the calls takes a handle, so the values live on the native side
 * and are shared by every caller in the process. Each public method forwards straight to its
 * private extern.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf6.Internal
{
	[SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
	internal sealed class NSettings
	{
		#region Method PInvoke ABCpdfXXX.dll
		/// <summary>
		/// The returned BSTR is converted to a managed string and its native memory released by the
		/// marshaller.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NSettings_get_License", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		extern private static String _get_License();
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NSettings_put_License", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static void _put_License(String val);
		/// <summary>
		/// Without a MarshalAs attribute, bool marshals as a four-byte Win32 BOOL in both
		/// directions.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NSettings_get_LogErrors", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static bool _get_LogErrors();
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NSettings_put_LogErrors", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static void _put_LogErrors(bool val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NSettings_get_Version", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static int _get_Version();
		/// <summary>
		/// Register returns the native int as is; nothing here interprets it.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NSettings_Register", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static int _Register();
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NSettings_get_Key", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		extern private static String _get_Key();
		#endregion
		#region Method PInvoke Merged ABCpdfXXX.dll
		public static String get_License()
		{
			return _get_License();
		}

		public static void put_License(String val)
		{
			_put_License(val);
		}

		public static bool get_LogErrors()
		{
			return _get_LogErrors();
		}

		public static void put_LogErrors(bool val)
		{
			_put_LogErrors(val);
		}

		public static int get_Version()
		{
			return _get_Version();
		}

		/// <summary>
		/// Callers receive the raw native result and must interpret it themselves.
		/// </summary>
		public static int Register()
		{
			return _Register();
		}

		public static String get_Key()
		{
			return _get_Key();
		}
		#endregion
	}
}
