/*
 * Declares the native document functions of ABCpdfCE3.dll as static externs that take the IntPtr
 * handle from New as their first argument, inDoc. A caller creates a handle with New, changes
 * per-document values through the get_/put_ pairs, calls the Add*, rectangle, read, save and data
 * functions on that handle, and finally passes it to Delete; nothing here enforces that order.
 * Several getters hand back further raw IntPtr values, and Append and AddImageDoc take a second
 * document handle. Several calls also return an out string, outErr, beside their result, so
 * failures reported that way do not surface as exceptions from these declarations.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf3
{
	/// <summary>
	/// No access modifier is given, so the class is internal. It keeps no handle or other state;
	/// every call needs the caller's inDoc.
	/// </summary>
	class NDoc
	{
		/// <summary>
		/// The returned IntPtr is untracked by the runtime. Nothing releases the native document
		/// unless this same value reaches Delete.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_New", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr New();

		/// <summary>
		/// The IntPtr returned here is discarded by nothing in these declarations; whatever it
		/// carries is left to the caller.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Delete(IntPtr inDoc);
		/// <summary>
		/// Page, Font and FontSize cross as 32-bit ints by value. Width and the positions below
		/// cross as 64-bit doubles, so fractional values survive the call.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_Page", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_Page(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_put_Page", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Page(IntPtr inDoc, [In] int val);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_Font", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_Font(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_put_Font", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Font(IntPtr inDoc, [In] int val);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_FontSize", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_FontSize(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_put_FontSize", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_FontSize(IntPtr inDoc, [In] int val);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern double get_Width(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_put_Width", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Width(IntPtr inDoc, [In] double val);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_HPos", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern double get_HPos(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_put_HPos", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_HPos(IntPtr inDoc, [In] double val);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_VPos", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern double get_VPos(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_put_VPos", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_VPos(IntPtr inDoc, [In] double val);
		/// <summary>
		/// Returns a raw pointer, not an owned object; nothing here frees it. By type alone it
		/// could be passed to the NColor functions, and the marshaler cannot check that it refers
		/// to the expected kind of native object.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_Color", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr get_Color(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_Pos", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr get_Pos(IntPtr inDoc);
		/// <summary>
		/// Like get_Pos and the getters after it, this returns an unmanaged pointer whose lifetime
		/// is decided by the native side, not by these declarations.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_Rect", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr get_Rect(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_MediaBox", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr get_MediaBox(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_TextStyle", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr get_TextStyle(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_Transform", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr get_Transform(IntPtr inDoc);
		/// <summary>
		/// BStr marshaling copies the native string into a managed one and frees the BSTR with
		/// SysFreeString. The native side must allocate it that way, and the caller frees nothing.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_License", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
        public static extern string get_License(IntPtr inDoc);
		/// <summary>
		/// Returns a bare int; get_Layer, put_Layer and get_LayerCount below also exchange plain
		/// ints with no range check on the managed side.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_Root", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_Root(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_Layer", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_Layer(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_put_Layer", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Layer(IntPtr inDoc, [In] int val);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_LayerCount", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_LayerCount(IntPtr inDoc);
		/// <summary>
		/// inPagePos and the int result are passed through unchanged. Any meaning or check of their
		/// values happens in native code.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddPage", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddPage(IntPtr inDoc, [In] int inPagePos);
		/// <summary>
		/// Each bool is marshaled by default as a 4-byte Win32 BOOL, 0 for false and nonzero for
		/// true, so the native parameter is expected to be 32 bits wide. Both strings travel as
		/// UTF-16 pointers.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddFont", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddFont(IntPtr inDoc, string inFont, string inLang, bool inVert);
		/// <summary>
		/// A string parameter without [In] is still passed in only. The native side gets a UTF-16
		/// buffer that is not guaranteed to stay valid after the call returns.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddText", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddText(IntPtr inDoc, string inText);
		/// <summary>
		/// inPrevID is an int of the same type as the Add* results, passed by value with no check
		/// here.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddHTML", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddHTML(IntPtr inDoc, string inText, [In] int inPrevID);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddLine", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddLine(IntPtr inDoc, [In] double inX1, [In] double inY1, [In] double inX2, [In] double inY2);
		/// <summary>
		/// inData is passed through as a bare address. It must point to unmanaged or pinned memory
		/// holding at least inLen bytes for the whole call; a managed byte[] has to be pinned
		/// first, for example with GCHandle or fixed. outErr comes back as a native UTF-16 string
		/// that the marshaler copies and then frees with CoTaskMemFree.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddImageData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddImageData(IntPtr inDoc, [In] IntPtr inData, [In] int inLen, [In] int inPage, [Out] out string outErr);
		/// <summary>
		/// outErr follows the same rule as in AddImageData: the native side must allocate it with
		/// CoTaskMemAlloc, or pass null, which arrives as a null managed string.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddImagePath", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddImagePath(IntPtr inDoc, string inPath, [In] int inPage, [Out] out string outErr);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddImageID", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddImageID(IntPtr inDoc, [In] int inID);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddImageObj", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddImageObj(IntPtr inDoc, [In] IntPtr inImage);
		/// <summary>
		/// inSrcDoc is a second document handle from New and inRect is a raw pointer. Both must
		/// stay valid for the call, and neither is checked by the marshaler.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddImageDoc", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddImageDoc(IntPtr inDoc, [In] IntPtr inSrcDoc, [In] int inPage, [In] IntPtr inRect);
		/// <summary>
		/// The inID and inType pair here has the same shape as in SetInfo. The BStr result is
		/// copied and freed by the marshaler.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_GetInfo", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
        public static extern string GetInfo(IntPtr inDoc, [In] int inID, string inType);
		/// <summary>
		/// inRX and inRY are doubles passed by value, in the same order for FrameRect and FillRect.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_FrameRect", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FrameRect(IntPtr inDoc, [In] double inRX, [In] double inRY);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_FillRect", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FillRect(IntPtr inDoc, [In] double inRX, [In] double inRY);
		/// <summary>
		/// Returns nothing, so nothing in this declaration reports whether inID matched anything.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_DeleteItem", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeleteItem(IntPtr inDoc, [In] int inID);
		/// <summary>
		/// Save returns void, so outErr is the only value it hands back. Its native string is
		/// copied and freed with CoTaskMemFree by the marshaler.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_Save", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Save(IntPtr inDoc, string inPath, [Out] out string outErr);
		/// <summary>
		/// outData is unmanaged memory the marshaler does not manage. The caller copies outLen
		/// bytes out, for example with Marshal.Copy, before handing the pointer to FreeData.
		/// Reading past outLen, or reading after FreeData, touches memory the runtime cannot guard.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_GetData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetData(IntPtr inDoc, [Out] out IntPtr outData, [Out] out int outLen, [Out] out string outErr);
		/// <summary>
		/// Takes the raw pointer as given; the marshaler cannot tell whether it came from GetData
		/// or was already released.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_FreeData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void FreeData(IntPtr inData);
		/// <summary>
		/// inPW is an ordinary UTF-16 string parameter, so passing null sends a null pointer rather
		/// than an empty buffer.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_ReadPath", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReadPath(IntPtr inDoc, string inPath, string inPW, [Out] out string outErr);
		/// <summary>
		/// Same buffer rule as AddImageData: inData must stay pinned or unmanaged and hold inLen
		/// bytes until the call returns.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_ReadData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReadData(IntPtr inDoc, [In] IntPtr inData, [In] int inLen, string inPW, [Out] out string outErr);
		/// <summary>
		/// Both inVert and inSubset are marshaled as 4-byte Win32 BOOLs. Swapping them compiles
		/// silently, because they share a type.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_EmbedFont", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int EmbedFont(IntPtr inDoc, string inFont, string inLang, bool inVert, bool inSubset);
		/// <summary>
		/// This takes the same (inID, inType) pair as GetInfo plus the value to store. It returns
		/// void, so any failure is not visible through this declaration.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_SetInfo", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetInfo(IntPtr inDoc, [In] int inID, string inType, string inInfo);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddBookmark", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddBookmark(IntPtr inDoc, string inTitle, bool inExpanded);
		/// <summary>
		/// The parameter name Object is used as it stands; it is an ordinary UTF-16 string
		/// argument.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddObject", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddObject(IntPtr inDoc, string Object);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_Flatten", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Flatten(IntPtr inDoc);
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_Clear", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Clear(IntPtr inDoc);
 		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddGrid", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddGrid(IntPtr inDoc);
 		/// <summary>
 		/// put_PageNumber's val lacks [In] unlike the other setters, which makes no difference for
 		/// an int passed by value.
 		/// </summary>
 		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_PageNumber", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_PageNumber(IntPtr inDoc);
 		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_put_PageNumber", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_PageNumber(IntPtr inDoc, int val);
 		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_PageCount", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_PageCount(IntPtr inDoc);
 		/// <summary>
 		/// Returns another raw native pointer with no ownership transferred to managed code.
 		/// </summary>
 		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_Encryption", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr get_Encryption(IntPtr inDoc);
		/// <summary>
		/// inDocToAdd is a second handle from New. Passing the same value as inDoc is not prevented
		/// here.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_Append", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Append(IntPtr inDoc, [In] IntPtr inDocToAdd);
 		/// <summary>
 		/// Six doubles pass in the order start angle, end angle, center X, center Y, radius X,
 		/// radius Y. All share one type, so misordered arguments still compile.
 		/// </summary>
 		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_AddArc", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddArc(IntPtr inDoc, double inStartDegrees, double inEndDegrees, double inCenterX, double inCenterY, double inRadiusX, double inRadiusY);
		/// <summary>
		/// Options come back as a BSTR copied and freed by the marshaler.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_get_Options", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.BStr)]
        public static extern string get_Options(IntPtr inDoc);
		/// <summary>
		/// inVal crosses as a UTF-16 pointer valid only during the call, mirroring get_Options.
		/// </summary>
		[DllImport("ABCpdfCE3.dll", EntryPoint = "NDoc_put_Options", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void put_Options(IntPtr inDoc, [In] string inVal);

	}
}
