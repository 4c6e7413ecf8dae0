/*
 * Declares the native entry points in ABCpdfCE5.dll for an encryption-settings object. A caller
 * gets an IntPtr handle from New, passes that same handle as inTS to each get_ and put_ function,
 * and finally hands it to Delete. The handle is opaque: all state lives on the native side, and
 * the managed side cannot check that a handle is still live. Every declaration uses Cdecl, Unicode
 * strings and SetLastError, so Marshal.GetLastWin32Error can be read right after any call.
 */
using System;
using System.Runtime.InteropServices;
namespace WebAlvetor.ABCpdf5.Internal
{
	/// <summary>
	/// A sealed class made only of static extern declarations, with no managed fields, so it
	/// carries no state between calls.
	/// </summary>
	internal sealed class NEncryption
	{
		/// <summary>
		/// New returns a raw pointer with no lifetime tracking, so the native object stays
		/// allocated until Delete is called with it.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_New", ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr New();
		/// <summary>
		/// After Delete, the handle must not reach any other function here, because an IntPtr
		/// carries no validity check.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_Delete", ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr Delete(IntPtr inTS);

		/// <summary>
		/// Type crosses as a plain 32-bit integer, and put_Type forwards whatever value it gets
		/// without a range check.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_get_Type", ExactSpelling=true, SetLastError=true)]
		public static extern Int32 get_Type(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_put_Type", ExactSpelling=true, SetLastError=true)]
		public static extern void put_Type(IntPtr inTS, Int32 val);
		/// <summary>
		/// The BStr return means the native side allocates a BSTR; the marshaler converts it to a
		/// managed string and frees it, so the caller has nothing to release.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_get_Password", ExactSpelling=true, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_Password(IntPtr inTS);
		/// <summary>
		/// With CharSet.Unicode the argument goes across as a null-terminated UTF-16 buffer that is
		/// valid only for the duration of the call.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_put_Password", ExactSpelling=true, SetLastError=true)]
		public static extern void put_Password(IntPtr inTS, string val);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_get_OwnerPassword", ExactSpelling=true, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_OwnerPassword(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_put_OwnerPassword", ExactSpelling=true, SetLastError=true)]
		public static extern void put_OwnerPassword(IntPtr inTS, string val);
		/// <summary>
		/// A Boolean with no MarshalAs is marshaled as a 4-byte Win32 BOOL. Any nonzero native
		/// value reads as true, and false goes out as 0.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_get_CanPrint", ExactSpelling=true, SetLastError=true)]
		public static extern Boolean get_CanPrint(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_put_CanPrint", ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanPrint(IntPtr inTS, Boolean val);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_get_CanChange", ExactSpelling=true, SetLastError=true)]
		public static extern Boolean get_CanChange(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_put_CanChange", ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanChange(IntPtr inTS, Boolean val);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_get_CanCopy", ExactSpelling=true, SetLastError=true)]
		public static extern Boolean get_CanCopy(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_put_CanCopy", ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanCopy(IntPtr inTS, Boolean val);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_get_CanEdit", ExactSpelling=true, SetLastError=true)]
		public static extern Boolean get_CanEdit(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_put_CanEdit", ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanEdit(IntPtr inTS, Boolean val);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_get_CanFillForms", ExactSpelling=true, SetLastError=true)]
		public static extern Boolean get_CanFillForms(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_put_CanFillForms", ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanFillForms(IntPtr inTS, Boolean val);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_get_CanExtract", ExactSpelling=true, SetLastError=true)]
		public static extern Boolean get_CanExtract(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_put_CanExtract", ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanExtract(IntPtr inTS, Boolean val);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_get_CanAssemble", ExactSpelling=true, SetLastError=true)]
		public static extern Boolean get_CanAssemble(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_put_CanAssemble", ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanAssemble(IntPtr inTS, Boolean val);
		/// <summary>
		/// Each permission flag is its own get/put pair, read and written independently, with no
		/// combined mask on the managed side.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_get_CanPrintHi", ExactSpelling=true, SetLastError=true)]
		public static extern Boolean get_CanPrintHi(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NEncryption_put_CanPrintHi", ExactSpelling=true, SetLastError=true)]
		public static extern void put_CanPrintHi(IntPtr inTS, Boolean val);
	}
}
