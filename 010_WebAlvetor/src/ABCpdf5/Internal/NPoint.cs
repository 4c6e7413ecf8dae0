/*
 * Binds a native point object in ABCpdfCE5.dll. New makes a handle, X and Y are read and written
 * on it as doubles, and get_String and put_String exchange the point as text. All of these act on
 * that one handle, which Delete releases.
 */
using System;
using System.Runtime.InteropServices;
namespace WebAlvetor.ABCpdf5.Internal
{
	internal sealed class NPoint
	{
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NPoint_New", ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr New();
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NPoint_Delete", ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr Delete(IntPtr inPoint);

		/// <summary>
		/// get_String returns a BSTR that the marshaler turns into a managed string and frees.
		/// put_String sends a UTF-16 buffer valid only during the call.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NPoint_get_String", ExactSpelling=true, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_String(IntPtr inPoint);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NPoint_put_String", ExactSpelling=true, SetLastError=true)]
		public static extern void put_String(IntPtr inPoint, string val);
		/// <summary>
		/// X and Y are independent doubles, and the managed side applies no range check to either.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NPoint_get_X", ExactSpelling=true, SetLastError=true)]
		public static extern Double get_X(IntPtr inPoint);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NPoint_put_X", ExactSpelling=true, SetLastError=true)]
		public static extern void put_X(IntPtr inPoint, Double val);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NPoint_get_Y", ExactSpelling=true, SetLastError=true)]
		public static extern Double get_Y(IntPtr inPoint);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NPoint_put_Y", ExactSpelling=true, SetLastError=true)]
		public static extern void put_Y(IntPtr inPoint, Double val);
	}
}
