/*
 * Wraps one native color object, held as a raw pointer, so managed code can create, copy, compare,
 * read and write it through a native library. Every public member checks Product.Uses32Bit on each
 * call and forwards to the matching _32 or _64 import in the nested class N, which binds the same
 * entry points in a 32-bit and a 64-bit DLL. New and Clone build wrappers through the private
 * constructor, which registers the pointer with ManagedInvoke.AddRef, and Delete frees the native
 * object before calling ManagedInvoke.DecRef. The equality operators compare addresses, while
 * ValueEquals, Compare and GetValueHash hand the pointers to native code.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
namespace WebAlvetor.ABCpdf10.Internal {
/// <summary>
/// Auto layout lets the runtime arrange the fields as it likes; this never reaches native code
/// because only the _p field is passed across, never the struct itself.
/// </summary>
[StructLayout(LayoutKind.Auto)]
[SecuritySafeCritical]
internal struct NColor : INOwnedPtr, INPtr {
	/// <summary>
	/// The struct's only state is the address of the native color. A default NColor holds
	/// IntPtr.Zero, which IsNull reports, and copying the struct copies only the address, so every
	/// copy refers to the same native object.
	/// </summary>
	private IntPtr _p;
	/// <summary>
	/// Used by New and Clone on freshly returned pointers; the AddRef call made here is balanced by
	/// the DecRef in Delete, so each pointer registered this way expects one matching Delete.
	/// </summary>
	private NColor(IntPtr p) { _p = p; ManagedInvoke.AddRef(_p); }
    /// <summary>
    /// Wraps an existing pointer as is, without the AddRef call the private constructor makes; the
    /// extra bool parameter keeps its signature distinct from that constructor, since both
    /// otherwise take a single IntPtr.
    /// </summary>
    internal NColor(bool ownPtr, IntPtr p) { this._p = p; }
    
    /// <summary>
    /// True for a default-constructed value or a wrapper over a null pointer; the other members
    /// pass _p to native code without checking it first.
    /// </summary>
    public bool IsNull { get { return _p == IntPtr.Zero; } }
    /// <summary>
    /// Formatting of the address is left entirely to Utilities.GetAddressString.
    /// </summary>
    public string AddressString { get { return Utilities.GetAddressString(_p); } }
    internal IntPtr P { get { return _p; } }
	/// <summary>
	/// Identity equality: an object that is not an NColor, including null, gives false, and two
	/// wrappers are equal only when they hold the same address, whatever the native objects
	/// contain.
	/// </summary>
	public override bool Equals(object obj) { return (obj is NColor) ? (this == (NColor)obj) : false; }
	/// <summary>
	/// Hashing the address keeps the hash consistent with the pointer-based ==, so equal wrappers
	/// always hash alike; GetValueHash is computed natively instead.
	/// </summary>
	public override int GetHashCode() { return P.GetHashCode(); }
	/// <summary>
	/// Compares addresses only; two default values are equal because both hold IntPtr.Zero.
	/// </summary>
	public static bool operator ==(NColor v0, NColor v1) { return v0._p == v1._p; }
    public static bool operator !=(NColor v0, NColor v1) { return v0._p != v1._p; }
	

	/// <summary>
	/// Passing IntPtr.Zero as the second argument creates a native color with no source object;
	/// ManagedInvoke.Data is handed to the native side on every creation, and the result is
	/// registered through the private constructor.
	/// </summary>
	public static NColor New() {
        return new NColor(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data, IntPtr.Zero) : N.New_64(ManagedInvoke.Data, IntPtr.Zero));
    }
    /// <summary>
    /// Same native entry point as New, but with this color's pointer as the second argument, so the
    /// new object is built from this one; the result has its own address, so clone == original is
    /// false.
    /// </summary>
    public NColor Clone() {
        return new NColor(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data, _p) : N.New_64(ManagedInvoke.Data, _p));
    }
	/// <summary>
	/// Both steps use the same _p: the native object is freed first, then the ManagedInvoke
	/// reference taken in the private constructor is released.
	/// </summary>
	public void Delete() {
		// Other copies of this struct still hold the same address after this call, so they must
		// not be used or deleted afterwards.
		if (Product.Uses32Bit) N.Delete_32(_p); else N.Delete_64(_p);
        ManagedInvoke.DecRef(_p);
	}
	/// <summary>
	/// Calls the shared native compare with flags 1 and maps any nonzero result to true and zero to
	/// false; unlike ==, both pointers go to native code instead of the addresses being compared
	/// here.
	/// </summary>
	public bool ValueEquals(NColor other) { return (Product.Uses32Bit ? N.Compare_32(_p, other._p, 1) : N.Compare_64(_p, other._p, 1)) != 0; }
	/// <summary>
	/// Same native call with flags 0, returning the native int as is rather than mapping it to a
	/// bool as ValueEquals does.
	/// </summary>
	public int Compare(NColor other) { return Product.Uses32Bit ? N.Compare_32(_p, other._p, 0) : N.Compare_64(_p, other._p, 0); }
	/// <summary>
	/// Computed by the native side from the pointed-to object rather than from the address, so it
	/// can differ from GetHashCode for the same wrapper.
	/// </summary>
	public int GetValueHash() { return Product.Uses32Bit ? N.GetValueHash_32(_p) : N.GetValueHash_64(_p); }
	/// <summary>
	/// Like every property below, getter and setter each check Product.Uses32Bit per call and touch
	/// only the native object; nothing is cached in the struct, so a read after a write through any
	/// copy sees the new value.
	/// </summary>
	public string String { get { return Product.Uses32Bit ? N.get_String_32(_p) : N.get_String_64(_p); } set { if (Product.Uses32Bit) N.put_String_32(_p, value); else N.put_String_64(_p, value); } }
	/// <summary>
	/// Red, Green and Blue are plain ints passed straight through; no range check happens on the
	/// managed side, so any limits are up to the native setter.
	/// </summary>
	public int Red { get { return Product.Uses32Bit ? N.get_Red_32(_p) : N.get_Red_64(_p); } set { if (Product.Uses32Bit) N.put_Red_32(_p, value); else N.put_Red_64(_p, value); } }
	public int Green { get { return Product.Uses32Bit ? N.get_Green_32(_p) : N.get_Green_64(_p); } set { if (Product.Uses32Bit) N.put_Green_32(_p, value); else N.put_Green_64(_p, value); } }
	public int Blue { get { return Product.Uses32Bit ? N.get_Blue_32(_p) : N.get_Blue_64(_p); } set { if (Product.Uses32Bit) N.put_Blue_32(_p, value); else N.put_Blue_64(_p, value); } }
	/// <summary>
	/// A single int passed through unchanged, like the colour channels around it.
	/// </summary>
	public int Gray { get { return Product.Uses32Bit ? N.get_Gray_32(_p) : N.get_Gray_64(_p); } set { if (Product.Uses32Bit) N.put_Gray_32(_p, value); else N.put_Gray_64(_p, value); } }
	/// <summary>
	/// The four CMYK components likewise pass ints through without managed-side checks.
	/// </summary>
	public int Cyan { get { return Product.Uses32Bit ? N.get_Cyan_32(_p) : N.get_Cyan_64(_p); } set { if (Product.Uses32Bit) N.put_Cyan_32(_p, value); else N.put_Cyan_64(_p, value); } }
	public int Magenta { get { return Product.Uses32Bit ? N.get_Magenta_32(_p) : N.get_Magenta_64(_p); } set { if (Product.Uses32Bit) N.put_Magenta_32(_p, value); else N.put_Magenta_64(_p, value); } }
	public int Yellow { get { return Product.Uses32Bit ? N.get_Yellow_32(_p) : N.get_Yellow_64(_p); } set { if (Product.Uses32Bit) N.put_Yellow_32(_p, value); else N.put_Yellow_64(_p, value); } }
	public int Black { get { return Product.Uses32Bit ? N.get_Black_32(_p) : N.get_Black_64(_p); } set { if (Product.Uses32Bit) N.put_Black_32(_p, value); else N.put_Black_64(_p, value); } }
	/// <summary>
	/// Alpha is exposed twice, as an int here and as a double in AlphaD below; both read and write
	/// the same native object, with any conversion between them done natively.
	/// </summary>
	public int Alpha { get { return Product.Uses32Bit ? N.get_Alpha_32(_p) : N.get_Alpha_64(_p); } set { if (Product.Uses32Bit) N.put_Alpha_32(_p, value); else N.put_Alpha_64(_p, value); } }
	public double AlphaD { get { return Product.Uses32Bit ? N.get_AlphaD_32(_p) : N.get_AlphaD_64(_p); } set { if (Product.Uses32Bit) N.put_AlphaD_32(_p, value); else N.put_AlphaD_64(_p, value); } }
	/// <summary>
	/// Name travels as a BSTR on the way out and a UTF-16 string on the way in, as String does.
	/// </summary>
	public string Name { get { return Product.Uses32Bit ? N.get_Name_32(_p) : N.get_Name_64(_p); } set { if (Product.Uses32Bit) N.put_Name_32(_p, value); else N.put_Name_64(_p, value); } }
	/// <summary>
	/// The count is writable as well as readable; GetComponent and SetComponent take indices that
	/// are not checked against it here.
	/// </summary>
	public int ComponentCount { get { return Product.Uses32Bit ? N.get_ComponentCount_32(_p) : N.get_ComponentCount_64(_p); } set { if (Product.Uses32Bit) N.put_ComponentCount_32(_p, value); else N.put_ComponentCount_64(_p, value); } }
	/// <summary>
	/// No bounds check on this side: index goes to the native getter as is, so an index outside 0
	/// to ComponentCount-1 is handled, if at all, by native code.
	/// </summary>
	public double GetComponent(int index) { return Product.Uses32Bit ? N.get_Component_32(_p, index) : N.get_Component_64(_p, index); }
	/// <summary>
	/// Writes one component as a double; like GetComponent, the index is forwarded without
	/// validation.
	/// </summary>
	public void SetComponent(int index, double value) { if (Product.Uses32Bit) N.put_Component_32(_p, index, value); else N.put_Component_64(_p, index, value); }
	/// <summary>
	/// An int code passed through unchanged; its values are defined by the native library.
	/// </summary>
	public int ColorSpace { get { return Product.Uses32Bit ? N.get_ColorSpace_32(_p) : N.get_ColorSpace_64(_p); } set { if (Product.Uses32Bit) N.put_ColorSpace_32(_p, value); else N.put_ColorSpace_64(_p, value); } }
	/// <summary>
	/// Static, and forwards both pointers in the order given, so swapping the arguments changes the
	/// native call; neither wrapper's address changes, so == between them stays as it was.
	/// </summary>
	public static void CopyColor(NColor col, NColor other) { if (Product.Uses32Bit) N.CopyColor_32(col._p, other._p); else N.CopyColor_64(col._p, other._p); }
	
	/// <summary>
	/// Skips the runtime's per-call stack walk for unmanaged-code permission on every import in
	/// this class.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	private static class N {
        /// <summary>
        /// Each entry point is declared twice, once per DLL, with identical signatures; the runtime
        /// loads a DLL on its first call, so only the DLL for the branch actually taken is loaded.
        /// ExactSpelling stops the runtime trying A or W suffixed names, Cdecl has the caller clean
        /// the stack, and SetLastError lets Marshal.GetLastWin32Error read the native error after a
        /// call.
        /// </summary>
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_New", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern IntPtr New_32(IntPtr invoke, IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_New", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern IntPtr New_64(IntPtr invoke, IntPtr col);
        /// <summary>
        /// Takes only the pointer; the matching DecRef happens in the managed Delete, not here.
        /// </summary>
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void Delete_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void Delete_64(IntPtr col);
        /// <summary>
        /// The third argument is the flags value, 1 from ValueEquals and 0 from Compare.
        /// </summary>
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_Compare", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int Compare_32(IntPtr col, IntPtr other, int flags);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_Compare", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int Compare_64(IntPtr col, IntPtr other, int flags);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_GetValueHash", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int GetValueHash_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_GetValueHash", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int GetValueHash_64(IntPtr col);
        /// <summary>
        /// The BStr return makes the marshaler convert the returned BSTR to a managed string and
        /// free the native one, so callers get an ordinary string with nothing to release.
        /// </summary>
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_String", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.BStr)] public static extern string get_String_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_String", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.BStr)] public static extern string get_String_64(IntPtr col);
        /// <summary>
        /// With CharSet.Unicode the managed string is passed as a null-terminated UTF-16 pointer
        /// that stays valid only for the duration of the call.
        /// </summary>
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_String", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_String_32(IntPtr col, string val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_String", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_String_64(IntPtr col, string val);
        /// <summary>
        /// Red and each colour channel after it are a get and put pair taking and returning int.
        /// </summary>
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_Red", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Red_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_Red", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Red_64(IntPtr col);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_Red", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Red_32(IntPtr col, int val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_Red", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Red_64(IntPtr col, int val);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_Green", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Green_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_Green", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Green_64(IntPtr col);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_Green", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Green_32(IntPtr col, int val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_Green", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Green_64(IntPtr col, int val);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_Blue", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Blue_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_Blue", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Blue_64(IntPtr col);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_Blue", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Blue_32(IntPtr col, int val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_Blue", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Blue_64(IntPtr col, int val);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_Gray", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Gray_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_Gray", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Gray_64(IntPtr col);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_Gray", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Gray_32(IntPtr col, int val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_Gray", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Gray_64(IntPtr col, int val);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_Cyan", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Cyan_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_Cyan", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Cyan_64(IntPtr col);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_Cyan", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Cyan_32(IntPtr col, int val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_Cyan", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Cyan_64(IntPtr col, int val);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_Magenta", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Magenta_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_Magenta", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Magenta_64(IntPtr col);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_Magenta", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Magenta_32(IntPtr col, int val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_Magenta", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Magenta_64(IntPtr col, int val);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_Yellow", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Yellow_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_Yellow", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Yellow_64(IntPtr col);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_Yellow", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Yellow_32(IntPtr col, int val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_Yellow", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Yellow_64(IntPtr col, int val);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_Black", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Black_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_Black", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Black_64(IntPtr col);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_Black", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Black_32(IntPtr col, int val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_Black", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Black_64(IntPtr col, int val);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_Alpha", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Alpha_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_Alpha", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_Alpha_64(IntPtr col);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_Alpha", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Alpha_32(IntPtr col, int val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_Alpha", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Alpha_64(IntPtr col, int val);
        /// <summary>
        /// Returns double, unlike get_Alpha which returns int; both read the same native object.
        /// </summary>
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_AlphaD", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern double get_AlphaD_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_AlphaD", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern double get_AlphaD_64(IntPtr col);
        /// <summary>
        /// Returns a BSTR just as get_String does, with the same marshaler cleanup.
        /// </summary>
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_Name", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.BStr)] public static extern string get_Name_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_Name", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.BStr)] public static extern string get_Name_64(IntPtr col);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_Name", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Name_32(IntPtr col, string val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_Name", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Name_64(IntPtr col, string val);
        /// <summary>
        /// Declared after the Name pair; declaration order has no effect on binding, which goes by
        /// EntryPoint.
        /// </summary>
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_AlphaD", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_AlphaD_32(IntPtr col, double val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_AlphaD", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_AlphaD_64(IntPtr col, double val);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_ComponentCount", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_ComponentCount_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_ComponentCount", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_ComponentCount_64(IntPtr col);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_ComponentCount", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_ComponentCount_32(IntPtr col, int val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_ComponentCount", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_ComponentCount_64(IntPtr col, int val);
        /// <summary>
        /// inComponent is the index forwarded unchanged from GetComponent.
        /// </summary>
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_Component", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern double get_Component_32(IntPtr col, int inComponent);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_Component", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern double get_Component_64(IntPtr col, int inComponent);
        /// <summary>
        /// Takes the index before the value, matching SetComponent's parameter order.
        /// </summary>
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_Component", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Component_32(IntPtr col, int inComponent, double inVal);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_Component", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_Component_64(IntPtr col, int inComponent, double inVal);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_get_ColorSpace", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_ColorSpace_32(IntPtr col);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_get_ColorSpace", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern int get_ColorSpace_64(IntPtr col);
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_put_ColorSpace", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_ColorSpace_32(IntPtr col, int val);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_put_ColorSpace", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void put_ColorSpace_64(IntPtr col, int val);
        /// <summary>
        /// Two pointers in and nothing returned; the argument order matches the managed CopyColor
        /// above.
        /// </summary>
        [DllImport("ABCpdf10-32.dll", EntryPoint="NColor_CopyColor", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void CopyColor_32(IntPtr col, IntPtr other);
        [DllImport("ABCpdf10-64.dll", EntryPoint="NColor_CopyColor", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)] public static extern void CopyColor_64(IntPtr col, IntPtr other);
	}
}
}
