/*
 * Declares the managed entry points into a native PDF document library. Each one is a static
 * extern method bound by exact export name, using the cdecl convention and UTF-16 strings. A
 * caller gets an opaque document handle from New and passes that same handle as the first argument
 * to most other calls. The handle goes to Delete at the end, so that handle is the main state
 * these calls share. Properties come as get_ and put_ pairs, and every Add method returns an int.
 * Several calls also hand back text through an out BSTR parameter named outErr.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf5.Internal
{
    /// <summary>
    /// Declares only static members and no fields, so it keeps no state of its own. Everything it
    /// touches lives behind the native handles passed into each call.
    /// </summary>
    internal sealed class NDoc
    {
        /// <summary>
        /// Returns the native document handle the other imports take as inDoc. The garbage
        /// collector does not track an IntPtr, so nothing on the managed side releases it; Delete
        /// is the matching import that takes it. Because SetLastError is true on every declaration,
        /// a caller can read the Win32 error with Marshal.GetLastWin32Error right after any call,
        /// before another P/Invoke overwrites it.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_New",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern IntPtr New();

        /// <summary>
        /// After this call the handle must not reach any other import here. These declarations
        /// carry no check that a handle is still live, so a stale handle goes straight to native
        /// code.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_Delete",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern IntPtr Delete(IntPtr inDoc);

        /// <summary>
        /// Native code calls back into managed code through this signature. The first argument
        /// arrives as a BSTR that the marshaller turns into a string. The second arrives as a COM
        /// IDispatch pointer wrapped in a runtime callable wrapper. When the marshaller turns a
        /// delegate into a function pointer it does not keep the delegate alive, so the caller must
        /// hold a reference for as long as native code may invoke it.
        /// </summary>
        public delegate void HtmlCallback(
            [MarshalAs(UnmanagedType.BStr)] string name,
            [MarshalAs(UnmanagedType.IDispatch)] object page);

        /// <summary>
        /// The HtmlCallback is turned into a raw function pointer at this call. From then on, the
        /// reference the caller keeps decides how long that pointer remains valid; this declaration
        /// does not decide it.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_SetHost",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void SetHost(
            IntPtr inDoc,
            HtmlCallback inHost);

        /// <summary>
        /// Page crosses as a plain int, as does Font below. Reading and then changing the current
        /// value is a get_ call followed by the matching put_ call on the same handle.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Page",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int get_Page(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_put_Page",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void put_Page(IntPtr inDoc, int val);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Font",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int get_Font(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_put_Font",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void put_Font(IntPtr inDoc, int val);

        /// <summary>
        /// FontSize is an int, unlike Width, HPos and VPos, which cross as doubles. A fractional
        /// size must be converted to int before put_FontSize, and a C# cast truncates, so 10.7
        /// becomes 10.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_FontSize",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int get_FontSize(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_put_FontSize",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void put_FontSize(IntPtr inDoc, int val);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Width",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern double get_Width(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_put_Width",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void put_Width(IntPtr inDoc, double val);

        /// <summary>
        /// HPos and VPos are plain doubles, and these declarations enforce no range on them. Any
        /// bounds check has to happen in the callers or in native code.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_HPos",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern double get_HPos(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_put_HPos",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void put_HPos(IntPtr inDoc, double val);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_VPos",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern double get_VPos(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_put_VPos",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void put_VPos(IntPtr inDoc, double val);

        /// <summary>
        /// This and the following pointer-returning getters give back raw native addresses, with no
        /// put_ counterpart. The marshaller neither copies, frees nor reference-counts what they
        /// point to. Nothing in these declarations says who owns that memory.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Color",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern IntPtr get_Color(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Pos",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern IntPtr get_Pos(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Rect",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern IntPtr get_Rect(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_MediaBox",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern IntPtr get_MediaBox(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_CropBox",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern IntPtr get_CropBox(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_TextStyle",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern IntPtr get_TextStyle(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Transform",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern IntPtr get_Transform(IntPtr inDoc);

        /// <summary>
        /// The marshaller copies the returned BSTR into a managed string and then frees it with
        /// SysFreeString. The caller gets an ordinary string and has nothing to release. A null
        /// BSTR arrives as a null string.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_License",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public static extern string get_License(IntPtr inDoc);

        /// <summary>
        /// Root, Outline and Layer are returned as int values. GetInfo, SetInfo and DeleteItem take
        /// ints of the same type as inID.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Root",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int get_Root(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Outline",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int get_Outline(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Layer",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int get_Layer(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_put_Layer",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void put_Layer(IntPtr inDoc, int val);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_LayerCount",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int get_LayerCount(IntPtr inDoc);

        /// <summary>
        /// Both the position argument and the result are ints. What zero or negative positions mean
        /// is decided by native code, not by this declaration.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddPage",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddPage(IntPtr inDoc, int inPagePos);

        /// <summary>
        /// inFont and inLang cross as null-terminated UTF-16 pointers, and a null string becomes a
        /// null pointer. inVert crosses as a four-byte Win32 BOOL, the default P/Invoke marshalling
        /// for bool.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddFont",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddFont(IntPtr inDoc, string inFont, string inLang, bool inVert);

        /// <summary>
        /// Native code gets a pointer that is valid only until the call returns. The marshaller
        /// pins or copies the string just for the call, so native code that keeps the text must
        /// copy it.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddText",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddText(IntPtr inDoc, string inText);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddHtml",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddHtml(IntPtr inDoc, string inText, int inPrevID);

        /// <summary>
        /// The endpoints are four separate doubles in the order x1, y1, x2, y2. Swapping the middle
        /// pair still compiles and draws a different line, because the marshaller cannot catch it.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddLine",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddLine(IntPtr inDoc, double inX1, double inY1, double inX2, double inY2);

        /// <summary>
        /// inData is passed as a raw address, with inLen as its byte count. The caller must supply
        /// memory that stays fixed and readable for at least inLen bytes until the call returns,
        /// such as a pinned byte[] or an AllocHGlobal block. outErr is an out parameter, so the
        /// compiler demands a variable even when the caller ignores it.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddImageData",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddImageData(
            IntPtr inDoc,
            IntPtr inData,
            int inLen,
            int inPage,
            [MarshalAs(UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// AddImagePath and the next declaration, AddImageFile, have identical parameter lists and
        /// bind different exported names. Choosing the wrong one compiles without complaint.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddImagePath",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddImagePath(
            IntPtr inDoc,
            string inPath,
            int inPage,
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string outErr);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddImageFile",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddImageFile(
            IntPtr inDoc,
            string inPath,
            int inPage,
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// inPaged, inWidth and inDisableCache are plain ints, not bools. C# has no implicit
        /// conversion from bool to int, so a flag must be turned into a number explicitly, for
        /// example true to 1. AddImageUrl below has the same parameter list.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddImageHtml",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddImageHtml(IntPtr inDoc, string inPath, int inPaged, int inWidth, int inDisableCache, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// The string reaches native code as a UTF-16 pointer whatever it contains. Any encoding or
        /// escaping of it has to be done before this call.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddImageUrl",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddImageUrl(IntPtr inDoc, string inPath, int inPaged, int inWidth, int inDisableCache, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// AddImageID, AddImageCopy and AddImageToChain each take the handle and one int and return
        /// an int. The compiler cannot catch a wrong choice among the three.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddImageID",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddImageID(IntPtr inDoc, int inID);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddImageCopy",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddImageCopy(IntPtr inDoc, int inID);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddImageToChain",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddImageToChain(IntPtr inDoc, int inID);

        /// <summary>
        /// inImage is an opaque native pointer, not a managed object, and it is passed unchanged.
        /// inTransparent crosses as a four-byte BOOL.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddImageObj",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddImageObj(IntPtr inDoc, IntPtr inImage, bool inTransparent, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// Takes two document handles and a rectangle address. inSrcDoc must be a live handle from
        /// New for the whole call. inRect is passed as a raw address, so the marshaller cannot
        /// check what it points to.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddImageDoc",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddImageDoc(IntPtr inDoc, IntPtr inSrcDoc, int inPage, IntPtr inRect);

        /// <summary>
        /// The returned BSTR is converted and freed by the marshaller. A null BSTR becomes a null
        /// string, so callers should allow for null as well as empty.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_GetInfo",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public static extern string GetInfo(IntPtr inDoc, int inID, string inType);

        /// <summary>
        /// inRX and inRY are doubles and inInside is a four-byte BOOL. FillRect below takes the
        /// same two doubles without the flag.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_FrameRect",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int FrameRect(IntPtr inDoc, double inRX, double inRY, bool inInside);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_FillRect",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int FillRect(IntPtr inDoc, double inRX, double inRY);

        /// <summary>
        /// Returns nothing, so a call with an unknown inID gives the caller no result to test. Only
        /// the last-error value captured through SetLastError can be read afterwards.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_DeleteItem",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void DeleteItem(IntPtr inDoc, int inID);

        /// <summary>
        /// Void, so there is no return code. outErr is the value a caller inspects after the call.
        /// The path crosses as a UTF-16 pointer like every other string here.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_Save",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void Save(IntPtr inDoc, string inPath, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// outData and outLen come back as a raw address and a byte count, which the marshaller
        /// neither copies nor frees. A caller copies outLen bytes out, for example with
        /// Marshal.Copy into a new byte[outLen], before passing the address to the import that
        /// releases native data. If outLen is 0, that copy moves nothing.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_GetData",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void GetData(IntPtr inDoc, out IntPtr outData, out int outLen, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// Takes only the pointer, with no document handle and no length. The address passed must
        /// be exactly the one received in outData.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_FreeData",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void FreeData(IntPtr inData);

        /// <summary>
        /// inPW is marshalled like the path, as a UTF-16 pointer. Passing null sends a null pointer
        /// rather than an empty string, and native code may treat the two differently.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_ReadPath",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void ReadPath(IntPtr inDoc, string inPath, string inPW, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// Same memory rule as AddImageData: inData must point to inLen readable bytes that stay
        /// fixed until the call returns.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_ReadData",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void ReadData(IntPtr inDoc, IntPtr inData, int inLen, string inPW, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// Extends the AddFont arguments with two more BOOLs. The three bool parameters are
        /// positional, in the order inVert, inSubset, inForceEmbed, and each is four bytes on the
        /// native side; a swap compiles silently.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_EmbedFont",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int EmbedFont(IntPtr inDoc, string inFont, string inLang, bool inVert, bool inSubset, bool inForceEmbed);

        /// <summary>
        /// inType and inInfo are both strings, so swapping them compiles. Their order must match
        /// the native export, and GetInfo uses the same inID and inType pair.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_SetInfo",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void SetInfo(IntPtr inDoc, int inID, string inType, string inInfo);

        /// <summary>
        /// inExpanded crosses as a four-byte BOOL. The title is a UTF-16 pointer valid only for the
        /// call.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddBookmark",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddBookmark(IntPtr inDoc, string inTitle, bool inExpanded);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddObject",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddObject(IntPtr inDoc, string Object);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_Flatten",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int Flatten(IntPtr inDoc);

        /// <summary>
        /// Void and takes only the handle. The handle itself is still the one to pass to Delete
        /// afterwards.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_Clear",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void Clear(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddGrid",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddGrid(IntPtr inDoc);

        /// <summary>
        /// PageNumber and Page are separate exports, both ints. These declarations do not relate
        /// one to the other, so any conversion between them is left to callers or native code.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_PageNumber",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int get_PageNumber(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_put_PageNumber",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void put_PageNumber(IntPtr inDoc, int val);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_PageCount",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int get_PageCount(IntPtr inDoc);

        /// <summary>
        /// Like the other pointer getters, this returns a raw native address with no ownership
        /// transfer expressed here.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Encryption",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern IntPtr get_Encryption(IntPtr inDoc);

        /// <summary>
        /// Both arguments are document handles from New, and both must be live during the call.
        /// Passing the same handle twice is not prevented here.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_Append",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void Append(IntPtr inDoc, IntPtr inDocToAdd);

        /// <summary>
        /// Eight arguments, all by value: seven doubles and then a four-byte BOOL. Their order must
        /// match the native export exactly, because mistakes among the doubles compile silently.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddArc",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddArc(IntPtr inDoc, double inStartDegrees, double inEndDegrees, double inCenterX, double inCenterY, double inRadiusX, double inRadiusY, bool inFilled);

        /// <summary>
        /// Options and Units below are read as BSTRs, which the marshaller converts and frees. They
        /// are written back as UTF-16 pointers through the put_ counterparts.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Options",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public static extern string get_Options(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_put_Options",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void put_Options(IntPtr inDoc, string inVal);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Units",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public static extern string get_Units(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_put_Units",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void put_Units(IntPtr inDoc, string inVal);

        /// <summary>
        /// The bool return is marshalled as a four-byte Win32 BOOL, so any nonzero native value
        /// reads as true. put_TopDown sends true as 1 and false as 0.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_TopDown",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern bool get_TopDown(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_put_TopDown",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void put_TopDown(IntPtr inDoc, bool val);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_Soup",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern IntPtr get_Soup(IntPtr inDoc);

        /// <summary>
        /// The colour space is exchanged as an int code. AddColorSpaceFile and AddColorSpaceSpot
        /// below return ints of the same type.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_get_ColorSpace",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int get_ColorSpace(IntPtr inDoc);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_put_ColorSpace",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void put_ColorSpace(IntPtr inDoc, int val);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddColorSpaceFile",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddColorSpaceFile(IntPtr inDoc, string inPath, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddColorSpaceSpot",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddColorSpaceSpot(IntPtr inDoc, string inName, string inColor);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddOval",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddOval(IntPtr inDoc, bool inFilled);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddPie",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddPie(IntPtr inDoc, double inStartDegrees, double inEndDegrees, bool inFilled);

        /// <summary>
        /// Points travel as a single string rather than an array. Any formatting of the coordinates
        /// into that string happens in managed code before the call.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_AddPoly",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern int AddPoly(IntPtr inDoc, string inPoints, bool inFilled);

        /// <summary>
        /// The page list crosses as one UTF-16 string, so its layout is fixed entirely by the
        /// caller.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_RemapPages",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void RemapPages(IntPtr inDoc, string inPages);

        /// <summary>
        /// The option accessors are split by value type (double, string, int) and share one int
        /// option selector. Nothing in these declarations stops a caller from reading an option
        /// with a getter of a different type than the setter used.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
           EntryPoint = "NDoc_SetOptionDouble",
           CharSet = CharSet.Unicode,
           CallingConvention = CallingConvention.Cdecl,
           ExactSpelling = true,
           SetLastError = true)]
        public static extern void SetOptionDouble(IntPtr inDoc, int inOption, double inVal);

        [DllImport("ABCpdfCE5.dll",
           EntryPoint = "NDoc_SetOptionString",
           CharSet = CharSet.Unicode,
           CallingConvention = CallingConvention.Cdecl,
           ExactSpelling = true,
           SetLastError = true)]
        public static extern void SetOptionString(IntPtr inDoc, int inOption, string inVal);

        [DllImport("ABCpdfCE5.dll",
           EntryPoint = "NDoc_SetOptionInt",
           CharSet = CharSet.Unicode,
           CallingConvention = CallingConvention.Cdecl,
           ExactSpelling = true,
           SetLastError = true)]
        public static extern void SetOptionInt(IntPtr inDoc, int inOption, int inVal);

        [DllImport("ABCpdfCE5.dll",
           EntryPoint = "NDoc_GetOptionDouble",
           CharSet = CharSet.Unicode,
           CallingConvention = CallingConvention.Cdecl,
           ExactSpelling = true,
           SetLastError = true)]
        public static extern double GetOptionDouble(IntPtr inDoc, int inOption);

        /// <summary>
        /// The returned BSTR is converted and freed by the marshaller like get_License. A null
        /// result arrives as a null string.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
           EntryPoint = "NDoc_GetOptionString",
           CharSet = CharSet.Unicode,
           CallingConvention = CallingConvention.Cdecl,
           ExactSpelling = true,
           SetLastError = true)]
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public static extern string GetOptionString(IntPtr inDoc, int inOption);

        [DllImport("ABCpdfCE5.dll",
           EntryPoint = "NDoc_GetOptionInt",
           CharSet = CharSet.Unicode,
           CallingConvention = CallingConvention.Cdecl,
           ExactSpelling = true,
           SetLastError = true)]
        public static extern int GetOptionInt(IntPtr inDoc, int inOption);

        /// <summary>
        /// Void, like Save, so outErr is the only result a caller can inspect.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
           EntryPoint = "NDoc_RenderSave",
           CharSet = CharSet.Unicode,
           CallingConvention = CallingConvention.Cdecl,
           ExactSpelling = true,
           SetLastError = true)]
        public static extern void RenderSave(IntPtr inDoc, string inPath, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// Besides outErr, this returns two raw addresses and a length. The marshaller does not
        /// copy or free any of them, so releasing them is the caller's job. RenderFreeData, like
        /// FreeData, takes a single pointer with no length.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_RenderGetData",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void RenderGetData(IntPtr inDoc, string inPath, out IntPtr outData, out int outLen, out IntPtr outRef, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        [DllImport("ABCpdfCE5.dll",
            EntryPoint = "NDoc_RenderFreeData",
            CharSet = CharSet.Unicode,
            CallingConvention = CallingConvention.Cdecl,
            ExactSpelling = true,
            SetLastError = true)]
        public static extern void RenderFreeData(IntPtr inData);

        /// <summary>
        /// inScan0 is passed only as an address, next to inWidth, inHeight, inStride and an int
        /// pixel-format code. The buffer it points to must stay fixed for the whole call, for
        /// example a locked bitmap. Nothing here checks the buffer's size against the other
        /// arguments.
        /// </summary>
        [DllImport("ABCpdfCE5.dll",
           EntryPoint = "NDoc_RenderGetBitmap",
           CharSet = CharSet.Unicode,
           CallingConvention = CallingConvention.Cdecl,
           ExactSpelling = true,
           SetLastError = true)]
        public static extern void RenderGetBitmap(IntPtr inDoc, int inPixelFormat, int inWidth, int inHeight, int inStride, IntPtr inScan0, [MarshalAs(UnmanagedType.BStr)] out string outErr);
    }
}
