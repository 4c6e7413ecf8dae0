/*
 * Declares static P/Invoke entry points into ABCpdfCE3.dll for a native encryption object that is
 * reached only through an IntPtr handle. New returns the handle, and each accessor takes it as its
 * first argument to read or write one value on the native side. Delete takes it back, so a caller
 * creates first, reads and writes in between, and calls Delete last. The class holds no handle or
 * state of its own and has no managed logic, only extern declarations. Every entry uses Cdecl,
 * Unicode strings and exact export names, and each records the Win32 last error.
 */
using System;
namespace WebAlvetor.ABCpdf3 {
	/// <summary>
	/// Has only static members, so callers reach each one through the type name; being internal,
	/// only code in this assembly can call these externs.
	/// </summary>
	internal class NEncryption
	{
		/// <summary>
		/// Cdecl makes the caller pop the arguments after each call, and this has to match how the
		/// export was built or the stack is left unbalanced. ExactSpelling stops the runtime from
		/// trying A- or W-suffixed names. SetLastError lets callers read the native error through
		/// Marshal.GetLastWin32Error right after the call, before another such call overwrites it.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_New", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr New();

		/// <summary>
		/// Pass the handle New produced; the IntPtr result comes back as a raw value with no
		/// conversion applied.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_Delete", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr Delete(IntPtr inTS);

		/// <summary>
		/// Type is exchanged as a plain 32-bit int with no enum or range check on this side, so any
		/// int given to put_Type reaches the native code unchanged.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_get_Type", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern int get_Type(IntPtr inTS);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_put_Type", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void      put_Type(IntPtr inTS, int val);

		/// <summary>
		/// The BStr return attribute makes the marshaller copy the native BSTR into a managed
		/// string and then free it with SysFreeString. The caller therefore gets a managed copy and
		/// owns nothing native.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_get_Password", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)][return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public static extern string get_Password(IntPtr inTS);

		/// <summary>
		/// With CharSet.Unicode the string goes in as a null-terminated UTF-16 pointer that is
		/// valid only for the duration of the call, and a null string arrives as a null pointer.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_put_Password", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void      put_Password(IntPtr inTS, string val);

		/// <summary>
		/// Uses the same BSTR return handling as get_Password, but through its own export, so the
		/// two passwords are read and written through distinct entry points.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_get_OwnerPassword", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)][return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public static extern string get_OwnerPassword(IntPtr inTS);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_put_OwnerPassword", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void      put_OwnerPassword(IntPtr inTS, string val);

		/// <summary>
		/// A bool with no MarshalAs is treated as a 4-byte Win32 BOOL, so any nonzero native result
		/// reads as true; the same holds for every Can getter below.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_get_CanPrint", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern bool get_CanPrint(IntPtr inTS);

		/// <summary>
		/// On the way in, true is sent as 1 and false as 0 in a 4-byte BOOL; every Can setter below
		/// marshals its flag the same way.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_put_CanPrint", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanPrint(IntPtr inTS, bool val);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_get_CanChange", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern bool get_CanChange(IntPtr inTS);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_put_CanChange", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanChange(IntPtr inTS, bool val);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_get_CanCopy", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern bool get_CanCopy(IntPtr inTS);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_put_CanCopy", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanCopy(IntPtr inTS, bool val);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_get_CanEdit", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern bool get_CanEdit(IntPtr inTS);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_put_CanEdit", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanEdit(IntPtr inTS, bool val);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_get_CanFillForms", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern bool get_CanFillForms(IntPtr inTS);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_put_CanFillForms", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanFillForms(IntPtr inTS, bool val);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_get_CanExtract", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern bool get_CanExtract(IntPtr inTS);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_put_CanExtract", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanExtract(IntPtr inTS, bool val);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_get_CanAssemble", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern bool get_CanAssemble(IntPtr inTS);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_put_CanAssemble", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanAssemble(IntPtr inTS, bool val);

		/// <summary>
		/// CanPrintHi has entry points separate from CanPrint, and nothing on this side ties the
		/// two flags together, so writing one here does not write the other.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_get_CanPrintHi", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern bool get_CanPrintHi(IntPtr inTS);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NEncryption_put_CanPrintHi", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanPrintHi(IntPtr inTS, bool val);


	}
}
