/*
 * Declares static P/Invoke bindings into the native ABCpdfCE5.dll for creating, reading, writing
 * and deleting native objects reached through IntPtr handles. NewFromType and NewFromString return
 * a handle. The typed accessors take a handle as inTS, and Delete takes one back. Each get_/set_
 * pair reads or writes one value of a single kind: Int32, Double, String or IntPtr. The value is
 * chosen either by an integer type plus an integer index, or by an integer type plus a string
 * name. The class holds no state of its own, so all data lives on the native side.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace WebAlvetor.ABCpdf5.Internal
{
	/// <summary>
	/// Every member is a static extern, so the class only groups the imports and is never needed as
	/// an instance.
	/// </summary>
	internal sealed class NAtoms
	{

		/// <summary>
		/// Every import uses Cdecl, so the caller cleans the stack. ExactSpelling stops the runtime
		/// from searching for A- or W-suffixed entry names. SetLastError lets callers read the
		/// native error code with Marshal.GetLastWin32Error, provided they do so right after the
		/// call and before another interop call overwrites it.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_NewFromType")] public static extern IntPtr NewFromType(int inType);


		/// <summary>
		/// With CharSet.Unicode the string is passed as a pointer to UTF-16 text that is valid only
		/// for the duration of the call; a null string arrives as a null pointer.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_NewFromString")] public static extern IntPtr NewFromString(string inVal);


		/// <summary>
		/// The declaration gives no meaning to the IntPtr that Delete returns; handles are not
		/// tracked by the garbage collector, so nothing in this class releases them automatically.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_Delete")] public static extern IntPtr Delete(IntPtr inTS);


		/// <summary>
		/// The Prop accessors select a value by two integers, inType and inIndex; the Named
		/// accessors further down keep inType but replace inIndex with a string key.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_get_PropInt32")] public static extern int get_PropInt32(IntPtr inTS, int inType, int inIndex);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_set_PropInt32")] public static extern void set_PropInt32(IntPtr inTS, int inType, int inIndex, int inVal);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_get_PropDouble")] public static extern double get_PropDouble(IntPtr inTS, int inType, int inIndex);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_set_PropDouble")] public static extern void set_PropDouble(IntPtr inTS, int inType, int inIndex, double inVal);


		/// <summary>
		/// BStr return marshaling turns the returned BSTR into a managed string and then frees the
		/// native BSTR with SysFreeString, so the native side must allocate it as a BSTR; a null
		/// BSTR comes back as null.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_get_PropString")] [return: MarshalAs(UnmanagedType.BStr)] public static extern string get_PropString(IntPtr inTS, int inType, int inIndex);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_set_PropString")] public static extern void set_PropString(IntPtr inTS, int inType, int inIndex, string inVal);


		/// <summary>
		/// IntPtr values cross unchanged as pointer-sized numbers; the marshaler neither copies nor
		/// frees whatever they point at.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_get_PropIntPtr")] public static extern IntPtr get_PropIntPtr(IntPtr inTS, int inType, int inIndex);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_set_PropIntPtr")] public static extern void set_PropIntPtr(IntPtr inTS, int inType, int inIndex, IntPtr inVal);


		/// <summary>
		/// The string key is marshaled like the argument of NewFromString, as UTF-16 text that is
		/// valid only during the call.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_get_NamedIntPtr")] public static extern IntPtr get_NamedIntPtr(IntPtr inTS, int inType, string inIndex);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_set_NamedIntPtr")] public static extern void set_NamedIntPtr(IntPtr inTS, int inType, string inIndex, IntPtr inVal);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_get_NamedInt32")] public static extern int get_NamedInt32(IntPtr inTS, int inType, string inIndex);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_set_NamedInt32")] public static extern void set_NamedInt32(IntPtr inTS, int inType, string inIndex, int inVal);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_get_NamedDouble")] public static extern double get_NamedDouble(IntPtr inTS, int inType, string inIndex);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_set_NamedDouble")] public static extern void set_NamedDouble(IntPtr inTS, int inType, string inIndex, double inVal);


		/// <summary>
		/// The result is converted and freed the same way as in get_PropString.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_get_NamedString")] [return: MarshalAs(UnmanagedType.BStr)] public static extern string get_NamedString(IntPtr inTS, int inType, string inIndex);


		[DllImport("ABCpdfCE5.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl, EntryPoint="NAtom_set_NamedString")] public static extern void set_NamedString(IntPtr inTS, int inType, string inIndex, string inVal);

	}
}
