/*
 * Binds the native image object in ABCpdfCE5.dll. New creates a handle, and SetFile or SetData
 * loads content into it. SetMask pairs it with a second image handle, and the getters read values
 * off the same handle. Load and mask failures come back as text through outErr rather than as
 * exceptions, so a caller inspects that string after each such call. Clear and Delete act on the
 * same handle.
 */
using System;
using System.Runtime.InteropServices;
namespace WebAlvetor.ABCpdf5.Internal
{
	internal sealed class NImage
	{
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_New", ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr New();
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_Delete", ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr Delete(IntPtr inImg);

		/// <summary>
		/// The path goes across as UTF-16 for the call only. outErr is an out BSTR that the
		/// marshaler converts to a managed string and frees, so the error text needs no release.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_SetFile", ExactSpelling=true, SetLastError=true)]
		public static extern void SetFile(IntPtr inImg, string inPath, [MarshalAs(UnmanagedType.BStr)] out string outErr);
		/// <summary>
		/// inData is a raw pointer. The memory behind it must hold inLen units and stay fixed
		/// during the call, for example a pinned byte array or a block from Marshal.AllocHGlobal.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_SetData", ExactSpelling=true, SetLastError=true)]
		public static extern void SetData(IntPtr inImg, IntPtr inData, Int32 inLen, [MarshalAs(UnmanagedType.BStr)] out string outErr);
		/// <summary>
		/// inMsk is a second image handle, so both handles must be live during the call. inInvert
		/// crosses as a 4-byte BOOL.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_SetMask", ExactSpelling=true, SetLastError=true)]
		public static extern void SetMask(IntPtr inImg, IntPtr inMsk, Boolean inInvert, [MarshalAs(UnmanagedType.BStr)] out string outErr);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_get_Type", ExactSpelling=true, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_Type(IntPtr inPoint);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_get_FrameCount", ExactSpelling=true, SetLastError=true)]
		public static extern Int32 get_FrameCount(IntPtr inImg);
		/// <summary>
		/// put_Frame forwards any Int32 unchecked; the managed side enforces no bound against
		/// get_FrameCount.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_get_Frame", ExactSpelling=true, SetLastError=true)]
		public static extern Int32 get_Frame(IntPtr inImg);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_put_Frame", ExactSpelling=true, SetLastError=true)]
		public static extern void put_Frame(IntPtr inImg, Int32 val);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_get_Width", ExactSpelling=true, SetLastError=true)]
		public static extern Int32 get_Width(IntPtr inImg);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_get_Height", ExactSpelling=true, SetLastError=true)]
		public static extern Int32 get_Height(IntPtr inImg);
		/// <summary>
		/// HRes and VRes come back as separate doubles, so the horizontal and vertical values can
		/// differ.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_get_HRes", ExactSpelling=true, SetLastError=true)]
		public static extern Double get_HRes(IntPtr inImg);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_get_VRes", ExactSpelling=true, SetLastError=true)]
		public static extern Double get_VRes(IntPtr inImg);
		/// <summary>
		/// get_Selection and get_PDFImage return native pointers wrapped in IntPtr with no
		/// marshaling. They are meaningful only to functions that accept such pointers.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_get_Selection", ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_Selection(IntPtr inImg);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_get_PDFImage", ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_PDFImage(IntPtr inImg);
		[DllImport("ABCpdfCE5.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, EntryPoint="NImage_Clear", ExactSpelling=true, SetLastError=true)]
		public static extern void Clear(IntPtr inImg);
	}
}
