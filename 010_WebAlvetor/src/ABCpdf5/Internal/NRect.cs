/*
 * Declares the native entry points for a rectangle object that lives in the unmanaged library and
 * is reached through an IntPtr handle. A caller gets a handle from New, passes it as the first
 * argument to every accessor and operation, and hands it to Delete when finished; the managed side
 * keeps no state of its own. Every import here uses the cdecl convention, so the caller pops the
 * arguments. SetLastError is set, so the native error code can be read with
 * Marshal.GetLastWin32Error straight after a call.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf5.Internal {
	/// <summary>
	/// Contains only static extern declarations, so no instance of it carries any state, and each
	/// call goes straight into the native library with no managed checks.
	/// </summary>
	internal sealed class NRect {

		/// <summary>
		/// The garbage collector does not track the returned IntPtr, so pair each call with Delete
		/// on the same handle.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_New", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern System.IntPtr New();

		/// <summary>
		/// Takes a handle obtained from New; after this call, do not pass that handle to any other
		/// entry point here.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_Delete", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern System.IntPtr Delete(System.IntPtr inRect);
		// Property String
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_get_String", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_String(System.IntPtr inRect);
		/// <summary>
		/// The getter's BStr result is converted to a managed string, and the marshaller frees the
		/// native BSTR. The setter passes inVal as a UTF-16 pointer because of CharSet.Unicode, and
		/// that pointer is valid only for the duration of the call.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_put_String", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_String(System.IntPtr inRect, string inVal);

		// Property Top
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_get_Top", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_Top(System.IntPtr inRect);
		/// <summary>
		/// Top, Left, Bottom and Right each use a get/put pair on a double passed by value. A put
		/// changes only the native object, so edge values read earlier in managed code can go
		/// stale.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_put_Top", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Top(System.IntPtr inRect, double inVal);

		// Property Left
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_get_Left", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_Left(System.IntPtr inRect);
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_put_Left", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Left(System.IntPtr inRect, double inVal);

		// Property Bottom
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_get_Bottom", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_Bottom(System.IntPtr inRect);
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_put_Bottom", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Bottom(System.IntPtr inRect, double inVal);

		// Property Right
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_get_Right", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_Right(System.IntPtr inRect);
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_put_Right", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Right(System.IntPtr inRect, double inVal);

		// Property Width
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_get_Width", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_Width(System.IntPtr inRect);
		/// <summary>
		/// Width and Height are native properties separate from the four edges, and this code does
		/// not link them. After setting a size, read the edges again rather than working them out.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_put_Width", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Width(System.IntPtr inRect, double inVal);

		// Property Height
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_get_Height", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern double get_Height(System.IntPtr inRect);
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_put_Height", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Height(System.IntPtr inRect, double inVal);

		/// <summary>
		/// Move, Magnify, Position and Inset all take the handle and then two doubles in inX, inY
		/// order, and none of them returns a value.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_Move", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void Move(System.IntPtr inRect, double inX, double inY);

		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_Magnify", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void Magnify(System.IntPtr inRect, double inX, double inY);

		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_Position", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void Position(System.IntPtr inRect, double inX, double inY);

		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_Inset", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void Inset(System.IntPtr inRect, double inX, double inY);

		// Property Pin
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_get_Pin", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern int get_Pin(System.IntPtr inRect);
		/// <summary>
		/// Pin crosses as a 32-bit int, and nothing on this side checks which values are accepted.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_put_Pin", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_Pin(System.IntPtr inRect, int inVal);

		/// <summary>
		/// Resize takes width then height. ResizeAndPosition takes the position (inX, inY) first
		/// and the size (inW, inH) last, so swapping the pairs still compiles but passes the wrong
		/// values.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_Resize", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void Resize(System.IntPtr inRect, double inW, double inH);

		[DllImport("ABCpdfCE5.dll", EntryPoint="NRect_ResizeAndPosition", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void ResizeAndPosition(System.IntPtr inRect, double inX, double inY, double inW, double inH);

	}
}
