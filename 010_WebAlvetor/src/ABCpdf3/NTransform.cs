/*
 * Declares native entry points for an unmanaged transform object that is referenced by an IntPtr
 * from New and released with Delete. The string accessors read or replace the whole transform in
 * one call. Reset, Invert, Translate, Rotate, Magnify and Skew take the same pointer and return
 * nothing, so their effect shows only through later calls on it, such as get_String.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf3 { 
	internal class NTransform {
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTransform_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr New();
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTransform_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr Delete(IntPtr inTrans);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTransform_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_String(IntPtr inTrans);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTransform_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void put_String(IntPtr inTrans, string val);

		/// <summary>
		/// Reset and Invert take only the pointer and return nothing. A failure can therefore be
		/// seen only through the last-error value that SetLastError captures after the call.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTransform_Reset", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Reset(IntPtr inTrans);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTransform_Invert", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Invert(IntPtr inTrans);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTransform_Translate", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Translate(IntPtr inTrans, double inX, double inY);
		/// <summary>
		/// Rotate, Magnify and Skew each take an anchor X and Y after their own amounts. Keep that
		/// argument order, because every argument is a double and a swap still compiles.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTransform_Rotate", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Rotate(IntPtr inTrans, double inDegrees, double inAnchorX, double inAnchorY);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTransform_Magnify", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Magnify(IntPtr inTrans, double inScaleX, double inScaleY, double inAnchorX, double inAnchorY);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NTransform_Skew", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern void Skew(IntPtr inTrans, double inSkewX, double inSkewY, double inAnchorX, double inAnchorY);
	}
}
