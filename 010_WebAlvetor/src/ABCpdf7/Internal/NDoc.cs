/*
 * Connects a managed PDF document class to a native library through platform invoke. Nearly every
 * member is a pair: a private extern bound to an exact native entry point, and a public static
 * wrapper that asserts unmanaged-code permission and passes its arguments through unchanged. Most
 * wrappers take the native document as an IntPtr first argument and use get_ and put_ pairs for
 * its properties. Native-allocated strings come back as BSTRs that the marshaler converts and
 * frees. Raw buffers come back as IntPtr and length pairs, which the marshaler leaves alone. Calls
 * also run the other way: GetContentStream wraps native pointers in a temporary ReincarnatedDoc
 * and object wrappers, runs the SWF import, and disposes every wrapper before its string result
 * returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using WebAlvetor.ABCpdf7.Data;
using WebAlvetor.ABCpdf7.Atoms;
using WebAlvetor.ABCpdf7.Objects;
using WebAlvetor.ABCpdf7.Operations;

namespace WebAlvetor.ABCpdf7.Internal {
	/// <summary>
	/// Has no fields, so it keeps no state between calls. Every result depends only on the handle
	/// and arguments passed in, plus whatever the native side keeps for that handle.
	/// </summary>
	internal static class NDoc
	{
		/// <summary>
		/// A Doc subclass that gives a Doc interface to a native document pointer arriving in a
		/// callback. It borrows that pointer for the length of one callback and lets go of it
		/// before the base disposal runs.
		/// </summary>
		private class ReincarnatedDoc : Doc
		{
		    /// <summary>
		    /// Passes IntPtr.Zero to the base constructor, so the object starts with no native
		    /// handle. GetContentStream builds one only when pDoc is non-zero and attaches the
		    /// pointer straight away through Reincarnate.
		    /// </summary>
		    public ReincarnatedDoc()
		    : base(IntPtr.Zero)
		    {
		    }
    
		    /// <summary>
		    /// Attaches a pointer to an already constructed object. The handle is stored first and
		    /// Initialize runs second, so any setup Initialize does against mDoc sees the borrowed
		    /// pointer rather than IntPtr.Zero.
		    /// </summary>
		    public void Reincarnate(IntPtr inDoc)
		    {
                mDoc = inDoc;
                Initialize();
		    }
            /// <summary>
            /// The pointer belongs to the native caller of GetContentStream, not to this wrapper,
            /// so it is cleared before the inherited disposal runs.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                mDoc = IntPtr.Zero;
                // Runs only after mDoc is zero. Swapping this line with the one above would hand
                // the borrowed pointer to the base disposal.
                base.Dispose(disposing);
            }
	    }

		/// <summary>
		/// Every import uses cdecl, Unicode strings, ExactSpelling and SetLastError. ExactSpelling
		/// makes the runtime look up NDoc_New exactly as written, without trying A or W suffixed
		/// names. SetLastError makes the marshaler save the Win32 last error after the call so that
		/// Marshal.GetLastWin32Error can read it.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_New", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _New(IntPtr inInvoke);
		/// <summary>
		/// Under code access security, the Assert on each public wrapper lets the P/Invoke go ahead
		/// without demanding UnmanagedCode permission from callers further up the stack. The
		/// private externs can only be reached through these wrappers.
		/// </summary>
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr New()
		{
			// Callers pass nothing: ManagedInvoke.Data is supplied here as the one native
			// argument, and the returned pointer is handed back without any check.
			return _New(ManagedInvoke.Data);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_Delete", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _Delete(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr Delete(IntPtr inDoc)
		{
			// The IntPtr the native routine returns is passed straight through. This wrapper
			// neither tests it nor turns it into an exception.
			return _Delete(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_GenericCallback", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _GenericCallback(IntPtr data, IntPtr @params);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr GenericCallback(IntPtr data, IntPtr @params)
		{
			// Both pointers are forwarded as they are. Nothing in this wrapper reads them, copies
			// them or frees them.
			return _GenericCallback(data, @params);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_BitmapCallback", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _BitmapCallback(IntPtr data, Int32 width, Int32 height, Int32 stride, System.Drawing.Imaging.PixelFormat format, IntPtr scan0);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr BitmapCallback(IntPtr data, Int32 width, Int32 height, Int32 stride, System.Drawing.Imaging.PixelFormat format, IntPtr scan0)
		{
			// scan0 is a raw address, so the caller must keep the memory behind it alive and
			// unmoved until the native routine returns.
			return _BitmapCallback(data, width, height, stride, format, scan0);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_SetHost", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _SetHost(IntPtr inDoc, HtmlCallback inHost);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetHost(IntPtr inDoc, HtmlCallback inHost)
		{
			// If the native document keeps the host pointer after this call returns, the caller
			// must hold a reference to inHost for as long as it may be called. The GC cannot see a
			// reference held only in native memory.
			_SetHost(inDoc, inHost);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_SetHTMLEmbedCallback", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _SetHtmlEmbedCallback(IntPtr inDoc, HtmlEmbedCallback inHost);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetHtmlEmbedCallback(IntPtr inDoc, HtmlEmbedCallback inCallback)
		{
			// The same lifetime rule applies as for SetHost: keep inCallback referenced while the
			// native side may still invoke it. Its url and baseUrl parameters are marshaled back
			// as UTF-16 strings.
			_SetHtmlEmbedCallback(inDoc, inCallback);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_UpdateHtmlParams", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _UpdateHtmlParams(IntPtr inDoc, String inBaseUrl, IntPtr inParams, Int32[] inRemoveList, Int32 inRemoveCount, Int32 inParamSize, HtmlParameterStruct[] inParamList, Int32 inParamCount, IntPtr inExtraParam);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void UpdateHtmlParams(IntPtr inDoc, String inBaseUrl, IntPtr inParams, Int32[] inRemoveList, Int32 inRemoveCount, Int32 inParamSize, HtmlParameterStruct[] inParamList, Int32 inParamCount, IntPtr inExtraParam)
		{
			// Blittable Int32 arrays are pinned for the call rather than copied, so the native
			// routine reads the caller's array in place while it runs.
			_UpdateHtmlParams(inDoc, inBaseUrl, inParams, inRemoveList, inRemoveCount, inParamSize, inParamList, inParamCount, inExtraParam);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Page", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _get_Page(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 get_Page(IntPtr inDoc)
		{
			// Page is read and written as a 32-bit integer through the get_Page and put_Page entry
			// points. No conversion or range check happens in managed code.
			return _get_Page(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_put_Page", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _put_Page(IntPtr inDoc, Int32 val);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Page(IntPtr inDoc, Int32 val)
		{
			_put_Page(inDoc, val);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Font", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _get_Font(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 get_Font(IntPtr inDoc)
		{
			// Font, like Page and FontSize, is an Int32 with no managed validation. Whatever
			// integer put_Font receives is what the native side stores or rejects.
			return _get_Font(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_put_Font", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _put_Font(IntPtr inDoc, Int32 val);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Font(IntPtr inDoc, Int32 val)
		{
			_put_Font(inDoc, val);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_FontSize", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _get_FontSize(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 get_FontSize(IntPtr inDoc)
		{
			// FontSize crosses as an integer, unlike the double-valued Width, HPos and VPos below.
			return _get_FontSize(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_put_FontSize", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _put_FontSize(IntPtr inDoc, Int32 val);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_FontSize(IntPtr inDoc, Int32 val)
		{
			_put_FontSize(inDoc, val);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Width", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Double _get_Width(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Double get_Width(IntPtr inDoc)
		{
			// Width, HPos and VPos are all doubles. The 8-byte values pass unchanged under cdecl
			// and come back exactly as the native side returns them.
			return _get_Width(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_put_Width", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _put_Width(IntPtr inDoc, Double val);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Width(IntPtr inDoc, Double val)
		{
			_put_Width(inDoc, val);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_HPos", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Double _get_HPos(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Double get_HPos(IntPtr inDoc)
		{
			// HPos and VPos each have a getter and a setter here, while Pos further down has only
			// a pointer getter.
			return _get_HPos(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_put_HPos", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _put_HPos(IntPtr inDoc, Double val);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_HPos(IntPtr inDoc, Double val)
		{
			_put_HPos(inDoc, val);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_VPos", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Double _get_VPos(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Double get_VPos(IntPtr inDoc)
		{
			return _get_VPos(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_put_VPos", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _put_VPos(IntPtr inDoc, Double val);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_VPos(IntPtr inDoc, Double val)
		{
			_put_VPos(inDoc, val);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Color", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _get_Color(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_Color(IntPtr inDoc)
		{
			// Color, Pos, Rect, MediaBox, CropBox, TextStyle and Transform come back as raw native
			// pointers with no setter in this class. What each one points at, and how long it
			// stays valid, is decided on the native side.
			return _get_Color(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Pos", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _get_Pos(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_Pos(IntPtr inDoc)
		{
			return _get_Pos(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Rect", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _get_Rect(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_Rect(IntPtr inDoc)
		{
			// The returned IntPtr is not wrapped here. Any managed view of it has to be built by
			// the caller, the way GetContentStream builds an XRect from a rect pointer it
			// receives.
			return _get_Rect(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_MediaBox", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _get_MediaBox(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_MediaBox(IntPtr inDoc)
		{
			return _get_MediaBox(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_CropBox", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _get_CropBox(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_CropBox(IntPtr inDoc)
		{
			return _get_CropBox(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_TextStyle", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _get_TextStyle(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_TextStyle(IntPtr inDoc)
		{
			return _get_TextStyle(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Transform", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _get_Transform(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_Transform(IntPtr inDoc)
		{
			return _get_Transform(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_License", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern String _get_License(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static String get_License(IntPtr inDoc)
		{
			return _get_License(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Root", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _get_Root(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 get_Root(IntPtr inDoc)
		{
			// Root comes back as a plain Int32 rather than a pointer, and this wrapper passes it
			// through untouched.
			return _get_Root(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Outline", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _get_Outline(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 get_Outline(IntPtr inDoc)
		{
			return _get_Outline(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Layer", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _get_Layer(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 get_Layer(IntPtr inDoc)
		{
			// Layer has a getter and a setter, while LayerCount below is read-only. Both are plain
			// integers forwarded without checks.
			return _get_Layer(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_put_Layer", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _put_Layer(IntPtr inDoc, Int32 val);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Layer(IntPtr inDoc, Int32 val)
		{
			_put_Layer(inDoc, val);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_LayerCount", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _get_LayerCount(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 get_LayerCount(IntPtr inDoc)
		{
			return _get_LayerCount(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddPage", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddPage(IntPtr inDoc, Int32 inPagePos);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddPage(IntPtr inDoc, Int32 inPagePos)
		{
			// inPagePos goes across unchanged, and the Int32 result of the native routine is
			// returned as is.
			return _AddPage(inDoc, inPagePos);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddFont", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddFont(IntPtr inDoc, String inFont, String inLang, Boolean inVert);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddFont(IntPtr inDoc, String inFont, String inLang, Boolean inVert)
		{
			return _AddFont(inDoc, inFont, inLang, inVert);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddText", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddText(IntPtr inDoc, String inText);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddText(IntPtr inDoc, String inText)
		{
			// With CharSet.Unicode the string goes across as a UTF-16 pointer; a null string
			// arrives as a null pointer rather than an empty string.
			return _AddText(inDoc, inText);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddHtml", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddHtml(IntPtr inDoc, String inText, Int32 inPrevID);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddHtml(IntPtr inDoc, String inText, Int32 inPrevID)
		{
			// inPrevID is passed along with the HTML text. The wrapper does nothing with either
			// value itself.
			return _AddHtml(inDoc, inText, inPrevID);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddLine", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddLine(IntPtr inDoc, Double inX1, Double inY1, Double inX2, Double inY2);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddLine(IntPtr inDoc, Double inX1, Double inY1, Double inX2, Double inY2)
		{
			// The two end points are passed as four separate doubles in the order X1, Y1, X2, Y2.
			// Mixing up the order changes the geometry and does not cause any error.
			return _AddLine(inDoc, inX1, inY1, inX2, inY2);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddImageData", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddImageData(IntPtr inDoc, Byte[] inData, Int32 inLen, Int32 inPage, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddImageData(IntPtr inDoc, Byte[] inData, Int32 inLen, Int32 inPage, out String outErr)
		{
			// The native return value and outErr come back separately, so a caller needs both to
			// tell whether the image was added.
			return _AddImageData(inDoc, inData, inLen, inPage, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddImagePath", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddImagePath(IntPtr inDoc, String inPath, Int32 inPage, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddImagePath(IntPtr inDoc, String inPath, Int32 inPage, out String outErr)
		{
			// Same managed signature as AddImageFile below. Which native routine runs depends only
			// on the wrapper called, because each one names its own entry point.
			return _AddImagePath(inDoc, inPath, inPage, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddImageFile", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddImageFile(IntPtr inDoc, String inPath, Int32 inPage, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddImageFile(IntPtr inDoc, String inPath, Int32 inPage, out String outErr)
		{
			return _AddImageFile(inDoc, inPath, inPage, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddImageHtml", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddImageHtml(IntPtr inDoc, String inPath, Int32 inPaged, Int32 inWidth, Int32 inDisableCache, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddImageHtml(IntPtr inDoc, String inPath, Int32 inPaged, Int32 inWidth, Int32 inDisableCache, out String outErr)
		{
			// inPaged and inDisableCache are Int32 rather than Boolean, so callers pass integers
			// directly and no BOOL conversion takes place.
			return _AddImageHtml(inDoc, inPath, inPaged, inWidth, inDisableCache, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddImageUrl", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddImageUrl(IntPtr inDoc, String inPath, Int32 inPaged, Int32 inWidth, Int32 inDisableCache, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddImageUrl(IntPtr inDoc, String inPath, Int32 inPaged, Int32 inWidth, Int32 inDisableCache, out String outErr)
		{
			// Same parameter list as AddImageHtml, but bound to a different entry point. The
			// string goes across as UTF-16 either way.
			return _AddImageUrl(inDoc, inPath, inPaged, inWidth, inDisableCache, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddImageID", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddImageID(IntPtr inDoc, Int32 inID);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddImageID(IntPtr inDoc, Int32 inID)
		{
			// AddImageID, AddImageCopy and AddImageToChain share one shape: a document handle plus
			// one integer in, one integer out, with nothing else exchanged.
			return _AddImageID(inDoc, inID);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddImageCopy", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddImageCopy(IntPtr inDoc, Int32 inID);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddImageCopy(IntPtr inDoc, Int32 inID)
		{
			return _AddImageCopy(inDoc, inID);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddImageToChain", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddImageToChain(IntPtr inDoc, Int32 inID);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddImageToChain(IntPtr inDoc, Int32 inID)
		{
			return _AddImageToChain(inDoc, inID);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddImageObj", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddImageObj(IntPtr inDoc, IntPtr inImage, Boolean inTransparent, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddImageObj(IntPtr inDoc, IntPtr inImage, Boolean inTransparent, out String outErr)
		{
			// inImage is an opaque native pointer that the caller must own for the length of the
			// call. inTransparent crosses as a 4-byte BOOL.
			return _AddImageObj(inDoc, inImage, inTransparent, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddImageDoc", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddImageDoc(IntPtr inDoc, IntPtr inSrcDoc, Int32 inPage, IntPtr inRect);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddImageDoc(IntPtr inDoc, IntPtr inSrcDoc, Int32 inPage, IntPtr inRect)
		{
			// Takes two document handles and a rect pointer. The source handle and rect are passed
			// through without any check that they are non-zero.
			return _AddImageDoc(inDoc, inSrcDoc, inPage, inRect);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_GetInfo", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern String _GetInfo(IntPtr inDoc, Int32 inID, String inType);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static String GetInfo(IntPtr inDoc, Int32 inID, String inType)
		{
			// inType is passed as UTF-16. The BSTR result is turned into a managed string and
			// freed by the marshaler.
			return _GetInfo(inDoc, inID, inType);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_FrameRect", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _FrameRect(IntPtr inDoc, Double inRX, Double inRY, Boolean inInside);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 FrameRect(IntPtr inDoc, Double inRX, Double inRY, Boolean inInside)
		{
			// FrameRect and FillRect both take two doubles. FrameRect adds inInside, which crosses
			// as a 4-byte BOOL.
			return _FrameRect(inDoc, inRX, inRY, inInside);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_FillRect", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _FillRect(IntPtr inDoc, Double inRX, Double inRY);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 FillRect(IntPtr inDoc, Double inRX, Double inRY)
		{
			return _FillRect(inDoc, inRX, inRY);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_DeleteItem", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _DeleteItem(IntPtr inDoc, Int32 inID);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void DeleteItem(IntPtr inDoc, Int32 inID)
		{
			// Returns nothing, so this wrapper reports no failure back to managed code apart from
			// the last error that SetLastError saves.
			_DeleteItem(inDoc, inID);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_Save", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _Save(IntPtr inDoc, String inPath, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void Save(IntPtr inDoc, String inPath, out String outErr)
		{
			// The void return means outErr is the only result this signature passes back from the
			// save.
			_Save(inDoc, inPath, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_GetData", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _GetData(IntPtr inDoc, out IntPtr outData, out Int32 outLen, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void GetData(IntPtr inDoc, out IntPtr outData, out Int32 outLen, out String outErr)
		{
			_GetData(inDoc, out outData, out outLen, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_ConvertTextToData", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _ConvertTextToData(IntPtr inDoc, Int32 inID, String inStr, Int32 inLen, Boolean inHex, Boolean inNoBreak, out IntPtr outData, out Int32 outLen, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void ConvertTextToData(IntPtr inDoc, Int32 inID, String inStr, Int32 inLen, Boolean inHex, Boolean inNoBreak, out IntPtr outData, out Int32 outLen, out String outErr)
		{
			_ConvertTextToData(inDoc, inID, inStr, inLen, inHex, inNoBreak, out outData, out outLen, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_ConvertATextToData", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _ConvertTextToData(IntPtr inDoc, Int32 inID, Byte[] inStr, Int32 inLen, Boolean inHex, Boolean inNoBreak, out IntPtr outData, out Int32 outLen, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void ConvertTextToData(IntPtr inDoc, Int32 inID, Byte[] inStr, Int32 inLen, Boolean inHex, Boolean inNoBreak, out IntPtr outData, out Int32 outLen, out String outErr)
		{
			_ConvertTextToData(inDoc, inID, inStr, inLen, inHex, inNoBreak, out outData, out outLen, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_FreeData", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _FreeData(IntPtr inData);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void FreeData(IntPtr inData)
		{
			_FreeData(inData);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_ReadPath", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _ReadPath(IntPtr inDoc, String inPath, String inPW, Int32 inFlags, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void ReadPath(IntPtr inDoc, String inPath, String inPW, Int32 inFlags, out String outErr)
		{
			_ReadPath(inDoc, inPath, inPW, inFlags, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_ReadData", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _ReadData(IntPtr inDoc, Byte[] inData, Int32 inLen, String inPW, Int32 inFlags, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void ReadData(IntPtr inDoc, Byte[] inData, Int32 inLen, String inPW, Int32 inFlags, out String outErr)
		{
			_ReadData(inDoc, inData, inLen, inPW, inFlags, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_EmbedFont", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _EmbedFont(IntPtr inDoc, String inFont, String inLang, Boolean inVert, Boolean inSubset, Boolean inForceEmbed);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 EmbedFont(IntPtr inDoc, String inFont, String inLang, Boolean inVert, Boolean inSubset, Boolean inForceEmbed)
		{
			return _EmbedFont(inDoc, inFont, inLang, inVert, inSubset, inForceEmbed);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_SetInfo", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _SetInfo(IntPtr inDoc, Int32 inID, String inType, String inInfo);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetInfo(IntPtr inDoc, Int32 inID, String inType, String inInfo)
		{
			// The three SetInfo wrappers share the same ID and type key and differ only in the
			// value type: string, Int32 or double. Each binds to its own entry point, so the
			// native side knows the value type without any tagging.
			_SetInfo(inDoc, inID, inType, inInfo);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_SetInfoInt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _SetInfoInt(IntPtr inDoc, Int32 inID, String inType, Int32 inInfo);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetInfoInt(IntPtr inDoc, Int32 inID, String inType, Int32 inInfo)
		{
			_SetInfoInt(inDoc, inID, inType, inInfo);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_SetInfoDouble", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _SetInfoDouble(IntPtr inDoc, Int32 inID, String inType, Double inInfo);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetInfoDouble(IntPtr inDoc, Int32 inID, String inType, Double inInfo)
		{
			_SetInfoDouble(inDoc, inID, inType, inInfo);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddBookmark", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddBookmark(IntPtr inDoc, String inTitle, Boolean inExpanded);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddBookmark(IntPtr inDoc, String inTitle, Boolean inExpanded)
		{
			// inExpanded is a Boolean marshaled as a 4-byte BOOL. The integer returned by the
			// native routine is passed back unchanged.
			return _AddBookmark(inDoc, inTitle, inExpanded);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddObject", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddObject(IntPtr inDoc, String Object);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddObject(IntPtr inDoc, String Object)
		{
			return _AddObject(inDoc, Object);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_Flatten", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _Flatten(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 Flatten(IntPtr inDoc)
		{
			// Flatten, Clear and AddGrid take only the handle. Clear returns nothing, while the
			// other two pass back the native integer result.
			return _Flatten(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_Clear", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _Clear(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void Clear(IntPtr inDoc)
		{
			_Clear(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddGrid", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddGrid(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddGrid(IntPtr inDoc)
		{
			return _AddGrid(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_PageNumber", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _get_PageNumber(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 get_PageNumber(IntPtr inDoc)
		{
			// PageNumber has a getter and a setter, while PageCount below is read-only. All three
			// are bare integers without managed validation.
			return _get_PageNumber(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_put_PageNumber", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _put_PageNumber(IntPtr inDoc, Int32 val);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_PageNumber(IntPtr inDoc, Int32 val)
		{
			_put_PageNumber(inDoc, val);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_PageCount", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _get_PageCount(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 get_PageCount(IntPtr inDoc)
		{
			return _get_PageCount(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_GetPageByNumber", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _GetPageByNumber(IntPtr inDoc, Int32 inPageNumber);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 GetPageByNumber(IntPtr inDoc, Int32 inPageNumber)
		{
			// Forwards the page number as is. Whatever the native side returns for a number
			// outside its range is passed back unchanged.
			return _GetPageByNumber(inDoc, inPageNumber);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Encryption", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _get_Encryption(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_Encryption(IntPtr inDoc)
		{
			// Encryption comes back as a raw pointer, just like the other object getters, and has
			// no setter in this class.
			return _get_Encryption(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_Append", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _Append(IntPtr inDoc, IntPtr inDocToAdd);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void Append(IntPtr inDoc, IntPtr inDocToAdd)
		{
			// Takes two native document handles. What happens to the second one after the append
			// is decided entirely by native code.
			_Append(inDoc, inDocToAdd);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddArc", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddArc(IntPtr inDoc, Double inStartDegrees, Double inEndDegrees, Double inCenterX, Double inCenterY, Double inRadiusX, Double inRadiusY, Boolean inFilled);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddArc(IntPtr inDoc, Double inStartDegrees, Double inEndDegrees, Double inCenterX, Double inCenterY, Double inRadiusX, Double inRadiusY, Boolean inFilled)
		{
			return _AddArc(inDoc, inStartDegrees, inEndDegrees, inCenterX, inCenterY, inRadiusX, inRadiusY, inFilled);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Options", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern String _get_Options(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static String get_Options(IntPtr inDoc)
		{
			return _get_Options(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_put_Options", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _put_Options(IntPtr inDoc, String inVal);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Options(IntPtr inDoc, String inVal)
		{
			_put_Options(inDoc, inVal);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Units", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern String _get_Units(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static String get_Units(IntPtr inDoc)
		{
			return _get_Units(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_put_Units", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _put_Units(IntPtr inDoc, String inVal);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_Units(IntPtr inDoc, String inVal)
		{
			_put_Units(inDoc, inVal);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_TopDown", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Boolean _get_TopDown(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Boolean get_TopDown(IntPtr inDoc)
		{
			return _get_TopDown(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_put_TopDown", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _put_TopDown(IntPtr inDoc, Boolean val);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_TopDown(IntPtr inDoc, Boolean val)
		{
			_put_TopDown(inDoc, val);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_Soup", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _get_Soup(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr get_Soup(IntPtr inDoc)
		{
			// Soup comes back as a raw pointer, and this wrapper does not wrap it in any managed
			// object.
			return _get_Soup(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_get_ColorSpace", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _get_ColorSpace(IntPtr inDoc);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 get_ColorSpace(IntPtr inDoc)
		{
			// ColorSpace is read and set as a plain integer.
			return _get_ColorSpace(inDoc);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_put_ColorSpace", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _put_ColorSpace(IntPtr inDoc, Int32 val);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_ColorSpace(IntPtr inDoc, Int32 val)
		{
			_put_ColorSpace(inDoc, val);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddColorSpaceFile", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddColorSpaceFile(IntPtr inDoc, String inPath, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddColorSpaceFile(IntPtr inDoc, String inPath, out String outErr)
		{
			return _AddColorSpaceFile(inDoc, inPath, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddColorSpaceSpot", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddColorSpaceSpot(IntPtr inDoc, String inName, String inColor);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddColorSpaceSpot(IntPtr inDoc, String inName, String inColor)
		{
			return _AddColorSpaceSpot(inDoc, inName, inColor);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddOval", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddOval(IntPtr inDoc, Boolean inFilled);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddOval(IntPtr inDoc, Boolean inFilled)
		{
			// AddOval and AddPie draw with the current document settings plus the given flags.
			// Each sends one Boolean as a 4-byte BOOL and returns the native integer.
			return _AddOval(inDoc, inFilled);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddPie", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddPie(IntPtr inDoc, Double inStartDegrees, Double inEndDegrees, Boolean inFilled);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddPie(IntPtr inDoc, Double inStartDegrees, Double inEndDegrees, Boolean inFilled)
		{
			return _AddPie(inDoc, inStartDegrees, inEndDegrees, inFilled);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddPoly", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddPoly(IntPtr inDoc, String inPoints, Boolean inFilled);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddPoly(IntPtr inDoc, String inPoints, Boolean inFilled)
		{
			// Here the points arrive as one string that the native side parses. AddPolyDoubleArray
			// below takes numbers instead.
			return _AddPoly(inDoc, inPoints, inFilled);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_AddPolyDoubleArray", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _AddPolyDoubleArray(IntPtr inDoc, Double[] inPoints, Int32 inIndex, Int32 inCount, Boolean inFilled);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 AddPolyDoubleArray(IntPtr inDoc, Double[] inPoints, Int32 inIndex, Int32 inCount, Boolean inFilled)
		{
			return _AddPolyDoubleArray(inDoc, inPoints, inIndex, inCount, inFilled);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_RemapPages", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _RemapPages(IntPtr inDoc, String inPages);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void RemapPages(IntPtr inDoc, String inPages)
		{
			// inPages goes across as a UTF-16 string and is interpreted entirely by native code.
			_RemapPages(inDoc, inPages);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_SetOptionDouble", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _SetOptionDouble(IntPtr inDoc, Int32 inOption, Double inVal);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetOptionDouble(IntPtr inDoc, Int32 inOption, Double inVal)
		{
			_SetOptionDouble(inDoc, inOption, inVal);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_SetOptionString", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _SetOptionString(IntPtr inDoc, Int32 inOption, String inVal);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetOptionString(IntPtr inDoc, Int32 inOption, String inVal)
		{
			_SetOptionString(inDoc, inOption, inVal);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_SetOptionInt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _SetOptionInt(IntPtr inDoc, Int32 inOption, Int32 inVal);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetOptionInt(IntPtr inDoc, Int32 inOption, Int32 inVal)
		{
			_SetOptionInt(inDoc, inOption, inVal);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_GetOptionDouble", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Double _GetOptionDouble(IntPtr inDoc, Int32 inOption);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Double GetOptionDouble(IntPtr inDoc, Int32 inOption)
		{
			return _GetOptionDouble(inDoc, inOption);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_GetOptionString", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern String _GetOptionString(IntPtr inDoc, Int32 inOption);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static String GetOptionString(IntPtr inDoc, Int32 inOption)
		{
			return _GetOptionString(inDoc, inOption);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_GetOptionInt", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _GetOptionInt(IntPtr inDoc, Int32 inOption);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 GetOptionInt(IntPtr inDoc, Int32 inOption)
		{
			return _GetOptionInt(inDoc, inOption);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_RenderSave", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _RenderSave(IntPtr inDoc, String inPath, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void RenderSave(IntPtr inDoc, String inPath, out String outErr)
		{
			_RenderSave(inDoc, inPath, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_RenderGetData", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _RenderGetData(IntPtr inDoc, String inPath, out IntPtr outData, out Int32 outLen, out IntPtr outRef, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void RenderGetData(IntPtr inDoc, String inPath, out IntPtr outData, out Int32 outLen, out IntPtr outRef, out String outErr)
		{
			_RenderGetData(inDoc, inPath, out outData, out outLen, out outRef, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_RenderFreeData", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _RenderFreeData(IntPtr inData);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void RenderFreeData(IntPtr inData)
		{
			_RenderFreeData(inData);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_RenderGetBitmap", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _RenderGetBitmap(IntPtr inDoc, Int32 inPixelFormat, Int32 inWidth, Int32 inHeight, Int32 inStride, IntPtr inScan0, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void RenderGetBitmap(IntPtr inDoc, Int32 inPixelFormat, Int32 inWidth, Int32 inHeight, Int32 inStride, IntPtr inScan0, out String outErr)
		{
			_RenderGetBitmap(inDoc, inPixelFormat, inWidth, inHeight, inStride, inScan0, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_GetUnderlyingStreamData", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _GetUnderlyingStreamData(IntPtr inDoc, out IntPtr outData, out UInt32 outLen);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void GetUnderlyingStreamData(IntPtr inDoc, out IntPtr outData, out UInt32 outLen)
		{
			_GetUnderlyingStreamData(inDoc, out outData, out outLen);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_DecompressFlate", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern Int32 _DecompressFlate(IntPtr inInvoke, Byte[] inData, Int32 inSize, Int32 inOffset, Int32 inLength, out IntPtr outData, out Int32 outLen);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 DecompressFlate(Byte[] inData, Int32 inSize, Int32 inOffset, Int32 inLength, out IntPtr outData, out Int32 outLen)
		{
			// inData is pinned for the call, and inSize, inOffset and inLength go across
			// unchecked. Output comes back as a native pointer and length that the marshaler does
			// not copy.
			return _DecompressFlate(ManagedInvoke.Data, inData, inSize, inOffset, inLength, out outData, out outLen);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_InvokeMethod", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern String _InvokeMethod(IntPtr inDoc, Int32 inMethod, Int32 inIndex, Int32 inFlags, String inParams, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static String InvokeMethod(IntPtr inDoc, Int32 inMethod, Int32 inIndex, Int32 inFlags, String inParams, out String outErr)
		{
			return _InvokeMethod(inDoc, inMethod, inIndex, inFlags, inParams, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_CreatePageRender", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern IntPtr _CreatePageRender(IntPtr inDoc, [MarshalAs(UnmanagedType.BStr)] out String outErr);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr CreatePageRender(IntPtr inDoc, out String outErr)
		{
			// Returns a native render pointer. DeletePageRender and SetPageRenderCrop below take
			// it back together with the same document handle.
			return _CreatePageRender(inDoc, out outErr);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_DeletePageRender", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _DeletePageRender(IntPtr inDoc, IntPtr render);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void DeletePageRender(IntPtr inDoc, IntPtr render)
		{
			// Takes both the document handle and the render pointer, and passes them to native
			// code unchanged.
			_DeletePageRender(inDoc, render);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_SetPageRenderCrop", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _SetPageRenderCrop(IntPtr inDoc, IntPtr render, IntPtr inRect);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void SetPageRenderCrop(IntPtr inDoc, IntPtr render, IntPtr inRect)
		{
			// inRect is a raw pointer passed along with the render. The wrapper never reads it.
			_SetPageRenderCrop(inDoc, render, inRect);
		}
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NDoc_MakeFieldsUnique", CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern void _MakeFieldsUnique(IntPtr inDoc, String token);
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void MakeFieldsUnique(IntPtr inDoc, String token)
		{
			// token goes across as a UTF-16 string. The void return leaves this wrapper nothing to
			// report to managed code.
			_MakeFieldsUnique(inDoc, token);
		}

		/// <summary>
		/// SwfVector is the only member, and the only case GetContentStream handles. Any other
		/// value, including 0, ends in the "Unsupported content stream type." message.
		/// </summary>
		public enum ContentStreamType
		{
			SwfVector = 1,
		}
		/// <summary>
		/// For stringList, SizeParamIndex = 12 points at the thirteenth parameter, counting from
		/// type at index 0 up to stringCount at index 12. The marshaler therefore reads stringCount
		/// UTF-16 pointers into the array. The BStr return attribute makes the managed result go
		/// back to native code as a newly allocated BSTR.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate String GetContentStreamDelegate(
			ContentStreamType type, IntPtr pDoc, int pageId, IntPtr pStreamObj, IntPtr pDictObj,
			IntPtr pRect, IntPtr pTransform, IntPtr int32List, int int32Count, IntPtr doubleList, int doubleCount,
			[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 12)] String[] stringList, int stringCount,
			IntPtr ptrList, int ptrCount, [MarshalAs(UnmanagedType.BStr)] out String outErr);

		/// <summary>
		/// Its parameters match GetContentStreamDelegate one for one, so it can be wrapped in that
		/// delegate. It takes native pointers and count-prefixed lists, wraps or copies each one,
		/// dispatches on type, and reports failure as a null return with outErr set.
		/// </summary>
		public static string GetContentStream(ContentStreamType type, IntPtr pDoc, int pageId, IntPtr pStreamObj, IntPtr pDictObj,
			IntPtr pRect, IntPtr pTransform, IntPtr int32List, int int32Count, IntPtr doubleList, int doubleCount,
			String[] stringList, int stringCount, IntPtr ptrList, int ptrCount, out String outErr)
		{
			// Every wrapper local starts as null so that the finally block disposes only the ones
			// actually built on this call.
			StreamObject sObj = null;
			IndirectObject dict = null;
			XRect rect = null;
			XTransform trans = null;
			ReincarnatedDoc rDoc = null;
			try
			{
				// The Doc is created with no handle here, and the native pointer is attached before
				// the object, rect and transform wrappers below are built against it.
				if (pDoc != IntPtr.Zero)
					rDoc = new ReincarnatedDoc();
				// rDoc is non-null only when pDoc was non-zero. In that case the native document
				// pointer is attached before any object, rect or transform wrapper is built.
				if (rDoc != null)
					rDoc.Reincarnate(pDoc);
				// Because of as, a factory result that is not a StreamObject becomes null here
				// instead of throwing; the check below reports that case.
				if (pStreamObj != IntPtr.Zero)
					sObj = IndirectObjectFactory.Create(pStreamObj, rDoc.ObjectSoup) as StreamObject;
				// The dictionary may be any indirect object, so unlike the stream there is no type
				// test.
				if (pDictObj != IntPtr.Zero)
					dict = IndirectObjectFactory.Create(pDictObj, rDoc.ObjectSoup);
				// Both the rect and transform wrappers take rDoc, so they are tied to the document
				// that was just attached.
				if (pRect != IntPtr.Zero)
					rect = new XRect(pRect, null, rDoc);
				if (pTransform != IntPtr.Zero)
					trans = new XTransform(pTransform, rDoc);

				// Fails only when a non-zero pointer produced no usable wrapper. A zero pointer
				// just leaves its wrapper null, which counts as valid input.
				if ((sObj == null && pStreamObj != IntPtr.Zero) || (dict == null && pDictObj != IntPtr.Zero))
				{
					// Returning from inside the try still runs the finally, so any wrappers
					// already built are disposed before this message goes back.
					outErr = "Invalid parameters for stream content.";
					return null;
				}

				int[] ints = null;
				if (int32List != IntPtr.Zero)
				{
					// The array is sized from int32Count and then filled from native memory. A
					// count of 0 gives an empty array. A negative count makes the allocation
					// throw, and the catch turns that into outErr.
					ints = new Int32[int32Count];
					Marshal.Copy(int32List, ints, 0, int32Count);
				}
				double[] doubles = null;
				if (doubleList != IntPtr.Zero)
				{
					// Doubles are copied the same way, so later reads use the managed copy and not
					// the native list.
					doubles = new Double[doubleCount];
					Marshal.Copy(doubleList, doubles, 0, doubleCount);
				}
				IntPtr[] ptrs = null;
				if (ptrList != IntPtr.Zero)
				{
					// Only the pointer values are copied; the memory they point to is neither
					// touched nor copied.
					ptrs = new IntPtr[ptrCount];
					Marshal.Copy(ptrList, ptrs, 0, ptrCount);
				}

				// There is one case. Any other type value leaves the try normally, the finally
				// runs, and execution reaches the unsupported-type return at the end.
				switch (type)
				{
					case ContentStreamType.SwfVector:
						// Checks int32Count > 4 so that index 4 exists; a count of 5 covers
						// indices 0 to 4. The new value is written back into the native list at
						// Marshal.SizeOf(typeof(Int32)) * 4 = 16 bytes, the fifth entry, with
						// ShowObjectPropertiesAsJavaScript ORed in. The managed ints copy is not
						// updated, so ints[4] passed on below still holds the original bits.
						if (int32Count > 4 && ints != null && ((ints[4] & (int)SwfImportFlags.Instantiate) != 0))
							Marshal.WriteInt32(int32List, Marshal.SizeOf(typeof(Int32)) * 4, ints[4] | (int)SwfImportFlags.ShowObjectPropertiesAsJavaScript);
						// The return value is computed before the finally block runs, so the
						// document, objects, rect and transform stay alive during the import and
						// are disposed just before the string reaches native code.
						return SwfImportOperation.GetContentStream(rDoc, pageId, sObj, dict, rect, trans, ints, doubles, stringList, ptrs, out outErr);
				}
			}
			catch (Exception ex)
			{
				// Any exception, including a null rDoc dereference or a failed copy, becomes an
				// error message plus a null result, so no managed exception crosses back into the
				// native caller.
				outErr = ex.Message;
				return null;
			}
			finally
			{
				// rDoc is disposed first. Its Dispose override clears the borrowed pointer, so the
				// native document the caller passed in is not handed to the base disposal.
				if (rDoc != null)
					rDoc.Dispose();
				// Each remaining wrapper is disposed only if it was created, matching the null
				// checks used when it was built.
				if (sObj != null)
					sObj.Dispose();
				if (dict != null)
					dict.Dispose();
				if (rect != null)
					rect.Dispose();
				if (trans != null)
					trans.Dispose();
			}
			// Reached only when type matched no case. The finally has already disposed every
			// wrapper by this point.
			outErr = "Unsupported content stream type.";
			return null;
		}

		/// <summary>
		/// name arrives as a BSTR that the marshaler turns into a managed string. page arrives as a
		/// COM IDispatch pointer that is exposed to managed code as an object wrapper.
		/// </summary>
		public delegate void HtmlCallback([MarshalAs(UnmanagedType.BStr)] String name, [MarshalAs(UnmanagedType.IDispatch)] object page);
		/// <summary>
		/// url and baseUrl are marshaled as UTF-16 strings. The parameter source, list and extra
		/// pointers stay raw IntPtrs, with paramSize and paramCount giving their extents, the same
		/// shape that UpdateHtmlParams sends the other way.
		/// </summary>
		public delegate void HtmlEmbedCallback([MarshalAs(UnmanagedType.LPWStr)] String url, [MarshalAs(UnmanagedType.LPWStr)] String baseUrl, Int32 embedType, Boolean caseSensitive,
													IntPtr paramSource, Int32 paramSize, IntPtr paramList, Int32 paramCount, IntPtr extraParam);
    }

}
