/*
 * Exposes a native text-style object through a static class of flat native entry points. New
 * obtains a pointer from the native library, and every other public method takes that pointer as
 * inTS and forwards it, with at most one value, to a matching NTextStyle_ export. Each public
 * wrapper asserts unmanaged-code permission and then makes exactly one P/Invoke call, so the
 * private extern declarations are reached only through these wrappers. Properties come in
 * get_/put_ pairs and share no managed state; whatever style state exists lives on the native side
 * behind the pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf7.Internal {
	/// <summary>
	/// Being static with no fields, the class keeps nothing between calls, so the caller holds the
	/// pointer from New and must pass that same pointer to every accessor that should act on that
	/// style object.
	/// </summary>
	internal static class NTextStyle
	{
		/// <summary>
		/// All imports share these settings: Cdecl means the caller pops the arguments.
		/// ExactSpelling stops the runtime from trying A- or W-suffixed names, so the DLL export
		/// must be named exactly as in EntryPoint. SetLastError makes the runtime save the native
		/// last-error code for Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_New", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern IntPtr _New(IntPtr inInvoke);
		/// <summary>
		/// The IntPtr this export returns is handed straight back by Delete; nothing in this class
		/// reads or interprets it.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_Delete", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern IntPtr _Delete(IntPtr inTS);
		/// <summary>
		/// The BStr return marshaling makes the runtime copy the native BSTR into a managed string
		/// and then free the BSTR with SysFreeString. The native side must therefore allocate the
		/// result as a BSTR, not as a plain wide-character buffer.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_String", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 [return: MarshalAs(UnmanagedType.BStr)]
		private static extern string _get_String(IntPtr inTS);
		/// <summary>
		/// With CharSet.Unicode the string goes out as a pointer to a null-terminated UTF-16 copy
		/// that lives only for the duration of the call, and a null string goes out as a null
		/// pointer. Native code must copy any text it wants to keep.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_String", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_String(IntPtr inTS, string val);
		/// <summary>
		/// Size, Indent and the spacing values cross the boundary as 64-bit doubles, passed by
		/// value under Cdecl just like a C double argument or return.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_Size", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern double _get_Size(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_Size", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_Size(IntPtr inTS, double val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_Indent", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern double _get_Indent(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_Indent", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_Indent(IntPtr inTS, double val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_CharSpacing", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern double _get_CharSpacing(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_CharSpacing", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_CharSpacing(IntPtr inTS, double val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_WordSpacing", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern double _get_WordSpacing(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_WordSpacing", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_WordSpacing(IntPtr inTS, double val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_LineSpacing", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern double _get_LineSpacing(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_LineSpacing", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_LineSpacing(IntPtr inTS, double val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_ParaSpacing", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern double _get_ParaSpacing(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_ParaSpacing", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_ParaSpacing(IntPtr inTS, double val);
		/// <summary>
		/// Ascender is the only numeric property declared as a 32-bit int rather than a double, so
		/// both sides must agree on a 4-byte integer here.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_Ascender", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern int _get_Ascender(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_Ascender", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_Ascender(IntPtr inTS, int val);
		/// <summary>
		/// Justification is marshaled as a double, not as an enum or a flag, so fractional values
		/// pass through in both directions unchanged.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_Justification", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern double _get_Justification(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_Justification", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_Justification(IntPtr inTS, double val);
		/// <summary>
		/// A bool return with no MarshalAs uses the default 4-byte Win32 BOOL marshaling, so any
		/// nonzero native value reads as true and only zero reads as false.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_Underline", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern bool _get_Underline(IntPtr inTS);
		/// <summary>
		/// A bool argument is likewise sent as a 4-byte value, 1 for true and 0 for false.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_Underline", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_Underline(IntPtr inTS, bool val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_Strike", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern bool _get_Strike(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_Strike", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_Strike(IntPtr inTS, bool val);
		/// <summary>
		/// Strike2 has its own getter and setter exports, separate from Strike; at this layer
		/// nothing links the two flags.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_Strike2", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern bool _get_Strike2(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_Strike2", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_Strike2(IntPtr inTS, bool val);
		/// <summary>
		/// Outline is a double, unlike the bool flags around it, so it can carry values other than
		/// on and off.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_Outline", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern double _get_Outline(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_Outline", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_Outline(IntPtr inTS, double val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_Italic", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern bool _get_Italic(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_Italic", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_Italic(IntPtr inTS, bool val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_Bold", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern bool _get_Bold(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_Bold", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_Bold(IntPtr inTS, bool val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_get_LeftMargin", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern double _get_LeftMargin(IntPtr inTS);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NTextStyle_put_LeftMargin", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		 private static extern void _put_LeftMargin(IntPtr inTS, double val);
		/// <summary>
		/// Asserting UnmanagedCode under Code Access Security ends the permission stack walk at
		/// this method, so callers of the wrapper need no unmanaged-code permission of their own.
		/// Every wrapper repeats the attribute because an assert covers only the method that
		/// declares it.
		/// </summary>
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr New()
		{
			// Whatever pointer comes back, including IntPtr.Zero, reaches the caller unchecked; it
			// is the value every other method here expects as inTS.
			return _New(ManagedInvoke.Data);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr Delete(IntPtr inTS)
		{
			// No managed state is cleared here, so nothing in this class stops the same pointer
			// from being passed to an accessor or to Delete again; tracking that is up to the
			// caller.
			return _Delete(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static string get_String(IntPtr inTS)
		{
			// The result is a managed copy made from the BSTR, so a later put_String call can't
			// alter a string that was already returned.
			return _get_String(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_String(IntPtr inTS, string val)
		{
			// The managed string is not held after the call returns; only a native copy, if the
			// native side makes one, persists.
			_put_String(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static double get_Size(IntPtr inTS)
		{
			// No value is cached in managed code, so every getter call crosses into native code
			// and reports whatever the native object holds at that moment.
			return _get_Size(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Size(IntPtr inTS, double val)
		{
			// Values are forwarded without range checks, so zero, negative or NaN sizes reach the
			// native library exactly as given.
			_put_Size(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static double get_Indent(IntPtr inTS)
		{
			return _get_Indent(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Indent(IntPtr inTS, double val)
		{
			_put_Indent(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static double get_CharSpacing(IntPtr inTS)
		{
			return _get_CharSpacing(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_CharSpacing(IntPtr inTS, double val)
		{
			_put_CharSpacing(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static double get_WordSpacing(IntPtr inTS)
		{
			return _get_WordSpacing(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_WordSpacing(IntPtr inTS, double val)
		{
			_put_WordSpacing(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static double get_LineSpacing(IntPtr inTS)
		{
			// Like the other spacing getters, this returns the raw double from native code with no
			// unit conversion on the managed side.
			return _get_LineSpacing(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_LineSpacing(IntPtr inTS, double val)
		{
			_put_LineSpacing(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static double get_ParaSpacing(IntPtr inTS)
		{
			return _get_ParaSpacing(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_ParaSpacing(IntPtr inTS, double val)
		{
			_put_ParaSpacing(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Ascender(IntPtr inTS)
		{
			// The value comes back as a signed 32-bit int and is not converted to the double units
			// the other metrics use.
			return _get_Ascender(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Ascender(IntPtr inTS, int val)
		{
			_put_Ascender(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static double get_Justification(IntPtr inTS)
		{
			return _get_Justification(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Justification(IntPtr inTS, double val)
		{
			_put_Justification(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_Underline(IntPtr inTS)
		{
			// Converted from the native 4-byte BOOL, so a native result of 1 or -1 both yield
			// true.
			return _get_Underline(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Underline(IntPtr inTS, bool val)
		{
			_put_Underline(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_Strike(IntPtr inTS)
		{
			return _get_Strike(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Strike(IntPtr inTS, bool val)
		{
			_put_Strike(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_Strike2(IntPtr inTS)
		{
			return _get_Strike2(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Strike2(IntPtr inTS, bool val)
		{
			// Forwards only to the Strike2 export, so calling this leaves put_Strike untouched at
			// this layer.
			_put_Strike2(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static double get_Outline(IntPtr inTS)
		{
			return _get_Outline(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Outline(IntPtr inTS, double val)
		{
			// Any double, including 0, is forwarded unchanged to the native outline setting.
			_put_Outline(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_Italic(IntPtr inTS)
		{
			return _get_Italic(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Italic(IntPtr inTS, bool val)
		{
			// Italic and Bold, like the other flags, go only to native code; no managed copy is
			// updated, so the state can be read back only through the matching getter.
			_put_Italic(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_Bold(IntPtr inTS)
		{
			return _get_Bold(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Bold(IntPtr inTS, bool val)
		{
			_put_Bold(inTS, val);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static double get_LeftMargin(IntPtr inTS)
		{
			return _get_LeftMargin(inTS);
		}
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public static void put_LeftMargin(IntPtr inTS, double val)
		{
			// Returns nothing, so this wrapper reports no failure itself; the saved native
			// last-error code stays readable through Marshal.GetLastWin32Error right after the
			// call.
			_put_LeftMargin(inTS, val);
		}
	}
}
