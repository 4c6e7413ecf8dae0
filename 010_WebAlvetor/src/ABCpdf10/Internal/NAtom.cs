/*
 * Wraps a native atom object, held as a raw pointer, in a small value type and forwards every
 * operation to exported functions of a 32-bit or 64-bit native DLL. Each call tests
 * Product.Uses32Bit and takes the matching _32 or _64 entry point from the nested class N, whose
 * paired declarations differ only in the DLL they bind to. New atoms come from the static
 * factories, which pass ManagedInvoke.Data to the native side and wrap the returned pointer. The
 * constructor registers each wrapped pointer with ManagedInvoke.AddRef, and Delete calls the
 * native delete before ManagedInvoke.DecRef. Typed getters and setters read and write values by an
 * integer type plus either an integer index or a string name.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf10.Internal {
	/// <summary>
	/// Auto layout lets the runtime arrange the single field as it likes; the struct itself never
	/// crosses to native code, only its _p value does. Copies of an NAtom hold the same pointer,
	/// and default(NAtom) has a zero pointer and reports IsNull.
	/// </summary>
	[StructLayout(LayoutKind.Auto), SecuritySafeCritical]
	struct NAtom : INOwnedPtr, INPtr {
		/// <summary>
		/// Takes a data pointer and hands it to the native FreeData export together with
		/// ManagedInvoke.Data; it needs no atom, so it is static.
		/// </summary>
		public static void FreeData(IntPtr data) {
			if (Product.Uses32Bit) N.FreeData_32(ManagedInvoke.Data, data);
			else N.FreeData_64(ManagedInvoke.Data, data);
		}

		/// <summary>
		/// Skips the runtime's unmanaged-code security stack walk on each call through these
		/// imports. Every export is declared twice with one signature, once per DLL; P/Invoke
		/// resolves a DLL at first call, so only the DLL for the branch actually taken gets loaded.
		/// Cdecl must match the exports' convention, and CharSet.Unicode marshals every string
		/// parameter as UTF-16.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		static class N {
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_FreeData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void FreeData_32(IntPtr invoke, IntPtr data);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_FreeData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void FreeData_64(IntPtr invoke, IntPtr data);

			/// <summary>
			/// Creation exports take ManagedInvoke.Data as their first argument and return a new
			/// atom pointer; the instance exports below take the atom pointer first instead.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_NewFromType", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static IntPtr NewFromType_32(IntPtr invoke, int type);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_NewFromType", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static IntPtr NewFromType_64(IntPtr invoke, int type);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_NewFromString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static IntPtr NewFromString_32(IntPtr invoke, string val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_NewFromString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static IntPtr NewFromString_64(IntPtr invoke, string val);
			/// <summary>
			/// The array is passed as a pointer to its first element, and length tells the native
			/// side how many bytes to read, so callers keep length within val.Length.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_NewArrayFromStream", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static IntPtr NewArrayFromStream_32(IntPtr invoke, byte[] val, int length);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_NewArrayFromStream", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static IntPtr NewArrayFromStream_64(IntPtr invoke, byte[] val, int length);

			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void Delete_32(IntPtr atom);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void Delete_64(IntPtr atom);

			/// <summary>
			/// Returns a second pointer for the atom; NativeSame compares these values rather than
			/// _p.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_get_UnwrappedAtom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static IntPtr get_UnwrappedAtom_32(IntPtr atom);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_get_UnwrappedAtom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static IntPtr get_UnwrappedAtom_64(IntPtr atom);

			/// <summary>
			/// flags selects the kind of comparison: ValueEquals passes 1 and reads any nonzero
			/// result as equal, while Compare passes 0 and returns the result unchanged.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_Compare", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static int Compare_32(IntPtr atom, IntPtr other, int flags);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_Compare", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static int Compare_64(IntPtr atom, IntPtr other, int flags);

			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_InsertRange", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void InsertRange_32(IntPtr atom, int index, IntPtr source, int sourceIndex, int count);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_InsertRange", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void InsertRange_64(IntPtr atom, int index, IntPtr source, int sourceIndex, int count);

			/// <summary>
			/// The Prop exports address a value by an integer type and an integer index; the Named
			/// exports further down use a string name in place of the index.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_get_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static int get_PropInt32_32(IntPtr atom, int type, int index);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_get_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static int get_PropInt32_64(IntPtr atom, int type, int index);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_set_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_PropInt32_32(IntPtr atom, int type, int index, int val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_set_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_PropInt32_64(IntPtr atom, int type, int index, int val);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_get_PropInt64", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static long get_PropInt64_32(IntPtr atom, int type, int index);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_get_PropInt64", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static long get_PropInt64_64(IntPtr atom, int type, int index);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_set_PropInt64", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_PropInt64_32(IntPtr atom, int type, int index, long val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_set_PropInt64", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_PropInt64_64(IntPtr atom, int type, int index, long val);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_get_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static double get_PropDouble_32(IntPtr atom, int type, int index);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_get_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static double get_PropDouble_64(IntPtr atom, int type, int index);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_set_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_PropDouble_32(IntPtr atom, int type, int index, double val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_set_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_PropDouble_64(IntPtr atom, int type, int index, double val);
			/// <summary>
			/// MarshalAs BStr makes the marshaller turn the returned BSTR into a managed string and
			/// free the BSTR afterwards, so callers get an ordinary string with nothing to release.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_get_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.BStr)] public extern static string get_PropString_32(IntPtr atom, int type, int index);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_get_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.BStr)] public extern static string get_PropString_64(IntPtr atom, int type, int index);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_set_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_PropString_32(IntPtr atom, int type, int index, string val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_set_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_PropString_64(IntPtr atom, int type, int index, string val);
			/// <summary>
			/// Returns a raw pointer and a byte count through out parameters rather than a managed
			/// array; nothing in this struct copies or releases that memory.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_get_PropData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void get_PropData_32(IntPtr atom, int type, int index, out IntPtr outData, out int outLen);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_get_PropData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void get_PropData_64(IntPtr atom, int type, int index, out IntPtr outData, out int outLen);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_set_PropData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_PropData_32(IntPtr atom, int type, int index, byte[] data, int len);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_set_PropData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_PropData_64(IntPtr atom, int type, int index, byte[] data, int len);
			/// <summary>
			/// PropIntPtr and NamedIntPtr carry atom pointers; get_PropAtom, get_NamedAtom and
			/// their setters convert between these and NAtom.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_get_PropIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static IntPtr get_PropIntPtr_32(IntPtr atom, int type, int index);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_get_PropIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static IntPtr get_PropIntPtr_64(IntPtr atom, int type, int index);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_set_PropIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_PropIntPtr_32(IntPtr atom, int type, int index, IntPtr val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_set_PropIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_PropIntPtr_64(IntPtr atom, int type, int index, IntPtr val);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_get_NamedIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static IntPtr get_NamedIntPtr_32(IntPtr atom, int type, string index);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_get_NamedIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static IntPtr get_NamedIntPtr_64(IntPtr atom, int type, string index);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_set_NamedIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_NamedIntPtr_32(IntPtr atom, int type, string index, IntPtr val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_set_NamedIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_NamedIntPtr_64(IntPtr atom, int type, string index, IntPtr val);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_get_NamedInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static int get_NamedInt32_32(IntPtr atom, int type, string index);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_get_NamedInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static int get_NamedInt32_64(IntPtr atom, int type, string index);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_set_NamedInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_NamedInt32_32(IntPtr atom, int type, string index, int val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_set_NamedInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_NamedInt32_64(IntPtr atom, int type, string index, int val);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_get_NamedDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static double get_NamedDouble_32(IntPtr atom, int type, string index);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_get_NamedDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static double get_NamedDouble_64(IntPtr atom, int type, string index);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_set_NamedDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_NamedDouble_32(IntPtr atom, int type, string index, double inVal);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_set_NamedDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_NamedDouble_64(IntPtr atom, int type, string index, double inVal);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_get_NamedString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.BStr)] public extern static string get_NamedString_32(IntPtr atom, int type, string index);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_get_NamedString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)][return: MarshalAs(UnmanagedType.BStr)] public extern static string get_NamedString_64(IntPtr atom, int type, string index);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NAtom_set_NamedString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_NamedString_32(IntPtr atom, int type, string index, string val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NAtom_set_NamedString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)] public extern static void set_NamedString_64(IntPtr atom, int type, string index, string val);
		}

		/// <summary>
		/// True for default(NAtom) and for any wrapper of a zero pointer; NativeSame checks it
		/// before making any native call.
		/// </summary>
		public bool IsNull { get { return _p == IntPtr.Zero; } }
		/// <summary>
		/// Formats _p through Utilities.GetAddressString; no native call is made.
		/// </summary>
		public string AddressString { get { return Utilities.GetAddressString(_p); } }

		/// <summary>
		/// The native atom pointer that every member forwards. Struct copies share it, so Delete
		/// through one copy is passed the same pointer the other copies still hold.
		/// </summary>
		IntPtr _p;
		internal IntPtr P { get { return _p; } }

		/// <summary>
		/// Every NAtom built here, including those from the factories, get_PropAtom and
		/// get_NamedAtom, registers its pointer with ManagedInvoke.AddRef. Copying the struct later
		/// does not, so AddRef counts constructions, not copies.
		/// </summary>
		internal NAtom(IntPtr p) {
			_p = p;
			ManagedInvoke.AddRef(_p);
		}
		/// <summary>
		/// Equality is by raw pointer: Equals, ==, != and GetHashCode look only at _p, so two
		/// wrappers made by separate constructions from the same pointer are equal and hash alike.
		/// A boxed value of any other type gives false.
		/// </summary>
		public override bool Equals(object obj) {
			return obj is NAtom && this == (NAtom)obj;
		}
		public override int GetHashCode() {
			return _p.GetHashCode();
		}
		public static bool operator ==(NAtom v0, NAtom v1) {
			return v0._p == v1._p;
		}
		public static bool operator !=(NAtom v0, NAtom v1) {
			return v0._p != v1._p;
		}
		/// <summary>
		/// Compares the native objects behind two wrappers rather than the wrapper pointers:
		/// different _p values count as the same when their UnwrappedAtom values match. Nulls are
		/// handled first without native calls: two nulls are the same, and one null with one
		/// non-null are not. This way UnwrappedAtom is only read from non-null atoms.
		/// </summary>
		public static bool NativeSame(NAtom v0, NAtom v1) {
			if (v0.IsNull) return v1.IsNull;
			else if (v1.IsNull) return false;
			return v0.UnwrappedAtom == v1.UnwrappedAtom;
		}

		/// <summary>
		/// The enum is cast to int for the native call, so the native side receives the enum's
		/// underlying value.
		/// </summary>
		public static NAtom NewFromType(AtomType type) {
			return new NAtom(Product.Uses32Bit ? N.NewFromType_32(ManagedInvoke.Data, (int)type) : N.NewFromType_64(ManagedInvoke.Data, (int)type));
		}
		/// <summary>
		/// The string is marshaled as UTF-16 for the call, and the returned pointer is wrapped and
		/// registered with AddRef.
		/// </summary>
		public static NAtom NewFromString(string val) {
			return new NAtom(Product.Uses32Bit ? N.NewFromString_32(ManagedInvoke.Data, val) : N.NewFromString_64(ManagedInvoke.Data, val));
		}
		/// <summary>
		/// Only the first length bytes of val are meant for the native side; for example, a
		/// 4096-byte buffer holding 100 bytes of data is passed with length 100.
		/// </summary>
		public static NAtom NewArrayFromStream(byte[] val, int length) {
			return new NAtom(Product.Uses32Bit ? N.NewArrayFromStream_32(ManagedInvoke.Data, val, length) : N.NewArrayFromStream_64(ManagedInvoke.Data, val, length));
		}

		/// <summary>
		/// Calls the native delete first and then ManagedInvoke.DecRef on the same pointer. _p
		/// itself is not cleared, so this value and its copies still report IsNull false
		/// afterwards.
		/// </summary>
		public void Delete() {
			if (Product.Uses32Bit) N.Delete_32(_p);
			else N.Delete_64(_p);
			ManagedInvoke.DecRef(_p);
		}
		/// <summary>
		/// Reads the pointer that NativeSame uses as identity. It is returned raw, not wrapped, so
		/// it passes through no AddRef.
		/// </summary>
		public IntPtr UnwrappedAtom {
			get { return Product.Uses32Bit ? N.get_UnwrappedAtom_32(_p) : N.get_UnwrappedAtom_64(_p); }
		}
		/// <summary>
		/// Compares with flag 1, and any nonzero result counts as equal: a native return of 1 or -1
		/// both give true, while 0 gives false.
		/// </summary>
		public bool ValueEquals(NAtom other) {
			return (Product.Uses32Bit ? N.Compare_32(_p, other._p, 1) : N.Compare_64(_p, other._p, 1)) != 0;
		}
		/// <summary>
		/// With flag 0 the native result is returned as is; nothing on this side normalizes its
		/// sign or range.
		/// </summary>
		public int Compare(NAtom other) {
			return Product.Uses32Bit ? N.Compare_32(_p, other._p, 0) : N.Compare_64(_p, other._p, 0);
		}
		/// <summary>
		/// All four integers and the source's pointer are forwarded unchanged; no range checking
		/// happens on this side.
		/// </summary>
		public void InsertRange(int index, NAtom source, int sourceIndex, int count) {
			if (Product.Uses32Bit) N.InsertRange_32(_p, index, source._p, sourceIndex, count);
			else N.InsertRange_64(_p, index, source._p, sourceIndex, count);
		}

		/// <summary>
		/// The Prop accessors forward type and index unchanged, and callers choose which type goes
		/// with which value kind; Type, for instance, passes AtomMethod.Type with index 0.
		/// </summary>
		public int get_PropInt32(int type, int index) {
			return Product.Uses32Bit ? N.get_PropInt32_32(_p, type, index) : N.get_PropInt32_64(_p, type, index);
		}
		public void set_PropInt32(int type, int index, int val) {
			if (Product.Uses32Bit) N.set_PropInt32_32(_p, type, index, val);
			else N.set_PropInt32_64(_p, type, index, val);
		}
		public Int64 get_PropInt64(int type, int index) {
			return Product.Uses32Bit ? N.get_PropInt64_32(_p, type, index) : N.get_PropInt64_64(_p, type, index);
		}
		public void set_PropInt64(int type, int index, Int64 val) {
			if (Product.Uses32Bit) N.set_PropInt64_32(_p, type, index, val);
			else N.set_PropInt64_64(_p, type, index, val);
		}
		public double get_PropDouble(int type, int index) {
			return Product.Uses32Bit ? N.get_PropDouble_32(_p, type, index) : N.get_PropDouble_64(_p, type, index);
		}
		public void set_PropDouble(int type, int index, double val) {
			if (Product.Uses32Bit) N.set_PropDouble_32(_p, type, index, val);
			else N.set_PropDouble_64(_p, type, index, val);
		}
		public string get_PropString(int type, int index) {
			return Product.Uses32Bit ? N.get_PropString_32(_p, type, index) : N.get_PropString_64(_p, type, index);
		}
		public void set_PropString(int type, int index, string val) {
			if (Product.Uses32Bit) N.set_PropString_32(_p, type, index, val);
			else N.set_PropString_64(_p, type, index, val);
		}
		/// <summary>
		/// outData and outLen come straight from the native export, and the caller decides how to
		/// read outLen bytes from outData.
		/// </summary>
		public void get_PropData(int type, int index, out IntPtr outData, out int outLen) {
			if (Product.Uses32Bit) N.get_PropData_32(_p, type, index, out outData, out outLen);
			else N.get_PropData_64(_p, type, index, out outData, out outLen);
		}
		/// <summary>
		/// data is passed as a pointer to its first byte with len alongside; as with
		/// NewArrayFromStream, callers keep len within data.Length.
		/// </summary>
		public void set_PropData(int type, int index, Byte[] data, int len) {
			if (Product.Uses32Bit) N.set_PropData_32(_p, type, index, data, len);
			else N.set_PropData_64(_p, type, index, data, len);
		}
		/// <summary>
		/// Wraps the native pointer in a new NAtom, so the result is registered with AddRef even
		/// when the caller only reads it. A zero pointer gives a wrapper whose IsNull is true.
		/// </summary>
		public NAtom get_PropAtom(int type, int index) {
			return new NAtom(Product.Uses32Bit ? N.get_PropIntPtr_32(_p, type, index) : N.get_PropIntPtr_64(_p, type, index));
		}
		/// <summary>
		/// Only val._p is passed; storing it does not change the wrapper's AddRef registration.
		/// </summary>
		public void set_PropAtom(int type, int index, NAtom val) {
			if (Product.Uses32Bit) N.set_PropIntPtr_32(_p, type, index, val._p);
			else N.set_PropIntPtr_64(_p, type, index, val._p);
		}

		/// <summary>
		/// Named counterpart of get_PropAtom: the string name replaces the integer index, and the
		/// result is likewise wrapped and registered with AddRef.
		/// </summary>
		public NAtom get_NamedAtom(int type, string index) {
			return new NAtom(Product.Uses32Bit ? N.get_NamedIntPtr_32(_p, type, index) : N.get_NamedIntPtr_64(_p, type, index));
		}
		/// <summary>
		/// Passes only val._p, as set_PropAtom does, with the name marshaled as UTF-16.
		/// </summary>
		public void set_NamedAtom(int type, string index, NAtom val) {
			if (Product.Uses32Bit) N.set_NamedIntPtr_32(_p, type, index, val._p);
			else N.set_NamedIntPtr_64(_p, type, index, val._p);
		}
		/// <summary>
		/// The Named accessors marshal the name as UTF-16 on every call and forward type unchanged.
		/// </summary>
		public int get_NamedInt32(int type, string index) {
			return Product.Uses32Bit ? N.get_NamedInt32_32(_p, type, index) : N.get_NamedInt32_64(_p, type, index);
		}
		public void set_NamedInt32(int type, string index, int val) {
			if (Product.Uses32Bit) N.set_NamedInt32_32(_p, type, index, val);
			else N.set_NamedInt32_64(_p, type, index, val);
		}
		public double get_NamedDouble(int type, string index) {
			return Product.Uses32Bit ? N.get_NamedDouble_32(_p, type, index) : N.get_NamedDouble_64(_p, type, index);
		}
		public void set_NamedDouble(int type, string index, double val) {
			if (Product.Uses32Bit) N.set_NamedDouble_32(_p, type, index, val);
			else N.set_NamedDouble_64(_p, type, index, val);
		}
		/// <summary>
		/// The BSTR result is converted to a managed string and released by the marshaller, as with
		/// get_PropString.
		/// </summary>
		public string get_NamedString(int inType, string inIndex) {
			return Product.Uses32Bit ? N.get_NamedString_32(_p, inType, inIndex) : N.get_NamedString_64(_p, inType, inIndex);
		}
		public void set_NamedString(int inType, string inIndex, string inVal) {
			if (Product.Uses32Bit) N.set_NamedString_32(_p, inType, inIndex, inVal);
			else N.set_NamedString_64(_p, inType, inIndex, inVal);
		}

		/// <summary>
		/// Reads the atom's type as an int property with AtomMethod.Type and index 0, then casts it
		/// to AtomType. The cast does not check that the value is a defined member, so an unlisted
		/// native value comes through as an unnamed AtomType.
		/// </summary>
		public AtomType Type { get { return (AtomType)get_PropInt32(AtomMethod.Type, 0); } }
	}
}
