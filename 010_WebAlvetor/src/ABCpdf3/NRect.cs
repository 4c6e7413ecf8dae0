/*
 * Wraps a native rectangle object in ABCpdfCE3.dll behind static P/Invoke calls keyed by an IntPtr
 * handle from New. Its four edges, its width and height, a whole-rectangle string and an int named
 * Pin are each read and written through get_ and put_ pairs. Move, Magnify, Position and Inset
 * each send an X and a Y double in one call. The managed code keeps no copy of any value, so each
 * read returns whatever the native object holds at that moment. Delete takes the handle last.
 */
using System;
namespace WebAlvetor.ABCpdf3 {
	/// <summary>
	/// Callers pass the same handle to every member, but a handle from NPoint or NImage is equally
	/// an IntPtr, so the compiler cannot catch one passed here by mistake.
	/// </summary>
	internal class NRect
	{
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_New", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr New();

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_Delete", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr Delete(IntPtr inRect);

		/// <summary>
		/// get_String returns a BSTR that the marshaller copies into a managed string and frees.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_get_String", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)][return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public static extern string get_String(IntPtr inRect);

		/// <summary>
		/// inVal is marshalled as a UTF-16 pointer valid for the call, and a null string goes as a
		/// null pointer.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_put_String", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void      put_String(IntPtr inRect, string inVal);

		/// <summary>
		/// Edges are doubles passed by value with no conversion.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_get_Top", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern double get_Top(IntPtr inRect);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_put_Top", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Top(IntPtr inRect, double inVal);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_get_Left", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern double get_Left(IntPtr inRect);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_put_Left", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Left(IntPtr inRect, double inVal);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_get_Bottom", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern double get_Bottom(IntPtr inRect);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_put_Bottom", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Bottom(IntPtr inRect, double inVal);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_get_Right", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern double get_Right(IntPtr inRect);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_put_Right", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Right(IntPtr inRect, double inVal);

		/// <summary>
		/// Width and Height have entry points separate from the edge setters, and no managed code
		/// here keeps the six values consistent with one another.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_get_Width", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern double get_Width(IntPtr inRect);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_put_Width", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Width(IntPtr inRect, double inVal);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_get_Height", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern double get_Height(IntPtr inRect);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_put_Height", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Height(IntPtr inRect, double inVal);

		/// <summary>
		/// Move, Magnify, Position and Inset share one shape: the handle plus two doubles by value,
		/// with no return value. SetLastError still captures the thread's last error after each
		/// call.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_Move", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void Move(IntPtr inRect, double inX, double inY);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_Magnify", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void Magnify(IntPtr inRect, double inX, double inY);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_Position", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void Position(IntPtr inRect, double inX, double inY);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_Inset", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void Inset(IntPtr inRect, double inX, double inY);

		/// <summary>
		/// Pin is a raw int with no enum or range check here, so any value given to put_Pin reaches
		/// the native code as is.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_get_Pin", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern int get_Pin(IntPtr inRect);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NRect_put_Pin", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Pin(IntPtr inRect, int inVal);

	}
}
