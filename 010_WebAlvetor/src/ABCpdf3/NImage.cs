/*
 * Declares P/Invoke entry points into ABCpdfCE3.dll for a native image object handled through an
 * IntPtr. New produces the handle, and SetFile or SetData give it content from a path or from a
 * raw memory block. The getters read its type, frame count, size, resolution and two further
 * IntPtr values, and put_Frame writes a frame number. Clear and Delete also take the handle. Both
 * loaders report through an out string named outErr rather than a return value, so callers check
 * that text after the call.
 */
using System;
namespace WebAlvetor.ABCpdf3 {
	internal class NImage
	{
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_New", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr New();

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_Delete", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr Delete(IntPtr inImg);

		/// <summary>
		/// The out string is filled from a native UTF-16 pointer that the marshaller copies into a
		/// managed string and then frees with CoTaskMemFree; a null pointer gives a null string.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_SetFile", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void SetFile(IntPtr inImg, string inPath, out string outErr);

		/// <summary>
		/// inData is a raw pointer passed through without copying or pinning, so the caller must
		/// keep inLen readable bytes there for the whole call, for example by pinning a byte array
		/// with GCHandle or fixed. inLen is a signed int, which limits one block to int.MaxValue
		/// bytes.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_SetData", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void SetData(IntPtr inImg, IntPtr inData, int inLen, out string outErr);

		/// <summary>
		/// The parameter here is named inPoint but is passed as an IntPtr like the others; the BSTR
		/// result is copied into a managed string and freed.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_get_Type", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)][return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public static extern string get_Type(IntPtr inPoint);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_get_FrameCount", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern int get_FrameCount(IntPtr inImg);

		/// <summary>
		/// The frame number is an int read here and written by put_Frame; no check against
		/// get_FrameCount happens on this side.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_get_Frame", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern int get_Frame(IntPtr inImg);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_put_Frame", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void      put_Frame(IntPtr inImg, int val);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_get_Width", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern int get_Width(IntPtr inImg);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_get_Height", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern int get_Height(IntPtr inImg);

		/// <summary>
		/// Resolutions come back as doubles, which are blittable and need no conversion.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_get_HRes", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern double get_HRes(IntPtr inImg);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_get_VRes", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern double get_VRes(IntPtr inImg);

		/// <summary>
		/// get_Selection and get_PDFImage return bare IntPtr values. Nothing in these declarations
		/// wraps or releases them, so the caller handles their lifetime.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_get_Selection", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_Selection(IntPtr inImg);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_get_PDFImage", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_PDFImage(IntPtr inImg);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="NImage_Clear", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void      Clear(IntPtr inImg);
	}
}
