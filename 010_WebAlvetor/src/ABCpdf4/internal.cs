/*
 * Declares the managed entry points into the native ABCpdfCE4.dll library, grouped by the kind of
 * native object they act on: indirect objects, encryption settings, images and points. Apart from
 * the creators and FreeData, every function takes as its first argument a handle (IntPtr) produced
 * earlier by New, NewFromString or Clone. A caller creates a handle, passes it to the getters and
 * setters, and finally hands it to the matching Delete. Nothing here tracks handles or their
 * lifetime; the calling managed code does that bookkeeping. All declarations share one marshaling
 * setup: exact entry names, UTF-16 strings, cdecl calling and a saved last-error value.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf4 {

    /// <summary>
    /// Static bindings for the native NThing_ functions; a handle from NewFromString or Clone is
    /// the first argument to every member except NewFromString and FreeData.
    /// </summary>
    internal sealed class NIndirectObject {

        /// <summary>
        /// Creates a native object from text and returns its handle. CharSet.Unicode passes inVal
        /// as a UTF-16 pointer, and ExactSpelling stops the runtime from also trying A or W
        /// suffixed names. Cdecl makes the caller pop the arguments, and SetLastError makes the
        /// marshaler keep the native error code for Marshal.GetLastWin32Error. The same settings
        /// repeat on every declaration below.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_NewFromString", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr NewFromString(string inVal);

        /// <summary>
        /// Hands the handle to NThing_Delete; the IntPtr it returns is not interpreted anywhere in
        /// these declarations.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr Delete(IntPtr inTS);

        /// <summary>
        /// Returns whatever handle NThing_Clone produces for inTS, usable as the first argument of
        /// the other NThing_ functions.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_Clone", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr Clone(IntPtr inTS);

        /// <summary>
        /// ID and Gen are read as plain 32-bit ints; the native values come back unchanged, with no
        /// conversion on the managed side.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_get_ID", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern int get_ID(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_get_Gen", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern int get_Gen(IntPtr inTS);

        /// <summary>
        /// Among the single-value numeric fields, only Version has both a getter and a setter; ID,
        /// Gen, Alive, Type and Hash are read-only through these bindings.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_get_Version", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern int get_Version(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_set_Version", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void set_Version(IntPtr inTS, int inVers);

        /// <summary>
        /// Alive comes back as an int rather than a bool, so no BOOL conversion is applied and
        /// callers compare the number themselves.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_get_Alive", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern int get_Alive(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_get_Type", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern int get_Type(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_get_Hash", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern int get_Hash(IntPtr inTS);

        /// <summary>
        /// Atom is exchanged as a raw IntPtr in both directions, so the managed side never copies
        /// or interprets what it points to.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_get_Atom", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr get_Atom(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_set_Atom", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void set_Atom(IntPtr inTS, IntPtr inAtom);

        /// <summary>
        /// The Prop functions address a value by the int pair inType and inIndex and come in three
        /// forms: Int32, string and raw data. The same pair selects the value for both the getter
        /// and the setter of each form.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_get_PropInt32", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern int get_PropInt32(IntPtr inTS, int inType, int inIndex);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_set_PropInt32", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void set_PropInt32(IntPtr inTS, int inType, int inIndex, int inVal);

        /// <summary>
        /// The return is marshaled as a BSTR: the runtime copies it into a managed string and then
        /// frees the BSTR with SysFreeString, so the caller receives an ordinary string and has
        /// nothing to release.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_get_PropString", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_PropString(IntPtr inTS, int inType, int inIndex);

        /// <summary>
        /// Because CharSet.Unicode applies to string parameters, inVal reaches native code as a
        /// UTF-16 pointer that is valid for the duration of the call.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_set_PropString", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void set_PropString(IntPtr inTS, int inType, int inIndex, string inVal);

        /// <summary>
        /// Binary values come back through out parameters as a native pointer and a byte length
        /// rather than a managed array. The caller copies the bytes itself, for example
        /// Marshal.Copy(outData, buffer, 0, outLen) into a byte[] of outLen elements.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_get_PropData", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void get_PropData(IntPtr inTS, int inType, int inIndex, out IntPtr outData, out int outLen);

        /// <summary>
        /// Mirrors the getter: inData must point to inLen readable bytes for the whole call, for
        /// example a pinned byte[] or memory from Marshal.AllocHGlobal.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_set_PropData", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void set_PropData(IntPtr inTS, int inType, int inIndex, IntPtr inData, int inLen);

        /// <summary>
        /// Takes only a data pointer and no object handle, which matches the bare pointer handed
        /// out by get_PropData.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NThing_FreeData", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void FreeData(IntPtr inData);
	}

	/// <summary>
	/// Static bindings for a native encryption object: New returns a handle, the get_/put_ pairs
	/// read and write its settings, and Delete takes the handle back.
	/// </summary>
	internal sealed class NEncryption {

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_New", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr New();

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr Delete(IntPtr inTS);

        /// <summary>
        /// Type is a plain int with no range check on the managed side; the native library decides
        /// which values it accepts.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_get_Type", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern int get_Type(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_put_Type", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_Type(IntPtr inTS, int val);

        /// <summary>
        /// Both password getters return BSTRs that the marshaler copies into managed strings and
        /// then frees, while the put_ setters pass UTF-16 pointers.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_get_Password", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_Password(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_put_Password", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_Password(IntPtr inTS, string val);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_get_OwnerPassword", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_OwnerPassword(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_put_OwnerPassword", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_OwnerPassword(IntPtr inTS, string val);

        /// <summary>
        /// The Can flags use default bool marshaling, a 4-byte Win32 BOOL. Any nonzero native
        /// return reads as true, and a managed true is sent as 1.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_get_CanPrint", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern bool get_CanPrint(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_put_CanPrint", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_CanPrint(IntPtr inTS, bool val);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_get_CanChange", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern bool get_CanChange(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_put_CanChange", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_CanChange(IntPtr inTS, bool val);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_get_CanCopy", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern bool get_CanCopy(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_put_CanCopy", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_CanCopy(IntPtr inTS, bool val);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_get_CanEdit", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern bool get_CanEdit(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_put_CanEdit", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_CanEdit(IntPtr inTS, bool val);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_get_CanFillForms", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern bool get_CanFillForms(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_put_CanFillForms", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_CanFillForms(IntPtr inTS, bool val);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_get_CanExtract", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern bool get_CanExtract(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_put_CanExtract", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_CanExtract(IntPtr inTS, bool val);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_get_CanAssemble", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern bool get_CanAssemble(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_put_CanAssemble", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_CanAssemble(IntPtr inTS, bool val);

        /// <summary>
        /// CanPrintHi is a separate flag from CanPrint, each with its own get and put pair, and
        /// nothing in these bindings keeps the two consistent.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_get_CanPrintHi", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern bool get_CanPrintHi(IntPtr inTS);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NEncryption_put_CanPrintHi", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_CanPrintHi(IntPtr inTS, bool val);
	}

	/// <summary>
	/// Static bindings for a native image object; a handle from New is filled through SetFile or
	/// SetData, queried for frames, size and resolution, and passed to Delete.
	/// </summary>
	internal sealed class NImage {

        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_New", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr New();

        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr Delete(IntPtr inImg);

        /// <summary>
        /// Loading reports failure through the out BSTR outErr instead of a return code, and the
        /// marshaler turns it into a managed string, so callers read failure from that string.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_SetFile", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void SetFile(IntPtr inImg, string inPath, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// inData and inLen describe raw bytes in native memory, as with set_PropData, and those
        /// bytes must stay readable for the whole call.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_SetData", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void SetData(IntPtr inImg, IntPtr inData, int inLen, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// Takes a second image handle as inMsk plus an inInvert flag sent as a 4-byte BOOL, and
        /// reports problems through outErr as the loaders do.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_SetMask", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void SetMask(IntPtr inImg, IntPtr inMsk, bool inInvert, [MarshalAs(UnmanagedType.BStr)] out string outErr);

        /// <summary>
        /// Unlike the int Type getters of the other classes, this one returns a BSTR string; the
        /// parameter is named inPoint but it is the image handle.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_get_Type", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_Type(IntPtr inPoint);

        /// <summary>
        /// FrameCount is read-only while Frame has both a getter and a setter; no frame range check
        /// happens on the managed side.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_get_FrameCount", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern int get_FrameCount(IntPtr inImg);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_get_Frame", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern int get_Frame(IntPtr inImg);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_put_Frame", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_Frame(IntPtr inImg, int val);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_get_Width", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern int get_Width(IntPtr inImg);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_get_Height", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern int get_Height(IntPtr inImg);

        /// <summary>
        /// The resolutions come back as doubles, while Width and Height are ints.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_get_HRes", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern double get_HRes(IntPtr inImg);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_get_VRes", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern double get_VRes(IntPtr inImg);

        /// <summary>
        /// Selection and PDFImage are returned as raw IntPtr values that the managed side passes on
        /// without interpreting.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_get_Selection", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr get_Selection(IntPtr inImg);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_get_PDFImage", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr get_PDFImage(IntPtr inImg);

        /// <summary>
        /// Clear takes only the image handle and returns nothing, so unlike the loaders it has no
        /// outErr to inspect afterwards.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NImage_Clear", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void Clear(IntPtr inImg);
	}

	/// <summary>
	/// Static bindings for a native point with X and Y doubles and a string form; New creates the
	/// handle and Delete takes it back.
	/// </summary>
	internal sealed class NPoint {
		
        [DllImport("ABCpdfCE4.dll", EntryPoint="NPoint_New", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr New();

        [DllImport("ABCpdfCE4.dll", EntryPoint="NPoint_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr Delete(IntPtr inPoint);

        /// <summary>
        /// The string form round-trips as a BSTR on read and a UTF-16 pointer on write; how the
        /// text maps to X and Y is decided in native code.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NPoint_get_String", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_String(IntPtr inPoint);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NPoint_put_String", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_String(IntPtr inPoint, string val);

        /// <summary>
        /// X and Y are doubles passed by value, so the marshaler applies no conversion to them.
        /// </summary>
        [DllImport("ABCpdfCE4.dll", EntryPoint="NPoint_get_X", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern double get_X(IntPtr inPoint);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NPoint_put_X", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_X(IntPtr inPoint, double val);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NPoint_get_Y", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern double get_Y(IntPtr inPoint);

        [DllImport("ABCpdfCE4.dll", EntryPoint="NPoint_put_Y", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern void put_Y(IntPtr inPoint, double val);
	}
}
