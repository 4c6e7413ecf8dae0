/*
 * Exposes a native rectangle object held in ABCpdfCE7.dll to managed code through static
 * pass-through methods. New returns an opaque IntPtr from native code, and callers pass that
 * handle as the first argument to every getter, setter and geometry call, then hand it to Delete.
 * Each public method asserts unmanaged-code permission and forwards its arguments unchanged to a
 * private extern of the same shape, so no validation, caching or conversion happens on the managed
 * side. The class keeps no state of its own, and the handle's lifetime rests with the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.IO.Packaging;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Windows.Xps.Serialization;

namespace WebAlvetor.ABCpdf7.Internal {
	/// <summary>
	/// Static and internal, so the wrappers can be reached only from inside this assembly. This
	/// matters because each one asserts unmanaged-code permission on behalf of whatever called it.
	/// </summary>
	internal static class NRect {

		/// <summary>
		/// All externs share the same import settings. Cdecl makes the caller pop the arguments,
		/// ExactSpelling stops the runtime trying A or W suffixed entry names, CharSet.Unicode
		/// sends strings as UTF-16, and SetLastError lets Marshal.GetLastWin32Error read the native
		/// error afterwards.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_New", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern IntPtr _New(IntPtr inInvoke);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_Delete", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern IntPtr _Delete(IntPtr inRect);
		/// <summary>
		/// BStr marshalling copies the returned BSTR into a managed string and frees the BSTR, so
		/// callers receive an ordinary string with nothing native left to release.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_get_String", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] [return: MarshalAs(UnmanagedType.BStr)] static extern string _get_String(IntPtr inRect);
		/// <summary>
		/// The string goes across as a UTF-16 pointer that is valid only for the duration of the
		/// call, and a null string goes across as a null pointer.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_put_String", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _put_String(IntPtr inRect, string inVal);
		/// <summary>
		/// Coordinates and sizes cross the boundary as 8-byte doubles with no conversion, so a
		/// value such as 72.5 arrives exactly as sent.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_get_Top", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern double _get_Top(IntPtr inRect);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_put_Top", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _put_Top(IntPtr inRect, double inVal);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_get_Left", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern double _get_Left(IntPtr inRect);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_put_Left", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _put_Left(IntPtr inRect, double inVal);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_get_Bottom", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern double _get_Bottom(IntPtr inRect);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_put_Bottom", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _put_Bottom(IntPtr inRect, double inVal);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_get_Right", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern double _get_Right(IntPtr inRect);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_put_Right", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _put_Right(IntPtr inRect, double inVal);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_get_Width", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern double _get_Width(IntPtr inRect);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_put_Width", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _put_Width(IntPtr inRect, double inVal);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_get_Height", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern double _get_Height(IntPtr inRect);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_put_Height", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _put_Height(IntPtr inRect, double inVal);
		/// <summary>
		/// Takes both coordinate pairs in one call, so all four values reach the native object
		/// together rather than through four separate property writes.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_SetSides", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _SetSides(IntPtr inRect, double inX1, double inY1, double inX2, double inY2);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_Move", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _Move(IntPtr inRect, double inX, double inY);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_Magnify", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _Magnify(IntPtr inRect, double inX, double inY);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_Position", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _Position(IntPtr inRect, double inX, double inY);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_Inset", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _Inset(IntPtr inRect, double inX, double inY);
		/// <summary>
		/// Pin travels as a plain 32-bit int in both directions, with no enum or range check on
		/// this side.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_get_Pin", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern int _get_Pin(IntPtr inRect);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_put_Pin", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _put_Pin(IntPtr inRect, int inVal);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_Resize", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _Resize(IntPtr inRect, double inW, double inH);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_ResizeAndPosition", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _ResizeAndPosition(IntPtr inRect, double inX, double inY, double inW, double inH);
		/// <summary>
		/// The second rectangle is passed as a raw handle just like the first. Nothing stops the
		/// same handle being passed twice or a zero handle being passed for either argument.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NRect_Intersect", ExactSpelling=true, SetLastError=true, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode)] static extern void _Intersect(IntPtr inRect, IntPtr inOtherRect);

		/// <summary>
		/// The Assert halts the code access security stack walk at this frame, so callers further
		/// up need no unmanaged-code permission of their own. The attribute applies per method,
		/// which is why every wrapper repeats it. New passes ManagedInvoke.Data rather than any
		/// caller value and returns the native pointer unchecked, so a zero result surfaces only
		/// when the handle is first used.
		/// </summary>
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static IntPtr New() { return _New(ManagedInvoke.Data); }
		/// <summary>
		/// Returns the native IntPtr result untouched. Nothing here clears or records the handle,
		/// so guarding against a second Delete, or against later use of a copy, is the caller's
		/// job.
		/// </summary>
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static IntPtr Delete(IntPtr inRect) { return _Delete(inRect); }
		/// <summary>
		/// Each call makes a fresh native round trip. A caller that reads the string repeatedly
		/// pays for a new marshalled copy every time.
		/// </summary>
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static string get_String(IntPtr inRect) { return _get_String(inRect); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void put_String(IntPtr inRect, string inVal) { _put_String(inRect, inVal); }
		/// <summary>
		/// Top, Left, Bottom, Right, Width and Height each have a getter and setter on the same
		/// handle. None of them is cached here, so every read reflects the native object's state at
		/// that moment, including changes made by other calls such as Move or Inset.
		/// </summary>
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static double get_Top(IntPtr inRect) { return _get_Top(inRect); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void put_Top(IntPtr inRect, double inVal) { _put_Top(inRect, inVal); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static double get_Left(IntPtr inRect) { return _get_Left(inRect); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void put_Left(IntPtr inRect, double inVal) { _put_Left(inRect, inVal); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static double get_Bottom(IntPtr inRect) { return _get_Bottom(inRect); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void put_Bottom(IntPtr inRect, double inVal) { _put_Bottom(inRect, inVal); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static double get_Right(IntPtr inRect) { return _get_Right(inRect); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void put_Right(IntPtr inRect, double inVal) { _put_Right(inRect, inVal); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static double get_Width(IntPtr inRect) { return _get_Width(inRect); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void put_Width(IntPtr inRect, double inVal) { _put_Width(inRect, inVal); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static double get_Height(IntPtr inRect) { return _get_Height(inRect); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void put_Height(IntPtr inRect, double inVal) { _put_Height(inRect, inVal); }
		/// <summary>
		/// Forwards X1, Y1, X2, Y2 in that order. All four are plain doubles, so a caller who swaps
		/// the pairs gets no type error, only different values at native level.
		/// </summary>
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void SetSides(IntPtr inRect, double inX1, double inY1, double inX2, double inY2) { _SetSides(inRect, inX1, inY1, inX2, inY2); }
		/// <summary>
		/// Move, Magnify, Position and Inset all take an x and y pair and pass it straight through.
		/// No sign or zero checks are applied, so negative or zero arguments reach native code as
		/// given.
		/// </summary>
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void Move(IntPtr inRect, double inX, double inY) { _Move(inRect, inX, inY); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void Magnify(IntPtr inRect, double inX, double inY) { _Magnify(inRect, inX, inY); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void Position(IntPtr inRect, double inX, double inY) { _Position(inRect, inX, inY); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void Inset(IntPtr inRect, double inX, double inY) { _Inset(inRect, inX, inY); }
		/// <summary>
		/// Pin is read and written as a raw int, so any value a caller supplies, in or out of
		/// whatever range the native side accepts, is forwarded unchanged.
		/// </summary>
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static int get_Pin(IntPtr inRect) { return _get_Pin(inRect); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void put_Pin(IntPtr inRect, int inVal) { _put_Pin(inRect, inVal); }
		/// <summary>
		/// Resize takes width then height. ResizeAndPosition, below, puts the position pair before
		/// the size pair, so a call with (10, 20, 300, 400) means x 10, y 20, width 300, height
		/// 400.
		/// </summary>
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void Resize(IntPtr inRect, double inW, double inH) { _Resize(inRect, inW, inH); }
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void ResizeAndPosition(IntPtr inRect, double inX, double inY, double inW, double inH) { _ResizeAndPosition(inRect, inX, inY, inW, inH); }
		/// <summary>
		/// The first handle is the one the call is made on, and the second is passed alongside it.
		/// Both must come from New and must not yet have gone to Delete, since neither is checked
		/// here.
		/// </summary>
		[SecurityPermission ( SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode )]
		public static void Intersect(IntPtr inRect, IntPtr inOtherRect) { _Intersect(inRect, inOtherRect); }
	}
}
