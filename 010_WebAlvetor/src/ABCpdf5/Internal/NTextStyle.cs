/*
 * Declares the native calls behind a text style object held by the unmanaged library. A handle
 * comes from New, is passed as inTS to every get/put pair, and goes back to Delete at the end; all
 * style values live natively, and nothing is cached in managed code. Sizes, spacings, margin,
 * indent, justification and outline cross as doubles, the flags cross as bools, and the String
 * property carries the style as text in both directions.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf5.Internal {
	/// <summary>
	/// Has only static extern members, so the managed class holds no state; whoever called New owns
	/// the native style.
	/// </summary>
	internal sealed class NTextStyle {

		/// <summary>
		/// The garbage collector does not track the returned IntPtr, so pair it with exactly one
		/// Delete call.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_New", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern System.IntPtr New();

		/// <summary>
		/// Once a handle has been passed here, it must not be used with any of the accessors below.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_Delete", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern System.IntPtr Delete(System.IntPtr inTS);

		// Property String
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_String", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_String(System.IntPtr inTS);
		/// <summary>
		/// put_String sends val as a UTF-16 pointer (CharSet.Unicode) that is valid only during the
		/// call. get_String's BStr is turned into a managed string, and the marshaller frees the
		/// BSTR.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_String", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_String(System.IntPtr inTS, string val);

		// Property Size
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_Size", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_Size(System.IntPtr inTS);
		/// <summary>
		/// Size is passed as a double by value with no range check on the managed side, so zero or
		/// negative values go straight to the library.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_Size", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Size(System.IntPtr inTS, double val);

		// Property Indent
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_Indent", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_Indent(System.IntPtr inTS);
		/// <summary>
		/// Indent and LeftMargin are separate native properties; this code links neither to the
		/// other.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_Indent", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Indent(System.IntPtr inTS, double val);

		// Property CharSpacing
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_CharSpacing", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_CharSpacing(System.IntPtr inTS);
		/// <summary>
		/// CharSpacing and WordSpacing follow the same double get/put shape. Neither put returns a
		/// value, so reading back through the getter is the only way to see what was stored.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_CharSpacing", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_CharSpacing(System.IntPtr inTS, double val);

		// Property WordSpacing
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_WordSpacing", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_WordSpacing(System.IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_WordSpacing", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_WordSpacing(System.IntPtr inTS, double val);

		// Property LineSpacing
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_LineSpacing", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_LineSpacing(System.IntPtr inTS);
		/// <summary>
		/// LineSpacing and ParaSpacing are independent doubles with their own exports; setting one
		/// never calls the other's accessor.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_LineSpacing", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_LineSpacing(System.IntPtr inTS, double val);

		// Property ParaSpacing
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_ParaSpacing", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_ParaSpacing(System.IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_ParaSpacing", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_ParaSpacing(System.IntPtr inTS, double val);

		// Property Justification
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_Justification", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_Justification(System.IntPtr inTS);
		/// <summary>
		/// Justification is declared as a double, not an enum, so this declaration accepts any
		/// numeric value rather than a fixed set.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_Justification", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Justification(System.IntPtr inTS, double val);

		// Property Underline
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_Underline", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern bool get_Underline(System.IntPtr inTS);
		/// <summary>
		/// Bool parameters and returns use the default P/Invoke marshalling: a 4-byte Win32 BOOL in
		/// which any nonzero value reads as true.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_Underline", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Underline(System.IntPtr inTS, bool val);

		// Property Strike
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_Strike", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern bool get_Strike(System.IntPtr inTS);
		/// <summary>
		/// Strike and Strike2 are two distinct flags, each with its own pair of entry points.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_Strike", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Strike(System.IntPtr inTS, bool val);

		// Property Strike2
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_Strike2", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern bool get_Strike2(System.IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_Strike2", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Strike2(System.IntPtr inTS, bool val);

		// Property Outline
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_Outline", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_Outline(System.IntPtr inTS);
		/// <summary>
		/// Outline is a double, unlike the bool flags around it, so it is set with a number rather
		/// than true or false.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_Outline", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Outline(System.IntPtr inTS, double val);

		// Property Italic
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_Italic", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern bool get_Italic(System.IntPtr inTS);
		/// <summary>
		/// Italic and Bold are plain bool flags, marshalled the same way as Underline.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_Italic", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Italic(System.IntPtr inTS, bool val);

		// Property Bold
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_Bold", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern bool get_Bold(System.IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_Bold", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Bold(System.IntPtr inTS, bool val);

		// Property LeftMargin
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_get_LeftMargin", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_LeftMargin(System.IntPtr inTS);
		/// <summary>
		/// Each get/put pair maps one to one onto native exports named NTextStyle_get_X and
		/// NTextStyle_put_X. A new property therefore needs both EntryPoint strings spelled
		/// exactly, because ExactSpelling turns off name probing.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTextStyle_put_LeftMargin", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_LeftMargin(System.IntPtr inTS, double val);

	}
}
