/*
 * Wraps one native document handle in a value type and forwards each operation to a C-style
 * export, choosing the 32-bit or 64-bit DLL on every call through Product.Uses32Bit. New obtains a
 * handle, each instance member passes it as the first argument of its import, and Delete hands it
 * back. The struct holds no other state, so every copy refers to the same native document. Strings
 * go across as UTF-16, errors come back as BSTR out strings, and returned pointers are wrapped in
 * small types such as NRect or NColor. GetContentStream works in the other direction: native code
 * calls it with raw pointers, and it rebuilds managed objects and passes SWF vector content to
 * SwfUtils.
 */
namespace WebAlvetor.ABCpdf8.Internal {
    using System;
    using System.IO;
    using System.Security;
    using System.Security.Permissions;
    using System.Runtime.InteropServices;
    using System.Drawing;
    using System.Drawing.Imaging;

    using WebAlvetor.ABCpdf8;
    using WebAlvetor.ABCpdf8.Objects;

    /// <summary>
    /// Auto layout lets the runtime order the fields freely, and it also means the struct can never
    /// be marshaled to native code as a whole. Only the _p field is ever sent across, by value, as
    /// the first argument of each import.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct NDoc {
        /// <summary>
        /// The native document pointer, which is IntPtr.Zero in a default-constructed struct. NDoc
        /// is a value type, so every copy carries the same address. Calling Delete through one copy
        /// therefore affects the document that all the other copies still point to.
        /// </summary>
        private IntPtr _p;
        /// <summary>
        /// Signature of the host callback registered through SetHost. The name arrives as a BSTR,
        /// which the marshaler converts to a string. The page arrives as an IDispatch pointer and
        /// becomes a COM object wrapper. No UnmanagedFunctionPointer attribute is applied, so the
        /// function pointer given to native code uses the platform default convention (stdcall in a
        /// 32-bit process), not the cdecl used by the imports.
        /// </summary>
        public delegate void HtmlCallback(
            [MarshalAs(UnmanagedType.BStr)] String name,
            [MarshalAs(UnmanagedType.IDispatch)] object page);
        /// <summary>
        /// Signature of the callback registered through SetHtmlEmbedCallback. Only url and baseUrl
        /// are converted, as null-terminated UTF-16 strings. paramSource, paramList and extraParam
        /// stay raw pointers next to their int sizes and counts, and nothing in this struct reads
        /// them. caseSensitive uses the default 4-byte Win32 BOOL form.
        /// </summary>
        public delegate void HtmlEmbedCallback(
            [MarshalAs(UnmanagedType.LPWStr)] String url,
            [MarshalAs(UnmanagedType.LPWStr)] String baseUrl,
            int embedType,
            bool caseSensitive,
            IntPtr paramSource,
            int paramSize,
            IntPtr paramList,
            int paramCount,
            IntPtr extraParam);
        /// <summary>
        /// Chooses the kind of content GetContentStream produces. SwfVector (1) is the only member
        /// and the only case in that method's switch, so any other integer from native code
        /// produces the unsupported-type error.
        /// </summary>
        public enum ContentStreamType {
            SwfVector = 1
        }
        /// <summary>
        /// Native-callable form of GetContentStream, with the same parameters. SizeParamIndex
        /// counts from zero, with type at 0, so the value 12 names stringCount: the marshaler reads
        /// that many LPWStr pointers to build stringList. int32List, doubleList and ptrList stay
        /// raw, and GetContentStream copies them itself. The string result and outErr are returned
        /// to the caller as BSTRs.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        public delegate string GetContentStreamDelegate(
            ContentStreamType type,
            IntPtr pDoc,
            int pageId,
            IntPtr pStreamObj,
            IntPtr pDictObj,
            IntPtr pRect,
            IntPtr pTransform,
            IntPtr int32List,
            int int32Count,
            IntPtr doubleList,
            int doubleCount,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex=12)] string[] stringList,
            int stringCount,
            IntPtr ptrList,
            int ptrCount,
            [MarshalAs(UnmanagedType.BStr)] out string outErr);
        /// <summary>
        /// Forwards data and parameters unchanged to the export of the matching bitness and returns
        /// its pointer. No document handle is involved, so this is static and needs no NDoc
        /// instance.
        /// </summary>
        public static IntPtr GenericCallback(IntPtr data, IntPtr parameters) {
            return (Product.Uses32Bit ? N.GenericCallback_32 (data, parameters) : N.GenericCallback_64 (data, parameters));
        }
        /// <summary>
        /// Passes a bitmap description (width, height, stride, format and the scan0 pointer) to
        /// native code together with data. This wrapper does not allocate or check the buffer at
        /// scan0. With stride in bytes per row, as in System.Drawing BitmapData, a width of 100 at
        /// 4 bytes per pixel needs a stride of at least 400, and 50 rows then need 20000 bytes.
        /// </summary>
        public static IntPtr BitmapCallback(IntPtr data, int width, int height, int stride,
          int format, IntPtr scan0) {
            return (Product.Uses32Bit ? N.BitmapCallback_32 (data, width, height, stride, format, scan0) : N.BitmapCallback_64 (data, width, height, stride, format, scan0));
        }
        /// <summary>
        /// Static, with no document argument, so it can be called whether or not any NDoc is still
        /// live. The pointer is passed as is; nothing here checks where it came from.
        /// </summary>
        public static void FreeData(IntPtr data) {
            if (Product.Uses32Bit) N.FreeData_32 (data);
            else N.FreeData_64 (data);
        }
        /// <summary>
        /// Forwards to NDoc_RenderFreeData, a different export from the one FreeData uses. Like
        /// FreeData, it takes only the pointer and does not check its origin.
        /// </summary>
        public static void RenderFreeData(IntPtr data) {
            if (Product.Uses32Bit) N.RenderFreeData_32 (data);
            else N.RenderFreeData_64 (data);
        }
        /// <summary>
        /// Static, so ManagedInvoke.Data takes the place of a document handle as the first
        /// argument, as it does in New. Flate is the PDF name for zlib/deflate data. The array is
        /// pinned and sent as the address of element 0, with size, offset and length as separate
        /// ints, none of them checked against data.Length here. outData and outLen then describe
        /// native memory that this wrapper neither copies nor releases.
        /// </summary>
        public static int DecompressFlate(byte []data, int size, int offset, int length,
            out IntPtr outData, out int outLen) {
            return (Product.Uses32Bit ? N.DecompressFlate_32 (ManagedInvoke.Data, data, size, offset, length, out outData, out outLen) : N.DecompressFlate_64 (ManagedInvoke.Data, data, size, offset, length, out outData, out outLen));
        }
        /// <summary>
        /// True only for a zero pointer: a default(NDoc), or a New whose native call returned zero.
        /// Delete does not clear _p, so this stays false after Delete.
        /// </summary>
        public bool IsNull {
            get {
                return (_p == IntPtr.Zero);
            }
        }
        /// <summary>
        /// Exposes the raw handle so other wrappers in the assembly can pass it to their own
        /// imports. Reading it returns a copy, so outside code cannot change the stored pointer.
        /// </summary>
        internal IntPtr P {
            get {
                return _p;
            }
        }
        /// <summary>
        /// Wraps an existing pointer without any check. GetContentStream uses this to wrap the pDoc
        /// pointer it receives from native code.
        /// </summary>
        internal NDoc(IntPtr p) {
            _p = p;
        }
        /// <summary>
        /// Boxed comparison. null and objects of any other type compare false; anything else is
        /// unboxed and compared with ==, which looks only at the pointer.
        /// </summary>
        public override Boolean Equals(object obj) {
            return (obj is NDoc) && (this == (NDoc)obj);
        }
        /// <summary>
        /// Hashes the pointer, so two copies wrapping the same document hash alike, consistent with
        /// Equals and ==.
        /// </summary>
        public override Int32 GetHashCode() {
            return _p.GetHashCode();
        }
        /// <summary>
        /// Equality means the same native address. Two default structs, for example, are equal
        /// because both hold zero, even though neither refers to a document.
        /// </summary>
        public static Boolean operator == (NDoc v0, NDoc v1) {
            return (IntPtr)v0._p ==  v1._p;
        }
        /// <summary>
        /// The exact negation of == on the stored pointer.
        /// </summary>
        public static Boolean operator != (NDoc v0, NDoc v1) {
            return (IntPtr)v0._p !=  v1._p;
        }
        /// <summary>
        /// Creates a document through the native export, passing ManagedInvoke.Data, and wraps
        /// whatever pointer comes back. The result is not checked here, so a zero result can only
        /// be seen through IsNull.
        /// </summary>
        public static NDoc New() {
            return new NDoc(Product.Uses32Bit ?
                   N.New_32 (ManagedInvoke.Data) : N.New_64 (ManagedInvoke.Data));
        }
        /// <summary>
        /// Passes _p to the native delete export and leaves the field as it was. This struct and
        /// every copy of it keep the old address afterwards, and IsNull still reports false.
        /// </summary>
        public void Delete() {
            if (Product.Uses32Bit) N.Delete_32 (_p);
            else N.Delete_64 (_p);
        }
        /// <summary>
        /// Registers the host delegate with the native document. The marshaler creates a function
        /// pointer for the delegate but does not keep the delegate alive once this call returns, so
        /// the caller must hold a managed reference for as long as native code may invoke it.
        /// </summary>
        public void SetHost(
            HtmlCallback host
        ) {
            if (Product.Uses32Bit) N.SetHost_32 (_p, host);
            else N.SetHost_64 (_p, host);
        }
        /// <summary>
        /// The export is spelled NDoc_SetHTMLEmbedCallback, and ExactSpelling requires that
        /// spelling to match the DLL exactly. As with SetHost, the delegate needs a managed
        /// reference held elsewhere while native code can still call it.
        /// </summary>
        public void SetHtmlEmbedCallback(
            HtmlEmbedCallback callback
        ) {
            if (Product.Uses32Bit) N.SetHtmlEmbedCallback_32 (_p, callback);
            else N.SetHtmlEmbedCallback_64 (_p, callback);
        }
        /// <summary>
        /// Sends the whole parameter update in one call. removeList and paramList travel with their
        /// lengths passed separately as removeCount and paramCount, and those counts are not
        /// compared with the array lengths here. parameters and extraParam are raw pointers passed
        /// straight through, and baseUrl goes across as UTF-16.
        /// </summary>
        public void UpdateHtmlParams(
            String baseUrl,
            IntPtr parameters,
            int [] removeList,
            int removeCount,
            int paramSize,
            HtmlParameterStruct[] paramList,
            int paramCount,
            IntPtr extraParam
        ) {
            if (Product.Uses32Bit) N.UpdateHtmlParams_32 (_p, baseUrl, parameters, removeList, removeCount,
                paramSize, paramList, paramCount, extraParam);
            else N.UpdateHtmlParams_64 (_p, baseUrl, parameters, removeList, removeCount,
                paramSize, paramList, paramCount, extraParam);
        }
        /// <summary>
        /// The getter and setter each make one native call. Nothing is cached in the struct, so
        /// every read returns the native document's current value and every write takes effect at
        /// once.
        /// </summary>
        public int Page {
            get {
                return (Product.Uses32Bit ? N.get_Page_32 (_p) : N.get_Page_64 (_p));
            }
            set {
                if (Product.Uses32Bit) N.put_Page_32 (_p, value);
                else N.put_Page_64 (_p, value);
            }
        }
        /// <summary>
        /// Read and written as a plain int through separate get_ and put_ exports. No range check
        /// happens on the managed side, so any int reaches the native setter.
        /// </summary>
        public int Font {
            get {
                return (Product.Uses32Bit ? N.get_Font_32 (_p) : N.get_Font_64 (_p));
            }
            set {
                if (Product.Uses32Bit) N.put_Font_32 (_p, value);
                else N.put_Font_64 (_p, value);
            }
        }
        /// <summary>
        /// Unlike Width and the position properties, FontSize crosses as an int, so this property
        /// cannot express a fractional size.
        /// </summary>
        public int FontSize {
            get {
                return (Product.Uses32Bit ? N.get_FontSize_32 (_p) : N.get_FontSize_64 (_p));
            }
            set {
                if (Product.Uses32Bit) N.put_FontSize_32 (_p, value);
                else N.put_FontSize_64 (_p, value);
            }
        }
        /// <summary>
        /// A double passed by value in both directions. No unit conversion or rounding happens in
        /// the wrapper.
        /// </summary>
        public double Width {
            get {
                return (Product.Uses32Bit ? N.get_Width_32 (_p) : N.get_Width_64 (_p));
            }
            set {
                if (Product.Uses32Bit) N.put_Width_32 (_p, value);
                else N.put_Width_64 (_p, value);
            }
        }
        /// <summary>
        /// HPos and VPos are separate scalar properties, each backed by its own exports. get_Pos
        /// returns the position as a point wrapper through a different export.
        /// </summary>
        public double HPos {
            get {
                return (Product.Uses32Bit ? N.get_HPos_32 (_p) : N.get_HPos_64 (_p));
            }
            set {
                if (Product.Uses32Bit) N.put_HPos_32 (_p, value);
                else N.put_HPos_64 (_p, value);
            }
        }
        /// <summary>
        /// Setting both coordinates takes two native calls; this struct has no combined setter.
        /// </summary>
        public double VPos {
            get {
                return (Product.Uses32Bit ? N.get_VPos_32 (_p) : N.get_VPos_64 (_p));
            }
            set {
                if (Product.Uses32Bit) N.put_VPos_32 (_p, value);
                else N.put_VPos_64 (_p, value);
            }
        }
        /// <summary>
        /// Builds a new NColor around the pointer from the native getter on every call, so repeated
        /// calls create separate wrapper instances.
        /// </summary>
        public NColor get_Color() {
            return new NColor (Product.Uses32Bit ? N.get_Color_32 (_p) : N.get_Color_64 (_p));
        }
        /// <summary>
        /// Returns the position as an NPoint wrapper rather than the two doubles HPos and VPos
        /// give.
        /// </summary>
        public NPoint get_Pos() {
            return new NPoint (Product.Uses32Bit ? N.get_Pos_32 (_p) : N.get_Pos_64 (_p));
        }
        /// <summary>
        /// get_Rect, get_MediaBox and get_CropBox all return NRect wrappers, but each comes from
        /// its own export.
        /// </summary>
        public NRect get_Rect() {
            return new NRect (Product.Uses32Bit ? N.get_Rect_32 (_p) : N.get_Rect_64 (_p));
        }
        public NRect get_MediaBox() {
            return new NRect (Product.Uses32Bit ? N.get_MediaBox_32 (_p) : N.get_MediaBox_64 (_p));
        }
        public NRect get_CropBox() {
            return new NRect (Product.Uses32Bit ? N.get_CropBox_32 (_p) : N.get_CropBox_64 (_p));
        }
        /// <summary>
        /// Wraps the pointer from the native getter in a new NTextStyle on every call.
        /// </summary>
        public NTextStyle get_TextStyle() {
            return new NTextStyle (Product.Uses32Bit ? N.get_TextStyle_32 (_p) : N.get_TextStyle_64 (_p));
        }
        /// <summary>
        /// NTransform is also the type GetContentStream builds from its pTransform argument.
        /// </summary>
        public NTransform get_Transform() {
            return new NTransform (Product.Uses32Bit ? N.get_Transform_32 (_p) : N.get_Transform_64 (_p));
        }
        /// <summary>
        /// Read-only. The BSTR from the native getter is converted to a managed string and then
        /// freed by the marshaler.
        /// </summary>
        public String License {
            get {
                return (Product.Uses32Bit ? N.get_License_32 (_p) : N.get_License_64 (_p));
            }
        }
        /// <summary>
        /// Read-only int; this struct offers no setter for Root or Outline.
        /// </summary>
        public int Root {
            get {
                return (Product.Uses32Bit ? N.get_Root_32 (_p) : N.get_Root_64 (_p));
            }
        }
        public int Outline {
            get {
                return (Product.Uses32Bit ? N.get_Outline_32 (_p) : N.get_Outline_64 (_p));
            }
        }
        /// <summary>
        /// Layer has a setter while LayerCount is read-only. A value outside the native range is
        /// not caught here.
        /// </summary>
        public int Layer {
            get {
                return (Product.Uses32Bit ? N.get_Layer_32 (_p) : N.get_Layer_64 (_p));
            }
            set {
                if (Product.Uses32Bit) N.put_Layer_32 (_p, value);
                else N.put_Layer_64 (_p, value);
            }
        }
        public int LayerCount {
            get {
                return (Product.Uses32Bit ? N.get_LayerCount_32 (_p) : N.get_LayerCount_64 (_p));
            }
        }
        /// <summary>
        /// pagePos is forwarded without validation, and the native int result is returned
        /// unchanged.
        /// </summary>
        public int AddPage(int pagePos) {
            return (Product.Uses32Bit ? N.AddPage_32 (_p, pagePos) : N.AddPage_64 (_p, pagePos));
        }
        /// <summary>
        /// font and lang go across as UTF-16 strings, and vert as a 4-byte BOOL (1 or 0). The int
        /// result is returned as is.
        /// </summary>
        public int AddFont(String font, String lang, bool vert) {
            return (Product.Uses32Bit ? N.AddFont_32 (_p, font, lang, vert) : N.AddFont_64 (_p, font, lang, vert));
        }
        /// <summary>
        /// The text is passed as a UTF-16 pointer that is valid only during the call, so native
        /// code must copy it if it keeps it.
        /// </summary>
        public int AddText(String text) {
            return (Product.Uses32Bit ? N.AddText_32 (_p, text) : N.AddText_64 (_p, text));
        }
        /// <summary>
        /// prevID is forwarded exactly as given. This struct keeps no record between calls, so any
        /// link between successive HTML additions exists only through the int the caller passes in.
        /// </summary>
        public int AddHtml(String text, int prevID) {
            return (Product.Uses32Bit ? N.AddHtml_32 (_p, text, prevID) : N.AddHtml_64 (_p, text, prevID));
        }
        /// <summary>
        /// The four coordinates are doubles passed by value, in the order x1, y1, x2, y2 that the
        /// export declares.
        /// </summary>
        public int AddLine(double x1, double y1, double x2, double y2) {
            return (Product.Uses32Bit ? N.AddLine_32 (_p, x1, y1, x2, y2) : N.AddLine_64 (_p, x1, y1, x2, y2));
        }
        /// <summary>
        /// The byte array is pinned and passed by address for the length of the call, with len sent
        /// separately. len is not compared with data.Length, so the caller has to keep it within
        /// the array. Errors come back as text in outErr, not as an exception.
        /// </summary>
        public int AddImageData(byte[] data, int len, int page, out String outErr) {
            return (Product.Uses32Bit ? N.AddImageData_32 (_p, data, len, page, out outErr) : N.AddImageData_64 (_p, data, len, page, out outErr));
        }
        /// <summary>
        /// The read-permission demand runs only when FileUtils.FilePathIsValid(path) is true;
        /// otherwise path goes to native code unchanged and without a demand. DemandSpecial takes
        /// path by ref, so the native call receives whatever value it leaves there.
        /// </summary>
        public int AddImagePath(String path, int page, out String outErr) {
            if (FileUtils.FilePathIsValid (path)) XPath.DemandSpecial (FileIOPermissionAccess.Read, ref path);
            return (Product.Uses32Bit ? N.AddImagePath_32 (_p, path, page, out outErr) : N.AddImagePath_64 (_p, path, page, out outErr));
        }
        /// <summary>
        /// Uses the same conditional demand as AddImagePath but calls the NDoc_AddImageFile export.
        /// </summary>
        public int AddImageFile(String path, int page, out String outErr) {
            if (FileUtils.FilePathIsValid (path)) XPath.DemandSpecial (FileIOPermissionAccess.Read, ref path);
            return (Product.Uses32Bit ? N.AddImageFile_32 (_p, path, page, out outErr) : N.AddImageFile_64 (_p, path, page, out outErr));
        }
        /// <summary>
        /// This export takes int flags rather than BOOL, so paged and disableCache are converted
        /// explicitly: true becomes 1 and false becomes 0.
        /// </summary>
        public int AddImageHtml(String html, bool paged, int width, bool disableCache, out String outErr) {
            return (Product.Uses32Bit ? N.AddImageHtml_32 (_p, html, paged ? 1 : 0, width, disableCache ? 1 : 0, out outErr) : N.AddImageHtml_64 (_p, html, paged ? 1 : 0, width, disableCache ? 1 : 0, out outErr));
        }
        /// <summary>
        /// Uses the same 1/0 conversion. url goes across as UTF-16 with no permission demand and no
        /// URL check on the managed side.
        /// </summary>
        public int AddImageUrl(String url, bool paged, int width, bool disableCache, out String outErr) {
            return (Product.Uses32Bit ? N.AddImageUrl_32 (_p, url, paged ? 1 : 0, width, disableCache ? 1 : 0, out outErr) : N.AddImageUrl_64 (_p, url, paged ? 1 : 0, width, disableCache ? 1 : 0, out outErr));
        }
        /// <summary>
        /// The same arguments as AddImageUrl plus stage and dumpPath. outErr sits between them
        /// because the argument order follows the export's parameter list.
        /// </summary>
        public int AddImageUrlStaged(String url, bool paged, int width, bool disableCache, out String outErr, int stage, String dumpPath) {
            return (Product.Uses32Bit ? N.AddImageUrlStaged_32 (_p, url, paged ? 1 : 0, width, disableCache ? 1 : 0, out outErr, stage, dumpPath) : N.AddImageUrlStaged_64 (_p, url, paged ? 1 : 0, width, disableCache ? 1 : 0, out outErr, stage, dumpPath));
        }
        /// <summary>
        /// callback is a raw function pointer rather than a delegate, so no marshaling thunk is
        /// created. Whoever produced the pointer must keep its target valid for as long as native
        /// code uses it. Unlike AddImageUrl, there are no paged or cache flags.
        /// </summary>
        public int AddImageUrlGecko(String url, int width, IntPtr callback, out String outErr) {
            return (Product.Uses32Bit ? N.AddImageUrlGecko_32 (_p, url, width, callback, out outErr) : N.AddImageUrlGecko_64 (_p, url, width, callback, out outErr));
        }
        /// <summary>
        /// AddImageID, AddImageCopy and AddImageToChain have the same shape, one int in and one int
        /// out, and differ only in the export they call.
        /// </summary>
        public int AddImageID(int id) {
            return (Product.Uses32Bit ? N.AddImageID_32 (_p, id) : N.AddImageID_64 (_p, id));
        }
        public int AddImageCopy(int id) {
            return (Product.Uses32Bit ? N.AddImageCopy_32 (_p, id) : N.AddImageCopy_64 (_p, id));
        }
        public int AddImageToChain(int id) {
            return (Product.Uses32Bit ? N.AddImageToChain_32 (_p, id) : N.AddImageToChain_64 (_p, id));
        }
        /// <summary>
        /// Passes the NImage's raw pointer from image.P; transparent crosses as a 4-byte BOOL.
        /// </summary>
        public int AddImageObj(NImage image, bool transparent, out String outErr) {
            return (Product.Uses32Bit ? N.AddImageObj_32 (_p, image.P, transparent, out outErr) : N.AddImageObj_64 (_p, image.P, transparent, out outErr));
        }
        /// <summary>
        /// Reads srcDoc._p directly, which a struct member may do on another instance of its own
        /// type, and passes rect.P. Both pointers go across with no check, so they have to refer to
        /// live native objects when this runs.
        /// </summary>
        public int AddImageDoc(NDoc srcDoc, int page, NRect rect) {
            return (Product.Uses32Bit ? N.AddImageDoc_32 (_p, srcDoc._p, page, rect.P) : N.AddImageDoc_64 (_p, srcDoc._p, page, rect.P));
        }
        /// <summary>
        /// The type string goes across as UTF-16. The result arrives as a BSTR, which the marshaler
        /// converts and frees.
        /// </summary>
        public String GetInfo(int id, String type) {
            return (Product.Uses32Bit ? N.GetInfo_32 (_p, id, type) : N.GetInfo_64 (_p, id, type));
        }
        /// <summary>
        /// rx and ry are doubles passed by value, and inside is a 4-byte BOOL.
        /// </summary>
        public int FrameRect(double rx, double ry, bool inside) {
            return (Product.Uses32Bit ? N.FrameRect_32 (_p, rx, ry, inside) : N.FrameRect_64 (_p, rx, ry, inside));
        }
        /// <summary>
        /// Takes the same rx and ry as FrameRect but has no inside flag.
        /// </summary>
        public int FillRect(double rx, double ry) {
            return (Product.Uses32Bit ? N.FillRect_32 (_p, rx, ry) : N.FillRect_64 (_p, rx, ry));
        }
        /// <summary>
        /// Returns nothing and has no error string, so the caller gets no signal back from this
        /// call.
        /// </summary>
        public void DeleteItem(int id) {
            if (Product.Uses32Bit) N.DeleteItem_32 (_p, id);
            else N.DeleteItem_64 (_p, id);
        }
        /// <summary>
        /// The write demand always runs here, unlike the conditional read demands of the image
        /// methods, and it may change path through the ref parameter. IntPtr.Zero in the handle
        /// slot selects the IntPtr overload of the import. Both overloads bind to NDoc_Save.
        /// </summary>
        public void Save(String path, out String outErr) {
            XPath.DemandSpecial (FileIOPermissionAccess.Write, ref path);
            if (Product.Uses32Bit) N.Save_32 (_p, path, IntPtr.Zero, out outErr);
            else N.Save_64 (_p, path, IntPtr.Zero, out outErr);
        }
        /// <summary>
        /// Passes a null path together with the handle. The marshaler adds a reference to the
        /// SafeFileHandle for the duration of the call and sends its raw value, so the handle
        /// cannot be released while the native write is running. No permission demand is made on
        /// this path.
        /// </summary>
        public void Save(Microsoft.Win32.SafeHandles.SafeFileHandle handle, out String outErr) {
            if (Product.Uses32Bit) N.Save_32 (_p, null, handle, out outErr);
            else N.Save_64 (_p, null, handle, out outErr);
        }
        /// <summary>
        /// Returns the saved bytes as a native pointer plus an int length. The wrapper neither
        /// copies them into a managed array nor frees them.
        /// </summary>
        public void GetData(out IntPtr outData, out int outLen, out String outErr) {
            if (Product.Uses32Bit) N.GetData_32 (_p, out outData, out outLen, out outErr);
            else N.GetData_64 (_p, out outData, out outLen, out outErr);
        }
        /// <summary>
        /// The string overload sends str as UTF-16 to NDoc_ConvertTextToData, with len as a
        /// separate int. hex and noBreak cross as BOOLs.
        /// </summary>
        public void ConvertTextToData(int id, string str, int len, bool hex, bool noBreak, out IntPtr outData, out int outLen, out string outErr) {
            if (Product.Uses32Bit) N.ConvertTextToData_32 (_p, id, str, len, hex, noBreak, out outData, out outLen, out outErr);
            else N.ConvertTextToData_64 (_p, id, str, len, hex, noBreak, out outData, out outLen, out outErr);
        }
        /// <summary>
        /// The byte[] overload reaches a different export, NDoc_ConvertATextToData; C# overload
        /// resolution on the type of str picks which one is called.
        /// </summary>
        public void ConvertTextToData(int id, byte[] str, int len, bool hex, bool noBreak, out IntPtr outData, out int outLen, out string outErr) {
            if (Product.Uses32Bit) N.ConvertTextToData_32 (_p, id, str, len, hex, noBreak, out outData, out outLen, out outErr);
            else N.ConvertTextToData_64 (_p, id, str, len, hex, noBreak, out outData, out outLen, out outErr);
        }
        /// <summary>
        /// The read demand always runs before the native call. pw goes across as UTF-16, the same
        /// as path.
        /// </summary>
        public void ReadPath(String path, String pw, int flags, out String outErr) {
            XPath.DemandSpecial (FileIOPermissionAccess.Read, ref path);
            if (Product.Uses32Bit) N.ReadPath_32 (_p, path, pw, flags, out outErr);
            else N.ReadPath_64 (_p, path, pw, flags, out outErr);
        }
        /// <summary>
        /// The in-memory form of ReadPath, with no permission demand. The array is pinned for the
        /// call, and len is passed without a check against data.Length.
        /// </summary>
        public void ReadData(byte[] data, int len, String pw, int flags, out String outErr) {
            if (Product.Uses32Bit) N.ReadData_32 (_p, data, len, pw, flags, out outErr);
            else N.ReadData_64 (_p, data, len, pw, flags, out outErr);
        }
        /// <summary>
        /// Takes the same font, lang and vert arguments as AddFont, plus subset and forceEmbed,
        /// each of them a 4-byte BOOL.
        /// </summary>
        public int EmbedFont(String font, String lang, bool vert, bool subset, bool forceEmbed) {
            return (Product.Uses32Bit ? N.EmbedFont_32 (_p, font, lang, vert, subset, forceEmbed) : N.EmbedFont_64 (_p, font, lang, vert, subset, forceEmbed));
        }
        /// <summary>
        /// SetInfo, SetInfoInt and SetInfoDouble share the id and type arguments. The C# type of
        /// info picks the method and therefore the export, so no value is formatted into text on
        /// the managed side.
        /// </summary>
        public void SetInfo(int id, String type, String info) {
            if (Product.Uses32Bit) N.SetInfo_32 (_p, id, type, info);
            else N.SetInfo_64 (_p, id, type, info);
        }
        public void SetInfoInt(int id, String type, int info) {
            if (Product.Uses32Bit) N.SetInfoInt_32 (_p, id, type, info);
            else N.SetInfoInt_64 (_p, id, type, info);
        }
        public void SetInfoDouble(int id, String type, double info) {
            if (Product.Uses32Bit) N.SetInfoDouble_32 (_p, id, type, info);
            else N.SetInfoDouble_64 (_p, id, type, info);
        }
        /// <summary>
        /// title goes across as UTF-16 and expanded as a BOOL; the int result is returned
        /// unchanged.
        /// </summary>
        public int AddBookmark(String title, bool expanded) {
            return (Product.Uses32Bit ? N.AddBookmark_32 (_p, title, expanded) : N.AddBookmark_64 (_p, title, expanded));
        }
        /// <summary>
        /// The obj string is passed through as UTF-16 without any parsing on the managed side.
        /// </summary>
        public int AddObject(String obj) {
            return (Product.Uses32Bit ? N.AddObject_32 (_p, obj) : N.AddObject_64 (_p, obj));
        }
        /// <summary>
        /// Takes only the handle and returns the native int result.
        /// </summary>
        public int Flatten() {
            return (Product.Uses32Bit ? N.Flatten_32 (_p) : N.Flatten_64 (_p));
        }
        /// <summary>
        /// Takes only the handle; _p keeps the same value afterwards.
        /// </summary>
        public void Clear() {
            if (Product.Uses32Bit) N.Clear_32 (_p);
            else N.Clear_64 (_p);
        }
        /// <summary>
        /// Takes only the handle and returns the native int result.
        /// </summary>
        public int AddGrid() {
            return (Product.Uses32Bit ? N.AddGrid_32 (_p) : N.AddGrid_64 (_p));
        }
        /// <summary>
        /// PageNumber has its own get_ and put_ exports, separate from those of Page.
        /// GetPageByNumber takes a page number and GetPageNumberByID takes a page id.
        /// </summary>
        public int PageNumber {
            get {
                return (Product.Uses32Bit ? N.get_PageNumber_32 (_p) : N.get_PageNumber_64 (_p));
            }
            set {
                if (Product.Uses32Bit) N.put_PageNumber_32 (_p, value);
                else N.put_PageNumber_64 (_p, value);
            }
        }
        /// <summary>
        /// Read-only; every read is a fresh native call.
        /// </summary>
        public int PageCount {
            get {
                return (Product.Uses32Bit ? N.get_PageCount_32 (_p) : N.get_PageCount_64 (_p));
            }
        }
        public int GetPageByNumber(int pageNumber) {
            return (Product.Uses32Bit ? N.GetPageByNumber_32 (_p, pageNumber) : N.GetPageByNumber_64 (_p, pageNumber));
        }
        public int GetPageNumberByID(int pageId) {
            return (Product.Uses32Bit ? N.GetPageNumberByID_32 (_p, pageId) : N.GetPageNumberByID_64 (_p, pageId));
        }
        /// <summary>
        /// Builds a new NEncryption around the returned pointer on each call.
        /// </summary>
        public NEncryption get_Encryption() {
            return new NEncryption (Product.Uses32Bit ? N.get_Encryption_32 (_p) : N.get_Encryption_64 (_p));
        }
        /// <summary>
        /// Reads docToAdd._p directly and passes both pointers. docToAdd is not changed on the
        /// managed side.
        /// </summary>
        public void Append(NDoc docToAdd) {
            if (Product.Uses32Bit) N.Append_32 (_p, docToAdd._p);
            else N.Append_64 (_p, docToAdd._p);
        }
        /// <summary>
        /// All seven values go in one call exactly as given, with filled as a BOOL. The wrapper
        /// does not normalise the degrees or check the radii.
        /// </summary>
        public int AddArc(double startDegrees, double endDegrees, double centerX, double centerY, double radiusX, double radiusY, bool filled) {
            return (Product.Uses32Bit ? N.AddArc_32 (_p, startDegrees, endDegrees, centerX, centerY, radiusX, radiusY, filled) : N.AddArc_64 (_p, startDegrees, endDegrees, centerX, centerY, radiusX, radiusY, filled));
        }
        /// <summary>
        /// String property. The getter frees the returned BSTR after converting it. The setter
        /// passes a UTF-16 pointer that is valid only during the call.
        /// </summary>
        public String Options {
            get {
                return (Product.Uses32Bit ? N.get_Options_32 (_p) : N.get_Options_64 (_p));
            }
            set {
                if (Product.Uses32Bit) N.put_Options_32 (_p, value);
                else N.put_Options_64 (_p, value);
            }
        }
        /// <summary>
        /// Uses the same string marshaling as Options.
        /// </summary>
        public String Units {
            get {
                return (Product.Uses32Bit ? N.get_Units_32 (_p) : N.get_Units_64 (_p));
            }
            set {
                if (Product.Uses32Bit) N.put_Units_32 (_p, value);
                else N.put_Units_64 (_p, value);
            }
        }
        /// <summary>
        /// bool uses 4-byte BOOL marshaling in both directions, so any nonzero native result reads
        /// as true.
        /// </summary>
        public bool TopDown {
            get {
                return (Product.Uses32Bit ? N.get_TopDown_32 (_p) : N.get_TopDown_64 (_p));
            }
            set {
                if (Product.Uses32Bit) N.put_TopDown_32 (_p, value);
                else N.put_TopDown_64 (_p, value);
            }
        }
        /// <summary>
        /// Builds a new NSoup around the returned pointer on each call.
        /// </summary>
        public NSoup get_Soup() {
            return new NSoup (Product.Uses32Bit ? N.get_Soup_32 (_p) : N.get_Soup_64 (_p));
        }
        /// <summary>
        /// Read and written as a plain int with no range check here.
        /// </summary>
        public int ColorSpace {
            get {
                return (Product.Uses32Bit ? N.get_ColorSpace_32 (_p) : N.get_ColorSpace_64 (_p));
            }
            set {
                if (Product.Uses32Bit) N.put_ColorSpace_32 (_p, value);
                else N.put_ColorSpace_64 (_p, value);
            }
        }
        /// <summary>
        /// Uses the same conditional read demand as AddImagePath and AddImageFile. Errors come back
        /// as text in outErr.
        /// </summary>
        public int AddColorSpaceFile(String path, out String outErr) {
            if (FileUtils.FilePathIsValid(path)) XPath.DemandSpecial (FileIOPermissionAccess.Read, ref path);
            return (Product.Uses32Bit ? N.AddColorSpaceFile_32 (_p, path, out outErr) : N.AddColorSpaceFile_64 (_p, path, out outErr));
        }
        /// <summary>
        /// Both name and color go across as UTF-16 strings; this wrapper does not parse color.
        /// </summary>
        public int AddColorSpaceSpot(String name, String color) {
            return (Product.Uses32Bit ? N.AddColorSpaceSpot_32 (_p, name, color) : N.AddColorSpaceSpot_64 (_p, name, color));
        }
        /// <summary>
        /// filled crosses as a BOOL, and the native int result is returned.
        /// </summary>
        public int AddOval(bool filled) {
            return (Product.Uses32Bit ? N.AddOval_32 (_p, filled) : N.AddOval_64 (_p, filled));
        }
        /// <summary>
        /// The two angles are doubles passed by value, with filled as a BOOL.
        /// </summary>
        public int AddPie(double startDegrees, double endDegrees, bool filled) {
            return (Product.Uses32Bit ? N.AddPie_32 (_p, startDegrees, endDegrees, filled) : N.AddPie_64 (_p, startDegrees, endDegrees, filled));
        }
        /// <summary>
        /// The whole points array is pinned and its start address sent, with index and count as
        /// separate ints. Any slicing therefore happens on the native side, and neither value is
        /// checked against points.Length here.
        /// </summary>
        public int AddPolyDoubleArray(double[] points, int index, int count, bool filled) {
            return (Product.Uses32Bit ? N.AddPolyDoubleArray_32 (_p, points, index, count, filled) : N.AddPolyDoubleArray_64 (_p, points, index, count, filled));
        }
        /// <summary>
        /// Follows the AddPolyDoubleArray pattern: the whole pages array is pinned, and index and
        /// count go across unchecked as separate ints.
        /// </summary>
        public void RemapPagesIntArray(int[] pages, int index, int count) {
            if (Product.Uses32Bit) N.RemapPagesIntArray_32 (_p, pages, index, count);
            else N.RemapPagesIntArray_64 (_p, pages, index, count);
        }
        /// <summary>
        /// The option setters and getters are keyed by an int option code. The C# type of the value
        /// selects the export, Double, String or Int.
        /// </summary>
        public void SetOptionDouble(int option, double val) {
            if (Product.Uses32Bit) N.SetOptionDouble_32 (_p, option, val);
            else N.SetOptionDouble_64 (_p, option, val);
        }
        public void SetOptionString(int option, string val) {
            if (Product.Uses32Bit) N.SetOptionString_32 (_p, option, val);
            else N.SetOptionString_64 (_p, option, val);
        }
        public void SetOptionInt(int option, int val) {
            if (Product.Uses32Bit) N.SetOptionInt_32 (_p, option, val);
            else N.SetOptionInt_64 (_p, option, val);
        }
        /// <summary>
        /// Returns the double from the native getter for the given option code; nothing is cached.
        /// </summary>
        public double GetOptionDouble(int option) {
            return (Product.Uses32Bit ? N.GetOptionDouble_32 (_p, option) : N.GetOptionDouble_64 (_p, option));
        }
        /// <summary>
        /// The result arrives as a BSTR, which the marshaler converts and frees.
        /// </summary>
        public String GetOptionString(int option) {
            return (Product.Uses32Bit ? N.GetOptionString_32 (_p, option) : N.GetOptionString_64 (_p, option));
        }
        public int GetOptionInt(int option) {
            return (Product.Uses32Bit ? N.GetOptionInt_32 (_p, option) : N.GetOptionInt_64 (_p, option));
        }
        /// <summary>
        /// The write demand on path runs first, and it may change path through the ref parameter.
        /// prepare is marshaled as a function pointer; it needs a managed reference for as long as
        /// native code may call it.
        /// </summary>
        public void RenderSave(string path, OperationCallbackDelegate prepare, out string outErr) {
            XPath.DemandSpecial (FileIOPermissionAccess.Write, ref path);
            if (Product.Uses32Bit) N.RenderSave_32 (_p, path, prepare, out outErr);
            else N.RenderSave_64 (_p, path, prepare, out outErr);
        }
        /// <summary>
        /// Returns the rendered output as a pointer and length, plus a separate outRef pointer. The
        /// wrapper copies and frees nothing.
        /// </summary>
        public void RenderGetData(string path, out IntPtr outData, out int outLen, out IntPtr outRef, out String outErr) {
            if (Product.Uses32Bit) N.RenderGetData_32 (_p, path, out outData, out outLen, out outRef, out outErr);
            else N.RenderGetData_64 (_p, path, out outData, out outLen, out outRef, out outErr);
        }
        /// <summary>
        /// Renders into caller-supplied memory at scan0. pixelFormat, width, height and stride
        /// describe that buffer, and none of them is checked against its real size here.
        /// </summary>
        public void RenderGetBitmap(int pixelFormat, int width, int height, int stride, IntPtr scan0, out string outErr) {
            if (Product.Uses32Bit) N.RenderGetBitmap_32 (_p, pixelFormat, width, height, stride, scan0, out outErr);
            else N.RenderGetBitmap_64 (_p, pixelFormat, width, height, stride, scan0, out outErr);
        }
        /// <summary>
        /// The length comes back as uint, unlike the int lengths of GetData and RenderGetData, so
        /// it can hold values above 2147483647.
        /// </summary>
        public void GetUnderlyingStreamData(out IntPtr outData, out uint outLen) {
            if (Product.Uses32Bit) N.GetUnderlyingStreamData_32 (_p, out outData, out outLen);
            else N.GetUnderlyingStreamData_64 (_p, out outData, out outLen);
        }
        /// <summary>
        /// Generic dispatch by an int method code. index, flags and a UTF-16 parameters string go
        /// in; a BSTR result and a BSTR error string come out.
        /// </summary>
        public string InvokeMethod(int method, int index, int flags, string parameters, out string outErr) {
            return (Product.Uses32Bit ? N.InvokeMethod_32 (_p, method, index, flags, parameters, out outErr) : N.InvokeMethod_64 (_p, method, index, flags, parameters, out outErr));
        }
        /// <summary>
        /// Wraps the returned pointer in NRender without checking it; any error text arrives in
        /// outErr.
        /// </summary>
        public NRender CreatePageRender(out string outErr) {
            return new NRender (Product.Uses32Bit ? N.CreatePageRender_32 (_p, out outErr) : N.CreatePageRender_64 (_p, out outErr));
        }
        /// <summary>
        /// Passes both this document's handle and render.P to the export. The NRender value itself
        /// is left unchanged.
        /// </summary>
        public void DeletePageRender(NRender render) {
            if (Product.Uses32Bit) N.DeletePageRender_32 (_p, render.P);
            else N.DeletePageRender_64 (_p, render.P);
        }
        /// <summary>
        /// token goes across as a UTF-16 string for the duration of the call.
        /// </summary>
        public void MakeFieldsUnique(string token) {
            if (Product.Uses32Bit) N.MakeFieldsUnique_32 (_p, token);
            else N.MakeFieldsUnique_64 (_p, token);
        }
        /// <summary>
        /// Native code reaches this method through GetContentStreamDelegate. It rebuilds managed
        /// wrappers from the raw pointers, copies the numeric lists, and for SwfVector passes
        /// everything to SwfUtils.GetContentStream. Every failure returns null with text in outErr:
        /// a wrapper of the wrong kind, any exception, or an unknown type. The finally block
        /// disposes every wrapper that was created, on each way out.
        /// </summary>
        public static string GetContentStream(ContentStreamType type,
                IntPtr pDoc, int pageId, IntPtr pStreamObj, IntPtr pDictObj,
                IntPtr pRect, IntPtr pTransform, IntPtr int32List, int int32Count, IntPtr doubleList, int doubleCount,
                string[] stringList, int stringCount, IntPtr ptrList, int ptrCount, out string outErr)
        {
            // The wrappers start as null so the finally block can tell which of them were actually
            // created.
            StreamObject streamNewObj = null;
            IndirectObject dictNewObj = null;
            XRect rect = null;
            XTransform xform = null;
            ReincarnatedDoc reincarnatedDoc = null;
            try
            {
                // A ReincarnatedDoc exists only when native code supplies a document pointer; a
                // zero pDoc leaves it null.
                if (pDoc != IntPtr.Zero) reincarnatedDoc = new ReincarnatedDoc();
                // The document is bound to the native handle once, before any wrapper is built
                // against it.
                if (reincarnatedDoc != null) reincarnatedDoc.Reincarnate (new NDoc (pDoc));
                // 'as' yields null when the created object is not a StreamObject. The check below
                // turns that into an error instead of passing null on.
                if (pStreamObj != IntPtr.Zero) streamNewObj = IndirectObjectFactory.Create (new NIndirectObject (pStreamObj), reincarnatedDoc.ObjectSoup) as StreamObject;
                // Reads reincarnatedDoc.ObjectSoup, so a non-zero pDictObj requires a non-zero
                // pDoc; otherwise the exception is caught below and its message becomes outErr.
                // There is no type filter here, so any object type is accepted for the dictionary.
                if (pDictObj != IntPtr.Zero) dictNewObj = IndirectObjectFactory.Create (new NIndirectObject (pDictObj), reincarnatedDoc.ObjectSoup);
                // XRect receives the native rectangle, null as its second argument, and the
                // document.
                if (pRect != IntPtr.Zero) rect = new XRect (new NRect (pRect), null, reincarnatedDoc);
                // The transform wrapper is built against the same document as the other wrappers.
                if (pTransform != IntPtr.Zero) xform = new XTransform (new NTransform (pTransform), reincarnatedDoc);
                // An error only when a non-zero pointer produced no wrapper. A zero pointer that
                // leaves its wrapper null is allowed and is passed on as null.
                if (((streamNewObj == null) && (pStreamObj != IntPtr.Zero)) || ((dictNewObj == null) && (pDictObj != IntPtr.Zero))) {
                    // This early return still goes through the finally block, so any wrappers
                    // already built are disposed.
                    outErr = "Invalid parameters for stream content.";
                    return null;
                }
                // Each numeric list is copied into a managed array. A zero pointer gives null
                // rather than an empty array, and that null is what SwfUtils receives.
                int[] int32s = null;
                if (int32List != IntPtr.Zero) {
                    // int32Count sets the array size. A count of 0 gives an empty array, and a
                    // negative count throws, which the catch turns into outErr.
                    int32s = new int[int32Count];
                    Marshal.Copy(int32List, int32s, 0, int32Count);
                }
                double[] doubles = null;
                if (doubleList != IntPtr.Zero)
                {
                    // Sized and copied in the same way, from doubleCount.
                    doubles = new double[doubleCount];
                    Marshal.Copy(doubleList, doubles, 0, doubleCount);
                }
                IntPtr[] ptrs = null;
                if (ptrList != IntPtr.Zero)
                {
                    // IntPtr elements are copied at the process's pointer width: 4 bytes each in a
                    // 32-bit process and 8 in a 64-bit one.
                    ptrs = new IntPtr[ptrCount];
                    Marshal.Copy(ptrList, ptrs, 0, ptrCount);
                }
                // SwfVector is the only case. Any other value leaves the try block normally and
                // falls through to the unsupported-type result after the finally block.
                switch (type) {
                    case ContentStreamType.SwfVector:
                        // int32Count must be greater than 4 and the list must have been copied, so
                        // index 4 exists. The test reads the managed copy.
                        if ((int32Count > 4) && (int32s != null) && ((int32s [4] & 8) != 0))
                        {
                            // Writes into the native list, not into int32s. Element 4 sits at byte
                            // offset 4 * 4 = 16, and the written value is the copied one with bit
                            // 16 added. For example, a copied 9 (8 + 1) passes the test and 25 is
                            // written back, while the int32s[4] passed to SwfUtils stays 9.
                            Marshal.WriteInt32(int32List, Marshal.SizeOf(typeof(int)) * 4, int32s [4] | 16);
                        }
                        // The SwfUtils result becomes the return value, and its error text goes
                        // straight into outErr. The finally block runs after this value is
                        // computed.
                        return SwfUtils.GetContentStream (reincarnatedDoc, pageId,
                                    streamNewObj, dictNewObj, rect, xform, int32s, doubles,
                                    stringList, ptrs, out outErr);
                }
            }
            catch (Exception e) {
                // Any exception from building the wrappers, copying the arrays or SwfUtils ends up
                // here. Only its message is kept, and null is returned.
                outErr = e.Message;
                return null;
            }
            finally {
                // Each wrapper that was assigned is disposed, the document first, whether the try
                // block returned normally, returned early or threw.
                if (reincarnatedDoc != null) reincarnatedDoc.Dispose();
                if (streamNewObj != null) streamNewObj.Dispose();
                if (dictNewObj != null) dictNewObj.Dispose();
                if (rect != null) rect.Dispose();
                if (xform != null) xform.Dispose();
            }
            // Reached only when type matched no case; the SwfVector case always returns from
            // inside the try block.
            outErr = "Unsupported content stream type.";
            return null;
        }
        /// <summary>
        /// Holds the raw imports, two for each export: _32 bound to the 32-bit DLL and _64 to the
        /// 64-bit one, with the same entry point name. A P/Invoke DLL is loaded when one of its
        /// methods is first called, so the DLL of the other bitness stays unloaded as long as
        /// Product.Uses32Bit gives the same answer on every call. SuppressUnmanagedCodeSecurity
        /// replaces the per-call stack walk for unmanaged-code permission with a check on the
        /// immediate caller.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        static class N {
            /// <summary>
            /// Every import uses the same settings. CharSet.Unicode sends strings as UTF-16
            /// pointers, and ExactSpelling stops the runtime from trying names with A or W
            /// suffixes. SetLastError lets callers read Marshal.GetLastWin32Error afterwards, and
            /// Cdecl has the caller clean the stack, which must match how the exports are built.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_GenericCallback", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr GenericCallback_32(IntPtr data, IntPtr parameters);
            /// <summary>
            /// The 64-bit twin of the previous import. The two declarations must stay identical
            /// apart from the DLL name, or one bitness breaks while the other keeps working.
            /// </summary>
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_GenericCallback", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr GenericCallback_64(IntPtr data, IntPtr parameters);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_BitmapCallback", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr BitmapCallback_32(IntPtr data, int width, int height, int stride, int format, IntPtr scan0);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_BitmapCallback", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr BitmapCallback_64(IntPtr data, int width, int height, int stride, int format, IntPtr scan0);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_FreeData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FreeData_32(IntPtr data);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_FreeData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void FreeData_64(IntPtr data);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_RenderFreeData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RenderFreeData_32(IntPtr data);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_RenderFreeData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RenderFreeData_64(IntPtr data);
            /// <summary>
            /// byte[] is blittable, so the marshaler pins it and passes the address of element 0
            /// rather than copying it. offset and length go across as plain ints.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_DecompressFlate", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int DecompressFlate_32(IntPtr invoke, byte[] data, int size, int offset, int length,
                out IntPtr outData, out int outLen);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_DecompressFlate", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int DecompressFlate_64(IntPtr invoke, byte[] data, int size, int offset, int length,
                out IntPtr outData, out int outLen);
            /// <summary>
            /// invoke carries ManagedInvoke.Data; the return value is the raw document pointer that
            /// NDoc wraps.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_New", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr New_32(IntPtr invoke);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_New", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr New_64(IntPtr invoke);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_Delete", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Delete_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_Delete", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Delete_64(IntPtr doc);
            /// <summary>
            /// A delegate parameter is marshaled to a function-pointer thunk, which stays valid
            /// only while the delegate object is alive.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_SetHost", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetHost_32(IntPtr doc, HtmlCallback host);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_SetHost", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetHost_64(IntPtr doc, HtmlCallback host);
            /// <summary>
            /// The EntryPoint string alone decides which export is bound, so the managed name
            /// SetHtmlEmbedCallback_32 may differ from the export name.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_SetHTMLEmbedCallback", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetHtmlEmbedCallback_32(IntPtr doc, HtmlEmbedCallback host);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_SetHTMLEmbedCallback", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetHtmlEmbedCallback_64(IntPtr doc, HtmlEmbedCallback host);
            /// <summary>
            /// int[] is blittable and pinned. HtmlParameterStruct[] is marshaled as a C array laid
            /// out by that struct's own marshaling rules.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_UpdateHtmlParams", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void UpdateHtmlParams_32(IntPtr doc, String baseUrl,
                    IntPtr parameters, int[] removeList, int removeCount,
                    int paramSize, HtmlParameterStruct[] paramList, int paramCount,
                    IntPtr extraParam);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_UpdateHtmlParams", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void UpdateHtmlParams_64(IntPtr doc, String baseUrl,
                    IntPtr parameters, int[] removeList, int removeCount,
                    int paramSize, HtmlParameterStruct[] paramList, int paramCount,
                    IntPtr extraParam);
            /// <summary>
            /// Each getter and setter is a separate get_ or put_ export; the NDoc properties pair
            /// them up.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Page", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_Page_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Page", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_Page_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_put_Page", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Page_32(IntPtr doc, int val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_put_Page", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Page_64(IntPtr doc, int val);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Font", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_Font_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Font", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_Font_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_put_Font", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Font_32(IntPtr doc, int val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_put_Font", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Font_64(IntPtr doc, int val);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_FontSize", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_FontSize_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_FontSize", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_FontSize_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_put_FontSize", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_FontSize_32(IntPtr doc, int val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_put_FontSize", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_FontSize_64(IntPtr doc, int val);
            /// <summary>
            /// The double return comes back by value with no conversion in either direction.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Width", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern double get_Width_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Width", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern double get_Width_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_put_Width", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Width_32(IntPtr doc, double val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_put_Width", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Width_64(IntPtr doc, double val);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_HPos", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern double get_HPos_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_HPos", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern double get_HPos_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_put_HPos", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_HPos_32(IntPtr doc, double val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_put_HPos", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_HPos_64(IntPtr doc, double val);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_VPos", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern double get_VPos_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_VPos", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern double get_VPos_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_put_VPos", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_VPos_32(IntPtr doc, double val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_put_VPos", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_VPos_64(IntPtr doc, double val);
            /// <summary>
            /// Returns a bare pointer, which NDoc wraps in NColor.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Color", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_Color_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Color", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_Color_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Pos", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_Pos_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Pos", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_Pos_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Rect", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_Rect_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Rect", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_Rect_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_MediaBox", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_MediaBox_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_MediaBox", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_MediaBox_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_CropBox", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_CropBox_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_CropBox", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_CropBox_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_TextStyle", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_TextStyle_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_TextStyle", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_TextStyle_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Transform", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_Transform_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Transform", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_Transform_64(IntPtr doc);
            /// <summary>
            /// With the BStr return attribute, the marshaler reads a BSTR, builds a string and
            /// frees the BSTR with SysFreeString, so the native side must allocate it as a BSTR.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_License", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs (UnmanagedType.BStr)]
            public static extern String get_License_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_License", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs (UnmanagedType.BStr)]
            public static extern String get_License_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Root", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_Root_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Root", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_Root_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Outline", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_Outline_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Outline", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_Outline_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Layer", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_Layer_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Layer", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_Layer_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_put_Layer", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Layer_32(IntPtr doc, int val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_put_Layer", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Layer_64(IntPtr doc, int val);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_LayerCount", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_LayerCount_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_LayerCount", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_LayerCount_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddPage", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddPage_32(IntPtr doc, int pagePos);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddPage", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddPage_64(IntPtr doc, int pagePos);
            /// <summary>
            /// A bool without MarshalAs uses the 4-byte Win32 BOOL form: true becomes 1 and false
            /// becomes 0.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddFont", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddFont_32(IntPtr doc, String font, String lang, bool vert);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddFont", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddFont_64(IntPtr doc, String font, String lang, bool vert);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddText", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddText_32(IntPtr doc, String text);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddText", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddText_64(IntPtr doc, String text);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddHtml", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddHtml_32(IntPtr doc, String text, int prevID);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddHtml", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddHtml_64(IntPtr doc, String text, int prevID);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddLine", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddLine_32(IntPtr doc, double x1, double y1, double x2, double y2);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddLine", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddLine_64(IntPtr doc, double x1, double y1, double x2, double y2);
            /// <summary>
            /// On an out string, the BStr attribute means native code stores a BSTR pointer, which
            /// the marshaler converts and frees after the call.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddImageData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageData_32(IntPtr doc, byte[] data, int len, int page, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddImageData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageData_64(IntPtr doc, byte[] data, int len, int page, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddImagePath", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImagePath_32(IntPtr doc, String path, int page, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddImagePath", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImagePath_64(IntPtr doc, String path, int page, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddImageFile", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageFile_32(IntPtr doc, String path, int page, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddImageFile", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageFile_64(IntPtr doc, String path, int page, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            /// <summary>
            /// paged and disableCache are declared int here, not bool, which is why the wrapper
            /// converts them with ? 1 : 0.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddImageHtml", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageHtml_32(IntPtr doc, String html, int paged, int width, int disableCache,
                [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddImageHtml", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageHtml_64(IntPtr doc, String html, int paged, int width, int disableCache,
                [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddImageUrl", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageUrl_32(IntPtr doc, String url, int paged, int width, int disableCache,
                [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddImageUrl", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageUrl_64(IntPtr doc, String url, int paged, int width, int disableCache,
                [MarshalAs (UnmanagedType.BStr)] out String outErr);
            /// <summary>
            /// callback is an IntPtr passed unchanged; no delegate thunk is created for it.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddImageUrlGecko", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageUrlGecko_32(IntPtr doc, String url, int width, IntPtr callback,
                [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddImageUrlGecko", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageUrlGecko_64(IntPtr doc, String url, int width, IntPtr callback,
                [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddImageID", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageID_32(IntPtr doc, int id);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddImageID", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageID_64(IntPtr doc, int id);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddImageCopy", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageCopy_32(IntPtr doc, int id);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddImageCopy", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageCopy_64(IntPtr doc, int id);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddImageToChain", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageToChain_32(IntPtr doc, int id);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddImageToChain", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageToChain_64(IntPtr doc, int id);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddImageObj", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageObj_32(IntPtr doc, IntPtr image, bool transparent, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddImageObj", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageObj_64(IntPtr doc, IntPtr image, bool transparent, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            /// <summary>
            /// Three pointers go across: the target document, the source document and the
            /// rectangle.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddImageDoc", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageDoc_32(IntPtr doc, IntPtr srcDoc, int page, IntPtr rect);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddImageDoc", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageDoc_64(IntPtr doc, IntPtr srcDoc, int page, IntPtr rect);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_GetInfo", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs (UnmanagedType.BStr)]
            public static extern String GetInfo_32(IntPtr doc, int id, String type);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_GetInfo", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs (UnmanagedType.BStr)]
            public static extern String GetInfo_64(IntPtr doc, int id, String type);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_FrameRect", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int FrameRect_32(IntPtr doc, double rx, double ry, bool inside);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_FrameRect", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int FrameRect_64(IntPtr doc, double rx, double ry, bool inside);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_FillRect", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int FillRect_32(IntPtr doc, double rx, double ry);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_FillRect", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int FillRect_64(IntPtr doc, double rx, double ry);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_DeleteItem", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void DeleteItem_32(IntPtr doc, int id);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_DeleteItem", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void DeleteItem_64(IntPtr doc, int id);
            /// <summary>
            /// There are two Save_32 overloads, both bound to NDoc_Save, and they differ only in
            /// the type of the third parameter. The IntPtr form passes the value as is.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_Save", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Save_32(IntPtr doc, String path, IntPtr handle, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_Save", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Save_64(IntPtr doc, String path, IntPtr handle, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            /// <summary>
            /// The SafeFileHandle form passes the underlying handle and holds a reference to it for
            /// the whole call.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_Save", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Save_32(IntPtr doc, String path, Microsoft.Win32.SafeHandles.SafeFileHandle handle, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_Save", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Save_64(IntPtr doc, String path, Microsoft.Win32.SafeHandles.SafeFileHandle handle, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_GetData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetData_32(IntPtr doc, out IntPtr outData, out int outLen, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_GetData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetData_64(IntPtr doc, out IntPtr outData, out int outLen, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            /// <summary>
            /// The string form binds to NDoc_ConvertTextToData.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_ConvertTextToData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ConvertTextToData_32(IntPtr doc, int id, String str, int len, bool hex, bool noBreak, out IntPtr outData, out int outLen, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_ConvertTextToData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ConvertTextToData_64(IntPtr doc, int id, String str, int len, bool hex, bool noBreak, out IntPtr outData, out int outLen, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            /// <summary>
            /// The byte[] form binds to NDoc_ConvertATextToData; the array is pinned for the call.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_ConvertATextToData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ConvertTextToData_32(IntPtr doc, int id, byte[] str, int len, bool hex, bool noBreak, out IntPtr outData, out int outLen, [MarshalAs (UnmanagedType.BStr)] out string outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_ConvertATextToData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ConvertTextToData_64(IntPtr doc, int id, byte[] str, int len, bool hex, bool noBreak, out IntPtr outData, out int outLen, [MarshalAs (UnmanagedType.BStr)] out string outErr);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_ReadPath", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReadPath_32(IntPtr doc, String path, String pw, int flags, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_ReadPath", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReadPath_64(IntPtr doc, String path, String pw, int flags, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_ReadData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReadData_32(IntPtr doc, byte[] data, int len, String pw, int flags, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_ReadData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReadData_64(IntPtr doc, byte[] data, int len, String pw, int flags, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_EmbedFont", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int EmbedFont_32(IntPtr doc, String font, String lang, bool vert, bool subset, bool forceEmbed);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_EmbedFont", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int EmbedFont_64(IntPtr doc, String font, String lang, bool vert, bool subset, bool forceEmbed);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_SetInfo", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetInfo_32(IntPtr doc, int id, String type, String info);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_SetInfo", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetInfo_64(IntPtr doc, int id, String type, String info);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_SetInfoInt", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetInfoInt_32(IntPtr doc, int id, String type, int info);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_SetInfoInt", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetInfoInt_64(IntPtr doc, int id, String type, int info);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_SetInfoDouble", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetInfoDouble_32(IntPtr doc, int id, String type, double info);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_SetInfoDouble", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetInfoDouble_64(IntPtr doc, int id, String type, double info);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddBookmark", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddBookmark_32(IntPtr doc, String title, bool expanded);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddBookmark", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddBookmark_64(IntPtr doc, String title, bool expanded);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddObject", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddObject_32(IntPtr doc, String obj);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddObject", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddObject_64(IntPtr doc, String obj);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_Flatten", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int Flatten_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_Flatten", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int Flatten_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_Clear", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Clear_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_Clear", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Clear_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddGrid", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddGrid_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddGrid", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddGrid_64(IntPtr doc);
            /// <summary>
            /// PageNumber uses its own exports, separate from get_Page and put_Page.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_PageNumber", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_PageNumber_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_PageNumber", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_PageNumber_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_put_PageNumber", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_PageNumber_32(IntPtr doc, int val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_put_PageNumber", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_PageNumber_64(IntPtr doc, int val);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_PageCount", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_PageCount_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_PageCount", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_PageCount_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_GetPageByNumber", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetPageByNumber_32(IntPtr doc, int pageNumber);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_GetPageByNumber", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetPageByNumber_64(IntPtr doc, int pageNumber);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_GetPageNumberByID", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetPageNumberByID_32(IntPtr doc, int pageId);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_GetPageNumberByID", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetPageNumberByID_64(IntPtr doc, int pageId);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Encryption", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_Encryption_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Encryption", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_Encryption_64(IntPtr doc);
            /// <summary>
            /// Two document pointers are sent, the target first and the document being appended
            /// second.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_Append", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Append_32(IntPtr doc, IntPtr docToAdd);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_Append", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void Append_64(IntPtr doc, IntPtr docToAdd);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddArc", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddArc_32(IntPtr doc, double startDegrees, double endDegrees, double centerX, double centerY, double radiusX, double radiusY, bool filled);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddArc", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddArc_64(IntPtr doc, double startDegrees, double endDegrees, double centerX, double centerY, double radiusX, double radiusY, bool filled);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Options", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs (UnmanagedType.BStr)]
            public static extern String get_Options_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Options", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs (UnmanagedType.BStr)]
            public static extern String get_Options_64(IntPtr doc);
            /// <summary>
            /// The UTF-16 pointer is valid only for the call, so native code has to copy the text
            /// if it keeps it.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_put_Options", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Options_32(IntPtr doc, String val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_put_Options", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Options_64(IntPtr doc, String val);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Units", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs (UnmanagedType.BStr)]
            public static extern String get_Units_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Units", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs (UnmanagedType.BStr)]
            public static extern String get_Units_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_put_Units", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Units_32(IntPtr doc, String val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_put_Units", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_Units_64(IntPtr doc, String val);
            /// <summary>
            /// The bool return uses the 4-byte BOOL form, so any nonzero value reads as true.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_TopDown", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern bool get_TopDown_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_TopDown", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern bool get_TopDown_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_put_TopDown", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_TopDown_32(IntPtr doc, bool val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_put_TopDown", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_TopDown_64(IntPtr doc, bool val);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_Soup", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_Soup_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_Soup", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr get_Soup_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_get_ColorSpace", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_ColorSpace_32(IntPtr doc);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_get_ColorSpace", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_ColorSpace_64(IntPtr doc);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_put_ColorSpace", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_ColorSpace_32(IntPtr doc, int val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_put_ColorSpace", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_ColorSpace_64(IntPtr doc, int val);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddColorSpaceFile", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddColorSpaceFile_32(IntPtr doc, String path, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddColorSpaceFile", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddColorSpaceFile_64(IntPtr doc, String path, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddColorSpaceSpot", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddColorSpaceSpot_32(IntPtr doc, String name, String color);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddColorSpaceSpot", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddColorSpaceSpot_64(IntPtr doc, String name, String color);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddOval", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddOval_32(IntPtr doc, bool filled);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddOval", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddOval_64(IntPtr doc, bool filled);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddPie", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddPie_32(IntPtr doc, double startDegrees, double endDegrees, bool filled);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddPie", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddPie_64(IntPtr doc, double startDegrees, double endDegrees, bool filled);
            /// <summary>
            /// double[] is blittable and pinned; index and count are separate ints for the native
            /// side.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddPolyDoubleArray", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddPolyDoubleArray_32(IntPtr doc, double[] points, int index, int count, bool filled);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddPolyDoubleArray", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddPolyDoubleArray_64(IntPtr doc, double[] points, int index, int count, bool filled);
            /// <summary>
            /// int[] is pinned in the same way as the double array in AddPolyDoubleArray.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_RemapPagesIntArray", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RemapPagesIntArray_32(IntPtr doc, int[] pages, int index, int count);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_RemapPagesIntArray", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RemapPagesIntArray_64(IntPtr doc, int[] pages, int index, int count);
            /// <summary>
            /// option is an int code; the value's type matches the export's suffix.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_SetOptionDouble", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetOptionDouble_32(IntPtr doc, int option, double val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_SetOptionDouble", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetOptionDouble_64(IntPtr doc, int option, double val);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_SetOptionString", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetOptionString_32(IntPtr doc, int option, String val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_SetOptionString", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetOptionString_64(IntPtr doc, int option, String val);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_SetOptionInt", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetOptionInt_32(IntPtr doc, int option, int val);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_SetOptionInt", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetOptionInt_64(IntPtr doc, int option, int val);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_GetOptionDouble", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern double GetOptionDouble_32(IntPtr doc, int option);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_GetOptionDouble", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern double GetOptionDouble_64(IntPtr doc, int option);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_GetOptionString", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs (UnmanagedType.BStr)]
            public static extern String GetOptionString_32(IntPtr doc, int option);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_GetOptionString", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs (UnmanagedType.BStr)]
            public static extern String GetOptionString_64(IntPtr doc, int option);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_GetOptionInt", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetOptionInt_32(IntPtr doc, int option);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_GetOptionInt", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetOptionInt_64(IntPtr doc, int option);
            /// <summary>
            /// OperationCallbackDelegate is marshaled to a function pointer that remains valid only
            /// while the delegate is referenced.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_RenderSave", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RenderSave_32(IntPtr doc, string path, OperationCallbackDelegate prepare, [MarshalAs(UnmanagedType.BStr)] out string outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_RenderSave", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RenderSave_64(IntPtr doc, string path, OperationCallbackDelegate prepare, [MarshalAs(UnmanagedType.BStr)] out string outErr);
            /// <summary>
            /// outData, outLen and outRef are plain out values; the marshaler does not interpret or
            /// free the memory they point to.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_RenderGetData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RenderGetData_32(IntPtr doc, string path, out IntPtr outData, out int outLen, out IntPtr outRef, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_RenderGetData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RenderGetData_64(IntPtr doc, string path, out IntPtr outData, out int outLen, out IntPtr outRef, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_RenderGetBitmap", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RenderGetBitmap_32(IntPtr doc, int pixelFormat, int width, int height, int stride, IntPtr scan0, [MarshalAs (UnmanagedType.BStr)] out string outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_RenderGetBitmap", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void RenderGetBitmap_64(IntPtr doc, int pixelFormat, int width, int height, int stride, IntPtr scan0, [MarshalAs (UnmanagedType.BStr)] out string outErr);
            /// <summary>
            /// outLen is declared uint, unlike the int lengths in the other data imports.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_GetUnderlyingStreamData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetUnderlyingStreamData_32(IntPtr doc, out IntPtr outData, out uint outLen);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_GetUnderlyingStreamData", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetUnderlyingStreamData_64(IntPtr doc, out IntPtr outData, out uint outLen);
            /// <summary>
            /// Both the BStr return and the BStr out string are converted and then freed by the
            /// marshaler.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_InvokeMethod", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs (UnmanagedType.BStr)]
            public static extern string InvokeMethod_32(IntPtr doc, int method, int index, int flags, string parameters, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_InvokeMethod", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs (UnmanagedType.BStr)]
            public static extern string InvokeMethod_64(IntPtr doc, int method, int index, int flags, string parameters, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            /// <summary>
            /// Returns the render pointer; the error text arrives as a BSTR in outErr.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_CreatePageRender", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr CreatePageRender_32(IntPtr doc, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_CreatePageRender", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr CreatePageRender_64(IntPtr doc, [MarshalAs (UnmanagedType.BStr)] out String outErr);
            /// <summary>
            /// Takes the document pointer and the render pointer together.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_DeletePageRender", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void DeletePageRender_32(IntPtr doc, IntPtr render);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_DeletePageRender", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void DeletePageRender_64(IntPtr doc, IntPtr render);
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_MakeFieldsUnique", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void MakeFieldsUnique_32(IntPtr doc, String token);
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_MakeFieldsUnique", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern void MakeFieldsUnique_64(IntPtr doc, String token);
            /// <summary>
            /// The export is matched through EntryPoint, so the position of this declaration in N
            /// has no effect. outErr comes before stage and dumpPath to match the export's
            /// parameter order.
            /// </summary>
            [DllImport ("ABCpdf8-32.dll", EntryPoint = "NDoc_AddImageUrlStaged", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageUrlStaged_32(IntPtr doc, String url, int paged, int width, int disableCache,
                [MarshalAs (UnmanagedType.BStr)] out String outErr, int stage, String dumpPath);
            /// <summary>
            /// The 64-bit twin; its parameter order must match the 32-bit declaration exactly.
            /// </summary>
            [DllImport ("ABCpdf8-64.dll", EntryPoint = "NDoc_AddImageUrlStaged", SetLastError = true,
                CharSet = CharSet.Unicode, ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern int AddImageUrlStaged_64(IntPtr doc, String url, int paged, int width, int disableCache,
                [MarshalAs (UnmanagedType.BStr)] out String outErr, int stage, String dumpPath);
        }
    }
}
