/*
 * Declares native calls for a transform object reached through a handle from New and released with
 * Delete. Between those two calls, callers can set or read the whole transform as text through the
 * String pair, or change it step by step with the operation calls below. Each operation takes its
 * doubles by value and returns nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf5.Internal {
	internal sealed class NTransform {

		[DllImport("ABCpdfCE5.dll", EntryPoint="NTransform_New", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern System.IntPtr New();

		[DllImport("ABCpdfCE5.dll", EntryPoint="NTransform_Delete", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern System.IntPtr Delete(System.IntPtr inTrans);
		// Property String
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTransform_get_String", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_String(System.IntPtr inTrans);
		/// <summary>
		/// put_String passes val as UTF-16 for the duration of the call only. get_String's BSTR is
		/// freed by the marshaller after conversion.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTransform_put_String", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_String(System.IntPtr inTrans, string val);

		[DllImport("ABCpdfCE5.dll", EntryPoint="NTransform_Reset", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void Reset(System.IntPtr inTrans);

		[DllImport("ABCpdfCE5.dll", EntryPoint="NTransform_Invert", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void Invert(System.IntPtr inTrans);

		[DllImport("ABCpdfCE5.dll", EntryPoint="NTransform_Translate", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void Translate(System.IntPtr inTrans, double inX, double inY);

		/// <summary>
		/// Rotate, Magnify and Skew all end with inAnchorX, inAnchorY, so the anchor pair is always
		/// the last two arguments.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTransform_Rotate", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void Rotate(System.IntPtr inTrans, double inDegrees, double inAnchorX, double inAnchorY);

		/// <summary>
		/// Magnify takes separate X and Y scales, so a uniform scale needs the same value in both.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="NTransform_Magnify", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void Magnify(System.IntPtr inTrans, double inScaleX, double inScaleY, double inAnchorX, double inAnchorY);

		[DllImport("ABCpdfCE5.dll", EntryPoint="NTransform_Skew", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void Skew(System.IntPtr inTrans, double inSkewX, double inSkewY, double inAnchorX, double inAnchorY);

	}
}
