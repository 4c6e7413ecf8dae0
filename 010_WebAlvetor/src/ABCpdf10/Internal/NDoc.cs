/*
 * Wraps a native PDF document pointer in a value type and forwards most operations to exports of a
 * native library, choosing the 32-bit or 64-bit entry point on every call from Product.Uses32Bit.
 * Most members are plain pass-through calls. Some getters wrap the native pointers they get back
 * in small helper structs. A few managed adapters turn GetInfo's string results into numbers,
 * flags and dates, or run a file-permission demand on a path before the native call. New and
 * Delete bracket the life of a document created here, with a reference count kept through
 * ManagedInvoke. GetContentStream runs the other way: native code calls it, and it wraps the raw
 * pointers it receives, passes them to SwfUtils, and disposes every wrapper before it returns a
 * result and error text.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using WebAlvetor.ABCpdf10.Internal.ManagedResource;
using WebAlvetor.ABCpdf10.Internal.MSHtml;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Internal {
   /// <summary>
   /// The struct holds only the pointer, so copying is cheap and every copy refers to the same
   /// native document. Copying never touches the reference count, so Delete on any one copy affects
   /// all of them. LayoutKind.Auto lets the runtime order the fields freely; no NDoc value is ever
   /// passed to native code, only its _p.
   /// </summary>
   [StructLayout(LayoutKind.Auto)]
   [SecuritySafeCritical]
   internal struct NDoc : INOwnedPtr, INPtr {
      /// <summary>
      /// The native document pointer; IntPtr.Zero means no document, as IsNull reports. Every
      /// instance member passes it as the first native argument, and none of them tests it for zero
      /// first.
      /// </summary>
      private IntPtr _p;

      /// <summary>
      /// A static forwarder that needs no document. Unlike RenderFreeData, DecompressFlate and
      /// GetUnicodeBidiClass, this method and BitmapCallback pass their arguments through without
      /// prepending ManagedInvoke.Data.
      /// </summary>
      public static IntPtr GenericCallback(IntPtr data, IntPtr parameters) {
         // This ternary is the pattern used throughout: Product.Uses32Bit selects the export from
         // the 32-bit or the 64-bit library. P/Invoke resolves a library only on the first call to
         // one of its imports, so the library for the other bitness is never loaded by these
         // calls.
         return Product.Uses32Bit ? N.GenericCallback_32(data, parameters) : N.GenericCallback_64(data, parameters);
      }

      /// <summary>
      /// The bitmap geometry and the scan0 pointer pass through unchanged. This method reads no
      /// pixels and keeps no copy of scan0.
      /// </summary>
      public static IntPtr BitmapCallback(IntPtr data, int width, int height, int stride, int format, IntPtr scan0) {
         return Product.Uses32Bit ? N.BitmapCallback_32(data, width, height, stride, format, scan0) : N.BitmapCallback_64(data, width, height, stride, format, scan0);
      }

      /// <summary>
      /// Passes data back to the native library together with ManagedInvoke.Data. The IntPtr goes
      /// by value, so the caller's variable still holds the old address after this returns.
      /// </summary>
      public static void RenderFreeData(IntPtr data) {
         if (Product.Uses32Bit) N.RenderFreeData_32(ManagedInvoke.Data, data);
         else N.RenderFreeData_64(ManagedInvoke.Data, data);
      }

      /// <summary>
      /// Flate decompression through the native library, with no document involved. data, size,
      /// offset and length go through exactly as given. No managed code here compares offset and
      /// length with size or with data.Length.
      /// </summary>
      public static int DecompressFlate(byte[] data, int size, int offset, int length, out NMem outData, out int outLen) {
         // Zeroed first: the native side writes straight into this local. If it does not write it,
         // the NMem below wraps zero rather than leftover stack contents.
         IntPtr outData0 = IntPtr.Zero;
         // retVal is the native status and is returned unchanged. outLen is whatever the native
         // side wrote.
         int retVal = Product.Uses32Bit ? N.DecompressFlate_32(ManagedInvoke.Data, data, size, offset, length, out outData0, out outLen) : N.DecompressFlate_64(ManagedInvoke.Data, data, size, offset, length, out outData0, out outLen);
         // The pointer is wrapped whether or not it is zero. This method never frees the buffer,
         // so its release rests with the NMem and whoever holds it.
         outData = new NMem(outData0);
         return retVal;
      }

      /// <summary>
      /// ch is a uint, so values beyond the range of a single char can be passed. The export's
      /// return value is read directly as the UnicodeBidiClass enum.
      /// </summary>
      public static UnicodeBidiClass GetUnicodeBidiClass(uint ch) {
         return Product.Uses32Bit ? N.GetUnicodeBidiClass_32(ManagedInvoke.Data, ch) : N.GetUnicodeBidiClass_64(ManagedInvoke.Data, ch);
      }
 
      /// <summary>
      /// Only New calls this private constructor. It stores p and calls ManagedInvoke.AddRef, and
      /// Delete balances that with DecRef.
      /// </summary>
      private NDoc(IntPtr p) {
         _p=p;
         // AddRef runs even when p is zero, because New does not check the native result before
         // building the struct.
         ManagedInvoke.AddRef(_p);
      }
      /// <summary>
      /// ownPtr is never read. This constructor only stores p and takes no reference, and its extra
      /// parameter is what sets it apart from the private one. GetContentStream uses it to wrap a
      /// document pointer handed in by a native caller.
      /// </summary>
      internal NDoc(bool ownPtr,IntPtr p) {
         _p=p;
      }
      /// <summary>
      /// True only for IntPtr.Zero. That covers default(NDoc) and a New whose native export
      /// returned zero.
      /// </summary>
      public bool IsNull { get { return _p==IntPtr.Zero; } }
      internal IntPtr P { get { return _p; } }
      /// <summary>
      /// Equal only to a boxed NDoc that holds the same pointer. null or any other type gives
      /// false, and it makes no difference which constructor built either value.
      /// </summary>
      public override bool Equals(object obj) {
         return (obj is NDoc) && (this==(NDoc)obj);
      }
      /// <summary>
      /// Hashes the pointer alone, so it agrees with == and Equals.
      /// </summary>
      public override int GetHashCode() {
         return _p.GetHashCode();
      }
      /// <summary>
      /// Pointer identity: two wrappers built separately around one native document compare equal.
      /// </summary>
      public static bool operator ==(NDoc v0, NDoc v1) {
         return v0._p==v1._p;
      }
      public static bool operator !=(NDoc v0, NDoc v1) {
         return v0._p!=v1._p;
      }

      /// <summary>
      /// Creates the native document with ManagedInvoke.Data and wraps it through the private
      /// constructor. The result therefore holds one reference, which Delete later releases.
      /// </summary>
      public static NDoc New() {
         return new NDoc(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data) : N.New_64(ManagedInvoke.Data));
      }
      /// <summary>
      /// Delete does not clear _p. Afterwards this value and every copy still hold the old address,
      /// and IsNull stays false.
      /// </summary>
      public void Delete() {
         if (Product.Uses32Bit) N.Delete_32(_p);
         else N.Delete_64(_p);
         ManagedInvoke.DecRef(_p); // needs to be after
      }
      /// <summary>
      /// These four properties are kept by the native side as info strings on item id 0 and pass
      /// through the GetInfo and SetInfo helpers below. A value the parser cannot read gives
      /// whatever Utilities.TryParseInt64 leaves in its out argument.
      /// </summary>
      public long PdfMaxLen { get { return GetInfoInt64(0, "PDFMaxLen"); } }
      public long EpsMaxLen { get { return GetInfoInt64(0, "EPSMaxLen"); } }
      /// <summary>
      /// Written as "1" or "0" under AppendTIFF through SetInfoBool. Read back as true only when
      /// the native string is exactly "1".
      /// </summary>
      public bool SaveAppend { get { return GetInfoBool(0, "AppendTIFF"); } set { SetInfoBool(0, "AppendTIFF", value); } }
      /// <summary>
      /// Written with the native SetInfoInt export but read back by parsing the string that GetInfo
      /// returns. The two directions use different native entry points.
      /// </summary>
      public int SaveCompression { get { return GetInfoInt(0, "ImageCompression"); } set { SetInfoInt(0, "ImageCompression", value); } }
      /// <summary>
      /// The delegate is converted to an unmanaged function pointer for this call. The marshaler
      /// keeps the delegate reachable only while the call runs, so if the native side keeps the
      /// pointer, the caller must hold a reference to host for as long as it may be called.
      /// </summary>
      public void SetHost(HtmlCallback host) {
         if (Product.Uses32Bit) N.SetHost_32(_p, host);
         else N.SetHost_64(_p, host);
      }
      /// <summary>
      /// Follows the same delegate-lifetime rule as SetHost. The managed delegate type fixes how
      /// strings and pointers reach the managed callback.
      /// </summary>
      public void SetHtmlEmbedCallback(HtmlEmbedCallback callback) {
         if (Product.Uses32Bit) N.SetHtmlEmbedCallback_32(_p, callback);
         else N.SetHtmlEmbedCallback_64(_p, callback);
      }
      /// <summary>
      /// Everything passes through unchanged. removeCount and paramCount are given apart from the
      /// arrays and are not checked here against removeList.Length or paramList.Length. paramSize
      /// and extraParam go to native code as given.
      /// </summary>
      public void UpdateHtmlParams(string baseUrl, IntPtr parameters, int[] removeList, int removeCount, int paramSize, HtmlParameterStruct[] paramList, int paramCount, IntPtr extraParam) {
         if (Product.Uses32Bit) N.UpdateHtmlParams_32(_p, baseUrl, parameters, removeList, removeCount, paramSize, paramList, paramCount, extraParam);
         else N.UpdateHtmlParams_64(_p, baseUrl, parameters, removeList, removeCount, paramSize, paramList, paramCount, extraParam);
      }

      /// <summary>
      /// Get and set each call their own export. Page and PageNumber below use separate export
      /// pairs, and GetPageByNumber and GetPageNumberByID convert between the two.
      /// </summary>
      public int Page { get { return Product.Uses32Bit ? N.get_Page_32(_p) : N.get_Page_64(_p); } set { if (Product.Uses32Bit) N.put_Page_32(_p, value); else N.put_Page_64(_p, value); } }
      /// <summary>
      /// Reads go through a fresh text-style wrapper on each access. The setter changes the object
      /// get_TextStyle returns and stores nothing in this struct, so the new font reaches the
      /// document only through that wrapper's own setter.
      /// </summary>
      public int Font { get { return get_TextStyle().Font; } set { var tmp = get_TextStyle(); tmp.Font = value; } }
      /// <summary>
      /// Reads the wrapper's SizeInt but writes its Size member. Like Font, each access makes a new
      /// call to get_TextStyle.
      /// </summary>
      public int FontSize { get { return get_TextStyle().SizeInt; } set { var tmp = get_TextStyle(); tmp.Size = value; } }
      /// <summary>
      /// Unlike its neighbours, Width has its own export pair and does not go through the text
      /// style.
      /// </summary>
      public double Width { get { return Product.Uses32Bit ? N.get_Width_32(_p) : N.get_Width_64(_p); } set { if (Product.Uses32Bit) N.put_Width_32(_p, value); else N.put_Width_64(_p, value); } }
      /// <summary>
      /// HPos and VPos go through the text-style wrapper in the same way as Font. Each get or set
      /// costs one native call for the style plus whatever the wrapper does.
      /// </summary>
      public double HPos { get { return get_TextStyle().HPos; } set { var tmp = get_TextStyle(); tmp.HPos = value; } }
      public double VPos { get { return get_TextStyle().VPos; } set { var tmp = get_TextStyle(); tmp.VPos = value; } }

      /// <summary>
      /// Every helper getter from here to get_Transform builds a new wrapper on each call, with
      /// false as the first constructor argument, as GetContentStream does for the pointers it
      /// receives. Nothing in NDoc frees the pointers these exports return.
      /// </summary>
      public NColor get_Color() {
         return new NColor(false, Product.Uses32Bit ? N.get_Color_32(_p) : N.get_Color_64(_p));
      }
      public NPoint get_Pos() {
         return new NPoint(false, Product.Uses32Bit ? N.get_Pos_32(_p) : N.get_Pos_64(_p));
      }
      public NRect get_Rect() {
         return new NRect(false, Product.Uses32Bit ? N.get_Rect_32(_p) : N.get_Rect_64(_p));
      }
      public NRect get_MediaBox() {
         return new NRect(false, Product.Uses32Bit ? N.get_MediaBox_32(_p) : N.get_MediaBox_64(_p));
      }
      public NRect get_CropBox() {
         return new NRect(false, Product.Uses32Bit ? N.get_CropBox_32(_p) : N.get_CropBox_64(_p));
      }
      public NRenderOpts get_RenderOpts() {
         return new NRenderOpts(false, Product.Uses32Bit ? N.get_RenderOpts_32(_p) : N.get_RenderOpts_64(_p));
      }
      /// <summary>
      /// Font, FontSize, HPos and VPos all call this. Two accesses in a row give two separate
      /// wrappers around whatever pointer the export returns each time.
      /// </summary>
      public NTextStyle get_TextStyle() {
         return new NTextStyle(false, Product.Uses32Bit ? N.get_TextStyle_32(_p) : N.get_TextStyle_64(_p));
      }
      public NTransform get_Transform() {
         return new NTransform(false, Product.Uses32Bit ? N.get_Transform_32(_p) : N.get_Transform_64(_p));
      }
      /// <summary>
      /// The native result comes back as a BSTR, which the marshaler copies into a managed string
      /// and then frees.
      /// </summary>
      public string License { get { return Product.Uses32Bit ? N.get_License_32(_p) : N.get_License_64(_p); } }
      /// <summary>
      /// Root and Outline are read-only ints taken straight from the native side, with no managed
      /// setter or check.
      /// </summary>
      public int Root { get { return Product.Uses32Bit ? N.get_Root_32(_p) : N.get_Root_64(_p); } }
      public int Outline { get { return Product.Uses32Bit ? N.get_Outline_32(_p) : N.get_Outline_64(_p); } }
      /// <summary>
      /// The setter passes any int through without comparing it to LayerCount, which is a separate
      /// read-only export.
      /// </summary>
      public int Layer { get { return Product.Uses32Bit ? N.get_Layer_32(_p) : N.get_Layer_64(_p); } set { if (Product.Uses32Bit) N.put_Layer_32(_p, value); else N.put_Layer_64(_p, value); } }
      public int LayerCount { get { return Product.Uses32Bit ? N.get_LayerCount_32(_p) : N.get_LayerCount_64(_p); } }
      
      /// <summary>
      /// Like the other Add methods, AddPage returns the native int unchanged. No managed code here
      /// treats any value as an error.
      /// </summary>
      public int AddPage(int pagePos) {
         return Product.Uses32Bit ? N.AddPage_32(_p, pagePos) : N.AddPage_64(_p, pagePos);
      }
      /// <summary>
      /// vert goes to the native side as a 4-byte BOOL, the default marshaling for bool in these
      /// imports.
      /// </summary>
      public int AddFont(string font, string lang, bool vert) {
         return Product.Uses32Bit ? N.AddFont_32(_p, font, lang, vert) : N.AddFont_64(_p, font, lang, vert);
      }
      public int AddText(string text) {
         return Product.Uses32Bit ? N.AddText_32(_p, text) : N.AddText_64(_p, text);
      }
      /// <summary>
      /// prevID goes through untouched; its meaning and any special values belong to the native
      /// AddHtml.
      /// </summary>
      public int AddHtml(string text, int prevID) {
         return Product.Uses32Bit ? N.AddHtml_32(_p, text, prevID) : N.AddHtml_64(_p, text, prevID);
      }
      /// <summary>
      /// FitText and FitHtml take the same single string as AddText and AddHtml but call separate
      /// exports.
      /// </summary>
      public int FitText(string text) {
         return Product.Uses32Bit ? N.FitText_32(_p, text) : N.FitText_64(_p, text);
      }
      public int FitHtml(string text) {
         return Product.Uses32Bit ? N.FitHtml_32(_p, text) : N.FitHtml_64(_p, text);
      }
      /// <summary>
      /// The four coordinates go through as doubles in the document's current units, with no
      /// managed conversion.
      /// </summary>
      public int AddLine(double x1, double y1, double x2, double y2) {
         return Product.Uses32Bit ? N.AddLine_32(_p, x1, y1, x2, y2) : N.AddLine_64(_p, x1, y1, x2, y2);
      }
      /// <summary>
      /// noCompress is always false here, whereas AddImageObj passes its own flag. len is sent
      /// apart from data, so it is not checked against data.Length.
      /// </summary>
      public int AddImageData(byte[] data, int len, int page, out string outErr) {
         return Product.Uses32Bit ? N.AddImageData_32(_p, data, len, page, false, out outErr) : N.AddImageData_64(_p, data, len, page, false, out outErr);
      }
      /// <summary>
      /// The read demand runs only when FileUtils.FilePathIsValid accepts the string. Any other
      /// string reaches the native side unchanged, with no demand. DemandSpecial takes path by ref,
      /// so the value passed on is whatever it leaves in path.
      /// </summary>
      public int AddImagePath(string path, int page, out string outErr) {
         if (FileUtils.FilePathIsValid(path)) XPath.DemandSpecial(FileIOPermissionAccess.Read, ref path);
         return Product.Uses32Bit ? N.AddImagePath_32(_p, path, page, false, out outErr) : N.AddImagePath_64(_p, path, page, false, out outErr);
      }
      /// <summary>
      /// Same permission step as AddImagePath, but calls the distinct AddImageFile export.
      /// </summary>
      public int AddImageFile(string path, int page, out string outErr) {
         if (FileUtils.FilePathIsValid(path)) XPath.DemandSpecial(FileIOPermissionAccess.Read, ref path);
         return Product.Uses32Bit ? N.AddImageFile_32(_p, path, page, false, out outErr) : N.AddImageFile_64(_p, path, page, false, out outErr);
      }
      /// <summary>
      /// Runs no native export directly. It builds a DocAddMSHtml converter around this document
      /// and returns that converter's result.
      /// </summary>
      public int AddImageUrlHtml(string urlOrHtml, bool isHtml, bool paged, int width, bool disableCache, out Exception outExc) {
         // this is a struct, so the converter gets a copy holding the same pointer. null is passed
         // as its second argument.
         var converter = new DocAddMSHtml(this, null, paged, width, disableCache);
         // isHtml chooses the converter method: true treats urlOrHtml as markup, false as an
         // address.
         var retVal = isHtml ? converter.AddHtml(urlOrHtml) : converter.AddUrl(urlOrHtml);
         // Errors reach the caller as the Exception from CreateException rather than being thrown
         // here. retVal is returned as the converter produced it, even when outExc is set.
         outExc = converter.CreateException();
         return retVal;
      }
      /// <summary>
      /// paged and disableCache become 1 or 0 because the import declares them as ints. The three
      /// delegates are turned into function pointers for this call only, so native code that calls
      /// them later needs the caller to keep them alive.
      /// </summary>
      public int AddImageUrl(string url, string html, bool paged, int width, bool disableCache, ManagedResourceManager.InvokeDelegate cacheItemStream, DocAddMSHtml.DownloadResourceDelegate downloadResource, OperationCallbackDelegate renderOutProc, out string outErr) {
         return Product.Uses32Bit ? N.AddImageUrl_32(_p, url, html, paged ? 1 : 0, width, disableCache ? 1 : 0, cacheItemStream, downloadResource, renderOutProc, out outErr) : N.AddImageUrl_64(_p, url, html, paged ? 1 : 0, width, disableCache ? 1 : 0, cacheItemStream, downloadResource, renderOutProc, out outErr);
      }
      /// <summary>
      /// A null options array is sent as a null pointer with length 0. Otherwise the whole array is
      /// pinned and its full Length is sent.
      /// </summary>
      public int AddImageUrlGecko(double width, double height, byte[] options, int statusCode, OperationCallbackDelegate callback, IntPtr callbackContext, out string outErr) {
         return Product.Uses32Bit ? N.AddImageUrlGecko_32(_p, width, height, options, options == null ? 0 : options.Length, statusCode, callback, callbackContext, out outErr) : N.AddImageUrlGecko_64(_p, width, height, options, options == null ? 0 : options.Length, statusCode, callback, callbackContext, out outErr);
      }
      /// <summary>
      /// AddImageID, AddImageCopy and AddImageToChain each take an existing item id and return the
      /// native result unchanged.
      /// </summary>
      public int AddImageID(int id) {
         return Product.Uses32Bit ? N.AddImageID_32(_p, id) : N.AddImageID_64(_p, id);
      }
      public int AddImageCopy(int id) {
         return Product.Uses32Bit ? N.AddImageCopy_32(_p, id) : N.AddImageCopy_64(_p, id);
      }
      public int AddImageToChain(int id) {
         return Product.Uses32Bit ? N.AddImageToChain_32(_p, id) : N.AddImageToChain_64(_p, id);
      }
      /// <summary>
      /// Only image.P crosses the boundary. The NImage wrapper itself is not kept, and its lifetime
      /// is not touched here.
      /// </summary>
      public int AddImageObj(NImage image, bool transparent, bool noCompress, out string outErr) {
         return Product.Uses32Bit ? N.AddImageObj_32(_p, image.P, transparent, noCompress, out outErr) : N.AddImageObj_64(_p, image.P, transparent, noCompress, out outErr);
      }
      /// <summary>
      /// This shorter overload passes IntPtr.Zero as state.
      /// </summary>
      public int AddImageDoc(NDoc srcDoc, int page, NRect rect) {
         return AddImageDoc(srcDoc, page, rect, IntPtr.Zero);
      }
      /// <summary>
      /// Reads srcDoc._p directly; access to another NDoc's private field is allowed inside the
      /// same type. rect.P supplies the native rectangle.
      /// </summary>
      public int AddImageDoc(NDoc srcDoc, int page, NRect rect, IntPtr state) {
         return Product.Uses32Bit ? N.AddImageDoc_32(_p, srcDoc._p, page, rect.P, state) : N.AddImageDoc_64(_p, srcDoc._p, page, rect.P, state);
      }
      /// <summary>
      /// Creates a state pointer that can be passed to AddImageDoc across several calls. No method
      /// here frees it except AddImageDocStateDestroy, so every create needs a matching destroy.
      /// </summary>
      public static IntPtr AddImageDocStateCreate() {
         return Product.Uses32Bit ? N.AddImageDocStateCreate_32() : N.AddImageDocStateCreate_64();
      }
      public static void AddImageDocStateDestroy(IntPtr state) {
         if (Product.Uses32Bit) N.AddImageDocStateDestroy_32(state);
         else N.AddImageDocStateDestroy_64(state);
      }

      /// <summary>
      /// Every typed GetInfo helper below starts from this one string, so each of them makes
      /// exactly one native call.
      /// </summary>
      public string GetInfo(int id, string type) {
         return Product.Uses32Bit ? N.GetInfo_32(_p, id, type) : N.GetInfo_64(_p, id, type);
      }
      /// <summary>
      /// Parses the string with Utilities.TryParseInt32 and ignores its success flag. A failed
      /// parse returns whatever that method puts in its out argument.
      /// </summary>
      public int GetInfoInt(int id, string type) {
         int retVal;
         Utilities.TryParseInt32(GetInfo(id, type), out retVal);
         return retVal;
      }
      /// <summary>
      /// Same shape as GetInfoInt, using Utilities.TryParseInt64 for 64-bit results such as
      /// PdfMaxLen.
      /// </summary>
      public long GetInfoInt64(int id, string type) {
         long retVal;
         Utilities.TryParseInt64(GetInfo(id, type), out retVal);
         return retVal;
      }
      /// <summary>
      /// Uses the invariant culture with Float and AllowThousands, so "1,234.5" gives 1234.5 and
      /// "2e3" gives 2000. A null, empty or unreadable string makes double.TryParse set retVal to
      /// 0.
      /// </summary>
      public double GetInfoDouble(int id, string type) {
         double retVal;
         double.TryParse(GetInfo(id, type), NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.InvariantInfo, out retVal);
         return retVal;
      }
      /// <summary>
      /// An exact string test: only "1" is true. "true", "01", an empty string and null are all
      /// false. This matches SetInfoBool, which writes "1" or "0".
      /// </summary>
      public bool GetInfoBool(int id, string type) {
         return GetInfo(id, type) == "1";
      }
      /// <summary>
      /// Defaults allowLocal to false before delegating to Utilities.ParsePdfDate.
      /// </summary>
      public DateTime GetInfoDate(int id, string type) {
         return GetInfoDate(id, type, false);
      }
      /// <summary>
      /// The raw info string goes to Utilities.ParsePdfDate. SetInfoDate writes the counterpart
      /// text with Utilities.FormatPdfDate.
      /// </summary>
      public DateTime GetInfoDate(int id, string type, bool allowLocal) {
         return Utilities.ParsePdfDate(GetInfo(id, type), allowLocal);
      }
      /// <summary>
      /// rx and ry go to the native side unchanged. inside is marshaled as a 4-byte BOOL.
      /// </summary>
      public int FrameRect(double rx, double ry, bool inside) {
         return Product.Uses32Bit ? N.FrameRect_32(_p, rx, ry, inside) : N.FrameRect_64(_p, rx, ry, inside);
      }
      public int FillRect(double rx, double ry) {
         return Product.Uses32Bit ? N.FillRect_32(_p, rx, ry) : N.FillRect_64(_p, rx, ry);
      }
      /// <summary>
      /// No value is returned, so a failed deletion is not visible here.
      /// </summary>
      public void DeleteItem(int id) {
         if (Product.Uses32Bit) N.DeleteItem_32(_p, id);
         else N.DeleteItem_64(_p, id);
      }

      /// <summary>
      /// The conformer delegate is marshaled for this call only. Errors come back as BSTR text in
      /// outErr, not as an exception.
      /// </summary>
      public void MakeConformant(ManagedResourceManager.InvokeDelegate conformer, out string outErr) {

          if (Product.Uses32Bit) N.MakeConformant_32(_p, conformer, out outErr);
          else N.MakeConformant_64(_p, conformer, out outErr);

      }
      /// <summary>
      /// Unlike AddImagePath, the write demand runs for every path, with no FilePathIsValid test
      /// first. The path that DemandSpecial leaves in its ref argument is the one saved to.
      /// </summary>
      public void Save(string path, ManagedResourceManager.InvokeDelegate conformer, out string outErr) {
         XPath.DemandSpecial(FileIOPermissionAccess.Write, ref path);

         // This picks the IntPtr overload of the import and passes a zero handle, so the native
         // Save receives only the path.
         if (Product.Uses32Bit) N.Save_32(_p, path, IntPtr.Zero, conformer, out outErr);
         else N.Save_64(_p, path, IntPtr.Zero, conformer, out outErr);
      }

      /// <summary>
      /// Both Save imports name the same native entry point. This overload passes a null path and a
      /// real handle, while the other passes a path and a zero handle.
      /// </summary>
      [System.Security.SecuritySafeCritical]
      public void Save(SafeFileHandle handle, ManagedResourceManager.InvokeDelegate conformer, out string outErr) {
         // Passing a SafeFileHandle makes the runtime add a reference to the handle for the length
         // of the call, so it cannot be closed while native code writes to it. No path demand is
         // made, since no path is involved.
         if (Product.Uses32Bit) N.Save_32(_p, null, handle, conformer, out outErr);
         else N.Save_64(_p, null, handle, conformer, out outErr);
      }
      /// <summary>
      /// outData0 starts as zero so that the NMem wraps zero if the native side writes nothing. The
      /// length comes back as a long, unlike the int lengths of the Convert methods.
      /// </summary>
      public void GetData(ManagedResourceManager.InvokeDelegate conformer, int[] remapIdList, out NMem outData, out long outLen, out string outErr) {
         IntPtr outData0 = IntPtr.Zero;
         // A null remapIdList is sent as a null pointer with count 0. Otherwise the full array
         // length is sent.
         if (Product.Uses32Bit) N.GetData_32(_p, conformer, remapIdList, remapIdList == null ? 0 : remapIdList.Length, out outData0, out outLen, out outErr);
         else N.GetData_64(_p, conformer, remapIdList, remapIdList == null ? 0 : remapIdList.Length, out outData0, out outLen, out outErr);
         outData = new NMem(outData0);
      }
      /// <summary>
      /// Takes the text as a UTF-16 string with an explicit len. The result is wrapped in NMem in
      /// the same way as GetData.
      /// </summary>
      public void ConvertTextToData(int id, int remapId, string str, int len, bool hex, bool noBreak, bool noRandom, out NMem outData, out int outLen, out string outErr) {
         IntPtr outData0 = IntPtr.Zero;
         if (Product.Uses32Bit) N.ConvertTextToData_32(_p, id, remapId, str, len, hex, noBreak, noRandom, out outData0, out outLen, out outErr);
         else N.ConvertTextToData_64(_p, id, remapId, str, len, hex, noBreak, noRandom, out outData0, out outLen, out outErr);
         outData = new NMem(outData0);
      }
      /// <summary>
      /// Same as ConvertTextToData, but the text arrives as a byte array. The pinned array goes to
      /// native code with len given separately.
      /// </summary>
      public void ConvertATextToData(int id, int remapId, byte[] str, int len, bool hex, bool noBreak, bool noRandom, out NMem outData, out int outLen, out string outErr) {
         IntPtr outData0 = IntPtr.Zero;
         if (Product.Uses32Bit) N.ConvertATextToData_32(_p, id, remapId, str, len, hex, noBreak, noRandom, out outData0, out outLen, out outErr);
         else N.ConvertATextToData_64(_p, id, remapId, str, len, hex, noBreak, noRandom, out outData0, out outLen, out outErr);
         outData = new NMem(outData0);
      }
      /// <summary>
      /// Both short overloads start at revision 0, then forward to their longer forms.
      /// </summary>
      public void ReadPath(string path, string pw, int flags, ManagedResourceManager.InvokeDelegate validator, out string outErr) {
         ReadPath(path, pw, flags, 0, validator, out outErr);
      }
      public void ReadData(byte[] data, int len, string pw, int flags, ManagedResourceManager.InvokeDelegate validator, out string outErr) {
         ReadData(data, len, pw, flags, 0, validator, out outErr);
      }
      /// <summary>
      /// The read demand is unconditional here, unlike AddImagePath, and the path it leaves in its
      /// ref argument is the one opened. validator is marshaled for this call only.
      /// </summary>
      public void ReadPath(string path, string pw, int flags, int startAtRevision, ManagedResourceManager.InvokeDelegate validator, out string outErr) {
         XPath.DemandSpecial(FileIOPermissionAccess.Read, ref path);
         if (Product.Uses32Bit) N.ReadPath_32(_p, path, pw, flags, startAtRevision, validator, out outErr);
         else N.ReadPath_64(_p, path, pw, flags, startAtRevision, validator, out outErr);
      }
      /// <summary>
      /// Reads from a managed byte array, so no file permission is demanded. len goes through as
      /// given, apart from data.Length.
      /// </summary>
      public void ReadData(byte[] data, int len, string pw, int flags, int startAtRevision, ManagedResourceManager.InvokeDelegate validator, out string outErr) {
         if (Product.Uses32Bit) N.ReadData_32(_p, data, len, pw, flags, startAtRevision, validator, out outErr);
         else N.ReadData_64(_p, data, len, pw, flags, startAtRevision, validator, out outErr);
      }
      /// <summary>
      /// data is passed by ref, so the native side can replace the caller's pointer. After the call
      /// the caller sees whatever value it wrote back. pos and len are 64-bit, so inputs beyond the
      /// int range fit.
      /// </summary>
      public void ReadDataAdopt(ref IntPtr data, long pos, long len, string pw, int flags, int startAtRevision, ManagedResourceManager.InvokeDelegate validator, out string outErr) {
         if (Product.Uses32Bit) N.ReadDataAdopt_32(_p, ref data, pos, len, pw, flags, startAtRevision, validator, out outErr);
         else N.ReadDataAdopt_64(_p, ref data, pos, len, pw, flags, startAtRevision, validator, out outErr);
      }
      /// <summary>
      /// The three flags each go as a 4-byte BOOL. The int result is passed on unchanged.
      /// </summary>
      public int EmbedFont(string font, string lang, bool vert, bool subset, bool forceEmbed) {
         return Product.Uses32Bit ? N.EmbedFont_32(_p, font, lang, vert, subset, forceEmbed) : N.EmbedFont_64(_p, font, lang, vert, subset, forceEmbed);
      }
      /// <summary>
      /// The plain string setter. SetInfoBool and SetInfoDate both end up here after turning their
      /// values into text.
      /// </summary>
      public void SetInfo(int id, string type, string info) {
         if (Product.Uses32Bit) N.SetInfo_32(_p, id, type, info);
         else N.SetInfo_64(_p, id, type, info);
      }
      /// <summary>
      /// SetInfoInt, SetInfoInt64 and SetInfoDouble each call their own typed export, whereas the
      /// matching getters all parse the string from GetInfo.
      /// </summary>
      public void SetInfoInt(int id, string type, int info) {
         if (Product.Uses32Bit) N.SetInfoInt_32(_p, id, type, info);
         else N.SetInfoInt_64(_p, id, type, info);
      }
      public void SetInfoInt64(int id, string type, long info) {
         if (Product.Uses32Bit) N.SetInfoInt64_32(_p, id, type, info);
         else N.SetInfoInt64_64(_p, id, type, info);
      }
      public void SetInfoDouble(int id, string type, double info) {
         if (Product.Uses32Bit) N.SetInfoDouble_32(_p, id, type, info);
         else N.SetInfoDouble_64(_p, id, type, info);
      }
      /// <summary>
      /// Writes "1" or "0", which GetInfoBool reads back exactly.
      /// </summary>
      public void SetInfoBool(int id, string type, bool info) {
         SetInfo(id, type, info?"1":"0");
      }
      /// <summary>
      /// Formats through Utilities.FormatPdfDate, so GetInfoDate with ParsePdfDate is the matching
      /// reader.
      /// </summary>
      public void SetInfoDate(int id, string type, DateTime info) {
         SetInfo(id, type, Utilities.FormatPdfDate(info));
      }

      /// <summary>
      /// expanded goes as a 4-byte BOOL. The returned int is the native result, unchanged.
      /// </summary>
      public int AddBookmark(string title, bool expanded) {
         return Product.Uses32Bit ? N.AddBookmark_32(_p, title, expanded) : N.AddBookmark_64(_p, title, expanded);
      }
      /// <summary>
      /// The object text goes to native code as a UTF-16 string. Its parsing and any error value
      /// belong to the native AddObject.
      /// </summary>
      public int AddObject(string obj) {
         return Product.Uses32Bit ? N.AddObject_32(_p, obj) : N.AddObject_64(_p, obj);
      }
      /// <summary>
      /// Flatten returns a native int and Clear returns nothing. Neither has any managed pre- or
      /// post-processing.
      /// </summary>
      public int Flatten() {
         return Product.Uses32Bit ? N.Flatten_32(_p) : N.Flatten_64(_p);
      }
      public void Clear() {
         if (Product.Uses32Bit) N.Clear_32(_p);
         else N.Clear_64(_p);
      }
      public int AddGrid() {
         return Product.Uses32Bit ? N.AddGrid_32(_p) : N.AddGrid_64(_p);
      }

      /// <summary>
      /// Uses its own get and put exports, separate from Page. The setter passes any int through
      /// without comparing it to PageCount.
      /// </summary>
      public int PageNumber {
         get {
            return Product.Uses32Bit ? N.get_PageNumber_32(_p) : N.get_PageNumber_64(_p);
         }
         set {
            if (Product.Uses32Bit) N.put_PageNumber_32(_p, value);
            else N.put_PageNumber_64(_p, value);
         }
      }
      /// <summary>
      /// Read-only. There is no put export for the page count.
      /// </summary>
      public int PageCount {
         get {
            return Product.Uses32Bit ? N.get_PageCount_32(_p) : N.get_PageCount_64(_p);
         }
      }
      /// <summary>
      /// Converts a page number to the int GetPageNumberByID accepts, and the next method converts
      /// back. Both pass the native result on unchanged.
      /// </summary>
      public int GetPageByNumber(int pageNumber) {
         return Product.Uses32Bit ? N.GetPageByNumber_32(_p, pageNumber) : N.GetPageByNumber_64(_p, pageNumber);
      }
      public int GetPageNumberByID(int pageId) {
         return Product.Uses32Bit ? N.GetPageNumberByID_32(_p, pageId) : N.GetPageNumberByID_64(_p, pageId);
      }

      /// <summary>
      /// Wraps the returned pointer with false as the first argument, like the other helper
      /// getters, making a new wrapper on every call.
      /// </summary>
      public NEncryption get_Encryption() {
         return new NEncryption(false,Product.Uses32Bit ? N.get_Encryption_32(_p) : N.get_Encryption_64(_p));
      }
      /// <summary>
      /// Only docToAdd's pointer crosses over. docToAdd stays a separate wrapper whose reference
      /// count and lifetime this call does not change.
      /// </summary>
      public void Append(NDoc docToAdd) {
         if (Product.Uses32Bit) N.Append_32(_p,docToAdd._p);
         else N.Append_64(_p,docToAdd._p);
      }
      /// <summary>
      /// All seven values go through unchanged. Angles are in degrees, as the parameter names
      /// state, and filled is a 4-byte BOOL.
      /// </summary>
      public int AddArc(double startDegrees, double endDegrees, double centerX, double centerY, double radiusX, double radiusY, bool filled) {
         return Product.Uses32Bit ? N.AddArc_32(_p, startDegrees, endDegrees, centerX, centerY, radiusX, radiusY, filled) : N.AddArc_64(_p, startDegrees, endDegrees, centerX, centerY, radiusX, radiusY, filled);
      }
      /// <summary>
      /// A string property. The getter reads a BSTR that the marshaler frees after copying, and the
      /// setter sends a UTF-16 pointer that is valid only during the call.
      /// </summary>
      public string Options {
         get {
            return Product.Uses32Bit ? N.get_Options_32(_p) : N.get_Options_64(_p);
         }
         set {
            if (Product.Uses32Bit) N.put_Options_32(_p, value);
            else N.put_Options_64(_p, value);
         }
      }
      /// <summary>
      /// Same string marshaling as Options. The value is kept on the native side, not in this
      /// struct.
      /// </summary>
      public string Units {
         get {
            return Product.Uses32Bit ? N.get_Units_32(_p) : N.get_Units_64(_p);
         }
         set {
            if (Product.Uses32Bit) N.put_Units_32(_p, value);
            else N.put_Units_64(_p, value);
         }
      }
      /// <summary>
      /// Marshaled both ways as a 4-byte BOOL, the default for bool in P/Invoke.
      /// </summary>
      public bool TopDown {
         get {
            return Product.Uses32Bit ? N.get_TopDown_32(_p) : N.get_TopDown_64(_p);
         }
         set {
            if (Product.Uses32Bit) N.put_TopDown_32(_p, value);
            else N.put_TopDown_64(_p, value);
         }
      }

      /// <summary>
      /// Builds a new NSoup wrapper on every call, with false as the first argument, around the
      /// pointer the native document returns.
      /// </summary>
      public NSoup get_Soup() {
         return new NSoup(false, Product.Uses32Bit ? N.get_Soup_32(_p) : N.get_Soup_64(_p));
      }

      /// <summary>
      /// An int get and set pair with no managed range check.
      /// </summary>
      public int ColorSpace {
         get {
            return Product.Uses32Bit ? N.get_ColorSpace_32(_p) : N.get_ColorSpace_64(_p);
         }
         set {
            if (Product.Uses32Bit) N.put_ColorSpace_32(_p, value);
            else N.put_ColorSpace_64(_p, value);
         }
      }
      /// <summary>
      /// Same conditional read demand as AddImagePath: strings rejected by
      /// FileUtils.FilePathIsValid go through with no demand.
      /// </summary>
      public int AddColorSpaceFile(string path, out string outErr) {
         if (FileUtils.FilePathIsValid(path)) XPath.DemandSpecial(FileIOPermissionAccess.Read, ref path);
         return Product.Uses32Bit ? N.AddColorSpaceFile_32(_p, path, out outErr) : N.AddColorSpaceFile_64(_p, path, out outErr);
      }
      /// <summary>
      /// name and color go as UTF-16 strings. The int result is passed on unchanged.
      /// </summary>
      public int AddColorSpaceSpot(string name, string color) {
         return Product.Uses32Bit ? N.AddColorSpaceSpot_32(_p, name, color) : N.AddColorSpaceSpot_64(_p, name, color);
      }
      /// <summary>
      /// AddOval and AddPie take only a fill flag and angles, and return the native int unchanged.
      /// </summary>
      public int AddOval(bool filled) {
         return Product.Uses32Bit ? N.AddOval_32(_p, filled) : N.AddOval_64(_p, filled);
      }
      public int AddPie(double startDegrees, double endDegrees, bool filled) {
         return Product.Uses32Bit ? N.AddPie_32(_p, startDegrees, endDegrees, filled) : N.AddPie_64(_p, startDegrees, endDegrees, filled);
      }
      /// <summary>
      /// The whole points array is pinned. index and count go through for the native side to choose
      /// a slice, and no managed check keeps index plus count within points.Length.
      /// </summary>
      public int AddPolyDoubleArray(double[] points, int index, int count, bool filled) {
         return Product.Uses32Bit ? N.AddPolyDoubleArray_32(_p, points, index, count, filled) : N.AddPolyDoubleArray_64(_p, points, index, count, filled);
      }

      /// <summary>
      /// Same convention as AddPolyDoubleArray: the full array is pinned, and index and count go
      /// through unchecked.
      /// </summary>
      public void RemapPagesIntArray(int[] pages, int index, int count) {
         if (Product.Uses32Bit) N.RemapPagesIntArray_32(_p, pages, index, count);
         else N.RemapPagesIntArray_64(_p, pages, index, count);
      }
      /// <summary>
      /// The token string goes through unchanged, and no value comes back.
      /// </summary>
      public void MakeFieldsUnique(string token) {
         if (Product.Uses32Bit) N.MakeFieldsUnique_32(_p, token);
         else N.MakeFieldsUnique_64(_p, token);
      }
      /// <summary>
      /// The write demand runs for every path before the native render. prepare is marshaled for
      /// this call only.
      /// </summary>
      public void RenderSave(string path, OperationCallbackDelegate prepare, out string outErr) {
         XPath.DemandSpecial(FileIOPermissionAccess.Write, ref path);
         if (Product.Uses32Bit) N.RenderSave_32(_p, path, prepare, out outErr);
         else N.RenderSave_64(_p, path, prepare, out outErr);
      }
      /// <summary>
      /// Unlike GetData, outData and outRef come back as raw pointers, not NMem wrappers. The
      /// caller receives them as they are, and this method releases neither of them.
      /// </summary>
      public void RenderGetData(string path, byte[] inData, int inLen, out IntPtr outData, out int outLen, out IntPtr outRef, out string outErr) {
         if (Product.Uses32Bit) N.RenderGetData_32(_p, path, inData, inLen, out outData, out outLen, out outRef, out outErr);
         else N.RenderGetData_64(_p, path, inData, inLen, out outData, out outLen, out outRef, out outErr);
      }
      /// <summary>
      /// scan0 is the caller's pixel buffer. No managed code here checks width, height or stride
      /// against the buffer's size.
      /// </summary>
      public void RenderGetBitmap(int pixelFormat, int width, int height, int stride, IntPtr scan0, out string outErr) {
         if (Product.Uses32Bit) N.RenderGetBitmap_32(_p, pixelFormat, width, height, stride, scan0, out outErr);
         else N.RenderGetBitmap_64(_p, pixelFormat, width, height, stride, scan0, out outErr);
      }
      /// <summary>
      /// The length comes back as an unsigned 64-bit value, and the pointer is returned raw, with
      /// no wrapper.
      /// </summary>
      public void GetUnderlyingStreamData(out IntPtr outData, out ulong outLen) {
         if (Product.Uses32Bit) N.GetUnderlyingStreamData_32(_p, out outData, out outLen);
         else N.GetUnderlyingStreamData_64(_p, out outData, out outLen);
      }

      /// <summary>
      /// A numeric dispatch into the native document. method, index and flags pick the operation,
      /// and the result and error both come back as BSTR text.
      /// </summary>
      public string InvokeMethod(int method, int index, int flags, string parameters, out string outErr) {
         return Product.Uses32Bit ? N.InvokeMethod_32(_p, method, index, flags, parameters, out outErr) : N.InvokeMethod_64(_p, method, index, flags, parameters, out outErr);
      }

      /// <summary>
      /// The static form of InvokeMethod. It passes ManagedInvoke.Data where the instance form
      /// passes the document pointer.
      /// </summary>
      public static string InvokeStaticMethod(int method, int index, int flags, string parameters, out string outErr) {
         return Product.Uses32Bit ? N.InvokeStaticMethod_32(ManagedInvoke.Data, method, index, flags, parameters, out outErr) : N.InvokeStaticMethod_64(ManagedInvoke.Data, method, index, flags, parameters, out outErr);
      }
      /// <summary>
      /// Unlike the helper getters, NRender is built with its single-argument constructor. Errors
      /// come back in outErr.
      /// </summary>
      public NRender CreatePageRender(out string outErr) {
         return new NRender(Product.Uses32Bit ? N.CreatePageRender_32(_p, out outErr) : N.CreatePageRender_64(_p, out outErr));
      }
      /// <summary>
      /// Only SwfVector has a case in GetContentStream. Any other value, including 0, reaches the
      /// unsupported-type error at the end of that method.
      /// </summary>
      public enum ContentStreamType { SwfVector = 1 }
      /// <summary>
      /// SizeParamIndex counts parameters from zero, so 10, 12 and 14 point at doubleCount,
      /// stringCount and ptrCount. The marshaler uses those counts to size the managed arrays it
      /// builds for a native caller. int32List has no such attribute and stays a raw IntPtr, which
      /// lets GetContentStream write a flag back into the caller's buffer.
      /// </summary>
      [return: MarshalAs(UnmanagedType.BStr)] public delegate string GetContentStreamDelegate(ContentStreamType type, IntPtr pDoc, int pageId, IntPtr pStreamObj, IntPtr pDictObj, IntPtr pRect, IntPtr pTransform, IntPtr int32List, int int32Count, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=10)] double[] doubleList, int doubleCount, [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.LPWStr, SizeParamIndex=12)] string[] stringList, int stringCount, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=14)] IntPtr[] ptrList, int ptrCount, [MarshalAs(UnmanagedType.BStr)] out string outErr);
      /// <summary>
      /// The native side supplies name as a BSTR and page as an IDispatch interface, which the
      /// marshaler hands to managed code as an object.
      /// </summary>
      public delegate void HtmlCallback([MarshalAs(UnmanagedType.BStr)] string name, [MarshalAs(UnmanagedType.IDispatch)] object page);
      /// <summary>
      /// Both URL strings come in as UTF-16 pointers. The parameter block is left as raw pointers
      /// with sizes and counts, for the callback to read itself.
      /// </summary>
      public delegate void HtmlEmbedCallback([MarshalAs(UnmanagedType.LPWStr)] string url, [MarshalAs(UnmanagedType.LPWStr)] string baseUrl, int embedType, bool caseSensitive, IntPtr paramSource, int paramSize, IntPtr paramList, int paramCount, IntPtr extraParam);

      /// <summary>
      /// Matches GetContentStreamDelegate so native code can call it. It turns raw pointers into
      /// managed wrappers, lets SwfUtils build the content, and reports every failure as a null
      /// result with text in outErr rather than by throwing.
      /// </summary>
      public static string GetContentStream(ContentStreamType type, IntPtr pDoc, int pageId, IntPtr pStreamObj, IntPtr pDictObj, IntPtr pRect, IntPtr pTransform, IntPtr int32List, int int32Count, double[] doubleList, int doubleCount, string[] stringList, int stringCount, IntPtr[] ptrList, int ptrCount, out string outErr) {
         // All five locals start as null, so the finally block disposes only the wrappers that
         // were actually built.
         StreamObject streamObject = null;
         IndirectObject dictObject = null;
         XRect rect = null;
         XTransform transform = null;
         ReincarnatedDoc doc = null;
         try {
            // The document wrapper is created empty here and bound to the native document before
            // the stream, dictionary, rect and transform wrappers are built against it.
            if (pDoc != IntPtr.Zero) doc = new ReincarnatedDoc();
            // Binding uses the non-owning constructor. The native document belongs to the engine
            // that called in, so it gets no extra reference here, and disposing the wrapper later
            // must not free it.
            if (doc != null) doc.Reincarnate(new NDoc(false, pDoc));
            // The factory is given doc.ObjectSoup, so a non-zero stream pointer with a zero pDoc
            // throws here and ends in the catch. The as cast gives null when the factory builds
            // some other kind of object.
            if (pStreamObj != IntPtr.Zero) streamObject = IndirectObjectFactory.Create(new NIndirectObject(pStreamObj), doc.ObjectSoup) as StreamObject;
            // Uses the same factory as the stream line but keeps any object type. Only a null
            // result is later treated as invalid.
            if (pDictObj != IntPtr.Zero) dictObject = IndirectObjectFactory.Create(new NIndirectObject(pDictObj), doc.ObjectSoup);
            // The rect and transform wrappers are built around the caller's pointers with false as
            // the first argument, as the document is. XRect also gets null as its second argument.
            if (pRect != IntPtr.Zero) rect = new XRect(new NRect(false, pRect), null, doc);
            if (pTransform != IntPtr.Zero) transform = new XTransform(new NTransform(false, pTransform), doc);
            // && binds tighter than ||, so this fails when a stream pointer was given but no
            // StreamObject was built, or when a dictionary pointer was given but the factory
            // returned null. Returning inside try still runs the finally, so the wrappers already
            // made are disposed.
            if (streamObject == null && pStreamObj != IntPtr.Zero || dictObject == null && pDictObj != IntPtr.Zero) {
               outErr = "Invalid parameters for stream content.";
               return null;
            }
            // The copy is made only when a buffer was supplied. With a zero int32List, int32Array
            // stays null and the flag logic below is skipped.
            int[] int32Array = null;
            if (int32List != IntPtr.Zero) {
               int32Array = new int[int32Count];
               // Fills the new managed array from the native buffer. Later reads use this
               // snapshot, so they are unaffected by the write-back below.
               SafeUtils.Marshal_Copy(int32List, int32Array, 0, int32Count);
            }
            // A case must return. Any type without a case falls out of the try and reaches the
            // unsupported-type error.
            switch (type) {
               case ContentStreamType.SwfVector: {
                  // Element 4 of the caller's int buffer is treated as flags. When bit 8 is set,
                  // bit 16 is ORed in and written back at byte offset 4 × sizeof(int) = 16. For
                  // example, 9 becomes 25 in the caller's memory, but int32Array was copied
                  // earlier, so SwfUtils still sees 9. The int32Count > 4 test keeps both the read
                  // and the write inside a buffer of at least five ints.
                  if (int32Count > 4 && int32Array != null && (int32Array[4] & 8) != 0) SafeUtils.Marshal_WriteInt32(int32List, Marshal.SizeOf(typeof(int)) * 4, int32Array[4] | 16);
                  // The result string and outErr come straight from SwfUtils. The wrappers passed
                  // to it are disposed in finally once it returns, so SwfUtils must not keep them.
                  return SwfUtils.GetContentStream(doc, pageId, streamObject, dictObject, rect, transform, int32Array, doubleList, stringList, ptrList, out outErr);
               }
            }
         } catch (Exception e) {
            // Any exception caught here, including one from SwfUtils or from a null doc above,
            // becomes outErr text with a null result. None of these reaches the native caller.
            outErr = e.Message;
            return null;
         } finally {
            // Runs on every path: success, the invalid-parameter return and the catch. doc is
            // disposed first, followed by the objects that were built against it.
            if (doc != null) doc.Dispose();
            if (streamObject != null) streamObject.Dispose();
            if (dictObject != null) dictObject.Dispose();
            if (rect != null) rect.Dispose();
            if (transform != null) transform.Dispose();
         }

         // Reached only when type has no case in the switch, because every other path through the
         // try returns.
         outErr = "Unsupported content stream type.";
         return null;
      }

      /// <summary>
      /// Applied to the whole class, this attribute removes the runtime's stack walk for
      /// unmanaged-code permission on every call. The permission demands in the wrappers above are
      /// the only file-access checks made in this file.
      /// </summary>
      [SuppressUnmanagedCodeSecurity]
      private static class N {
         /// <summary>
         /// Every import in N has the same settings. Cdecl is the calling convention, strings go as
         /// UTF-16, ExactSpelling means the export is looked up under exactly the given name with
         /// no A or W suffix, and SetLastError makes the runtime save the thread's last error right
         /// after the call for Marshal.GetLastWin32Error.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_GenericCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr GenericCallback_32(IntPtr data, IntPtr parameters);
         /// <summary>
         /// Each _64 import binds the same export name in the 64-bit library that its _32 twin
         /// binds in the 32-bit one. The wrappers pass identical arguments to both, so the two
         /// parameter lists must stay identical.
         /// </summary>
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_GenericCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr GenericCallback_64(IntPtr data, IntPtr parameters);

         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_BitmapCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr BitmapCallback_32(IntPtr data, int width, int height, int stride, int format, IntPtr scan0);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_BitmapCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr BitmapCallback_64(IntPtr data, int width, int height, int stride, int format, IntPtr scan0);

         /// <summary>
         /// The native return is read directly as UnicodeBidiClass, so the enum's underlying type
         /// and values must match what the export returns.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_GetUnicodeBidiClass", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern UnicodeBidiClass GetUnicodeBidiClass_32(IntPtr invoke, uint ch);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_GetUnicodeBidiClass", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern UnicodeBidiClass GetUnicodeBidiClass_64(IntPtr invoke, uint ch);

         /// <summary>
         /// Like DecompressFlate, New and InvokeStaticMethod, this import takes ManagedInvoke.Data
         /// as its first argument instead of a document.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_RenderFreeData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void RenderFreeData_32(IntPtr invoke, IntPtr data);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_RenderFreeData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void RenderFreeData_64(IntPtr invoke, IntPtr data);

         /// <summary>
         /// data is a blittable array, so it is pinned and native code gets a pointer to its first
         /// element for the length of the call. outData and outLen are written through pointers to
         /// the caller's locals.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_DecompressFlate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int DecompressFlate_32(IntPtr invoke, byte[] data, int size, int offset, int length, out IntPtr outData, out int outLen);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_DecompressFlate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int DecompressFlate_64(IntPtr invoke, byte[] data, int size, int offset, int length, out IntPtr outData, out int outLen);

         /// <summary>
         /// Returns the new native document pointer that New wraps and adds a reference to.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_New", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr New_32(IntPtr invoke);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_New", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr New_64(IntPtr invoke);

         /// <summary>
         /// Takes only the document pointer. The managed reference count is handled separately,
         /// after this call, in Delete.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_Delete", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void Delete_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_Delete", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void Delete_64(IntPtr doc);

         /// <summary>
         /// host is turned into an unmanaged function pointer. The delegate's own attributes decide
         /// how the BSTR name and the IDispatch page reach managed code.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_SetHost", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void SetHost_32(IntPtr doc, HtmlCallback host);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_SetHost", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void SetHost_64(IntPtr doc, HtmlCallback host);
         /// <summary>
         /// The export name spells HTML in capitals, unlike the managed method name. With
         /// ExactSpelling, the entry point must match this exact spelling in both libraries.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_SetHTMLEmbedCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void SetHtmlEmbedCallback_32(IntPtr doc, HtmlEmbedCallback host);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_SetHTMLEmbedCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void SetHtmlEmbedCallback_64(IntPtr doc, HtmlEmbedCallback host);

         /// <summary>
         /// paramList is an array of HtmlParameterStruct marshaled as a block of structs. The
         /// struct's managed layout must match what the native side reads.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_UpdateHtmlParams", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void UpdateHtmlParams_32(IntPtr doc, string baseUrl, IntPtr parameters, int[] removeList, int removeCount, int paramSize, HtmlParameterStruct[] paramList, int paramCount, IntPtr extraParam);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_UpdateHtmlParams", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void UpdateHtmlParams_64(IntPtr doc, string baseUrl, IntPtr parameters, int[] removeList, int removeCount, int paramSize, HtmlParameterStruct[] paramList, int paramCount, IntPtr extraParam);

         /// <summary>
         /// Properties are exposed as get_ and put_ export pairs, and every put takes its new value
         /// as val.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Page", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_Page_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Page", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_Page_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_put_Page", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_Page_32(IntPtr doc, int val);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_put_Page", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_Page_64(IntPtr doc, int val);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Width", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern double get_Width_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Width", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern double get_Width_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_put_Width", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_Width_32(IntPtr doc, double val);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_put_Width", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_Width_64(IntPtr doc, double val);

         /// <summary>
         /// The helper getters from here to get_Transform return raw pointers. The NDoc wrappers
         /// hand them on without freeing them.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Color", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_Color_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Color", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_Color_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Pos", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_Pos_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Pos", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_Pos_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Rect", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_Rect_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Rect", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_Rect_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_MediaBox", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_MediaBox_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_MediaBox", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_MediaBox_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_CropBox", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_CropBox_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_CropBox", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_CropBox_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_RenderOpts", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_RenderOpts_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_RenderOpts", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_RenderOpts_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_TextStyle", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_TextStyle_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_TextStyle", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_TextStyle_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Transform", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_Transform_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Transform", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_Transform_64(IntPtr doc);

         /// <summary>
         /// [return: MarshalAs(BStr)] makes the marshaler read the result as a BSTR, copy it into a
         /// managed string and release the BSTR.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_License", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         [return: MarshalAs(UnmanagedType.BStr)]
         public static extern string get_License_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_License", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         [return: MarshalAs(UnmanagedType.BStr)]
         public static extern string get_License_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Root", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_Root_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Root", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_Root_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Outline", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_Outline_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Outline", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_Outline_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Layer", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_Layer_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Layer", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_Layer_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_put_Layer", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_Layer_32(IntPtr doc, int val);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_put_Layer", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_Layer_64(IntPtr doc, int val);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_LayerCount", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_LayerCount_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_LayerCount", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_LayerCount_64(IntPtr doc);

         /// <summary>
         /// pagePos goes as a plain int, and the int returned is what AddPage passes on.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddPage", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddPage_32(IntPtr doc, int pagePos);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddPage", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddPage_64(IntPtr doc, int pagePos);
         /// <summary>
         /// With no MarshalAs, each bool parameter in these imports is marshaled as a 4-byte Win32
         /// BOOL.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddFont", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddFont_32(IntPtr doc, string font, string lang, bool vert);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddFont", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddFont_64(IntPtr doc, string font, string lang, bool vert);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddText", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddText_32(IntPtr doc, string text);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddText", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddText_64(IntPtr doc, string text);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddHtml", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddHtml_32(IntPtr doc, string text, int prevID);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddHtml", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddHtml_64(IntPtr doc, string text, int prevID);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_FitText", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int FitText_32(IntPtr doc, string text);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_FitText", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int FitText_64(IntPtr doc, string text);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_FitHtml", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int FitHtml_32(IntPtr doc, string text);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_FitHtml", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int FitHtml_64(IntPtr doc, string text);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddLine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddLine_32(IntPtr doc, double x1, double y1, double x2, double y2);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddLine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddLine_64(IntPtr doc, double x1, double y1, double x2, double y2);
         /// <summary>
         /// The out string is marked BStr, so the native side allocates the error text as a BSTR,
         /// and the marshaler copies it and frees it after the call.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddImageData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageData_32(IntPtr doc, byte[] data, int len, int page, bool noCompress, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddImageData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageData_64(IntPtr doc, byte[] data, int len, int page, bool noCompress, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddImagePath", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImagePath_32(IntPtr doc, string path, int page, bool noCompress, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddImagePath", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImagePath_64(IntPtr doc, string path, int page, bool noCompress, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddImageFile", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageFile_32(IntPtr doc, string path, int page, bool noCompress, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddImageFile", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageFile_64(IntPtr doc, string path, int page, bool noCompress, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         /// <summary>
         /// paged and disableCache are ints at this boundary. All three delegate arguments become
         /// function pointers that are valid while the delegates stay reachable.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddImageUrl", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageUrl_32(IntPtr doc, string url, string html, int paged, int width, int disableCache, ManagedResourceManager.InvokeDelegate cacheItemStream, DocAddMSHtml.DownloadResourceDelegate downloadResource, OperationCallbackDelegate renderOutProc, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddImageUrl", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageUrl_64(IntPtr doc, string url, string html, int paged, int width, int disableCache, ManagedResourceManager.InvokeDelegate cacheItemStream, DocAddMSHtml.DownloadResourceDelegate downloadResource, OperationCallbackDelegate renderOutProc, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         /// <summary>
         /// options is sent as a pinned byte pointer, with its length in optionsLen. A null array
         /// arrives as a null pointer with length 0.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddImageUrlGecko", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageUrlGecko_32(IntPtr doc, double width, double height, byte[] options, int optionsLen, int statusCode, OperationCallbackDelegate callback, IntPtr callbackContext, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddImageUrlGecko", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageUrlGecko_64(IntPtr doc, double width, double height, byte[] options, int optionsLen, int statusCode, OperationCallbackDelegate callback, IntPtr callbackContext, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddImageID", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageID_32(IntPtr doc, int id);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddImageID", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageID_64(IntPtr doc, int id);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddImageCopy", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageCopy_32(IntPtr doc, int id);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddImageCopy", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageCopy_64(IntPtr doc, int id);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddImageToChain", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageToChain_32(IntPtr doc, int id);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddImageToChain", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageToChain_64(IntPtr doc, int id);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddImageObj", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageObj_32(IntPtr doc, IntPtr image, bool transparent, bool noCompress, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddImageObj", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageObj_64(IntPtr doc, IntPtr image, bool transparent, bool noCompress, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         /// <summary>
         /// Takes two document pointers, the target first and the source second, followed by the
         /// rect pointer and the optional state pointer, which may be zero.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddImageDoc", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageDoc_32(IntPtr doc, IntPtr srcDoc, int page, IntPtr rect, IntPtr state);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddImageDoc", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddImageDoc_64(IntPtr doc, IntPtr srcDoc, int page, IntPtr rect, IntPtr state);
         /// <summary>
         /// Takes no document and no ManagedInvoke.Data. The returned pointer is opaque to managed
         /// code.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddImageDocStateCreate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr AddImageDocStateCreate_32();
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddImageDocStateCreate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr AddImageDocStateCreate_64();
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddImageDocStateDestroy", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void AddImageDocStateDestroy_32(IntPtr state);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddImageDocStateDestroy", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void AddImageDocStateDestroy_64(IntPtr state);

         /// <summary>
         /// The one string getter behind every typed GetInfo helper. A null result from native code
         /// comes back as a null managed string.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_GetInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         [return: MarshalAs(UnmanagedType.BStr)]
         public static extern string GetInfo_32(IntPtr doc, int id, string type);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_GetInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         [return: MarshalAs(UnmanagedType.BStr)]
         public static extern string GetInfo_64(IntPtr doc, int id, string type);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_FrameRect", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int FrameRect_32(IntPtr doc, double rx, double ry, bool inside);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_FrameRect", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int FrameRect_64(IntPtr doc, double rx, double ry, bool inside);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_FillRect", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int FillRect_32(IntPtr doc, double rx, double ry);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_FillRect", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int FillRect_64(IntPtr doc, double rx, double ry);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_DeleteItem", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void DeleteItem_32(IntPtr doc, int id);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_DeleteItem", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void DeleteItem_64(IntPtr doc, int id);

         /// <summary>
         /// conformer is the only callback. The error text comes back through the same BStr out
         /// pattern used by the other calls that can fail.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_MakeConformant", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void MakeConformant_32(IntPtr doc, ManagedResourceManager.InvokeDelegate conformer, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_MakeConformant", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void MakeConformant_64(IntPtr doc, ManagedResourceManager.InvokeDelegate conformer, [MarshalAs(UnmanagedType.BStr)] out string outErr);

         /// <summary>
         /// This overload takes the handle as a raw IntPtr, and the path-based Save uses it with
         /// IntPtr.Zero.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_Save", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void Save_32(IntPtr doc, string path, IntPtr handle, ManagedResourceManager.InvokeDelegate conformer, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_Save", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void Save_64(IntPtr doc, string path, IntPtr handle, ManagedResourceManager.InvokeDelegate conformer, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         /// <summary>
         /// The same export as the line above, declared again with a SafeFileHandle. The marshaler
         /// passes the raw handle value while keeping the SafeHandle referenced during the call.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_Save", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void Save_32(IntPtr doc, string path, SafeFileHandle handle, ManagedResourceManager.InvokeDelegate conformer, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_Save", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void Save_64(IntPtr doc, string path, SafeFileHandle handle, ManagedResourceManager.InvokeDelegate conformer, [MarshalAs(UnmanagedType.BStr)] out string outErr);

         /// <summary>
         /// outLen is 64-bit here. The remap list arrives as a pinned int pointer plus its count.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_GetData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void GetData_32(IntPtr doc, ManagedResourceManager.InvokeDelegate conformer, int[] remapIdList, int remapIdLen, out IntPtr outData, out long outLen, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_GetData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void GetData_64(IntPtr doc, ManagedResourceManager.InvokeDelegate conformer, int[] remapIdList, int remapIdLen, out IntPtr outData, out long outLen, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         /// <summary>
         /// The text goes as a UTF-16 string with an explicit length. The output buffer comes back
         /// as a raw pointer, which the wrapper then puts in NMem.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_ConvertTextToData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void ConvertTextToData_32(IntPtr doc, int id, int remapId, string str, int len, bool hex, bool noBreak, bool noRandom, out IntPtr outData, out int outLen, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_ConvertTextToData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void ConvertTextToData_64(IntPtr doc, int id, int remapId, string str, int len, bool hex, bool noBreak, bool noRandom, out IntPtr outData, out int outLen, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         /// <summary>
         /// Identical to ConvertTextToData_32 except that the text is a pinned byte array.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_ConvertATextToData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void ConvertATextToData_32(IntPtr doc, int id, int remapId, byte[] str, int len, bool hex, bool noBreak, bool noRandom, out IntPtr outData, out int outLen, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_ConvertATextToData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void ConvertATextToData_64(IntPtr doc, int id, int remapId, byte[] str, int len, bool hex, bool noBreak, bool noRandom, out IntPtr outData, out int outLen, [MarshalAs(UnmanagedType.BStr)] out string outErr);

         /// <summary>
         /// path and pw go as UTF-16 pointers, valid only during the call, and a null pw arrives as
         /// a null pointer.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_ReadPath", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void ReadPath_32(IntPtr doc, string path, string pw, int flags, int startAtRevision, ManagedResourceManager.InvokeDelegate validator, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_ReadPath", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void ReadPath_64(IntPtr doc, string path, string pw, int flags, int startAtRevision, ManagedResourceManager.InvokeDelegate validator, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_ReadData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void ReadData_32(IntPtr doc, byte[] data, int len, string pw, int flags, int startAtRevision, ManagedResourceManager.InvokeDelegate validator, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_ReadData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void ReadData_64(IntPtr doc, byte[] data, int len, string pw, int flags, int startAtRevision, ManagedResourceManager.InvokeDelegate validator, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         /// <summary>
         /// ref IntPtr lets the native side read the caller's pointer and write a new value back.
         /// pos and len are 64-bit.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_ReadDataAdopt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void ReadDataAdopt_32(IntPtr doc, ref IntPtr data, long pos, long len, string pw, int flags, int startAtRevision, ManagedResourceManager.InvokeDelegate validator, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_ReadDataAdopt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void ReadDataAdopt_64(IntPtr doc, ref IntPtr data, long pos, long len, string pw, int flags, int startAtRevision, ManagedResourceManager.InvokeDelegate validator, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_EmbedFont", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int EmbedFont_32(IntPtr doc, string font, string lang, bool vert, bool subset, bool forceEmbed);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_EmbedFont", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int EmbedFont_64(IntPtr doc, string font, string lang, bool vert, bool subset, bool forceEmbed);

         /// <summary>
         /// Every string write to document info ends here. The bool and date setters reach it
         /// through SetInfo.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_SetInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void SetInfo_32(IntPtr doc, int id, string type, string info);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_SetInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void SetInfo_64(IntPtr doc, int id, string type, string info);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_SetInfoInt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void SetInfoInt_32(IntPtr doc, int id, string type, int info);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_SetInfoInt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void SetInfoInt_64(IntPtr doc, int id, string type, int info);
         /// <summary>
         /// A 64-bit typed setter with no matching typed getter export; the managed side reads
         /// longs back by parsing GetInfo text.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_SetInfoInt64", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void SetInfoInt64_32(IntPtr doc, int id, string type, long info);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_SetInfoInt64", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void SetInfoInt64_64(IntPtr doc, int id, string type, long info);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_SetInfoDouble", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void SetInfoDouble_32(IntPtr doc, int id, string type, double info);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_SetInfoDouble", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void SetInfoDouble_64(IntPtr doc, int id, string type, double info);

         /// <summary>
         /// title goes as UTF-16 and expanded as a 4-byte BOOL.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddBookmark", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddBookmark_32(IntPtr doc, string title, bool expanded);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddBookmark", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddBookmark_64(IntPtr doc, string title, bool expanded);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddObject", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddObject_32(IntPtr doc, string obj);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddObject", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddObject_64(IntPtr doc, string obj);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_Flatten", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int Flatten_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_Flatten", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int Flatten_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_Clear", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void Clear_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_Clear", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void Clear_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddGrid", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddGrid_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddGrid", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddGrid_64(IntPtr doc);
         /// <summary>
         /// The PageNumber get and put exports are separate from get_Page and put_Page above.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_PageNumber", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_PageNumber_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_PageNumber", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_PageNumber_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_put_PageNumber", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_PageNumber_32(IntPtr doc, int val);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_put_PageNumber", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_PageNumber_64(IntPtr doc, int val);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_PageCount", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_PageCount_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_PageCount", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_PageCount_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_GetPageByNumber", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int GetPageByNumber_32(IntPtr doc, int pageNumber);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_GetPageByNumber", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int GetPageByNumber_64(IntPtr doc, int pageNumber);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_GetPageNumberByID", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int GetPageNumberByID_32(IntPtr doc, int pageId);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_GetPageNumberByID", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int GetPageNumberByID_64(IntPtr doc, int pageId);

         /// <summary>
         /// Returns the native encryption pointer that get_Encryption wraps on each call.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Encryption", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_Encryption_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Encryption", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_Encryption_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_Append", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void Append_32(IntPtr doc, IntPtr docToAdd);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_Append", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void Append_64(IntPtr doc, IntPtr docToAdd);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddArc", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddArc_32(IntPtr doc, double startDegrees, double endDegrees, double centerX, double centerY, double radiusX, double radiusY, bool filled);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddArc", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddArc_64(IntPtr doc, double startDegrees, double endDegrees, double centerX, double centerY, double radiusX, double radiusY, bool filled);
         /// <summary>
         /// Options and Units come back as BSTRs that the marshaler frees after copying.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Options", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         [return: MarshalAs(UnmanagedType.BStr)]
         public static extern string get_Options_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Options", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         [return: MarshalAs(UnmanagedType.BStr)]
         public static extern string get_Options_64(IntPtr doc);
         /// <summary>
         /// The value is passed as a UTF-16 pointer valid only for this call, so native code that
         /// keeps the string must copy it.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_put_Options", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_Options_32(IntPtr doc, string val);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_put_Options", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_Options_64(IntPtr doc, string val);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Units", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         [return: MarshalAs(UnmanagedType.BStr)]
         public static extern string get_Units_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Units", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         [return: MarshalAs(UnmanagedType.BStr)]
         public static extern string get_Units_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_put_Units", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_Units_32(IntPtr doc, string val);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_put_Units", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_Units_64(IntPtr doc, string val);
         /// <summary>
         /// Both the return and the put argument use the default 4-byte BOOL marshaling.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_TopDown", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern bool get_TopDown_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_TopDown", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern bool get_TopDown_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_put_TopDown", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_TopDown_32(IntPtr doc, bool val);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_put_TopDown", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_TopDown_64(IntPtr doc, bool val);

         /// <summary>
         /// Returns the native object pointer that get_Soup wraps in NSoup.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_Soup", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_Soup_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_Soup", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr get_Soup_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_get_ColorSpace", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_ColorSpace_32(IntPtr doc);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_get_ColorSpace", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int get_ColorSpace_64(IntPtr doc);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_put_ColorSpace", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_ColorSpace_32(IntPtr doc, int val);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_put_ColorSpace", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void put_ColorSpace_64(IntPtr doc, int val);
         /// <summary>
         /// path is whatever survived the conditional demand in AddColorSpaceFile. Errors come back
         /// as BSTR text.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddColorSpaceFile", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddColorSpaceFile_32(IntPtr doc, string path, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddColorSpaceFile", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddColorSpaceFile_64(IntPtr doc, string path, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddColorSpaceSpot", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddColorSpaceSpot_32(IntPtr doc, string name, string color);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddColorSpaceSpot", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddColorSpaceSpot_64(IntPtr doc, string name, string color);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddOval", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddOval_32(IntPtr doc, bool filled);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddOval", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddOval_64(IntPtr doc, bool filled);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddPie", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddPie_32(IntPtr doc, double startDegrees, double endDegrees, bool filled);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddPie", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddPie_64(IntPtr doc, double startDegrees, double endDegrees, bool filled);
         /// <summary>
         /// The full array is pinned. index and count are plain ints for the native side to apply.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_AddPolyDoubleArray", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddPolyDoubleArray_32(IntPtr doc, double[] points, int index, int count, bool filled);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_AddPolyDoubleArray", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern int AddPolyDoubleArray_64(IntPtr doc, double[] points, int index, int count, bool filled);

         /// <summary>
         /// The same array, index and count layout as AddPolyDoubleArray, but with ints.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_RemapPagesIntArray", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void RemapPagesIntArray_32(IntPtr doc, int[] pages, int index, int count);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_RemapPagesIntArray", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void RemapPagesIntArray_64(IntPtr doc, int[] pages, int index, int count);
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_MakeFieldsUnique", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void MakeFieldsUnique_32(IntPtr doc, string token);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_MakeFieldsUnique", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void MakeFieldsUnique_64(IntPtr doc, string token);

         /// <summary>
         /// prepare is an OperationCallbackDelegate marshaled as a function pointer for the
         /// duration of the call.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_RenderSave", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void RenderSave_32(IntPtr doc, string path, OperationCallbackDelegate prepare, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_RenderSave", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void RenderSave_64(IntPtr doc, string path, OperationCallbackDelegate prepare, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         /// <summary>
         /// inData is pinned for the call. outData and outRef come back as raw pointers written
         /// into the caller's locals.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_RenderGetData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void RenderGetData_32(IntPtr doc, string path, byte[] inData, int inLen, out IntPtr outData, out int outLen, out IntPtr outRef, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_RenderGetData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void RenderGetData_64(IntPtr doc, string path, byte[] inData, int inLen, out IntPtr outData, out int outLen, out IntPtr outRef, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         /// <summary>
         /// scan0 is passed as a plain pointer into the caller's buffer. No marshaler copying
         /// happens for it.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_RenderGetBitmap", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void RenderGetBitmap_32(IntPtr doc, int pixelFormat, int width, int height, int stride, IntPtr scan0, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_RenderGetBitmap", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void RenderGetBitmap_64(IntPtr doc, int pixelFormat, int width, int height, int stride, IntPtr scan0, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         /// <summary>
         /// The length is an unsigned 64-bit out value, and the data pointer comes back raw.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_GetUnderlyingStreamData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void GetUnderlyingStreamData_32(IntPtr doc, out IntPtr outData, out ulong outLen);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_GetUnderlyingStreamData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern void GetUnderlyingStreamData_64(IntPtr doc, out IntPtr outData, out ulong outLen);

         /// <summary>
         /// The result and the error are both BSTR strings, so success and failure each arrive as
         /// text.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_InvokeMethod", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         [return: MarshalAs(UnmanagedType.BStr)]
         public static extern string InvokeMethod_32(IntPtr doc, int method, int index, int flags, string parameters, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_InvokeMethod", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         [return: MarshalAs(UnmanagedType.BStr)]
         public static extern string InvokeMethod_64(IntPtr doc, int method, int index, int flags, string parameters, [MarshalAs(UnmanagedType.BStr)] out string outErr);

         /// <summary>
         /// Takes the ManagedInvoke.Data value as invoke instead of a document pointer.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_InvokeStaticMethod", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         [return: MarshalAs(UnmanagedType.BStr)]
         public static extern string InvokeStaticMethod_32(IntPtr invoke, int method, int index, int flags, string parameters, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_InvokeStaticMethod", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         [return: MarshalAs(UnmanagedType.BStr)]
         public static extern string InvokeStaticMethod_64(IntPtr invoke, int method, int index, int flags, string parameters, [MarshalAs(UnmanagedType.BStr)] out string outErr);

         /// <summary>
         /// Returns the render pointer that CreatePageRender wraps in NRender. The error text
         /// arrives as a BSTR.
         /// </summary>
         [DllImport("ABCpdf10-32.dll", EntryPoint = "NDoc_CreatePageRender", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr CreatePageRender_32(IntPtr doc, [MarshalAs(UnmanagedType.BStr)] out string outErr);
         [DllImport("ABCpdf10-64.dll", EntryPoint = "NDoc_CreatePageRender", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
         public static extern IntPtr CreatePageRender_64(IntPtr doc, [MarshalAs(UnmanagedType.BStr)] out string outErr);
      }
   }
}
