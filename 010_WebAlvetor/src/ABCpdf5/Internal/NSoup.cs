/*
 * Declares native calls for a counted collection reached through a handle from New and released
 * with Delete. Items are read and written as raw IntPtr values by integer index, and get_Count
 * gives the current size for bounding those indices.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf5.Internal {
	internal sealed class NSoup	{

		[DllImport("ABCpdfCE5.dll", EntryPoint="NSoup_New", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern System.IntPtr New();

		[DllImport("ABCpdfCE5.dll", EntryPoint="NSoup_Delete", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern System.IntPtr Delete(System.IntPtr inTS);

		[DllImport("ABCpdfCE5.dll", EntryPoint="NSoup_get_Count", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern int get_Count(System.IntPtr inTS);

		[DllImport("ABCpdfCE5.dll", EntryPoint="NSoup_get_Item", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern System.IntPtr get_Item(System.IntPtr inTS, int inItem);
		/// <summary>
		/// Passes inIndex and inThing through unchanged. Both put_Item and Remove return an int
		/// that this code does not interpret.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NSoup_put_Item", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern int put_Item(System.IntPtr inTS, int inIndex, System.IntPtr inThing);

		[DllImport("ABCpdfCE5.dll", EntryPoint="NSoup_Remove", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern int Remove(System.IntPtr inTS, int inItem);
	
	}
}
