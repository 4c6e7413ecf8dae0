/*
 * Wraps a native transformation object in ABCpdfCE6.dll behind static calls keyed by an opaque
 * IntPtr handle. New creates the object and Delete releases it. Between them, Reset, Invert,
 * Translate, Rotate, Magnify and Skew change the object in place, and get_String/put_String read
 * or replace it as text. Operations build up on the same handle, so the order of calls decides the
 * resulting transform. The class holds no state; the caller owns each handle and must pass it to
 * Delete.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf6.Internal
{
	[SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
	internal sealed class NTransform
	{
		#region Method PInvoke ABCpdfXXX.dll
		/// <summary>
		/// Each extern uses Cdecl with exact spelling, so the export names must match the
		/// EntryPoint strings exactly.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTransform_New", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static IntPtr _New();
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTransform_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static IntPtr _Delete(IntPtr inTrans);
		/// <summary>
		/// The BStr attribute makes the marshaller copy the native string into a managed one and
		/// free the original.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTransform_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		extern private static String _get_String(IntPtr inTrans);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTransform_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static void _put_String(IntPtr inTrans, String val);
		/// <summary>
		/// Reset and Invert return nothing; their effect is visible only through later calls on the
		/// same handle.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTransform_Reset", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static void _Reset(IntPtr inTrans);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTransform_Invert", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static void _Invert(IntPtr inTrans);
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTransform_Translate", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static void _Translate(IntPtr inTrans, double inX, double inY);
		/// <summary>
		/// Rotate takes the angle in degrees plus an anchor point, so a rotation about any point
		/// needs no separate translate calls.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTransform_Rotate", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static void _Rotate(IntPtr inTrans, double inDegrees, double inAnchorX, double inAnchorY);
		/// <summary>
		/// Magnify scales X and Y separately about the given anchor.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTransform_Magnify", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static void _Magnify(IntPtr inTrans, double inScaleX, double inScaleY, double inAnchorX, double inAnchorY);
		/// <summary>
		/// Skew follows the same anchor pattern as Magnify, with separate X and Y amounts.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NTransform_Skew", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		extern private static void _Skew(IntPtr inTrans, double inSkewX, double inSkewY, double inAnchorX, double inAnchorY);
		#endregion
		#region Method PInvoke Merged ABCpdfXXX.dll
		/// <summary>
		/// The returned handle must eventually go to Delete.
		/// </summary>
		public static IntPtr New()
		{
			return _New();
		}

		public static IntPtr Delete(IntPtr inTrans)
		{
			return _Delete(inTrans);
		}

		/// <summary>
		/// Together with put_String, this lets a transform be saved as text and restored on another
		/// handle.
		/// </summary>
		public static String get_String(IntPtr inTrans)
		{
			return _get_String(inTrans);
		}

		public static void put_String(IntPtr inTrans, String val)
		{
			_put_String(inTrans, val);
		}

		public static void Reset(IntPtr inTrans)
		{
			_Reset(inTrans);
		}

		public static void Invert(IntPtr inTrans)
		{
			_Invert(inTrans);
		}

		public static void Translate(IntPtr inTrans, double inX, double inY)
		{
			_Translate(inTrans, inX, inY);
		}

		/// <summary>
		/// The four arguments are passed through unchanged; no range check is made on the angle.
		/// </summary>
		public static void Rotate(IntPtr inTrans, double inDegrees, double inAnchorX, double inAnchorY)
		{
			_Rotate(inTrans, inDegrees, inAnchorX, inAnchorY);
		}

		public static void Magnify(IntPtr inTrans, double inScaleX, double inScaleY, double inAnchorX, double inAnchorY)
		{
			_Magnify(inTrans, inScaleX, inScaleY, inAnchorX, inAnchorY);
		}

		public static void Skew(IntPtr inTrans, double inSkewX, double inSkewY, double inAnchorX, double inAnchorY)
		{
			_Skew(inTrans, inSkewX, inSkewY, inAnchorX, inAnchorY);
		}
		#endregion
	}
}
