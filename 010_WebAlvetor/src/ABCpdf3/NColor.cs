/*
 * Declares the native functions of ABCpdfCE3.dll that create, read, change and release a color
 * object, all reached through an opaque IntPtr handle. New produces the handle, each get_/put_
 * pair reads or replaces one value of the object behind it, and Delete takes the same handle back.
 * No managed state is kept, so the caller holds the handle from New until Delete. Every import
 * uses Cdecl with a Unicode character set and exact entry-point names, so strings cross as UTF-16
 * and each export must carry exactly the name given.
 */
using System;
using System.Runtime.InteropServices;


namespace WebAlvetor.ABCpdf3
{
	/// <summary>
	/// No access modifier is given, so the class is internal and these raw imports are reachable
	/// only inside this assembly. It has no instance members and stores no handle of its own.
	/// </summary>
	class NColor
	{
		/// <summary>
		/// ExactSpelling stops the runtime from trying A- or W-suffixed variants of the entry
		/// point. If the export is missing, the first call throws EntryPointNotFoundException
		/// rather than failing at load time.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr New();

		/// <summary>
		/// The handle is a plain IntPtr, not a SafeHandle, so the garbage collector never calls
		/// this on its own. After the call, managed code still holds the same non-zero value, and
		/// the marshaler cannot detect a later reuse of it.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Delete(IntPtr inCol);
		/// <summary>
		/// BStr return marshaling copies the native BSTR into a managed string and frees it with
		/// SysFreeString. The native side must therefore allocate a BSTR, and the caller has
		/// nothing to release.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_get_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
        public static extern string get_String(IntPtr inCol);
		/// <summary>
		/// [In] with CharSet.Unicode passes a pointer to a UTF-16 view of val that is only valid
		/// for the duration of the call. A null string arrives as a null pointer.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_put_String", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_String(IntPtr inCol, [In] string val);

		/// <summary>
		/// SetLastError makes the runtime store the native last-error value after the call. It can
		/// be read through Marshal.GetLastWin32Error before another interop call overwrites it.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_get_Red", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_Red(IntPtr inCol);
		/// <summary>
		/// Each component crosses as a 32-bit int by value, and no range is checked on the managed
		/// side. Any limit on Red and the other channels rests with the native code.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_put_Red", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Red(IntPtr inCol, [In] int val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_get_Green", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_Green(IntPtr inCol);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_put_Green", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Green(IntPtr inCol, [In] int val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_get_Blue", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_Blue(IntPtr inCol);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_put_Blue", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Blue(IntPtr inCol, [In] int val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_get_Gray", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_Gray(IntPtr inCol);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_put_Gray", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Gray(IntPtr inCol, [In] int val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_get_Cyan", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_Cyan(IntPtr inCol);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_put_Cyan", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Cyan(IntPtr inCol, [In] int val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_get_Magenta", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_Magenta(IntPtr inCol);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_put_Magenta", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Magenta(IntPtr inCol, [In] int val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_get_Yellow", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_Yellow(IntPtr inCol);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_put_Yellow", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Yellow(IntPtr inCol, [In] int val);

		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_get_Black", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_Black(IntPtr inCol);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_put_Black", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Black(IntPtr inCol, [In] int val);

		/// <summary>
		/// The color space is a bare int with no enum here, so callers pass raw numbers that only
		/// the native side interprets.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_get_ColorSpace", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_ColorSpace(IntPtr inCol);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NColor_put_ColorSpace", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_ColorSpace(IntPtr inCol, [In] int val);

	}
}
