/*
 * Exposes the native image functions of ABCpdfCE7.dll to managed code as one static class. Each
 * native entry point is declared as a private extern method and paired with a public static
 * wrapper that forwards its arguments and result unchanged. Every call takes an IntPtr handle as
 * its first argument, and the class keeps no managed state between calls, so callers manage that
 * handle's lifetime. The wrappers assert the unmanaged-code permission, which lets code that lacks
 * it reach the native functions through them. Setters hand back a string through an out parameter
 * rather than throwing.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf7.Internal
{
	internal static class NImage
	{
		#region NImage_New
		/// <summary>
		/// All declarations share these settings. Cdecl means the caller pops the arguments, and
		/// ExactSpelling stops the runtime from searching for A or W suffixed names. Unicode
		/// marshals string parameters as UTF-16, and SetLastError makes the runtime save the native
		/// last error so Marshal.GetLastWin32Error can read it after the call. Any change to them
		/// must still match the native export.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_New",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _New(IntPtr inInvoke);

		/// <summary>
		/// Assert halts the code access security stack walk at this frame, so callers further up
		/// need not hold UnmanagedCode permission themselves. The private extern can only be
		/// reached through this wrapper.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr New()
		{
			// ManagedInvoke.Data is the only argument, and the returned handle is given back as
			// is, with no check for IntPtr.Zero.
			return _New(ManagedInvoke.Data);
		}
		#endregion

		#region NImage_Delete
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_Delete",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _Delete(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr Delete(IntPtr inImg)
		{
			// The native return value is passed through unchanged, and the wrapper keeps no record
			// of inImg, so any bookkeeping about the handle after this call rests with the caller.
			return _Delete(inImg);
		}
		#endregion

		#region NImage_SetFile
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_SetFile",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern void _SetFile(IntPtr inImg, string inPath, [MarshalAs(UnmanagedType.BStr)] out string outErr);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetFile(IntPtr inImg, string inPath, out string outErr)
		{
			// outErr arrives as a BSTR that the marshaller copies into a managed string and frees,
			// so no manual free is needed. The wrapper neither reads it nor throws, so the caller
			// must examine it to detect a failure. inPath goes across as a UTF-16 string.
			_SetFile(inImg, inPath, out outErr);
		}
		#endregion

		#region NImage_SetData
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_SetData",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern void _SetData(IntPtr inImg, byte[] inData, int inLen, [MarshalAs(UnmanagedType.BStr)] out string outErr);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetData(IntPtr inImg, byte[] inData, int inLen, out string outErr)
		{
			// inData is a blittable byte array, so it is passed as a pointer to its first element
			// for the duration of the call. inLen travels separately and is not checked here
			// against inData.Length, so callers must keep it no larger than the array.
			_SetData(inImg, inData, inLen, out outErr);
		}
		#endregion

		#region NImage_SetMask
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_SetMask",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern void _SetMask(IntPtr inImg, IntPtr inMsk, bool inInvert, [MarshalAs(UnmanagedType.BStr)] out string outErr);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetMask(IntPtr inImg, IntPtr inMsk, bool inInvert, out string outErr)
		{
			// inMsk is a second native handle passed alongside inImg. inInvert is marshalled as a
			// 4-byte Win32 BOOL, the default for bool in P/Invoke. outErr is handled as in
			// SetFile.
			_SetMask(inImg, inMsk, inInvert, out outErr);
		}
		#endregion

		#region NImage_get_Type
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_Type",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern string _get_Type(IntPtr inPoint);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static string get_Type(IntPtr inPoint)
		{
			// The returned BSTR is converted to a managed string and freed by the marshaller. The
			// parameter is named inPoint but is passed exactly like the inImg handles elsewhere.
			return _get_Type(inPoint);
		}
		#endregion

		#region NImage_PutType
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_PutType",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern void _PutType(IntPtr inImg, int val);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void PutType(IntPtr inImg, int val)
		{
			// val is a plain int forwarded unchanged, and no range is checked on the managed side.
			_PutType(inImg, val);
		}
		#endregion

		#region NImage_PutEPSDefaults
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_PutEPSDefaults",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern void _PutEPSDefaults(IntPtr inImg, int inErrorHandling);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void PutEPSDefaults(IntPtr inImg, int inErrorHandling)
		{
			_PutEPSDefaults(inImg, inErrorHandling);
		}
		#endregion

		#region NImage_get_Log
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_Log",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern string _get_Log(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static string get_Log(IntPtr inImg)
		{
			// Uses the same BSTR return handling as get_Type, so each call yields a new managed
			// string.
			return _get_Log(inImg);
		}
		#endregion

		#region NImage_get_FrameCount
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_FrameCount",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern int _get_FrameCount(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_FrameCount(IntPtr inImg)
		{
			return _get_FrameCount(inImg);
		}
		#endregion

		#region NImage_get_FrameRate
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_FrameRate",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_FrameRate(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static double get_FrameRate(IntPtr inImg)
		{
			return _get_FrameRate(inImg);
		}
		#endregion

		#region NImage_get_Frame
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_Frame",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern int _get_Frame(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Frame(IntPtr inImg)
		{
			return _get_Frame(inImg);
		}
		#endregion

		#region NImage_put_Frame
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_put_Frame",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern void _put_Frame(IntPtr inImg, int val);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Frame(IntPtr inImg, int val)
		{
			// val is forwarded without any managed-side comparison against get_FrameCount, so
			// callers must bound it themselves.
			_put_Frame(inImg, val);
		}
		#endregion

		#region NImage_get_Width
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_Width",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern int _get_Width(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Width(IntPtr inImg)
		{
			return _get_Width(inImg);
		}
		#endregion

		#region NImage_get_Height
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_Height",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern int _get_Height(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static int get_Height(IntPtr inImg)
		{
			return _get_Height(inImg);
		}
		#endregion

		#region NImage_get_HasRealRes
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_HasRealRes",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_HasRealRes(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_HasRealRes(IntPtr inImg)
		{
			// The bool return is read as a 4-byte BOOL, so any nonzero native value becomes true.
			return _get_HasRealRes(inImg);
		}
		#endregion

		#region NImage_get_HRes
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_HRes",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_HRes(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static double get_HRes(IntPtr inImg)
		{
			// The double comes straight from the native call, and nothing here substitutes a value
			// when get_HasRealRes is false.
			return _get_HRes(inImg);
		}
		#endregion

		#region NImage_get_VRes
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_VRes",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern double _get_VRes(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static double get_VRes(IntPtr inImg)
		{
			return _get_VRes(inImg);
		}
		#endregion

		#region NImage_get_Selection
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_Selection",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _get_Selection(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_Selection(IntPtr inImg)
		{
			// get_Selection, get_BoundingBox and get_PDFImage return raw IntPtr values. This class
			// neither wraps nor releases them, so their lifetime is decided by whatever code uses
			// them.
			return _get_Selection(inImg);
		}
		#endregion

		#region NImage_get_BoundingBox
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_BoundingBox",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _get_BoundingBox(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_BoundingBox(IntPtr inImg)
		{
			return _get_BoundingBox(inImg);
		}
		#endregion

		#region NImage_get_Indirect
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_Indirect",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern bool _get_Indirect(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static bool get_Indirect(IntPtr inImg)
		{
			return _get_Indirect(inImg);
		}
		#endregion

		#region NImage_get_PDFImage
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_get_PDFImage",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _get_PDFImage(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_PDFImage(IntPtr inImg)
		{
			return _get_PDFImage(inImg);
		}
		#endregion

		#region NImage_Clear
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NImage_Clear",
			CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true,
			CallingConvention = CallingConvention.Cdecl)]
		private static extern void _Clear(IntPtr inImg);

		[SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void Clear(IntPtr inImg)
		{
			// Only forwards the handle. Values a caller has already read from the getters, such as
			// width or frame count, are not refreshed by this call.
			_Clear(inImg);
		}
		#endregion
	}
}
