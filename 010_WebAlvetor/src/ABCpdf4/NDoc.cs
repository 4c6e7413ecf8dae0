/*
 * Declares the managed entry points into the native library ABCpdfCE4.dll, so C# code can create,
 * edit, read and save documents held on the native side. Each call except New takes an IntPtr
 * document handle as its first argument, and New is the only entry shown that produces one, so New
 * must run before every other call on a document. Data crosses the boundary as plain values,
 * UTF-16 strings, BSTR strings and raw pointers. The class keeps no state; the handle and any
 * pointers it returns belong to the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf4 {
	/// <summary>
	/// The class is only static extern declarations and is never instantiated. Every attribute
	/// names its export explicitly, so the C# method names can drop the NDoc_ prefix used by the
	/// DLL. ExactSpelling stops the runtime from also probing for A or W suffixed names. Cdecl
	/// means the caller pops the stack, which must match how the DLL exports these functions or the
	/// stack is corrupted. SetLastError lets the caller read the native error code through
	/// Marshal.GetLastWin32Error straight after a call.
	/// </summary>
	internal sealed class NDoc {
		/// <summary>
		/// The returned IntPtr is an unmanaged handle that the garbage collector does not track, so
		/// nothing frees it unless Delete is called on it.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_New", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr New();

		/// <summary>
		/// Takes a handle from New. Once it has run, that handle must not be passed to any other
		/// entry point.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_Delete", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr Delete(IntPtr inDoc);

		/// <summary>
		/// The get_/put_ pairs mirror the DLL's property accessors one to one: a getter takes only
		/// the handle, and its setter takes the handle and a value of the same type.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Page", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int get_Page(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_put_Page", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Page(IntPtr inDoc, int val);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Font", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int get_Font(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_put_Font", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Font(IntPtr inDoc, int val);
		/// <summary>
		/// Font and FontSize cross the boundary as 32-bit ints, while Width, HPos and VPos below
		/// use doubles, so a value passed to a setter must match its getter's type.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_FontSize", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int get_FontSize(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_put_FontSize", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void put_FontSize(IntPtr inDoc, int val);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Width", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern double get_Width(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_put_Width", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Width(IntPtr inDoc, double val);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_HPos", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern double get_HPos(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_put_HPos", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void put_HPos(IntPtr inDoc, double val);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_VPos", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern double get_VPos(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_put_VPos", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void put_VPos(IntPtr inDoc, double val);
		/// <summary>
		/// These getters return raw pointers to native objects. The marshaler does no conversion on
		/// them, so their lifetime is governed by the native side, not by the garbage collector.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Color", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_Color(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Pos", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_Pos(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Rect", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_Rect(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_MediaBox", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_MediaBox(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_TextStyle", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_TextStyle(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Transform", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_Transform(IntPtr inDoc);

		/// <summary>
		/// With the BStr return attribute, the marshaler copies the native BSTR into a managed
		/// string and then frees the BSTR, so the caller never touches the native memory.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_License", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_License(IntPtr inDoc);

		/// <summary>
		/// Root, Layer and LayerCount are plain ints. Only Layer has a setter, so Root and
		/// LayerCount can be read but not written through this class.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Root", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int get_Root(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Layer", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int get_Layer(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_put_Layer", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Layer(IntPtr inDoc, int val);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_LayerCount", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int get_LayerCount(IntPtr inDoc);

		/// <summary>
		/// The int that AddPage and the other Add calls return comes back unchanged from the native
		/// side, in the same form that DeleteItem, GetInfo, SetInfo and the AddImage ID calls
		/// accept.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddPage", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddPage(IntPtr inDoc, int inPagePos);
		/// <summary>
		/// With CharSet.Unicode, each string argument is passed as a null-terminated UTF-16 pointer
		/// that is only valid for the duration of the call. A C# bool is marshaled as a 4-byte
		/// Win32 BOOL by default.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddFont", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddFont(IntPtr inDoc, string inFont, string inLang, bool inVert);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddText", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddText(IntPtr inDoc, string inText);
		/// <summary>
		/// inPrevID takes an int of the same form that these Add calls return.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddHtml", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddHtml(IntPtr inDoc, string inText, int inPrevID);
		/// <summary>
		/// The four coordinates are passed as doubles, in whatever units the native document is set
		/// to through put_Units.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddLine", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddLine(IntPtr inDoc, double inX1, double inY1, double inX2, double inY2);

		/// <summary>
		/// inData must point to unmanaged or pinned memory holding inLen bytes that stay valid
		/// until the call returns. A managed byte[] has to be pinned or copied to native memory
		/// first. The out BStr parameter is converted to a managed string and freed by the
		/// marshaler.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddImageData", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddImageData(IntPtr inDoc, IntPtr inData, int inLen, int inPage,
		                                      [MarshalAs(UnmanagedType.BStr)] out string outErr);
		/// <summary>
		/// AddImagePath and AddImageFile have identical signatures. Each passes a path string and a
		/// page number, and reports failure text through outErr.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddImagePath", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddImagePath(IntPtr inDoc, string inPath, int inPage,
		                                      [MarshalAs(UnmanagedType.BStr)] out string outErr);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddImageFile", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddImageFile(IntPtr inDoc, string inPath, int inPage,
		                                      [MarshalAs(UnmanagedType.BStr)] out string outErr);

		/// <summary>
		/// The three int flags are passed as raw 32-bit values. AddImageUrl below has the same
		/// signature.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddImageHtml", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddImageHtml(IntPtr inDoc, string inPath,  int inPaged, int inWidth, int inDisableCache,
		                                      [MarshalAs(UnmanagedType.BStr)] out string outErr);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddImageUrl", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddImageUrl(IntPtr inDoc, string inPath, int inPaged, int inWidth, int inDisableCache,
		                                     [MarshalAs(UnmanagedType.BStr)] out string outErr);
		/// <summary>
		/// These four calls take only the handle plus an int ID or a native image pointer, and
		/// return an int without any error string.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddImageID", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddImageID(IntPtr inDoc, int inID);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddImageCopy", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddImageCopy(IntPtr inDoc, int inID);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddImageToChain", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddImageToChain(IntPtr inDoc, int inID);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddImageObj", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddImageObj(IntPtr inDoc, IntPtr inImage, bool inTransparent);

		/// <summary>
		/// Passes a second document handle as inSrcDoc, so both handles must still be live,
		/// together with a native rect pointer such as one returned by get_Rect.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddImageDoc", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddImageDoc(IntPtr inDoc, IntPtr inSrcDoc, int inPage, IntPtr inRect);

		/// <summary>
		/// Looks up the item by inID, with inType choosing what is read. SetInfo takes the same
		/// pair plus a value to write. The result is a BSTR that the marshaler copies and frees.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_GetInfo", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string GetInfo(IntPtr inDoc, int inID, string inType);

		/// <summary>
		/// Takes two doubles and returns an int. FillRect has the same signature.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_FrameRect", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int FrameRect(IntPtr inDoc, double inRX, double inRY);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_FillRect", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int FillRect(IntPtr inDoc, double inRX, double inRY);

		/// <summary>
		/// Returns nothing, so a caller has no result here to check for success or failure.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_DeleteItem", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void DeleteItem(IntPtr inDoc, int inID);
		/// <summary>
		/// Returns nothing directly. Failure text, if any, is returned in outErr.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_Save", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void Save(IntPtr inDoc, string inPath, [MarshalAs(UnmanagedType.BStr)] out string outErr);
		/// <summary>
		/// outData and outLen are raw outputs: outData points to native memory of outLen bytes. It
		/// has to be copied into a managed array, for example with Marshal.Copy, before it can be
		/// used from managed code.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_GetData", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void GetData(IntPtr inDoc, out IntPtr outData, out int outLen,
		                                  [MarshalAs(UnmanagedType.BStr)] out string outErr);
		/// <summary>
		/// Takes a bare data pointer with no document handle, which matches the shape of the
		/// outData pointer returned by GetData.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_FreeData", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void FreeData(IntPtr inData);
		/// <summary>
		/// inPW is passed as a UTF-16 string alongside the path. Any error text comes back in
		/// outErr.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_ReadPath", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void ReadPath(IntPtr inDoc, string inPath, string inPW, [MarshalAs(UnmanagedType.BStr)] out string outErr);
		/// <summary>
		/// Like AddImageData, inData must stay valid and hold inLen bytes for the duration of the
		/// call.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_ReadData", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void ReadData(IntPtr inDoc, IntPtr inData, int inLen, string inPW, [MarshalAs(UnmanagedType.BStr)] out string outErr);
		/// <summary>
		/// Extends AddFont's parameters with an extra inSubset flag. Both bools are marshaled as
		/// 4-byte BOOL values.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_EmbedFont", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int EmbedFont(IntPtr inDoc, string inFont, string inLang, bool inVert, bool inSubset);

		/// <summary>
		/// Returns nothing, so a caller cannot tell from the return value whether the write took
		/// effect.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_SetInfo", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void SetInfo(IntPtr inDoc, int inID, string inType, string inInfo);

		/// <summary>
		/// Takes a title string and an expanded flag, and returns an int like the other Add calls.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddBookmark", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddBookmark(IntPtr inDoc, string inTitle, bool inExpanded);

		/// <summary>
		/// The string parameter is named Object, which is a valid C# identifier because it differs
		/// in case from the object keyword.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddObject", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddObject(IntPtr inDoc, string Object);
		/// <summary>
		/// Flatten returns an int, while Clear below returns nothing. Both take only the handle.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_Flatten", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int Flatten(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_Clear", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void Clear(IntPtr inDoc);

		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddGrid", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddGrid(IntPtr inDoc);

		/// <summary>
		/// PageNumber has a getter and a setter, while PageCount below can only be read.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_PageNumber", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int get_PageNumber(IntPtr inDoc);

		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_put_PageNumber", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void put_PageNumber(IntPtr inDoc, int val);

		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_PageCount", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int get_PageCount(IntPtr inDoc);

		/// <summary>
		/// Returns a raw pointer to a native object, like the other IntPtr getters.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Encryption", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_Encryption(IntPtr inDoc);
		/// <summary>
		/// Both arguments are document handles, and both must be live handles from New.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_Append", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void Append(IntPtr inDoc, IntPtr inDocToAdd);

		/// <summary>
		/// Start and end angles are given in degrees, with the centre and the two radii as separate
		/// X and Y doubles.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddArc", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddArc(IntPtr inDoc, double inStartDegrees, double inEndDegrees, double inCenterX, double inCenterY, double inRadiusX, double inRadiusY);

		/// <summary>
		/// Options and Units are BSTR on the way out and UTF-16 pointers on the way in. The getters
		/// free the native string after copying it, and the setters' strings are only valid during
		/// the call.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Options", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_Options(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_put_Options", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Options(IntPtr inDoc, string inVal);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Units", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_Units(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_put_Units", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void put_Units(IntPtr inDoc, string inVal);
		/// <summary>
		/// Returns a bool marshaled from a 4-byte BOOL, so any nonzero native value reads as true.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_TopDown", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern bool get_TopDown(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_put_TopDown", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void put_TopDown(IntPtr inDoc, bool val);

		/// <summary>
		/// Returns a raw native pointer with no conversion by the marshaler.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_Soup", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern IntPtr get_Soup(IntPtr inDoc);

		/// <summary>
		/// The colour space is read and written as a plain int that the native side interprets.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_get_ColorSpace", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int get_ColorSpace(IntPtr inDoc);
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_put_ColorSpace", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern void put_ColorSpace(IntPtr inDoc, int val);
		/// <summary>
		/// Passes a path and returns an int result, with failure text in outErr.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddColorSpaceFile", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddColorSpaceFile(IntPtr inDoc, string inPath,
		                                           [MarshalAs(UnmanagedType.BStr)] out string outErr);
		/// <summary>
		/// Unlike AddColorSpaceFile, this call has no error out parameter. The name and colour are
		/// passed as UTF-16 strings.
		/// </summary>
		[DllImport("ABCpdfCE4.dll", EntryPoint="NDoc_AddColorSpaceSpot", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, ExactSpelling=true, SetLastError=true)]
		public static extern int AddColorSpaceSpot(IntPtr inDoc, string inName, string inColor);
	}
}
