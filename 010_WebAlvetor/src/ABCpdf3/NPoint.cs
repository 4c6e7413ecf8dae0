/*
 * Exposes a native point object in ABCpdfCE3.dll as static P/Invoke calls on an IntPtr handle. New
 * creates it, X and Y are read and written as doubles, and the point can also be read or written
 * as one string. Delete takes the handle, and every call goes straight to the native side without
 * a managed copy of any value.
 */
using System;
namespace WebAlvetor.ABCpdf3 {
	internal class NPoint
	{
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NPoint_New", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr New();

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NPoint_Delete", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr Delete(IntPtr inPoint);

		/// <summary>
		/// The returned BSTR is copied into a managed string and freed by the marshaller.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NPoint_get_String", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)][return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public static extern string get_String(IntPtr inPoint);

		/// <summary>
		/// The value goes in as a null-terminated UTF-16 pointer valid for the call only, and no
		/// format check happens on this side.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NPoint_put_String", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void      put_String(IntPtr inPoint, string val);

		/// <summary>
		/// Coordinates are doubles passed by value, so values such as NaN or infinity reach the
		/// native side unchanged.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NPoint_get_X", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern double get_X(IntPtr inPoint);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NPoint_put_X", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void      put_X(IntPtr inPoint, double val);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NPoint_get_Y", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern double get_Y(IntPtr inPoint);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NPoint_put_Y", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void      put_Y(IntPtr inPoint, double val);
	}
}
