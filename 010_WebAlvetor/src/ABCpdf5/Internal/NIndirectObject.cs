/*
 * Declares functions on a native object handle. Every EntryPoint carries the NThing_ prefix, while
 * the managed method names drop it. A handle comes from NewFromString, and Clone returns another
 * IntPtr; Delete releases a handle. Values are reached either through fixed getters and setters or
 * through the generic Prop functions, which pick a value by an inType and inIndex pair and move it
 * as an Int32, a string or a raw data block.
 */
using System;
using System.Runtime.InteropServices;
namespace WebAlvetor.ABCpdf5.Internal
{
	internal sealed class NIndirectObject
	{
		/// <summary>
		/// The string goes across as UTF-16 valid only for the call, and the returned handle is a
		/// raw pointer with no lifetime tracking.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_NewFromString", ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr NewFromString(string inVal);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_Delete", ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr Delete(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_Clone", ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr Clone(IntPtr inTS);

		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_ID", ExactSpelling=true, SetLastError=true)]
		public static extern Int32 get_ID(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Gen", ExactSpelling=true, SetLastError=true)]
		public static extern Int32 get_Gen(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Version", ExactSpelling=true, SetLastError=true)]
		public static extern Int32 get_Version(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_Version", ExactSpelling=true, SetLastError=true)]
		public static extern void set_Version(IntPtr inTS, Int32 inVers);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Alive", ExactSpelling=true, SetLastError=true)]
		public static extern Int32 get_Alive(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Type", ExactSpelling=true, SetLastError=true)]
		public static extern Int32 get_Type(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Hash", ExactSpelling=true, SetLastError=true)]
		public static extern Int32 get_Hash(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_Atom", ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_Atom(IntPtr inTS);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_Atom", ExactSpelling=true, SetLastError=true)]
		public static extern void set_Atom(IntPtr inTS, IntPtr inAtom);
		/// <summary>
		/// inType and inIndex together select which value is read or written. The managed side
		/// passes both as plain Int32 without checking them.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_PropInt32", ExactSpelling=true, SetLastError=true)]
		public static extern Int32 get_PropInt32(IntPtr inTS, Int32 inType, Int32 inIndex);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_PropInt32", ExactSpelling=true, SetLastError=true)]
		public static extern void set_PropInt32(IntPtr inTS, Int32 inType, Int32 inIndex, Int32 inVal);
		/// <summary>
		/// The BSTR result is converted to a managed string and freed by the marshaler.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_PropString", ExactSpelling=true, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_PropString(IntPtr inTS, Int32 inType, Int32 inIndex);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_PropString", ExactSpelling=true, SetLastError=true)]
		public static extern void set_PropString(IntPtr inTS, Int32 inType, Int32 inIndex, string inVal);
		/// <summary>
		/// get_PropData returns only a native pointer and a length through its out parameters.
		/// Nothing is copied into managed memory, so the caller reads outLen units from outData
		/// itself, for example with Marshal.Copy into an array of that size.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_get_PropData", ExactSpelling=true, SetLastError=true)]
		public static extern void get_PropData(IntPtr inTS, Int32 inType, Int32 inIndex, out IntPtr outData, out Int32 outLen);
		/// <summary>
		/// The caller owns the buffer at inData, which must hold inLen units and stay pinned or
		/// unmanaged for the whole call.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_set_PropData", ExactSpelling=true, SetLastError=true)]
		public static extern void set_PropData(IntPtr inTS, Int32 inType, Int32 inIndex, IntPtr inData, Int32 inLen);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NThing_FreeData", ExactSpelling=true, SetLastError=true)]
		public static extern void FreeData(IntPtr inData);
	}
}
