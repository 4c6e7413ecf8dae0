/*
 * Declares the managed entry points into a native DLL for creating, reading, writing and deleting
 * atom objects held in unmanaged memory. NewFromType or NewFromString returns an IntPtr handle.
 * That handle is passed as the first argument, inTS, to every accessor and finally to Delete. The
 * garbage collector does not track such a pointer, so nothing here releases a handle unless it is
 * passed to Delete. The accessors form two families, and each covers Int32, Double, string and
 * IntPtr values: Prop members pick a slot by an integer type and index, and Named members pick one
 * by an integer type and a string key.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf4
{
	/// <summary>
	/// Every declaration uses the same marshaling. Cdecl means the caller clears the stack, so each
	/// parameter list must match the native signature exactly. The Unicode character set sends
	/// string arguments as UTF-16. ExactSpelling makes the runtime look up the EntryPoint name as
	/// written, without trying A or W suffixes. SetLastError lets Marshal.GetLastWin32Error read
	/// the native error code right after a call. The string getters return a BSTR, which the
	/// marshaler copies into a managed string and then frees, so callers never release those
	/// results themselves.
	/// </summary>
	internal sealed class NAtoms
	{
		// NAtom_NewFromType
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_NewFromType", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern IntPtr NewFromType(int inType);

		// NAtom_NewFromString
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_NewFromString", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern IntPtr NewFromString(string inVal);

		// NAtom_Delete
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_Delete", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern IntPtr Delete(IntPtr inTS);

		// NAtom_get_PropInt32
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_get_PropInt32", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern int get_PropInt32(IntPtr inTS, int inType, int inIndex);

		// NAtom_set_PropInt32
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_set_PropInt32", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void set_PropInt32(IntPtr inTS, int inType, int inIndex, int inVal);

		// NAtom_get_PropDouble
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_get_PropDouble", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern double get_PropDouble(IntPtr inTS, int inType, int inIndex);

		// NAtom_set_PropDouble
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_set_PropDouble", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void set_PropDouble(IntPtr inTS, int inType, int inIndex, double inVal);

		// NAtom_get_PropString
		[return : MarshalAs(UnmanagedType.BStr)]
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_get_PropString", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern string get_PropString(IntPtr inTS, int inType, int inIndex);

		// NAtom_set_PropString
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_set_PropString", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void set_PropString(IntPtr inTS, int inType, int inIndex, string inVal);

		// NAtom_get_PropIntPtr
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_get_PropIntPtr", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern IntPtr get_PropIntPtr(IntPtr inTS, int inType, int inIndex);

		// NAtom_set_PropIntPtr
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_set_PropIntPtr", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void set_PropIntPtr(IntPtr inTS, int inType, int inIndex, IntPtr inVal);

		// NAtom_get_NamedIntPtr
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_get_NamedIntPtr", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern IntPtr get_NamedIntPtr(IntPtr inTS, int inType, string inIndex);

		// NAtom_set_NamedIntPtr
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_set_NamedIntPtr", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void set_NamedIntPtr(IntPtr inTS, int inType, string inIndex, IntPtr inVal);

		// NAtom_get_NamedInt32
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_get_NamedInt32", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern int get_NamedInt32(IntPtr inTS, int inType, string inIndex);

		// NAtom_set_NamedInt32
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_set_NamedInt32", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void set_NamedInt32(IntPtr inTS, int inType, string inIndex, int inVal);

		// NAtom_get_NamedDouble
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_get_NamedDouble", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern double get_NamedDouble(IntPtr inTS, int inType, string inIndex);

		// NAtom_set_NamedDouble
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_set_NamedDouble", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void set_NamedDouble(IntPtr inTS, int inType, string inIndex, double inVal);

		// NAtom_get_NamedString
		[return : MarshalAs(UnmanagedType.BStr)]
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_get_NamedString", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern string get_NamedString(IntPtr inTS, int inType, string inIndex);

		// NAtom_set_NamedString
		[DllImport("ABCpdfCE4.dll", EntryPoint="NAtom_set_NamedString", CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
		public static extern void set_NamedString(IntPtr inTS, int inType, string inIndex, string inVal);
	}
}
