/*
 * Exposes a native color object to managed code as static functions over a raw handle. New
 * produces the handle, and every other wrapper forwards that handle unchanged, with any value, to
 * the matching NColor_ export of ABCpdfCE6.dll. The class keeps no state and tracks no handles, so
 * callers own each handle from New onward and decide when to pass it to Delete.
 */
using System;
using System.Runtime.InteropServices;
namespace WebAlvetor.ABCpdf6.Internal {
	/// <summary>
	/// Asserting UnmanagedCode under code access security stops the permission stack walk here, so
	/// callers of these wrappers do not themselves need the right to call unmanaged code.
	/// </summary>
	[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert, UnmanagedCode = true)]
	internal sealed class NColor {
		/// <summary>
		/// Every import shares these settings: Cdecl, under which the caller clears the arguments
		/// from the stack; Unicode, so strings travel as UTF-16; ExactSpelling, so the runtime
		/// binds to the named entry point without trying A or W suffixes; and SetLastError, so the
		/// native error code is captured for Marshal.GetLastWin32Error after the call.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_New",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern IntPtr _New();
		/// <summary>
		/// Returns the native handle as is; no managed check is made, so a zero value reaches the
		/// caller unchanged.
		/// </summary>
		public static IntPtr New() { return _New(); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_Delete",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern IntPtr _Delete(IntPtr inCol);
		/// <summary>
		/// The IntPtr that the native export returns is passed back without being inspected.
		/// </summary>
		public static IntPtr Delete(IntPtr inCol) { return _Delete(inCol); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_get_String",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		[return:MarshalAs(UnmanagedType.BStr)]
		static extern string _get_String(IntPtr inCol);
		public static string get_String(IntPtr inCol) { return _get_String(inCol); }
		/// <summary>
		/// The string is marshaled as a null-terminated UTF-16 buffer that lives only for the call,
		/// and a null string arrives as a null pointer.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_put_String",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_String(IntPtr inCol, string val);
		public static void put_String(IntPtr inCol, string val) { _put_String(inCol, val); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_get_Red",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Red(IntPtr inCol);
		/// <summary>
		/// The channel getters and setters below share one shape: the int crosses the boundary
		/// without conversion or clamping in managed code, so each channel's range and meaning are
		/// whatever the native export defines.
		/// </summary>
		public static int get_Red(IntPtr inCol) { return _get_Red(inCol); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_put_Red",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Red(IntPtr inCol, int val);
		public static void put_Red(IntPtr inCol, int val) { _put_Red(inCol, val); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_get_Green",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Green(IntPtr inCol);
		public static int get_Green(IntPtr inCol) { return _get_Green(inCol); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_put_Green",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Green(IntPtr inCol, int val);
		public static void put_Green(IntPtr inCol, int val) { _put_Green(inCol, val); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_get_Blue",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Blue(IntPtr inCol);
		public static int get_Blue(IntPtr inCol) { return _get_Blue(inCol); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_put_Blue",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Blue(IntPtr inCol, int val);
		public static void put_Blue(IntPtr inCol, int val) { _put_Blue(inCol, val); }
		/// <summary>
		/// Gray, the CMYK channels and Alpha are separate properties of the same native object, and
		/// these wrappers never convert between them, so any link between channel sets lies on the
		/// native side.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_get_Gray",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Gray(IntPtr inCol);
		public static int get_Gray(IntPtr inCol) { return _get_Gray(inCol); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_put_Gray",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Gray(IntPtr inCol, int val);
		public static void put_Gray(IntPtr inCol, int val) { _put_Gray(inCol, val); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_get_Cyan",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Cyan(IntPtr inCol);
		public static int get_Cyan(IntPtr inCol) { return _get_Cyan(inCol); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_put_Cyan",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Cyan(IntPtr inCol, int val);
		public static void put_Cyan(IntPtr inCol, int val) { _put_Cyan(inCol, val); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_get_Magenta",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Magenta(IntPtr inCol);
		public static int get_Magenta(IntPtr inCol) { return _get_Magenta(inCol); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_put_Magenta",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Magenta(IntPtr inCol, int val);
		public static void put_Magenta(IntPtr inCol, int val) { _put_Magenta(inCol, val); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_get_Yellow",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Yellow(IntPtr inCol);
		public static int get_Yellow(IntPtr inCol) { return _get_Yellow(inCol); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_put_Yellow",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Yellow(IntPtr inCol, int val);
		public static void put_Yellow(IntPtr inCol, int val) { _put_Yellow(inCol, val); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_get_Black",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Black(IntPtr inCol);
		public static int get_Black(IntPtr inCol) { return _get_Black(inCol); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_put_Black",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Black(IntPtr inCol, int val);
		public static void put_Black(IntPtr inCol, int val) { _put_Black(inCol, val); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_get_Alpha",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Alpha(IntPtr inCol);
		public static int get_Alpha(IntPtr inCol) { return _get_Alpha(inCol); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_put_Alpha",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Alpha(IntPtr inCol, int val);
		public static void put_Alpha(IntPtr inCol, int val) { _put_Alpha(inCol, val); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_get_ColorSpace",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_ColorSpace(IntPtr inCol);
		/// <summary>
		/// ColorSpace travels as a bare int, with no managed enum or validation applied at this
		/// boundary.
		/// </summary>
		public static int get_ColorSpace(IntPtr inCol) { return _get_ColorSpace(inCol); }
		[DllImport("ABCpdfCE6.dll", EntryPoint="NColor_put_ColorSpace",
			CharSet=CharSet.Unicode, SetLastError=true, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_ColorSpace(IntPtr inCol, int val);
		public static void put_ColorSpace(IntPtr inCol, int val) { _put_ColorSpace(inCol, val); }
	}
}
