/*
 * Declares static P/Invoke bindings into ABCpdfCE5.dll for a native color object held through an
 * IntPtr handle. New returns a handle and Delete takes one back. Every other import reads or
 * writes one property of the color, given that handle as inCol. The properties come as get_/put_
 * pairs: a string form, red, green, blue, gray, cyan, magenta, yellow, black, alpha and an integer
 * color space code. All channel values cross the boundary as Int32. The allowed ranges, and how
 * setting one color model affects the others, are decided by the native code rather than here.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace WebAlvetor.ABCpdf5.Internal
{
	/// <summary>
	/// The class has only static extern members, so it serves purely as a holder for the imports
	/// and keeps no state.
	/// </summary>
	internal sealed class NColor
	{

		/// <summary>
		/// New takes no arguments, so any initial color values come from the native side; the
		/// returned IntPtr is not tracked by the garbage collector.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_New")] public static extern IntPtr New();


		/// <summary>
		/// The declaration gives no meaning to the IntPtr returned here. As with every import in
		/// this class, SetLastError lets a caller read the native error code with
		/// Marshal.GetLastWin32Error immediately after the call.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_Delete")] public static extern IntPtr Delete(IntPtr inCol);


		/// <summary>
		/// The BSTR result is converted to a managed string and freed by the marshaler with
		/// SysFreeString, so callers receive an ordinary string and have nothing to release.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_get_String")] [return: MarshalAs(UnmanagedType.BStr)] public static extern string get_String(IntPtr inCol);


		/// <summary>
		/// Because of CharSet.Unicode, val is passed as a UTF-16 pointer that is valid only during
		/// the call; a null string arrives as a null pointer.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_put_String")] public static extern void put_String(IntPtr inCol, string val);


		/// <summary>
		/// Each channel getter and setter exchanges a plain 32-bit int. No range check happens on
		/// the managed side, so an out-of-range value such as -1 or 1000 reaches the native code
		/// exactly as given.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_get_Red")] public static extern int get_Red(IntPtr inCol);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_put_Red")] public static extern void put_Red(IntPtr inCol, int val);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_get_Green")] public static extern int get_Green(IntPtr inCol);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_put_Green")] public static extern void put_Green(IntPtr inCol, int val);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_get_Blue")] public static extern int get_Blue(IntPtr inCol);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_put_Blue")] public static extern void put_Blue(IntPtr inCol, int val);


		/// <summary>
		/// Gray follows the same int get_/put_ pattern as the RGB channels, with the value passed
		/// through unchecked.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_get_Gray")] public static extern int get_Gray(IntPtr inCol);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_put_Gray")] public static extern void put_Gray(IntPtr inCol, int val);


		/// <summary>
		/// The cyan, magenta, yellow and black accessors also pass raw ints, with no conversion
		/// between color models on the managed side.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_get_Cyan")] public static extern int get_Cyan(IntPtr inCol);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_put_Cyan")] public static extern void put_Cyan(IntPtr inCol, int val);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_get_Magenta")] public static extern int get_Magenta(IntPtr inCol);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_put_Magenta")] public static extern void put_Magenta(IntPtr inCol, int val);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_get_Yellow")] public static extern int get_Yellow(IntPtr inCol);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_put_Yellow")] public static extern void put_Yellow(IntPtr inCol, int val);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_get_Black")] public static extern int get_Black(IntPtr inCol);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_put_Black")] public static extern void put_Black(IntPtr inCol, int val);


		/// <summary>
		/// Alpha is exchanged as an int like the other channels, so its scale is whatever the
		/// native code defines.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_get_Alpha")] public static extern int get_Alpha(IntPtr inCol);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_put_Alpha")] public static extern void put_Alpha(IntPtr inCol, int val);


		/// <summary>
		/// The color space is an integer code whose values are not listed in this class;
		/// put_ColorSpace passes it to the native side without checking it.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_get_ColorSpace")] public static extern int get_ColorSpace(IntPtr inCol);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NColor_put_ColorSpace")] public static extern void put_ColorSpace(IntPtr inCol, int val);

	}
}
