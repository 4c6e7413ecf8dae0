/*
 * Wraps the NSoup_ exports of ABCpdfCE6.dll as static calls on an opaque collection handle, which
 * comes from New and is released with Delete. Items are read, stored and removed by integer
 * position, and item handles pass in and out as IntPtr. The managed side keeps no state and checks
 * no bounds.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf6.Internal
{
[SecurityPermission(SecurityAction.Assert, UnmanagedCode=true)]
internal sealed class NSoup
{
	[DllImport("ABCpdfCE6.dll", EntryPoint="NSoup_New", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern IntPtr _New();
	[DllImport("ABCpdfCE6.dll", EntryPoint="NSoup_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern IntPtr _Delete(IntPtr inTS);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NSoup_get_Count", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _get_Count(IntPtr inTS);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NSoup_get_Item", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern IntPtr _get_Item(IntPtr inTS, Int32 inItem);
	/// <summary>
	/// put_Item and Remove return an Int32 from the native call that is passed back unread, so the
	/// caller must check any status it carries.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NSoup_put_Item", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _put_Item(IntPtr inTS, Int32 inIndex, IntPtr inThing);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NSoup_Remove", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _Remove(IntPtr inTS, Int32 inItem);

	static public IntPtr New()
	{
		return _New();
	}
	static public IntPtr Delete(IntPtr inTS)
	{
		return _Delete(inTS);
	}
	static public Int32 get_Count(IntPtr inTS)
	{
		return _get_Count(inTS);
	}
	/// <summary>
	/// inItem is not compared with get_Count before the call.
	/// </summary>
	static public IntPtr get_Item(IntPtr inTS, Int32 inItem)
	{
		return _get_Item(inTS, inItem);
	}
	static public Int32 put_Item(IntPtr inTS, Int32 inIndex, IntPtr inThing)
	{
		return _put_Item(inTS, inIndex, inThing);
	}
	static public Int32 Remove(IntPtr inTS, Int32 inItem)
	{
		return _Remove(inTS, inItem);
	}
}
}
