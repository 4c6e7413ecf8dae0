/*
 * Binds a native text-style object to managed code. New creates the object and returns its handle
 * as an IntPtr. Each get_/put_ pair reads or writes one property of the object behind that handle,
 * and Delete takes the handle back. The class has only static members and keeps no state, so the
 * caller owns every handle, passes it to every call and decides when Delete runs; the handle is
 * passed through unchecked. Every public method forwards straight to the private extern whose name
 * adds a leading underscore, with no validation or conversion in between.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf6.Internal {
	/// <summary>
	/// The Assert of the UnmanagedCode permission stops the code access security stack walk at this
	/// class. Callers that lack that permission can still reach the native calls. It matters only
	/// where code access security policy is enforced.
	/// </summary>
	[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
	internal sealed class NTextStyle {
		/// <summary>
		/// Every import uses the Cdecl calling convention, so the caller pops the arguments, and
		/// the native exports must match or the stack is unbalanced after each call. ExactSpelling
		/// stops the marshaller from also probing A- or W-suffixed entry names.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _New();
		/// <summary>
		/// The IntPtr that Delete returns is handed back to the caller unchanged. SetLastError on
		/// each import makes the runtime save the native error code, which can be read afterwards
		/// through Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _Delete(IntPtr inTS);
		/// <summary>
		/// The string comes back as a BSTR. The marshaller copies it into a managed string and then
		/// frees the BSTR with SysFreeString, so the native side must allocate it as a BSTR.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern string _get_String(IntPtr inTS);
		/// <summary>
		/// With CharSet.Unicode the string argument goes out as a pointer to a null-terminated
		/// UTF-16 buffer that is valid only during the call; a null string arrives as a null
		/// pointer.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_String(IntPtr inTS, string val);
		/// <summary>
		/// Numeric properties cross the boundary as 8-byte doubles, so no conversion happens on
		/// either side.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_Size", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_Size(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_Size", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_Size(IntPtr inTS, double val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_Indent", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_Indent(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_Indent", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_Indent(IntPtr inTS, double val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_CharSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_CharSpacing(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_CharSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_CharSpacing(IntPtr inTS, double val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_WordSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_WordSpacing(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_WordSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_WordSpacing(IntPtr inTS, double val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_LineSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_LineSpacing(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_LineSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_LineSpacing(IntPtr inTS, double val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_ParaSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_ParaSpacing(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_ParaSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_ParaSpacing(IntPtr inTS, double val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_Justification", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_Justification(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_Justification", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_Justification(IntPtr inTS, double val);
		/// <summary>
		/// With no MarshalAs attribute, bool is marshalled as a 4-byte Win32 BOOL. Any nonzero
		/// value the native side returns reads as true, and the setters send 1 or 0.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_Underline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_Underline(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_Underline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_Underline(IntPtr inTS, bool val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_Strike", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_Strike(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_Strike", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_Strike(IntPtr inTS, bool val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_Strike2", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_Strike2(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_Strike2", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_Strike2(IntPtr inTS, bool val);
		/// <summary>
		/// Outline is read and written as a double, unlike Underline, Strike, Italic and Bold,
		/// which are bools.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_Outline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_Outline(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_Outline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_Outline(IntPtr inTS, double val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_Italic", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_Italic(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_Italic", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_Italic(IntPtr inTS, bool val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_Bold", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_Bold(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_Bold", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_Bold(IntPtr inTS, bool val);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_get_LeftMargin", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_LeftMargin(IntPtr inTS);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTextStyle_put_LeftMargin", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_LeftMargin(IntPtr inTS, double val);

		/// <summary>
		/// The returned handle is the inTS argument of every other method here. Nothing in this
		/// class frees it, so the caller must pass it to Delete.
		/// </summary>
		public static IntPtr New() {
			return _New();
		}
		/// <summary>
		/// Nothing here clears or tracks the handle, so the caller must prevent any use of it after
		/// Delete and any second Delete.
		/// </summary>
		public static IntPtr Delete(IntPtr inTS) {
			return _Delete(inTS);
		}
		/// <summary>
		/// The result is a managed copy. Changing it leaves the native object untouched until it is
		/// passed back through put_String.
		/// </summary>
		public static string get_String(IntPtr inTS) {
			return _get_String(inTS);
		}
		/// <summary>
		/// The string is only lent to the native side for the duration of the call, and a null
		/// value is forwarded without any check.
		/// </summary>
		public static void put_String(IntPtr inTS, string val) {
			_put_String(inTS, val);
		}
		/// <summary>
		/// Each get_/put_ pair from here on is a direct round trip to the native object. Nothing is
		/// cached on the managed side, so a read always reflects the latest native state.
		/// </summary>
		public static double get_Size(IntPtr inTS) {
			return _get_Size(inTS);
		}
		public static void put_Size(IntPtr inTS, double val) {
			_put_Size(inTS, val);
		}
		public static double get_Indent(IntPtr inTS) {
			return _get_Indent(inTS);
		}
		public static void put_Indent(IntPtr inTS, double val) {
			_put_Indent(inTS, val);
		}
		public static double get_CharSpacing(IntPtr inTS) {
			return _get_CharSpacing(inTS);
		}
		public static void put_CharSpacing(IntPtr inTS, double val) {
			_put_CharSpacing(inTS, val);
		}
		public static double get_WordSpacing(IntPtr inTS) {
			return _get_WordSpacing(inTS);
		}
		public static void put_WordSpacing(IntPtr inTS, double val) {
			_put_WordSpacing(inTS, val);
		}
		public static double get_LineSpacing(IntPtr inTS) {
			return _get_LineSpacing(inTS);
		}
		public static void put_LineSpacing(IntPtr inTS, double val) {
			_put_LineSpacing(inTS, val);
		}
		public static double get_ParaSpacing(IntPtr inTS) {
			return _get_ParaSpacing(inTS);
		}
		public static void put_ParaSpacing(IntPtr inTS, double val) {
			_put_ParaSpacing(inTS, val);
		}
		public static double get_Justification(IntPtr inTS) {
			return _get_Justification(inTS);
		}
		public static void put_Justification(IntPtr inTS, double val) {
			_put_Justification(inTS, val);
		}
		/// <summary>
		/// The boolean pairs follow the same pattern: the value is widened to a 4-byte BOOL on the
		/// way out and tested for nonzero on the way back.
		/// </summary>
		public static bool get_Underline(IntPtr inTS) {
			return _get_Underline(inTS);
		}
		public static void put_Underline(IntPtr inTS, bool val) {
			_put_Underline(inTS, val);
		}
		public static bool get_Strike(IntPtr inTS) {
			return _get_Strike(inTS);
		}
		public static void put_Strike(IntPtr inTS, bool val) {
			_put_Strike(inTS, val);
		}
		public static bool get_Strike2(IntPtr inTS) {
			return _get_Strike2(inTS);
		}
		public static void put_Strike2(IntPtr inTS, bool val) {
			_put_Strike2(inTS, val);
		}
		public static double get_Outline(IntPtr inTS) {
			return _get_Outline(inTS);
		}
		public static void put_Outline(IntPtr inTS, double val) {
			_put_Outline(inTS, val);
		}
		public static bool get_Italic(IntPtr inTS) {
			return _get_Italic(inTS);
		}
		public static void put_Italic(IntPtr inTS, bool val) {
			_put_Italic(inTS, val);
		}
		public static bool get_Bold(IntPtr inTS) {
			return _get_Bold(inTS);
		}
		public static void put_Bold(IntPtr inTS, bool val) {
			_put_Bold(inTS, val);
		}
		/// <summary>
		/// LeftMargin is the last property pair. Another property needs a new extern with the same
		/// attribute set and the native entry name, plus a matching public forwarder.
		/// </summary>
		public static double get_LeftMargin(IntPtr inTS) {
			return _get_LeftMargin(inTS);
		}
		public static void put_LeftMargin(IntPtr inTS, double val) {
			_put_LeftMargin(inTS, val);
		}
	}
}
