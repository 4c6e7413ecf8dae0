/*
 * Binds the NThing_ family of exports in ABCpdfCE6.dll as static methods on an opaque object
 * handle. A handle is created by NewFromString or Clone, read or changed through the typed
 * property accessors and InvokeMethod, and released with Delete. The class stores no state, so
 * each call just forwards its arguments and the caller owns every handle. Properties are addressed
 * by an inType and inIndex pair passed through as plain integers, with separate accessors for
 * Int32, string and raw data values.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf6.Internal
{
/// <summary>
/// The assert lets callers without unmanaged code permission use these calls under code access
/// security.
/// </summary>
[SecurityPermission(SecurityAction.Assert, UnmanagedCode=true)]
internal sealed class NIndirectObject
{
	/// <summary>
	/// inVal is marshalled as a UTF-16 string because of CharSet.Unicode. The pointer the native
	/// code receives is valid only for the duration of the call.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_NewFromString", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern IntPtr _NewFromString(String inVal);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern IntPtr _Delete(IntPtr inTS);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_Clone", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern IntPtr _Clone(IntPtr inTS);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_get_ID", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _get_ID(IntPtr inTS);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_get_Gen", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _get_Gen(IntPtr inTS);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_get_Version", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _get_Version(IntPtr inTS);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_set_Version", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern void _set_Version(IntPtr inTS, Int32 inVers);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_get_Alive", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _get_Alive(IntPtr inTS);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_get_Type", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _get_Type(IntPtr inTS);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_get_Hash", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _get_Hash(IntPtr inTS);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_get_Atom", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern IntPtr _get_Atom(IntPtr inTS);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_set_Atom", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern void _set_Atom(IntPtr inTS, IntPtr inAtom);
	/// <summary>
	/// inType and inIndex select the property. No validation or mapping happens in managed code, so
	/// the native side alone handles an unknown pair.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_get_PropInt32", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _get_PropInt32(IntPtr inTS, Int32 inType, Int32 inIndex);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_set_PropInt32", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern void _set_PropInt32(IntPtr inTS, Int32 inType, Int32 inIndex, Int32 inVal);
	/// <summary>
	/// The returned BSTR is converted and freed by the marshaller, so the caller gets an ordinary
	/// String.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_get_PropString", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[return : MarshalAs(UnmanagedType.BStr)]
	static extern String _get_PropString(IntPtr inTS, Int32 inType, Int32 inIndex);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_set_PropString", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern void _set_PropString(IntPtr inTS, Int32 inType, Int32 inIndex, String inVal);
	/// <summary>
	/// The data comes back as a native pointer plus a byte count, not as a managed array. To use it
	/// as managed data, the caller must copy the bytes, for example with Marshal.Copy into a byte[]
	/// of outLen elements.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_get_PropData", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern void _get_PropData(IntPtr inTS, Int32 inType, Int32 inIndex, out IntPtr outData, out Int32 outLen);
	/// <summary>
	/// inData must stay valid for the whole call, and must be pinned if it points into a managed
	/// buffer; inLen gives its size in bytes.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_set_PropData", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern void _set_PropData(IntPtr inTS, Int32 inType, Int32 inIndex, IntPtr inData, Int32 inLen);
	/// <summary>
	/// inFlags and inParams travel with the type and index pair. The result is a BSTR converted to
	/// a String, so whatever the native method reports arrives as text.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_InvokeMethod", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[return : MarshalAs(UnmanagedType.BStr)]
	static extern String _InvokeMethod(IntPtr inTS, Int32 inType, Int32 inIndex, Int32 inFlags, String inParams);
	/// <summary>
	/// Hands a native data pointer back to the library. The class never calls this itself, so
	/// matching it to the buffers it applies to is left to the caller.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NThing_FreeData", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern void _FreeData(IntPtr inData);

	static public IntPtr NewFromString(String inVal)
	{
		return _NewFromString(inVal);
	}
	static public IntPtr Delete(IntPtr inTS)
	{
		return _Delete(inTS);
	}
	static public IntPtr Clone(IntPtr inTS)
	{
		return _Clone(inTS);
	}
	static public Int32 get_ID(IntPtr inTS)
	{
		return _get_ID(inTS);
	}
	static public Int32 get_Gen(IntPtr inTS)
	{
		return _get_Gen(inTS);
	}
	static public Int32 get_Version(IntPtr inTS)
	{
		return _get_Version(inTS);
	}
	static public void set_Version(IntPtr inTS, Int32 inVers)
	{
		_set_Version(inTS, inVers);
	}
	static public Int32 get_Alive(IntPtr inTS)
	{
		return _get_Alive(inTS);
	}
	static public Int32 get_Type(IntPtr inTS)
	{
		return _get_Type(inTS);
	}
	static public Int32 get_Hash(IntPtr inTS)
	{
		return _get_Hash(inTS);
	}
	static public IntPtr get_Atom(IntPtr inTS)
	{
		return _get_Atom(inTS);
	}
	/// <summary>
	/// The managed code keeps no reference to inAtom; the handle is only passed through to the
	/// native side.
	/// </summary>
	static public void set_Atom(IntPtr inTS, IntPtr inAtom)
	{
		_set_Atom(inTS, inAtom);
	}
	static public Int32 get_PropInt32(IntPtr inTS, Int32 inType, Int32 inIndex)
	{
		return _get_PropInt32(inTS, inType, inIndex);
	}
	static public void set_PropInt32(IntPtr inTS, Int32 inType, Int32 inIndex, Int32 inVal)
	{
		_set_PropInt32(inTS, inType, inIndex, inVal);
	}
	static public String get_PropString(IntPtr inTS, Int32 inType, Int32 inIndex)
	{
		return _get_PropString(inTS, inType, inIndex);
	}
	static public void set_PropString(IntPtr inTS, Int32 inType, Int32 inIndex, String inVal)
	{
		_set_PropString(inTS, inType, inIndex, inVal);
	}
	static public void get_PropData(IntPtr inTS, Int32 inType, Int32 inIndex, out IntPtr outData, out Int32 outLen)
	{
		_get_PropData(inTS, inType, inIndex, out outData, out outLen);
	}
	static public void set_PropData(IntPtr inTS, Int32 inType, Int32 inIndex, IntPtr inData, Int32 inLen)
	{
		_set_PropData(inTS, inType, inIndex, inData, inLen);
	}
	/// <summary>
	/// Returns the native result string unchanged; a null BSTR becomes null.
	/// </summary>
	static public String InvokeMethod(IntPtr inTS, Int32 inType, Int32 inIndex, Int32 inFlags, String inParams)
	{
		return _InvokeMethod(inTS, inType, inIndex, inFlags, inParams);
	}
	static public void FreeData(IntPtr inData)
	{
		_FreeData(inData);
	}
}
}
