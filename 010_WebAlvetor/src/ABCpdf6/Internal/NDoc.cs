/*
 * Exposes a native document engine to managed code as a flat set of static pass-through calls,
 * almost all of which take the native document pointer as their first argument. Each public method
 * forwards its arguments unchanged to a private extern of the same name with a leading underscore,
 * so every marshalling rule lives on the extern declarations and none in the wrappers. A caller
 * gets a pointer from New, threads it through the other calls, and hands it back to Delete. The
 * class holds no state, so keeping that pointer alive, and not using it after Delete, is left to
 * the caller. Results and any outErr text come back raw: nothing here checks them or throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

using System.Drawing.Imaging;
using Microsoft.Win32.SafeHandles;
using System.Security.Principal;

namespace WebAlvetor.ABCpdf6.Internal {
    #region NDoc
    /// <summary>
    /// Wrapper for native Doc class.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Assert, UnmanagedCode = true)]
    sealed internal class NDoc {

        #region static declarations
        #region native imports
        /// <summary>
        /// Every import below shares the same settings. Cdecl means the caller pops the arguments
        /// after each native call. CharSet.Unicode means each String argument goes out as a UTF-16
        /// pointer. SetLastError makes the runtime save the thread's last error after every call
        /// for Marshal.GetLastWin32Error, though nothing in this class reads it. The class-level
        /// Assert of UnmanagedCode stops code-access-security stack walks at these methods, so
        /// callers further up need not hold that permission under the legacy security model. This
        /// first binding takes two raw pointers, and New() calls it with both set to IntPtr.Zero.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _New(IntPtr methodList, IntPtr structSizeList);
        /// <summary>
        /// Same native entry point as the binding above, declared a second time so the two lists
        /// can be passed by reference. [In] means the native side receives their addresses but
        /// nothing is marshalled back afterward. The compiler picks between the two bindings by
        /// argument type alone.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _New([In]ref ManagedMethodList methodList, [In]ref StructSizeList structSizeList);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _Delete(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_GenericCallback", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _GenericCallback(IntPtr data, IntPtr @params);
		/// <summary>
		/// PixelFormat is an enum, so it crosses the boundary as its underlying 32-bit integer.
		/// _RenderGetBitmap takes a plain Int32 for its pixel format instead, so a caller there
		/// must cast the enum itself.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_BitmapCallback", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _BitmapCallback(IntPtr data, int width, int height, int stride, PixelFormat format, IntPtr scan0);
		/// <summary>
		/// The HtmlCallback delegate is marshalled as an unmanaged function pointer.
		/// </summary>
		[DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_SetHost", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _SetHost(IntPtr inDoc, HtmlCallback inHost);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Page", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _get_Page(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_put_Page", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _put_Page(IntPtr inDoc, Int32 val);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Font", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _get_Font(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_put_Font", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _put_Font(IntPtr inDoc, Int32 val);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_FontSize", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _get_FontSize(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_put_FontSize", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _put_FontSize(IntPtr inDoc, Int32 val);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Double _get_Width(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_put_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _put_Width(IntPtr inDoc, Double val);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_HPos", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Double _get_HPos(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_put_HPos", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _put_HPos(IntPtr inDoc, Double val);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_VPos", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Double _get_VPos(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_put_VPos", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _put_VPos(IntPtr inDoc, Double val);
        /// <summary>
        /// The IntPtr-returning getters from here to _get_Transform, together with _get_Encryption
        /// and _get_Soup, hand back raw native pointers. Nothing here wraps them in a handle or
        /// manages their lifetime, so this class does not decide who owns or frees them.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Color", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _get_Color(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Pos", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _get_Pos(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Rect", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _get_Rect(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_MediaBox", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _get_MediaBox(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_CropBox", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _get_CropBox(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_TextStyle", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _get_TextStyle(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Transform", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _get_Transform(IntPtr inDoc);
        /// <summary>
        /// The BStr return attribute makes the marshaller turn the returned BSTR into a managed
        /// string and then free the BSTR, so the native side must allocate it as a BSTR. A null
        /// BSTR arrives as a null string. The same applies to _GetInfo, _get_Options, _get_Units,
        /// _GetOptionString and _InvokeMethod.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_License", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.BStr)] static extern string _get_License(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Root", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _get_Root(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Outline", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _get_Outline(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Layer", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _get_Layer(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_put_Layer", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _put_Layer(IntPtr inDoc, Int32 val);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_LayerCount", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _get_LayerCount(IntPtr inDoc);
        /// <summary>
        /// The Int32 results of the Add* imports are returned exactly as the native side produced
        /// them. No value is treated as a failure marker here, so any such check belongs to the
        /// caller.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddPage", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddPage(IntPtr inDoc, Int32 inPagePos);
        /// <summary>
        /// By default each bool argument is marshalled as a 4-byte Win32 BOOL, with any nonzero
        /// value read as true. This holds for every bool parameter in this class and for the value
        /// returned by _get_TopDown.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddFont", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddFont(IntPtr inDoc, String inFont, String inLang, bool inVert);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddText", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddText(IntPtr inDoc, String inText);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddHtml", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddHtml(IntPtr inDoc, String inText, Int32 inPrevID);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddLine", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddLine(IntPtr inDoc, Double inX1, Double inY1, Double inX2, Double inY2);
        /// <summary>
        /// inData is a bare pointer with a separate length. Nothing pins or copies it here, so the
        /// caller must keep at least inLen readable bytes at that address until the call returns. A
        /// managed byte[] would first need pinning, for example with a fixed block or
        /// GCHandle.Alloc with GCHandleType.Pinned. The error text arrives through the BStr out
        /// parameter and is freed the same way as a BStr return.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddImageData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddImageData(IntPtr inDoc, IntPtr inData, Int32 inLen, Int32 inPage, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        /// <summary>
        /// _AddImagePath and the next import have identical signatures but bind different entry
        /// points. Swapping the two names would still compile while calling different native code.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddImagePath", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddImagePath(IntPtr inDoc, String inPath, Int32 inPage, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddImageFile", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddImageFile(IntPtr inDoc, String inPath, Int32 inPage, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        /// <summary>
        /// inPaged and inDisableCache are Int32 rather than bool, so they cross as plain integers.
        /// No bool-to-BOOL conversion happens for them, unlike inTransparent in _AddImageObj.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddImageHtml", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddImageHtml(IntPtr inDoc, String inPath, Int32 inPaged, Int32 inWidth, Int32 inDisableCache, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddImageUrl", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddImageUrl(IntPtr inDoc, String inPath, Int32 inPaged, Int32 inWidth, Int32 inDisableCache, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddImageID", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddImageID(IntPtr inDoc, Int32 inID);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddImageCopy", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddImageCopy(IntPtr inDoc, Int32 inID);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddImageToChain", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddImageToChain(IntPtr inDoc, Int32 inID);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddImageObj", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddImageObj(IntPtr inDoc, IntPtr inImage, bool inTransparent, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        /// <summary>
        /// Both inDoc and inSrcDoc are native document pointers, and inRect is a further raw
        /// pointer. Each must still be valid, and in particular not yet passed to Delete, while the
        /// call runs.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddImageDoc", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddImageDoc(IntPtr inDoc, IntPtr inSrcDoc, Int32 inPage, IntPtr inRect);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_GetInfo", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.BStr)]static extern string _GetInfo(IntPtr inDoc, Int32 inID, String inType);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_FrameRect", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _FrameRect(IntPtr inDoc, Double inRX, Double inRY, bool inInside);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_FillRect", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _FillRect(IntPtr inDoc, Double inRX, Double inRY);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_DeleteItem", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _DeleteItem(IntPtr inDoc, Int32 inID);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_Save", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _Save(IntPtr inDoc, String inPath, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        /// <summary>
        /// On return outData and outLen describe memory owned by the native side. No managed copy
        /// is made here.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_GetData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _GetData(IntPtr inDoc, out IntPtr outData, out Int32 outLen, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        /// <summary>
        /// In this String overload the text goes out as UTF-16 and inLen is passed separately. The
        /// marshaller does not derive inLen from the string, so the two can disagree without any
        /// error here.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_ConvertTextToData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _ConvertTextToData(IntPtr inDoc, Int32 inID, String inStr, Int32 inLen, bool inHex, bool inNoBreak, out IntPtr outData, out Int32 outLen, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        /// <summary>
        /// This byte[] overload binds a different entry point, NDoc_ConvertATextToData. The array
        /// is pinned for the duration of the call and passed as a pointer to its first element, and
        /// a null array goes out as a null pointer. No check ties inLen to the array's Length.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_ConvertATextToData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _ConvertTextToData(IntPtr inDoc, Int32 inID, byte[] inStr, Int32 inLen, bool inHex, bool inNoBreak, out IntPtr outData, out Int32 outLen, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        /// <summary>
        /// _FreeData and _RenderFreeData are separate entry points that each take back a data
        /// pointer. Nothing here records which call produced a given pointer, so the caller has to
        /// track that itself.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_FreeData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _FreeData(IntPtr inData);
        /// <summary>
        /// inPW is an ordinary String, so a null reference goes out as a null pointer rather than
        /// an empty string.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_ReadPath", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _ReadPath(IntPtr inDoc, String inPath, String inPW, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_ReadData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _ReadData(IntPtr inDoc, IntPtr inData, Int32 inLen, String inPW, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_EmbedFont", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _EmbedFont(IntPtr inDoc, String inFont, String inLang, bool inVert, bool inSubset, bool inForceEmbed);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_SetInfo", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _SetInfo(IntPtr inDoc, Int32 inID, String inType, String inInfo);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddBookmark", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddBookmark(IntPtr inDoc,String inTitle, bool inExpanded);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddObject", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddObject(IntPtr inDoc, String Object);
        /// <summary>
        /// _Flatten and _Clear take only the document pointer, and the wrappers add nothing around
        /// them.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_Flatten", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _Flatten(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_Clear", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _Clear(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddGrid", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddGrid(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_PageNumber", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _get_PageNumber(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_put_PageNumber", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _put_PageNumber(IntPtr inDoc, Int32 val);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_PageCount", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _get_PageCount(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Encryption", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _get_Encryption(IntPtr inDoc);
        /// <summary>
        /// _Append takes two live document pointers. The second is only read as a pointer value
        /// here; this class neither frees it nor changes its ownership.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_Append", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _Append(IntPtr inDoc, IntPtr inDocToAdd);
        /// <summary>
        /// All six numeric parameters are Double, so the compiler cannot catch a swapped pair. The
        /// order here must match the native signature exactly, both in this import and in the
        /// AddArc wrapper.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddArc", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddArc(IntPtr inDoc, Double inStartDegrees, Double inEndDegrees, Double inCenterX, Double inCenterY, Double inRadiusX, Double inRadiusY, bool inFilled);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Options", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.BStr)]static extern string _get_Options(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_put_Options", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _put_Options(IntPtr inDoc, String inVal);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Units", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.BStr)]static extern string _get_Units(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_put_Units", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _put_Units(IntPtr inDoc, String inVal);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_TopDown", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern bool _get_TopDown(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_put_TopDown", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _put_TopDown(IntPtr inDoc, bool val);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_Soup", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr _get_Soup(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_get_ColorSpace", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _get_ColorSpace(IntPtr inDoc);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_put_ColorSpace", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _put_ColorSpace(IntPtr inDoc, Int32 val);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddColorSpaceFile", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddColorSpaceFile(IntPtr inDoc, String inPath, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddColorSpaceSpot", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddColorSpaceSpot(IntPtr inDoc, String inName, String inColor);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddOval", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddOval(IntPtr inDoc, bool inFilled);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddPie", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddPie(IntPtr inDoc, Double inStartDegrees, Double inEndDegrees, bool inFilled);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_AddPoly", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _AddPoly(IntPtr inDoc, String inPoints, bool inFilled);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_RemapPages", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _RemapPages(IntPtr inDoc, String inPages);
        /// <summary>
        /// Options are keyed by an Int32 number, and each value type has its own setter and getter,
        /// so a value crosses in its native type without any string conversion. The meaning of each
        /// option number is not defined in this file.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_SetOptionDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _SetOptionDouble(IntPtr inDoc, Int32 inOption, Double inVal);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_SetOptionString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _SetOptionString(IntPtr inDoc, Int32 inOption, String inVal);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_SetOptionInt", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _SetOptionInt(IntPtr inDoc, Int32 inOption, Int32 inVal);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_GetOptionDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Double _GetOptionDouble(IntPtr inDoc, Int32 inOption);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_GetOptionString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.BStr)]static extern string _GetOptionString(IntPtr inDoc, Int32 inOption);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_GetOptionInt", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _GetOptionInt(IntPtr inDoc, Int32 inOption);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_RenderSave", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _RenderSave(IntPtr inDoc, String inPath, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        /// <summary>
        /// _RenderGetData returns three out values. outRef is a pointer separate from outData and
        /// outLen, and nothing in this file interprets it.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_RenderGetData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _RenderGetData(IntPtr inDoc, String inPath, out IntPtr outData, out Int32 outLen, out IntPtr outRef, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_RenderFreeData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _RenderFreeData(IntPtr inData);
        /// <summary>
        /// The pixel buffer at inScan0 belongs to the caller. Only its address is passed, together
        /// with width, height and stride, so the buffer must stay valid and large enough for the
        /// whole call.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_RenderGetBitmap", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _RenderGetBitmap(IntPtr inDoc, Int32 inPixelFormat, Int32 inWidth, Int32 inHeight, Int32 inStride, IntPtr inScan0, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_GetUnderlyingStreamData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern void _GetUnderlyingStreamData(IntPtr inDoc, out IntPtr outData, out Int32 outLen);
        /// <summary>
        /// This import takes no document pointer and works on a bare buffer. All four integers are
        /// passed unchanged, with no bounds check between offset, length and size on the managed
        /// side.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_DecompressFlate", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] static extern Int32 _DecompressFlate(IntPtr inData, Int32 inSize, Int32 inOffset, Int32 inLength, out IntPtr outData, out Int32 outLen);
        /// <summary>
        /// _InvokeMethod is a generic dispatch: a method number, an index, flags and a parameter
        /// string go in, and a BSTR result plus an error BSTR come out. Both strings are converted
        /// and freed by the marshaller.
        /// </summary>
        [DllImport("ABCpdfCE6.dll", EntryPoint = "NDoc_InvokeMethod", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.BStr)]static extern string _InvokeMethod(IntPtr inDoc, Int32 inMethod, Int32 inIndex, Int32 inFlags, String inParams, [MarshalAs(UnmanagedType.BStr)]out string outErr);
        #endregion
        #endregion

        #region methods
        /// <summary>
        /// The page argument is marked IDispatch, so when native code calls back, the handler
        /// receives a COM runtime-callable wrapper around that object rather than a raw pointer.
        /// The name arrives already converted from a BSTR. No UnmanagedFunctionPointer attribute is
        /// present, so the runtime's default unmanaged calling convention for delegates applies.
        /// </summary>
        public delegate void HtmlCallback([MarshalAs(UnmanagedType.BStr)]string name, [MarshalAs(UnmanagedType.IDispatch)]Object page);
        /// <summary>
        /// Passes two null pointers, giving the native constructor no method list and no size list.
        /// </summary>
        public static IntPtr New() { return _New(IntPtr.Zero, IntPtr.Zero); }
        /// <summary>
        /// A fresh StructSizeList is built on each call with the argument false. Both lists are
        /// passed by reference to this method's own storage. That address is valid only until the
        /// call returns, so any use the native side makes of the lists after New returns must rely
        /// on its own copy.
        /// </summary>
        public static IntPtr New(ManagedMethodList methodList) { StructSizeList structSizeList = new StructSizeList(false); return _New(ref methodList, ref structSizeList); }
        /// <summary>
        /// After this call the pointer must not be passed to any other method here, because nothing
        /// in the class marks it as released. Whatever IntPtr the native side returns is handed
        /// back unchanged.
        /// </summary>
        public static IntPtr Delete(IntPtr inDoc) { return _Delete(inDoc); }
        public static IntPtr GenericCallback(IntPtr data, IntPtr @params) { return _GenericCallback(data, @params); }
        /// <summary>
        /// This is a public forwarder for the bitmap callback entry point. width, height, stride
        /// and scan0 pass through in the same order, and format crosses as its enum integer.
        /// </summary>
        public static IntPtr BitmapCallback(IntPtr data, Int32 width, Int32 height, Int32 stride, PixelFormat format, IntPtr scan0) { return _BitmapCallback(data, width, height, stride, format, scan0); }
		/// <summary>
		/// The marshaller keeps inHost's delegate reachable only for the duration of this call. If
		/// the native side stores the function pointer, the caller must hold a reference to the
		/// delegate for as long as it may be called back; otherwise a later callback can reach a
		/// collected delegate.
		/// </summary>
		public static void SetHost(IntPtr inDoc, HtmlCallback inHost) { _SetHost(inDoc, inHost); }
        
		/// <summary>
		/// Each get_/put_ pair reads or writes one value on the native document. No value is cached
		/// here, so every read goes back to the native side.
		/// </summary>
		public static Int32 get_Page(IntPtr inDoc) { return _get_Page(inDoc); }
        public static void put_Page(IntPtr inDoc, Int32 val) { _put_Page(inDoc, val); }
        public static Int32 get_Font(IntPtr inDoc) { return _get_Font(inDoc); }
        public static void put_Font(IntPtr inDoc, Int32 val) { _put_Font(inDoc, val); }
        public static Int32 get_FontSize(IntPtr inDoc) { return _get_FontSize(inDoc); }
        public static void put_FontSize(IntPtr inDoc, Int32 val) { _put_FontSize(inDoc, val); }
        public static Double get_Width(IntPtr inDoc) { return _get_Width(inDoc); }
        public static void put_Width(IntPtr inDoc, Double val) { _put_Width(inDoc, val); }
        public static Double get_HPos(IntPtr inDoc) { return _get_HPos(inDoc); }
        public static void put_HPos(IntPtr inDoc, Double val) { _put_HPos(inDoc, val); }
        public static Double get_VPos(IntPtr inDoc) { return _get_VPos(inDoc); }
        public static void put_VPos(IntPtr inDoc, Double val) { _put_VPos(inDoc, val); }
        public static IntPtr get_Color(IntPtr inDoc) { return _get_Color(inDoc); }
        public static IntPtr get_Pos(IntPtr inDoc) { return _get_Pos(inDoc); }
        public static IntPtr get_Rect(IntPtr inDoc) { return _get_Rect(inDoc); }
        public static IntPtr get_MediaBox(IntPtr inDoc) { return _get_MediaBox(inDoc); }
        public static IntPtr get_CropBox(IntPtr inDoc) { return _get_CropBox(inDoc); }
        public static IntPtr get_TextStyle(IntPtr inDoc) { return _get_TextStyle(inDoc); }
        public static IntPtr get_Transform(IntPtr inDoc) { return _get_Transform(inDoc); }
        /// <summary>
        /// The returned string is a managed copy; the BSTR behind it has already been freed by the
        /// marshaller.
        /// </summary>
        public static string get_License(IntPtr inDoc) { return _get_License(inDoc); }
		public static Int32 get_Root(IntPtr inDoc) { return _get_Root(inDoc); }
        public static Int32 get_Outline(IntPtr inDoc) { return _get_Outline(inDoc); }
        public static Int32 get_Layer(IntPtr inDoc) { return _get_Layer(inDoc); }
        public static void put_Layer(IntPtr inDoc, Int32 val) { _put_Layer(inDoc, val); }
        public static Int32 get_LayerCount(IntPtr inDoc) { return _get_LayerCount(inDoc); }
        /// <summary>
        /// inPagePos is forwarded as given, and the returned Int32 is not checked.
        /// </summary>
        public static Int32 AddPage(IntPtr inDoc, Int32 inPagePos) { return _AddPage(inDoc, inPagePos); }
        public static Int32 AddFont(IntPtr inDoc, String inFont, String inLang, bool inVert) { return _AddFont(inDoc, inFont, inLang, inVert); }
        public static Int32 AddText(IntPtr inDoc, String inText) { return _AddText(inDoc, inText); }
        /// <summary>
        /// inPrevID is an Int32 supplied by the caller. This wrapper does not check that it came
        /// from an earlier AddHtml result.
        /// </summary>
        public static Int32 AddHtml(IntPtr inDoc, String inText, Int32 inPrevID) { return _AddHtml(inDoc, inText, inPrevID); }
        public static Int32 AddLine(IntPtr inDoc, Double inX1, Double inY1, Double inX2, Double inY2) { return _AddLine(inDoc, inX1, inY1, inX2, inY2); }
        /// <summary>
        /// Every wrapper with an outErr parameter simply surfaces the native error text. The
        /// integer result is returned whether or not outErr is set, so a caller has to inspect
        /// outErr after each call to detect failure.
        /// </summary>
        public static Int32 AddImageData(IntPtr inDoc, IntPtr inData, Int32 inLen, Int32 inPage, out string outErr) { return _AddImageData(inDoc, inData, inLen, inPage, out outErr); }
        public static Int32 AddImagePath(IntPtr inDoc, String inPath, Int32 inPage, out string outErr) { return _AddImagePath(inDoc, inPath, inPage, out outErr); }
        public static Int32 AddImageFile(IntPtr inDoc, String inPath, Int32 inPage, out string outErr) { return _AddImageFile(inDoc, inPath, inPage, out outErr); }
        public static Int32 AddImageHtml(IntPtr inDoc, String inPath, Int32 inPaged, Int32 inWidth, Int32 inDisableCache, out string outErr) { return _AddImageHtml(inDoc, inPath, inPaged, inWidth, inDisableCache, out outErr); }
        public static Int32 AddImageUrl(IntPtr inDoc, String inPath, Int32 inPaged, Int32 inWidth, Int32 inDisableCache, out string outErr) { return _AddImageUrl(inDoc, inPath, inPaged, inWidth, inDisableCache, out outErr); }
        /// <summary>
        /// AddImageID, AddImageCopy and AddImageToChain each pass a caller-supplied Int32 ID
        /// straight through with no validation. An ID that does not exist in the native document is
        /// only detectable by the native side.
        /// </summary>
        public static Int32 AddImageID(IntPtr inDoc, Int32 inID) { return _AddImageID(inDoc, inID); }
        public static Int32 AddImageCopy(IntPtr inDoc, Int32 inID) { return _AddImageCopy(inDoc, inID); }
        public static Int32 AddImageToChain(IntPtr inDoc, Int32 inID) { return _AddImageToChain(inDoc, inID); }
        public static Int32 AddImageObj(IntPtr inDoc, IntPtr inImage, bool inTransparent, out string outErr) { return _AddImageObj(inDoc, inImage, inTransparent, out outErr); }
        /// <summary>
        /// inRect is a raw pointer, for instance one obtained from a getter such as get_Rect on
        /// either document. This wrapper does not care which document it came from.
        /// </summary>
        public static Int32 AddImageDoc(IntPtr inDoc, IntPtr inSrcDoc, Int32 inPage, IntPtr inRect) { return _AddImageDoc(inDoc, inSrcDoc, inPage, inRect); }
        public static string GetInfo(IntPtr inDoc, Int32 inID, String inType) { return _GetInfo(inDoc, inID, inType); }
        public static Int32 FrameRect(IntPtr inDoc, Double inRX, Double inRY, bool inInside) { return _FrameRect(inDoc, inRX, inRY, inInside); }
        public static Int32 FillRect(IntPtr inDoc, Double inRX, Double inRY) { return _FillRect(inDoc, inRX, inRY); }
        public static void DeleteItem(IntPtr inDoc, Int32 inID) { _DeleteItem(inDoc, inID); }
        /// <summary>
        /// Save returns nothing, so outErr is the only failure signal visible here.
        /// </summary>
        public static void Save(IntPtr inDoc, String inPath, out string outErr) { _Save(inDoc, inPath, out outErr); }
        /// <summary>
        /// To use the result, copy it into managed memory, for example Marshal.Copy(outData,
        /// buffer, 0, outLen) into a new byte[outLen]. With outLen 2048 that fills a 2048-byte
        /// array. Until the copy is made, the bytes exist only at the native address.
        /// </summary>
        public static void GetData(IntPtr inDoc, out IntPtr outData, out Int32 outLen, out string outErr) { _GetData(inDoc, out outData, out outLen, out outErr); }
        /// <summary>
        /// Both ConvertTextToData overloads share the same out values. Which native entry point
        /// runs depends only on whether the text is a String or a byte[].
        /// </summary>
        public static void ConvertTextToData(IntPtr inDoc, Int32 inID, String inStr, Int32 inLen, bool inHex, bool inNoBreak, out IntPtr outData, out Int32 outLen, out string outErr) { _ConvertTextToData(inDoc, inID, inStr, inLen, inHex, inNoBreak, out outData, out outLen, out outErr); }
        public static void ConvertTextToData(IntPtr inDoc, Int32 inID, byte[] inStr, Int32 inLen, bool inHex, bool inNoBreak, out IntPtr outData, out Int32 outLen, out string outErr) { _ConvertTextToData(inDoc, inID, inStr, inLen, inHex, inNoBreak, out outData, out outLen, out outErr); }
        /// <summary>
        /// This wrapper takes only a pointer, so it cannot check where that pointer came from or
        /// whether it was already passed here.
        /// </summary>
        public static void FreeData(IntPtr inData) { _FreeData(inData); }
        public static void ReadPath(IntPtr inDoc, String inPath, String inPW, out string outErr) { _ReadPath(inDoc, inPath, inPW, out outErr); }
        /// <summary>
        /// ReadData has the same memory rule as AddImageData: inLen bytes at inData must stay valid
        /// and unchanged during the call.
        /// </summary>
        public static void ReadData(IntPtr inDoc, IntPtr inData, Int32 inLen, String inPW, out string outErr) { _ReadData(inDoc, inData, inLen, inPW, out outErr); }
        /// <summary>
        /// EmbedFont takes the same first three arguments as AddFont plus two more flags. Both go
        /// through separate native entry points, so choosing one over the other changes the native
        /// call, not just the flag values.
        /// </summary>
        public static Int32 EmbedFont(IntPtr inDoc, String inFont, String inLang, bool inVert, bool inSubset, bool inForceEmbed) { return _EmbedFont(inDoc, inFont, inLang, inVert, inSubset, inForceEmbed); }
        public static void SetInfo(IntPtr inDoc, Int32 inID, String inType, String inInfo) { _SetInfo(inDoc, inID, inType, inInfo); }
        public static Int32 AddBookmark(IntPtr inDoc, String inTitle, bool inExpanded) { return _AddBookmark(inDoc, inTitle, inExpanded); }
        /// <summary>
        /// The parameter named Object shadows the System.Object keyword alias only by name. It is
        /// an ordinary string passed as UTF-16.
        /// </summary>
        public static Int32 AddObject(IntPtr inDoc, String Object) { return _AddObject(inDoc, Object); }
        public static Int32 Flatten(IntPtr inDoc) { return _Flatten(inDoc); }
        /// <summary>
        /// Clear and Delete are different entry points. This class gives no indication that Clear
        /// releases the pointer, so Delete is still the call that ends the pointer's use.
        /// </summary>
        public static void Clear(IntPtr inDoc) { _Clear(inDoc); }
        public static Int32 AddGrid(IntPtr inDoc) { return _AddGrid(inDoc); }
        /// <summary>
        /// get_PageNumber and get_Page call different native entry points. Both return Int32, so
        /// the compiler cannot flag one used in place of the other.
        /// </summary>
        public static Int32 get_PageNumber(IntPtr inDoc) { return _get_PageNumber(inDoc); }
        public static void put_PageNumber(IntPtr inDoc, Int32 val) { _put_PageNumber(inDoc, val); }
        public static Int32 get_PageCount(IntPtr inDoc) { return _get_PageCount(inDoc); }
        public static IntPtr get_Encryption(IntPtr inDoc) { return _get_Encryption(inDoc); }
        /// <summary>
        /// Both pointers are forwarded unchanged. inDocToAdd still has to be released on its own
        /// through Delete when it is no longer needed, because this class never frees it.
        /// </summary>
        public static void Append(IntPtr inDoc, IntPtr inDocToAdd) { _Append(inDoc, inDocToAdd); }
        /// <summary>
        /// The eight arguments are forwarded in declaration order. Six are Double, so keep the
        /// order when editing either this call or the import.
        /// </summary>
        public static Int32 AddArc(IntPtr inDoc, Double inStartDegrees, Double inEndDegrees, Double inCenterX, Double inCenterY, Double inRadiusX, Double inRadiusY, bool inFilled) { return _AddArc(inDoc, inStartDegrees, inEndDegrees, inCenterX, inCenterY, inRadiusX, inRadiusY, inFilled); }
        public static string get_Options(IntPtr inDoc) { return _get_Options(inDoc); }
        /// <summary>
        /// Options and Units travel as whole strings in both directions. No parsing or validation
        /// happens in managed code.
        /// </summary>
        public static void put_Options(IntPtr inDoc, String inVal) { _put_Options(inDoc, inVal); }
        public static string get_Units(IntPtr inDoc) { return _get_Units(inDoc); }
        public static void put_Units(IntPtr inDoc, String inVal) { _put_Units(inDoc, inVal); }
        /// <summary>
        /// The bool is converted from a 4-byte BOOL, so any nonzero native result reads as true.
        /// </summary>
        public static bool get_TopDown(IntPtr inDoc) { return _get_TopDown(inDoc); }
        public static void put_TopDown(IntPtr inDoc, bool val) { _put_TopDown(inDoc, val); }
        public static IntPtr get_Soup(IntPtr inDoc) { return _get_Soup(inDoc); }
        public static Int32 get_ColorSpace(IntPtr inDoc) { return _get_ColorSpace(inDoc); }
        public static void put_ColorSpace(IntPtr inDoc, Int32 val) { _put_ColorSpace(inDoc, val); }
        /// <summary>
        /// AddColorSpaceFile is the only color-space call here with an outErr. AddColorSpaceSpot
        /// reports nothing beyond its Int32 result.
        /// </summary>
        public static Int32 AddColorSpaceFile(IntPtr inDoc, String inPath, out string outErr) { return _AddColorSpaceFile(inDoc, inPath, out outErr); }
        public static Int32 AddColorSpaceSpot(IntPtr inDoc, String inName, String inColor) { return _AddColorSpaceSpot(inDoc, inName, inColor); }
        public static Int32 AddOval(IntPtr inDoc, bool inFilled) { return _AddOval(inDoc, inFilled); }
        public static Int32 AddPie(IntPtr inDoc, Double inStartDegrees, Double inEndDegrees, bool inFilled) { return _AddPie(inDoc, inStartDegrees, inEndDegrees, inFilled); }
        /// <summary>
        /// inPoints is a single string of points forwarded as UTF-16. Its format is checked, if at
        /// all, only by the native side.
        /// </summary>
        public static Int32 AddPoly(IntPtr inDoc, String inPoints, bool inFilled) { return _AddPoly(inDoc, inPoints, inFilled); }
        /// <summary>
        /// RemapPages returns nothing and has no outErr, so nothing in this wrapper shows whether
        /// the remap succeeded.
        /// </summary>
        public static void RemapPages(IntPtr inDoc, String inPages) { _RemapPages(inDoc, inPages); }
        /// <summary>
        /// The three setters and three getters must agree with the native type of each option
        /// number. Calling SetOptionInt for an option the native side stores as a Double is not
        /// caught here.
        /// </summary>
        public static void SetOptionDouble(IntPtr inDoc, Int32 inOption, Double inVal) { _SetOptionDouble(inDoc, inOption, inVal); }
        public static void SetOptionString(IntPtr inDoc, Int32 inOption, String inVal) { _SetOptionString(inDoc, inOption, inVal); }
        public static void SetOptionInt(IntPtr inDoc, Int32 inOption, Int32 inVal) { _SetOptionInt(inDoc, inOption, inVal); }
        public static Double GetOptionDouble(IntPtr inDoc, Int32 inOption) { return _GetOptionDouble(inDoc, inOption); }
        public static string GetOptionString(IntPtr inDoc, Int32 inOption) { return _GetOptionString(inDoc, inOption); }
        public static Int32 GetOptionInt(IntPtr inDoc, Int32 inOption) { return _GetOptionInt(inDoc, inOption); }
        public static void RenderSave(IntPtr inDoc, String inPath, out string outErr) { _RenderSave(inDoc, inPath, out outErr); }
        /// <summary>
        /// outData, outLen and outRef all come back as raw values. The data is still native memory
        /// and must be copied before use. This class exposes RenderFreeData as the entry point that
        /// takes a render data pointer back.
        /// </summary>
        public static void RenderGetData(IntPtr inDoc, String inPath, out IntPtr outData, out Int32 outLen, out IntPtr outRef, out string outErr) { _RenderGetData(inDoc, inPath, out outData, out outLen, out outRef, out outErr); }
        public static void RenderFreeData(IntPtr inData) { _RenderFreeData(inData); }
		/// <summary>
		/// Typical use is to lock a System.Drawing Bitmap and pass its BitmapData fields. For
		/// example, a 200 by 100 Format32bppArgb bitmap locks with Stride 800 (200 pixels times 4
		/// bytes), and that value goes in as inStride with Scan0 as inScan0. The bitmap must stay
		/// locked until this call returns.
		/// </summary>
		public static void RenderGetBitmap(IntPtr inDoc, int inPixelFormat, int inWidth, int inHeight, int inStride, IntPtr inScan0, out string outErr) { _RenderGetBitmap(inDoc, inPixelFormat, inWidth, inHeight, inStride, inScan0, out outErr); }
		/// <summary>
		/// Unlike GetData, this call has no outErr. An empty result can only be recognised from the
		/// returned pointer and length themselves.
		/// </summary>
		public static void GetUnderlyingStreamData(IntPtr inDoc, out IntPtr outData, out Int32 outLen) { _GetUnderlyingStreamData(inDoc, out outData, out outLen); }
        /// <summary>
        /// This is the only method besides New that takes no document pointer. The returned Int32
        /// and the out buffer are surfaced unchanged, with no range checks on the managed side.
        /// </summary>
        public static Int32 DecompressFlate(IntPtr inData, Int32 inSize, Int32 inOffset, Int32 inLength, out IntPtr outData, out Int32 outLen) { return _DecompressFlate(inData, inSize, inOffset, inLength, out outData, out outLen); }
		/// <summary>
		/// The result string and outErr are both managed copies, so either can be kept after the
		/// call without any native cleanup.
		/// </summary>
		public static string InvokeMethod(IntPtr inDoc, Int32 inMethod, Int32 inIndex, Int32 inFlags, String inParams, out string outErr) { return _InvokeMethod(inDoc, inMethod, inIndex, inFlags, inParams, out outErr); }
		#endregion
    }
    #endregion
}
