/*
 * Exposes a native color object as flat static functions. A handle obtained from New is passed to
 * each getter and setter (for the color's string form, its channel values, alpha and color space)
 * and finally to Delete. Every public method forwards straight to a matching Cdecl entry point in
 * ABCpdfCE7.dll after asserting unmanaged-code permission, with no managed state, caching or
 * validation in between. The caller owns each handle's lifetime, because this static class stores
 * nothing and never releases a handle by itself.
 */
namespace WebAlvetor.ABCpdf7.Internal
{
	using System;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;

	// Colors are really simple, and saving out an instanced class would make little
	// sense. Here we strip out the extra C++ class specifics, just leaving the base
	// flat functions.
	internal static class NColor
	{
		/// <summary>
		/// The native constructor takes the pointer that New supplies from ManagedInvoke.Data and
		/// returns an opaque handle, which is the inCol value that every other import in this class
		/// expects.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_New", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern IntPtr _New(IntPtr inInvoke);
		/// <summary>
		/// ExactSpelling stops the marshaler from probing A or W suffixed names, so the export must
		/// match EntryPoint exactly. SetLastError lets a caller read Marshal.GetLastWin32Error
		/// right after any of these calls.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern IntPtr _Delete(IntPtr inCol);

		/// <summary>
		/// The native side returns a BSTR. The BStr return marshaling copies it into a managed
		/// string and frees the BSTR, so callers never handle native string memory.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_get_String", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		[return:MarshalAsAttribute(UnmanagedType.BStr)]
		static extern String _get_String(IntPtr inCol);
		/// <summary>
		/// With CharSet.Unicode the string parameter is marshaled as a null-terminated UTF-16
		/// pointer that is valid only for the duration of the call. The native code must copy it if
		/// it keeps the text.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_put_String", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_String(IntPtr inCol, String val);
		/// <summary>
		/// Channel values cross the boundary as plain 32-bit ints in both directions. No range is
		/// enforced on the managed side, so whatever limits apply are decided natively.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_get_Red", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Red(IntPtr inCol);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_put_Red", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Red(IntPtr inCol, int val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_get_Green", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Green(IntPtr inCol);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_put_Green", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Green(IntPtr inCol, int val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_get_Blue", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Blue(IntPtr inCol);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_put_Blue", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Blue(IntPtr inCol, int val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_get_Gray", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Gray(IntPtr inCol);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_put_Gray", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Gray(IntPtr inCol, int val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_get_Cyan", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Cyan(IntPtr inCol);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_put_Cyan", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Cyan(IntPtr inCol, int val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_get_Magenta", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Magenta(IntPtr inCol);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_put_Magenta", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Magenta(IntPtr inCol, int val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_get_Yellow", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Yellow(IntPtr inCol);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_put_Yellow", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Yellow(IntPtr inCol, int val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_get_Black", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Black(IntPtr inCol);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_put_Black", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Black(IntPtr inCol, int val);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_get_Alpha", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_Alpha(IntPtr inCol);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_put_Alpha", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_Alpha(IntPtr inCol, int val);
		/// <summary>
		/// Color space is exchanged as a raw int rather than an enum, so the meaning of each value
		/// is set by the native library alone.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_get_ColorSpace", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern int _get_ColorSpace(IntPtr inCol);
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_put_ColorSpace", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _put_ColorSpace(IntPtr inCol, int val);
		/// <summary>
		/// This is the only import taking two handles, and both must be live handles returned by
		/// New.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint="NColor_CopyColor", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		static extern void _CopyColor(IntPtr inCol, IntPtr inOtherCol);

		/// <summary>
		/// The Assert stops a code-access-security stack walk for UnmanagedCode at this frame.
		/// Callers further up the stack can then reach the native entry point without holding that
		/// permission themselves. Every public wrapper below carries the same attribute.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr New()
		{
			// Each call allocates a new native object. Calling New twice yields two independent
			// handles that must each be released separately.
			return NColor._New(ManagedInvoke.Data);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr Delete(IntPtr inCol)
		{
			// The IntPtr returned natively is passed back unchanged. This wrapper neither inspects
			// it nor clears the caller's copy of inCol.
			return NColor._Delete(inCol);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static String get_String(IntPtr inCol)
		{
			// The result is whatever text the native object reports, already converted to a
			// managed string by the return marshaling above.
			return NColor._get_String(inCol);
		}
		
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_String(IntPtr inCol, String val)
		{
			// A null managed string is marshaled as a null pointer. How that is treated is decided
			// inside the native put_String.
			NColor._put_String(inCol, val);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Red(IntPtr inCol)
		{
			// The native value is returned as-is, so any scaling or range belongs to the native
			// color representation.
			return NColor._get_Red(inCol);
		}
		
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Red(IntPtr inCol, int val)
		{
			// The value is written unchanged, with no clamping here. For example, passing 300 or
			// -1 reaches the native side exactly as given.
			NColor._put_Red(inCol, val);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Green(IntPtr inCol)
		{
			return NColor._get_Green(inCol);
		}
		
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Green(IntPtr inCol, int val)
		{
			NColor._put_Green(inCol, val);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Blue(IntPtr inCol)
		{
			return NColor._get_Blue(inCol);
		}
		
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Blue(IntPtr inCol, int val)
		{
			NColor._put_Blue(inCol, val);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Gray(IntPtr inCol)
		{
			// Gray is read through its own native getter, independently of the red, green and blue
			// calls; any relation between them is computed natively.
			return NColor._get_Gray(inCol);
		}
		
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Gray(IntPtr inCol, int val)
		{
			// As with the other setters, this is a single forward with no check of the current
			// color space.
			NColor._put_Gray(inCol, val);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Cyan(IntPtr inCol)
		{
			return NColor._get_Cyan(inCol);
		}
		
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Cyan(IntPtr inCol, int val)
		{
			NColor._put_Cyan(inCol, val);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Magenta(IntPtr inCol)
		{
			return NColor._get_Magenta(inCol);
		}
		
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Magenta(IntPtr inCol, int val)
		{
			NColor._put_Magenta(inCol, val);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Yellow(IntPtr inCol)
		{
			return NColor._get_Yellow(inCol);
		}
		
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Yellow(IntPtr inCol, int val)
		{
			NColor._put_Yellow(inCol, val);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Black(IntPtr inCol)
		{
			return NColor._get_Black(inCol);
		}
		
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Black(IntPtr inCol, int val)
		{
			NColor._put_Black(inCol, val);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Alpha(IntPtr inCol)
		{
			// Alpha has its own getter and setter pair, separate from the color channels, and
			// follows the same int convention.
			return NColor._get_Alpha(inCol);
		}
		
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Alpha(IntPtr inCol, int val)
		{
			NColor._put_Alpha(inCol, val);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_ColorSpace(IntPtr inCol)
		{
			// The returned int can be passed back to put_ColorSpace unchanged, since both
			// directions use the same raw integer.
			return NColor._get_ColorSpace(inCol);
		}
		
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_ColorSpace(IntPtr inCol, int val)
		{
			NColor._put_ColorSpace(inCol, val);
		}

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void CopyColor(IntPtr inCol, IntPtr inOtherCol)
		{
			// The two handles go to the native function in the order given here. This wrapper adds
			// no ownership transfer, so both handles still need their own Delete.
			NColor._CopyColor(inCol, inOtherCol);
		}

	}

}
