/*
 * Wraps a raw pointer to a native atom object and routes each native operation on it to one of two
 * DLL builds, choosing the 32-bit or 64-bit entry point on every call from Product.Uses32Bit.
 * Atoms come from the static New* factories, which pass ManagedInvoke.Data to the native side.
 * Each wrapper is registered through ManagedInvoke.AddRef when constructed and released through
 * DecRef in Delete. Values are read and written through typed get/set pairs, keyed by an int type
 * plus either an int index or a string name, and child atoms come back in new wrappers. Identity
 * uses the wrapper pointer, while NativeSame, ValueEquals and Compare ask the native code.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf9.Internal
{
	/// <summary>
	/// Auto layout lets the runtime arrange the single pointer field, so the struct itself is never
	/// marshaled by value; only its _p crosses to native code. Because it is a struct, every copy
	/// carries the same _p, so Delete on any copy affects the native atom that all copies refer to.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	[SecuritySafeCritical]
	internal struct NAtom : INOwnedPtr, INPtr
	{
		/// <summary>
		/// Native atom handle; IntPtr.Zero marks a null atom, which IsNull reports and NativeSame
		/// treats specially.
		/// </summary>
		private IntPtr _p;

		/// <summary>
		/// The security attribute skips the runtime's per-call unmanaged-code permission stack walk
		/// for every import in this class. Each entry point is declared twice, once per DLL
		/// bitness. P/Invoke binds a DLL only when one of its functions is first called, so the
		/// build that the Uses32Bit branches never select is not loaded.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		private static class N
		{
			/// <summary>
			/// Cdecl means the caller cleans the stack. ExactSpelling stops the runtime from
			/// looking for A/W-suffixed names, and CharSet.Unicode marshals string arguments as
			/// UTF-16. SetLastError lets callers read the native error code through
			/// Marshal.GetLastWin32Error after a call.
			/// </summary>
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_FreeData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void FreeData_32(IntPtr invoke, IntPtr data);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_FreeData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void FreeData_64(IntPtr invoke, IntPtr data);
			/// <summary>
			/// Factories take ManagedInvoke.Data as their first argument and return the new native
			/// atom pointer, which the public wrappers put straight into the NAtom constructor.
			/// </summary>
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_NewFromType", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr NewFromType_32(IntPtr invoke, int type);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_NewFromType", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr NewFromType_64(IntPtr invoke, int type);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_NewFromString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr NewFromString_32(IntPtr invoke, string val);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_NewFromString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr NewFromString_64(IntPtr invoke, string val);
			/// <summary>
			/// The byte array is marshaled as a pointer to its data, and the length is passed
			/// separately rather than taken from the array.
			/// </summary>
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_NewArrayFromStream", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr NewArrayFromStream_32(IntPtr invoke, byte[] val, int length);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_NewArrayFromStream", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr NewArrayFromStream_64(IntPtr invoke, byte[] val, int length);
			/// <summary>
			/// Instance imports take the atom pointer first and no ManagedInvoke.Data, unlike the
			/// factories and FreeData.
			/// </summary>
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void Delete_32(IntPtr atom);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_Delete", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void Delete_64(IntPtr atom);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_get_UnwrappedAtom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr get_UnwrappedAtom_32(IntPtr atom);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_get_UnwrappedAtom", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr get_UnwrappedAtom_64(IntPtr atom);
			/// <summary>
			/// One native compare serves two wrappers: ValueEquals passes flags 1 and reads the
			/// result as a boolean, while Compare passes flags 0 and returns the result unchanged.
			/// </summary>
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_Compare", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern int Compare_32(IntPtr atom, IntPtr other, int flags);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_Compare", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern int Compare_64(IntPtr atom, IntPtr other, int flags);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_InsertRange", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void InsertRange_32(IntPtr source, int sourceIndex, int count, IntPtr dest, int destIndex);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_InsertRange", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void InsertRange_64(IntPtr source, int sourceIndex, int count, IntPtr dest, int destIndex);
			/// <summary>
			/// Property accessors share the shape (atom, type, index), where type picks which
			/// property and index picks the slot; the Named imports below replace the int index
			/// with a string key.
			/// </summary>
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_get_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern int get_PropInt32_32(IntPtr atom, int type, int index);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_get_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern int get_PropInt32_64(IntPtr atom, int type, int index);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_set_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_PropInt32_32(IntPtr atom, int type, int index, int val);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_set_PropInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_PropInt32_64(IntPtr atom, int type, int index, int val);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_get_PropInt64", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern long get_PropInt64_32(IntPtr atom, int type, int index);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_get_PropInt64", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern long get_PropInt64_64(IntPtr atom, int type, int index);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_set_PropInt64", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_PropInt64_32(IntPtr atom, int type, int index, long val);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_set_PropInt64", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_PropInt64_64(IntPtr atom, int type, int index, long val);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_get_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern double get_PropDouble_32(IntPtr atom, int type, int index);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_get_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern double get_PropDouble_64(IntPtr atom, int type, int index);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_set_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_PropDouble_32(IntPtr atom, int type, int index, double val);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_set_PropDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_PropDouble_64(IntPtr atom, int type, int index, double val);
			/// <summary>
			/// The BStr return attribute makes the marshaler copy the returned BSTR into a managed
			/// string and then free the BSTR, so callers receive an ordinary string.
			/// </summary>
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_get_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_PropString_32(IntPtr atom, int type, int index);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_get_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_PropString_64(IntPtr atom, int type, int index);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_set_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_PropString_32(IntPtr atom, int type, int index, string val);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_set_PropString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_PropString_64(IntPtr atom, int type, int index, string val);
			/// <summary>
			/// Data comes back as a raw unmanaged pointer and a length through out parameters, not
			/// as a managed array.
			/// </summary>
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_get_PropData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void get_PropData_32(IntPtr atom, int type, int index, out IntPtr outData, out int outLen);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_get_PropData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void get_PropData_64(IntPtr atom, int type, int index, out IntPtr outData, out int outLen);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_set_PropData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_PropData_32(IntPtr atom, int type, int index, byte[] data, int len);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_set_PropData", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_PropData_64(IntPtr atom, int type, int index, byte[] data, int len);
			/// <summary>
			/// A single IntPtr accessor pair serves both raw pointers and child atoms; get_PropAtom
			/// and set_PropAtom use it with _p values.
			/// </summary>
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_get_PropIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr get_PropIntPtr_32(IntPtr atom, int type, int index);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_get_PropIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr get_PropIntPtr_64(IntPtr atom, int type, int index);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_set_PropIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_PropIntPtr_32(IntPtr atom, int type, int index, IntPtr val);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_set_PropIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_PropIntPtr_64(IntPtr atom, int type, int index, IntPtr val);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_get_NamedIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr get_NamedIntPtr_32(IntPtr atom, int type, string index);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_get_NamedIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern IntPtr get_NamedIntPtr_64(IntPtr atom, int type, string index);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_set_NamedIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_NamedIntPtr_32(IntPtr atom, int type, string index, IntPtr val);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_set_NamedIntPtr", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_NamedIntPtr_64(IntPtr atom, int type, string index, IntPtr val);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_get_NamedInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern int get_NamedInt32_32(IntPtr atom, int type, string index);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_get_NamedInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern int get_NamedInt32_64(IntPtr atom, int type, string index);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_set_NamedInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_NamedInt32_32(IntPtr atom, int type, string index, int val);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_set_NamedInt32", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_NamedInt32_64(IntPtr atom, int type, string index, int val);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_get_NamedDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern double get_NamedDouble_32(IntPtr atom, int type, string index);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_get_NamedDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern double get_NamedDouble_64(IntPtr atom, int type, string index);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_set_NamedDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_NamedDouble_32(IntPtr atom, int type, string index, double inVal);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_set_NamedDouble", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_NamedDouble_64(IntPtr atom, int type, string index, double inVal);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_get_NamedString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_NamedString_32(IntPtr atom, int type, string index);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_get_NamedString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_NamedString_64(IntPtr atom, int type, string index);
			[DllImport("ABCpdf9-32.dll", EntryPoint = "NAtom_set_NamedString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_NamedString_32(IntPtr atom, int type, string index, string val);
			[DllImport("ABCpdf9-64.dll", EntryPoint = "NAtom_set_NamedString", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
			public static extern void set_NamedString_64(IntPtr atom, int type, string index, string val);
		}

		/// <summary>
		/// Hands an unmanaged data pointer back to the native side together with
		/// ManagedInvoke.Data. It is static because the pointer does not belong to any particular
		/// atom wrapper.
		/// </summary>
		public static void FreeData(IntPtr data)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.FreeData_32(ManagedInvoke.Data, data);
			}
			else
			{
				NAtom.N.FreeData_64(ManagedInvoke.Data, data);
			}
		}

		/// <summary>
		/// Every wrapper built here, including those returned by the factories and by the get_*Atom
		/// accessors, goes through AddRef. That happens even when p is IntPtr.Zero.
		/// </summary>
		internal NAtom(IntPtr p)
		{
			this._p = p;
			// Paired with the DecRef in Delete, which is the only place in this struct that undoes
			// it.
			ManagedInvoke.AddRef(this._p);
		}

		public bool IsNull => this._p == IntPtr.Zero;

		/// <summary>
		/// A text form of the pointer from Utilities, handy for logging which native atom a wrapper
		/// holds.
		/// </summary>
		public string AddressString => Utilities.GetAddressString(this._p);

		/// <summary>
		/// Raw handle for other internal wrappers; the equality members and the Prop/Named setters
		/// in this struct read _p directly instead.
		/// </summary>
		internal IntPtr P => this._p;

		/// <summary>
		/// Only a boxed NAtom can be equal; other types, including a bare IntPtr with the same
		/// value, return false.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is NAtom && this == (NAtom)obj;
		}

		/// <summary>
		/// Hashes the pointer, so the hash stays consistent with ==, which also compares only _p.
		/// </summary>
		public override int GetHashCode()
		{
			return this._p.GetHashCode();
		}

		/// <summary>
		/// Compares wrapper pointers only. Two wrappers holding different pointers that unwrap to
		/// the same native atom are unequal here but equal under NativeSame.
		/// </summary>
		public static bool operator ==(NAtom v0, NAtom v1)
		{
			return v0._p == v1._p;
		}

		public static bool operator !=(NAtom v0, NAtom v1)
		{
			return v0._p != v1._p;
		}

		/// <summary>
		/// Null-aware identity on the unwrapped native atom. Both null gives true, and exactly one
		/// null gives false. Otherwise, if two wrappers have different _p but UnwrappedAtom returns
		/// the same pointer for both, the result is true where == gives false.
		/// </summary>
		public static bool NativeSame(NAtom v0, NAtom v1)
		{
			if (!v0.IsNull)
			{
				// The null check on v1 must come first, because UnwrappedAtom makes a native call
				// on v1._p.
				return !v1.IsNull && v0.UnwrappedAtom == v1.UnwrappedAtom;
			}
			return v1.IsNull;
		}

		/// <summary>
		/// The enum is passed as its underlying int value.
		/// </summary>
		public static NAtom NewFromType(AtomType type)
		{
			return new NAtom(Product.Uses32Bit ? NAtom.N.NewFromType_32(ManagedInvoke.Data, (int)type) : NAtom.N.NewFromType_64(ManagedInvoke.Data, (int)type));
		}

		/// <summary>
		/// The string is marshaled as UTF-16, following the CharSet.Unicode setting on the import.
		/// </summary>
		public static NAtom NewFromString(string val)
		{
			return new NAtom(Product.Uses32Bit ? NAtom.N.NewFromString_32(ManagedInvoke.Data, val) : NAtom.N.NewFromString_64(ManagedInvoke.Data, val));
		}

		/// <summary>
		/// length travels separately from the array. For example, a 4096-byte buffer holding 100
		/// bytes of content is passed with length 100.
		/// </summary>
		public static NAtom NewArrayFromStream(byte[] val, int length)
		{
			return new NAtom(Product.Uses32Bit ? NAtom.N.NewArrayFromStream_32(ManagedInvoke.Data, val, length) : NAtom.N.NewArrayFromStream_64(ManagedInvoke.Data, val, length));
		}

		/// <summary>
		/// The native Delete runs before DecRef, so the pointer is still registered while the
		/// native side releases it. The struct's _p is not cleared, so this wrapper and any copies
		/// still hold the old value, and IsNull stays false.
		/// </summary>
		public void Delete()
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.Delete_32(this._p);
			}
			else
			{
				NAtom.N.Delete_64(this._p);
			}
			ManagedInvoke.DecRef(this._p);
		}

		/// <summary>
		/// Asks the native side for the atom underneath this one; NativeSame compares these results
		/// instead of the wrapper pointers.
		/// </summary>
		public IntPtr UnwrappedAtom => Product.Uses32Bit ? NAtom.N.get_UnwrappedAtom_32(this._p) : NAtom.N.get_UnwrappedAtom_64(this._p);

		/// <summary>
		/// Passes flags 1 to the shared native compare and treats any nonzero result as equal, so
		/// the meaning of the result depends on that flag.
		/// </summary>
		public bool ValueEquals(NAtom other)
		{
			return (Product.Uses32Bit ? NAtom.N.Compare_32(this._p, other._p, 1) : NAtom.N.Compare_64(this._p, other._p, 1)) != 0;
		}

		/// <summary>
		/// Returns the native result for flags 0 unchanged. Callers read its sign or value
		/// directly, since no mapping happens here.
		/// </summary>
		public int Compare(NAtom other)
		{
			return Product.Uses32Bit ? NAtom.N.Compare_32(this._p, other._p, 0) : NAtom.N.Compare_64(this._p, other._p, 0);
		}

		/// <summary>
		/// Static so that source and dest are symmetrical arguments: it copies count entries
		/// starting at sourceIndex of source into dest at destIndex. Index and count checks, if
		/// any, are left to the native code.
		/// </summary>
		public static void InsertRange(NAtom source, int sourceIndex, int count, NAtom dest, int destIndex)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.InsertRange_32(source._p, sourceIndex, count, dest._p, destIndex);
			}
			else
			{
				NAtom.N.InsertRange_64(source._p, sourceIndex, count, dest._p, destIndex);
			}
		}

		/// <summary>
		/// Each Prop accessor below follows the same pattern: branch on Uses32Bit, then forward
		/// this._p with the caller's type and index unchanged. Type, for example, calls this with
		/// AtomMethod.Type and index 0.
		/// </summary>
		public int get_PropInt32(int type, int index)
		{
			return Product.Uses32Bit ? NAtom.N.get_PropInt32_32(this._p, type, index) : NAtom.N.get_PropInt32_64(this._p, type, index);
		}

		public void set_PropInt32(int type, int index, int val)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.set_PropInt32_32(this._p, type, index, val);
			}
			else
			{
				NAtom.N.set_PropInt32_64(this._p, type, index, val);
			}
		}

		public long get_PropInt64(int type, int index)
		{
			return Product.Uses32Bit ? NAtom.N.get_PropInt64_32(this._p, type, index) : NAtom.N.get_PropInt64_64(this._p, type, index);
		}

		public void set_PropInt64(int type, int index, long val)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.set_PropInt64_32(this._p, type, index, val);
			}
			else
			{
				NAtom.N.set_PropInt64_64(this._p, type, index, val);
			}
		}

		public double get_PropDouble(int type, int index)
		{
			return Product.Uses32Bit ? NAtom.N.get_PropDouble_32(this._p, type, index) : NAtom.N.get_PropDouble_64(this._p, type, index);
		}

		public void set_PropDouble(int type, int index, double val)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.set_PropDouble_32(this._p, type, index, val);
			}
			else
			{
				NAtom.N.set_PropDouble_64(this._p, type, index, val);
			}
		}

		/// <summary>
		/// The returned string is already managed, because the BStr marshaling on the import has
		/// copied and freed the native buffer.
		/// </summary>
		public string get_PropString(int type, int index)
		{
			return Product.Uses32Bit ? NAtom.N.get_PropString_32(this._p, type, index) : NAtom.N.get_PropString_64(this._p, type, index);
		}

		public void set_PropString(int type, int index, string val)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.set_PropString_32(this._p, type, index, val);
			}
			else
			{
				NAtom.N.set_PropString_64(this._p, type, index, val);
			}
		}

		/// <summary>
		/// Both out values come straight from the native call. The bytes stay in unmanaged memory
		/// at outData, and the caller must read outLen bytes from there.
		/// </summary>
		public void get_PropData(int type, int index, out IntPtr outData, out int outLen)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.get_PropData_32(this._p, type, index, out outData, out outLen);
			}
			else
			{
				NAtom.N.get_PropData_64(this._p, type, index, out outData, out outLen);
			}
		}

		/// <summary>
		/// len is forwarded as given rather than taken from data.Length, so it can describe a
		/// prefix of a larger buffer.
		/// </summary>
		public void set_PropData(int type, int index, byte[] data, int len)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.set_PropData_32(this._p, type, index, data, len);
			}
			else
			{
				NAtom.N.set_PropData_64(this._p, type, index, data, len);
			}
		}

		/// <summary>
		/// Wraps the child pointer in a fresh NAtom, so each call runs AddRef again, even when the
		/// same child comes back twice. A missing child yields a wrapper whose IsNull reports it.
		/// </summary>
		public NAtom get_PropAtom(int type, int index)
		{
			return new NAtom(Product.Uses32Bit ? NAtom.N.get_PropIntPtr_32(this._p, type, index) : NAtom.N.get_PropIntPtr_64(this._p, type, index));
		}

		/// <summary>
		/// Only the child's pointer is stored, and no AddRef or DecRef happens here, so the val
		/// wrapper keeps its own registration.
		/// </summary>
		public void set_PropAtom(int type, int index, NAtom val)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.set_PropIntPtr_32(this._p, type, index, val._p);
			}
			else
			{
				NAtom.N.set_PropIntPtr_64(this._p, type, index, val._p);
			}
		}

		/// <summary>
		/// Same as get_PropAtom but keyed by a string name that is marshaled as UTF-16. The result
		/// also goes through the constructor and its AddRef.
		/// </summary>
		public NAtom get_NamedAtom(int type, string index)
		{
			return new NAtom(Product.Uses32Bit ? NAtom.N.get_NamedIntPtr_32(this._p, type, index) : NAtom.N.get_NamedIntPtr_64(this._p, type, index));
		}

		public void set_NamedAtom(int type, string index, NAtom val)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.set_NamedIntPtr_32(this._p, type, index, val._p);
			}
			else
			{
				NAtom.N.set_NamedIntPtr_64(this._p, type, index, val._p);
			}
		}

		/// <summary>
		/// The Named accessors mirror the Prop ones, with a string key in place of the int index
		/// and the same bitness branch on every call.
		/// </summary>
		public int get_NamedInt32(int type, string index)
		{
			return Product.Uses32Bit ? NAtom.N.get_NamedInt32_32(this._p, type, index) : NAtom.N.get_NamedInt32_64(this._p, type, index);
		}

		public void set_NamedInt32(int type, string index, int val)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.set_NamedInt32_32(this._p, type, index, val);
			}
			else
			{
				NAtom.N.set_NamedInt32_64(this._p, type, index, val);
			}
		}

		public double get_NamedDouble(int type, string index)
		{
			return Product.Uses32Bit ? NAtom.N.get_NamedDouble_32(this._p, type, index) : NAtom.N.get_NamedDouble_64(this._p, type, index);
		}

		public void set_NamedDouble(int type, string index, double val)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.set_NamedDouble_32(this._p, type, index, val);
			}
			else
			{
				NAtom.N.set_NamedDouble_64(this._p, type, index, val);
			}
		}

		/// <summary>
		/// Returns a managed string produced by the BStr marshaling on the native import.
		/// </summary>
		public string get_NamedString(int inType, string inIndex)
		{
			return Product.Uses32Bit ? NAtom.N.get_NamedString_32(this._p, inType, inIndex) : NAtom.N.get_NamedString_64(this._p, inType, inIndex);
		}

		public void set_NamedString(int inType, string inIndex, string inVal)
		{
			if (Product.Uses32Bit)
			{
				NAtom.N.set_NamedString_32(this._p, inType, inIndex, inVal);
			}
			else
			{
				NAtom.N.set_NamedString_64(this._p, inType, inIndex, inVal);
			}
		}

		/// <summary>
		/// Reads the atom's kind as the Int32 property selected by AtomMethod.Type at index 0, then
		/// casts it to AtomType. The cast does no range check, so any int the native side returns
		/// becomes an AtomType value.
		/// </summary>
		public AtomType Type => (AtomType)this.get_PropInt32(AtomMethod.Type, 0);
	}
}
