/*
 * Exposes the native image functions of ABCpdfCE6.dll as static methods on an opaque image handle.
 * Each public method forwards its arguments unchanged to a private extern and returns its result,
 * with no checks of its own. A handle comes from New, goes to the loaders, setters and getters,
 * and ends at Delete. The class stores no handle, so the caller owns its lifetime.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf6.Internal
{
/// <summary>
/// Under code access security, asserting UnmanagedCode stops the stack walk here, so callers
/// without that permission can still reach the extern calls.
/// </summary>
[SecurityPermission(SecurityAction.Assert, UnmanagedCode=true)]
internal sealed class NImage
{
	/// <summary>
	/// Each import uses the exact export name, UTF-16 strings, and the Cdecl convention, in which
	/// the caller cleans the stack. SetLastError makes Marshal.GetLastWin32Error valid right after
	/// a call.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_New", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern IntPtr _New();
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern IntPtr _Delete(IntPtr inImg);
	/// <summary>
	/// outErr arrives as a BSTR that the marshaller converts to a String and then frees, so no
	/// managed release is needed; a null BSTR becomes null. The loaders report through this string
	/// instead of throwing.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_SetFile", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern void _SetFile(IntPtr inImg, String inPath, 
		[MarshalAs(UnmanagedType.BStr)] out String outErr);
	/// <summary>
	/// The marshaller does not copy inData; the native side reads inLen bytes from the raw pointer.
	/// Any managed buffer behind it has to stay pinned for the whole call.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_SetData", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern void _SetData(IntPtr inImg, IntPtr inData, Int32 inLen, 
		[MarshalAs(UnmanagedType.BStr)] out String outErr);
	/// <summary>
	/// inInvert uses default bool marshalling, a 4-byte Win32 BOOL, so true crosses as 1 and false
	/// as 0.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_SetMask", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern void _SetMask(IntPtr inImg, IntPtr inMsk, bool inInvert,
		[MarshalAs(UnmanagedType.BStr)] out String outErr);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_get_Type", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	[return : MarshalAs(UnmanagedType.BStr)]
	static extern String _get_Type(IntPtr inPoint);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_get_FrameCount", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _get_FrameCount(IntPtr inImg);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_get_Frame", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _get_Frame(IntPtr inImg);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_put_Frame", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern void _put_Frame(IntPtr inImg, Int32 val);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_get_Width", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _get_Width(IntPtr inImg);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_get_Height", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern Int32 _get_Height(IntPtr inImg);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_get_HRes", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern double _get_HRes(IntPtr inImg);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_get_VRes", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern double _get_VRes(IntPtr inImg);
	/// <summary>
	/// Selection, BoundingBox and PDFImage come back as raw handles. Nothing in this class releases
	/// them or ties their lifetime to inImg.
	/// </summary>
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_get_Selection", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern IntPtr _get_Selection(IntPtr inImg);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_get_BoundingBox", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern IntPtr _get_BoundingBox(IntPtr inImg);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_get_Indirect", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern bool _get_Indirect(IntPtr inImg);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_get_PDFImage", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern IntPtr _get_PDFImage(IntPtr inImg);
	[DllImport("ABCpdfCE6.dll", EntryPoint="NImage_Clear", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
	static extern void _Clear(IntPtr inImg);

	/// <summary>
	/// Returns the handle that later calls take as their first argument; nothing is allocated on
	/// the managed side.
	/// </summary>
	static public IntPtr New()
	{
		return _New();
	}
	/// <summary>
	/// The pointer the native call returns is passed back as is, without interpretation.
	/// </summary>
	static public IntPtr Delete(IntPtr inImg)
	{
		return _Delete(inImg);
	}
	static public void SetFile(IntPtr inImg, String inPath, out String outErr)
	{
		_SetFile(inImg, inPath, out outErr);
	}
	static public void SetData(IntPtr inImg, IntPtr inData, Int32 inLen, out String outErr)
	{
		_SetData(inImg, inData, inLen, out outErr);
	}
	static public void SetMask(IntPtr inImg, IntPtr inMsk, bool inInvert, out String outErr)
	{
		_SetMask(inImg, inMsk, inInvert, out outErr);
	}
	static public String get_Type(IntPtr inPoint)
	{
		return _get_Type(inPoint);
	}
	static public Int32 get_FrameCount(IntPtr inImg)
	{
		return _get_FrameCount(inImg);
	}
	static public Int32 get_Frame(IntPtr inImg)
	{
		return _get_Frame(inImg);
	}
	/// <summary>
	/// val is passed straight through with no range check against get_FrameCount.
	/// </summary>
	static public void put_Frame(IntPtr inImg, Int32 val)
	{
		_put_Frame(inImg, val);
	}
	static public Int32 get_Width(IntPtr inImg)
	{
		return _get_Width(inImg);
	}
	static public Int32 get_Height(IntPtr inImg)
	{
		return _get_Height(inImg);
	}
	static public double get_HRes(IntPtr inImg)
	{
		return _get_HRes(inImg);
	}
	static public double get_VRes(IntPtr inImg)
	{
		return _get_VRes(inImg);
	}
	static public IntPtr get_Selection(IntPtr inImg)
	{
		return _get_Selection(inImg);
	}
	static public IntPtr get_BoundingBox(IntPtr inImg)
	{
		return _get_BoundingBox(inImg);
	}
	static public bool get_Indirect(IntPtr inImg)
	{
		return _get_Indirect(inImg);
	}
	static public IntPtr get_PDFImage(IntPtr inImg)
	{
		return _get_PDFImage(inImg);
	}
	static public void Clear(IntPtr inImg)
	{
		_Clear(inImg);
	}
}
}
