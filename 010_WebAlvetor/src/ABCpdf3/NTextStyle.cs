/*
 * Declares the native entry points for a text style object that lives in unmanaged memory and
 * reaches managed code only as an opaque IntPtr. A caller gets the pointer from New and passes it
 * as the first argument to each get_/put_ pair, which reads or changes one property. When
 * finished, the caller hands it to Delete, because the garbage collector neither tracks nor
 * releases an IntPtr. Every declaration uses the Cdecl convention, UTF-16 strings and
 * SetLastError, so the error code the native code sets is captured right after each call and can
 * be turned into an HResult by PDFException.Create.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf3 { 
	/// <summary>
	/// The class holds no instance state, so every call must be given the handle explicitly; two
	/// style objects can be used side by side by keeping two pointers.
	/// </summary>
	internal class NTextStyle {
		/// <summary>
		/// This returns the handle every other member here takes as inTS. The marshaler does not
		/// check that handle, so IntPtr.Zero or a pointer from NTransform.New is not rejected
		/// before the native call.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr New();
		/// <summary>
		/// Delete is the last call for a handle; once it has run, that pointer should not be passed
		/// to any get_ or put_ member here.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Delete(IntPtr inTS);

		/// <summary>
		/// The native side returns a BSTR. The marshaler copies it into a managed string and frees
		/// the BSTR, so the caller receives an ordinary string and has nothing to release.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_String(IntPtr inTS);
		/// <summary>
		/// With CharSet.Unicode the string crosses as a UTF-16 pointer that stays valid only for
		/// the duration of the call, so the native side must copy the text if it keeps it. A null
		/// string is passed as a null pointer.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_String(IntPtr inTS, string val);

		/// <summary>
		/// Numeric properties cross by value as 8-byte doubles. No range check happens here, so
		/// whatever the caller passes, including NaN or a negative value, reaches the native code
		/// unchanged.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_Size", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern double get_Size(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_Size", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_Size(IntPtr inTS, double val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_Indent", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern double get_Indent(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_Indent", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_Indent(IntPtr inTS, double val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_CharSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern double get_CharSpacing(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_CharSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_CharSpacing(IntPtr inTS, double val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_WordSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern double get_WordSpacing(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_WordSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_WordSpacing(IntPtr inTS, double val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_LineSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern double get_LineSpacing(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_LineSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_LineSpacing(IntPtr inTS, double val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_ParaSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern double get_ParaSpacing(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_ParaSpacing", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_ParaSpacing(IntPtr inTS, double val);

		/// <summary>
		/// Justification is exchanged as a double rather than a flag, so a fractional value such as
		/// 0.5 is passed through exactly as given.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_Justification", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern double get_Justification(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_Justification", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_Justification(IntPtr inTS, double val);

		/// <summary>
		/// A C# bool in a P/Invoke signature defaults to a 4-byte Win32 BOOL: any nonzero native
		/// return reads as true, and true is sent as 1.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_Underline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool get_Underline(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_Underline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_Underline(IntPtr inTS, bool val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_Strike", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool get_Strike(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_Strike", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_Strike(IntPtr inTS, bool val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_Strike2", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool get_Strike2(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_Strike2", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_Strike2(IntPtr inTS, bool val);

		/// <summary>
		/// Outline is a double, unlike the bool style flags on either side of it, so values other
		/// than 0 and 1 are passed through unchanged.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_Outline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern double get_Outline(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_Outline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_Outline(IntPtr inTS, double val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_Italic", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool get_Italic(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_Italic", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_Italic(IntPtr inTS, bool val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_Bold", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool get_Bold(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_Bold", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_Bold(IntPtr inTS, bool val);

		/// <summary>
		/// Nothing on this side ties LeftMargin to Indent; each value is read and written through
		/// its own entry point.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_get_LeftMargin", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern double get_LeftMargin(IntPtr inTS);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTextStyle_put_LeftMargin", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_LeftMargin(IntPtr inTS, double val);
	}
}
