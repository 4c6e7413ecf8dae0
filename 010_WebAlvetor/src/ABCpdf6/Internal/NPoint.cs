/*
 * Exposes a native point object in ABCpdfCE6.dll through static wrappers that take an opaque
 * IntPtr handle. A caller gets a handle from New, reads or writes X, Y and the String form through
 * the get_/put_ pairs, and passes the handle to Delete when finished. Each public wrapper forwards
 * its arguments unchanged to the private extern of the same name. The class keeps no state, so the
 * caller owns the handle and its lifetime.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf6.Internal
{
	/// <summary>
	/// Under code access security, the Assert lets callers that lack unmanaged-code permission
	/// still reach the native entry points through these wrappers.
	/// </summary>
	[SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
	internal sealed class NPoint
	{
		#region Method PInvoke ABCpdfXXX.dll
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NPoint_New", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static IntPtr _New();
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NPoint_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static IntPtr _Delete(IntPtr inPoint);
		/// <summary>
		/// The BStr return marshalling turns the native BSTR into a managed string and frees the
		/// native copy.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NPoint_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		extern private static String _get_String(IntPtr inPoint);
		/// <summary>
		/// With CharSet.Unicode, val reaches the native side as a UTF-16 string pointer.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NPoint_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static void _put_String(IntPtr inPoint, String val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NPoint_get_X", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static double _get_X(IntPtr inPoint);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NPoint_put_X", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static void _put_X(IntPtr inPoint, double val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NPoint_get_Y", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static double _get_Y(IntPtr inPoint);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NPoint_put_Y", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static void _put_Y(IntPtr inPoint, double val);
		#endregion
		#region Method PInvoke Merged ABCpdfXXX.dll
		public static IntPtr New()
		{
			return _New();
		}

		/// <summary>
		/// The pointer the native Delete returns is passed back unchanged; nothing here reads it.
		/// </summary>
		public static IntPtr Delete(IntPtr inPoint)
		{
			return _Delete(inPoint);
		}

		public static String get_String(IntPtr inPoint)
		{
			return _get_String(inPoint);
		}

		public static void put_String(IntPtr inPoint, String val)
		{
			_put_String(inPoint, val);
		}

		/// <summary>
		/// X and Y are doubles, so coordinates cross the boundary without rounding.
		/// </summary>
		public static double get_X(IntPtr inPoint)
		{
			return _get_X(inPoint);
		}

		public static void put_X(IntPtr inPoint, double val)
		{
			_put_X(inPoint, val);
		}

		public static double get_Y(IntPtr inPoint)
		{
			return _get_Y(inPoint);
		}

		public static void put_Y(IntPtr inPoint, double val)
		{
			_put_Y(inPoint, val);
		}
		#endregion
	}
}
