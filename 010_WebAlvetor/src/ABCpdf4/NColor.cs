/*
 * Declares the managed entry points into the same native DLL for a color object held in unmanaged
 * memory. New returns an IntPtr handle that is passed as inCol to each accessor and finally to
 * Delete; the runtime never releases it on its own. The accessors come in get_/put_ pairs for a
 * string form, red, green, blue, gray, cyan, magenta, yellow, black, alpha and an integer color
 * space. Component and color-space values are plain int on both sides of the call. No range check
 * happens here, so whatever the caller passes reaches the native code unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf4
{
	/// <summary>
	/// Marshaling matches the atom declarations: Cdecl, UTF-16 strings, exact entry names and
	/// capture of the last error after each call. The BSTR that get_String returns is copied into a
	/// managed string and freed by the marshaler. The argument to put_String is passed as a wide
	/// string that is only guaranteed valid for the length of the call, so native code that keeps
	/// it must make its own copy.
	/// </summary>
	internal sealed class NColor
	{
		// NColor_New
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_New", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern IntPtr New();

		// NColor_Delete
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_Delete", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern IntPtr Delete(IntPtr inCol);

		// NColor_get_String
		[return : MarshalAs(UnmanagedType.BStr)]
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_get_String", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern string get_String(IntPtr inCol);

		// NColor_put_String
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_put_String", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void put_String(IntPtr inCol, string val);

		// NColor_get_Red
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_get_Red", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern int get_Red(IntPtr inCol);

		// NColor_put_Red
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_put_Red", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void put_Red(IntPtr inCol, int val);

		// NColor_get_Green
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_get_Green", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern int get_Green(IntPtr inCol);

		// NColor_put_Green
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_put_Green", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void put_Green(IntPtr inCol, int val);

		// NColor_get_Blue
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_get_Blue", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern int get_Blue(IntPtr inCol);

		// NColor_put_Blue
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_put_Blue", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void put_Blue(IntPtr inCol, int val);

		// NColor_get_Gray
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_get_Gray", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern int get_Gray(IntPtr inCol);

		// NColor_put_Gray
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_put_Gray", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void put_Gray(IntPtr inCol, int val);

		// NColor_get_Cyan
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_get_Cyan", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern int get_Cyan(IntPtr inCol);

		// NColor_put_Cyan
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_put_Cyan", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void put_Cyan(IntPtr inCol, int val);

		// NColor_get_Magenta
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_get_Magenta", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern int get_Magenta(IntPtr inCol);

		// NColor_put_Magenta
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_put_Magenta", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void put_Magenta(IntPtr inCol, int val);

		// NColor_get_Yellow
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_get_Yellow", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern int get_Yellow(IntPtr inCol);

		// NColor_put_Yellow
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_put_Yellow", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void put_Yellow(IntPtr inCol, int val);

		// NColor_get_Black
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_get_Black", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern int get_Black(IntPtr inCol);

		// NColor_put_Black
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_put_Black", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void put_Black(IntPtr inCol, int val);

		// NColor_get_Alpha
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_get_Alpha", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern int get_Alpha(IntPtr inCol);

		// NColor_put_Alpha
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_put_Alpha", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void put_Alpha(IntPtr inCol, int val);

		// NColor_get_ColorSpace
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_get_ColorSpace", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern int get_ColorSpace(IntPtr inCol);

		// NColor_put_ColorSpace
		[DllImport("ABCpdfCE4.dll", EntryPoint="NColor_put_ColorSpace", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void put_ColorSpace(IntPtr inCol, int val);
	}
}
