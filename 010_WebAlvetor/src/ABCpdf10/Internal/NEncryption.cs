/*
 * Wraps the address of a native encryption-settings object and exposes its security type, user and
 * owner passwords, crypt methods, metadata-encryption flag and permission flags as properties.
 * Every accessor checks Product.Uses32Bit at call time, picks the matching 32- or 64-bit export,
 * and passes the stored pointer _p as the first argument, so no field value is cached on the
 * managed side. Lifetime runs through two calls: New asks the native side to build the object and
 * registers it with ManagedInvoke.AddRef, and Delete frees the native object and then calls
 * ManagedInvoke.DecRef.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf10.Internal {
    /// <summary>
    /// Auto layout lets the runtime arrange the fields because the struct itself is never
    /// marshaled; only _p crosses into native code. SecuritySafeCritical lets transparent callers
    /// use these members although they reach the P/Invoke bindings in N.
    /// </summary>
    [StructLayout(LayoutKind.Auto), SecuritySafeCritical]
    internal struct NEncryption : INOwnedPtr, INPtr {
        /// <summary>
        /// Address of the native object; it is IntPtr.Zero in default(NEncryption). Copying the
        /// struct copies only this address, so all copies refer to the same native object and see
        /// each other's changes.
        /// </summary>
        private IntPtr _p;
        /// <summary>
        /// Reached only from New; the AddRef taken here is the one that Delete later balances with
        /// DecRef.
        /// </summary>
        private NEncryption(IntPtr p) {
            _p = p;
            ManagedInvoke.AddRef(_p);
        }
        /// <summary>
        /// Wraps p as given without calling ManagedInvoke.AddRef, unlike the constructor that New
        /// uses.
        /// </summary>
        internal NEncryption(bool ownPtr, IntPtr p) {
            _p = p;
        }
        /// <summary>
        /// Makes no native call; it is true for a default struct or when the native constructor
        /// returned zero. Delete does not reset _p, so this stays false after Delete.
        /// </summary>
        public bool IsNull { get { return _p == IntPtr.Zero; } }
        /// <summary>
        /// A null argument, or a boxed value of any other type, gives false; otherwise the value is
        /// unboxed and compared by address through operator==.
        /// </summary>
        public override bool Equals(object obj) { return obj is NEncryption && this == (NEncryption)obj; }
        /// <summary>
        /// Hashes the address, so wrappers that Equals treats as equal always produce the same hash
        /// code.
        /// </summary>
        public override int GetHashCode() { return _p.GetHashCode(); }
        /// <summary>
        /// Compares identity, not settings: two New() calls give two addresses and compare unequal
        /// even if every password and flag matches, while two copies of one wrapper compare equal.
        /// </summary>
        public static bool operator==(NEncryption v0, NEncryption v1) { return v0._p == v1._p; }
        public static bool operator!=(NEncryption v0, NEncryption v1) { return v0._p != v1._p; }
        #region PInvoke
        /// <summary>
        /// SuppressUnmanagedCodeSecurity skips the runtime's per-call stack walk for unmanaged-code
        /// permission. Each entry point is bound twice under the same export name, once per DLL
        /// width; DllImport resolves a library only on first call, so the DLL whose bindings are
        /// never called is never loaded.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        private static class N {
            /// <summary>
            /// ExactSpelling stops the runtime from trying A or W suffixed names, and Cdecl means
            /// the caller clears the arguments from the stack. The invoke argument receives
            /// ManagedInvoke.Data from New.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_New", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern IntPtr New_32(IntPtr invoke);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_New", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern IntPtr New_64(IntPtr invoke);

            /// <summary>
            /// Takes the same address that New returned; after this call that address no longer
            /// refers to a live native object.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void Delete_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_Delete", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void Delete_64(IntPtr enc);

            /// <summary>
            /// Type travels as a plain int in both directions with no managed-side translation.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_get_Type", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern int get_Type_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_get_Type", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern int get_Type_64(IntPtr enc);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_put_Type", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_Type_32(IntPtr enc, int val);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_put_Type", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_Type_64(IntPtr enc, int val);

            /// <summary>
            /// For a BStr return, the marshaler copies the text into a managed string and frees the
            /// BSTR with SysFreeString. A null BSTR becomes a null string.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_get_Password", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_Password_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_get_Password", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_Password_64(IntPtr enc);

            /// <summary>
            /// With CharSet.Unicode the string is passed as a pointer to a null-terminated UTF-16
            /// copy that stays valid only for the duration of the call. A null string is passed as
            /// a null pointer.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_put_Password", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_Password_32(IntPtr enc, string val);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_put_Password", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_Password_64(IntPtr enc, string val);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_get_OwnerPassword", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_OwnerPassword_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_get_OwnerPassword", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_OwnerPassword_64(IntPtr enc);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_put_OwnerPassword", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_OwnerPassword_32(IntPtr enc, string val);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_put_OwnerPassword", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_OwnerPassword_64(IntPtr enc, string val);

            /// <summary>
            /// Returns one entry of the native crypt-method list at the given index as an int.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_GetCryptMethod", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern int GetCryptMethod_32(IntPtr enc, int index);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_GetCryptMethod", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern int GetCryptMethod_64(IntPtr enc, int index);

            /// <summary>
            /// An int[] is blittable, so it is pinned and passed as a pointer to its first element.
            /// That pointer carries no length, which is why methodCount is passed as a separate
            /// argument.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_SetCryptMethods", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void SetCryptMethods_32(IntPtr enc, int[] methodList, int methodCount);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_SetCryptMethods", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void SetCryptMethods_64(IntPtr enc, int[] methodList, int methodCount);

            /// <summary>
            /// A bool with no MarshalAs uses the 4-byte Win32 BOOL form: any nonzero return reads
            /// as true, and a bool argument is sent as 1 or 0.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_get_EncryptMetadata", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_EncryptMetadata_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_get_EncryptMetadata", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_EncryptMetadata_64(IntPtr enc);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_put_EncryptMetadata", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_EncryptMetadata_32(IntPtr enc, bool val);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_put_EncryptMetadata", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_EncryptMetadata_64(IntPtr enc, bool val);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_get_CanPrint", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanPrint_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_get_CanPrint", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanPrint_64(IntPtr enc);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_put_CanPrint", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanPrint_32(IntPtr enc, bool val);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_put_CanPrint", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanPrint_64(IntPtr enc, bool val);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_get_CanChange", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanChange_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_get_CanChange", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanChange_64(IntPtr enc);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_put_CanChange", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanChange_32(IntPtr enc, bool val);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_put_CanChange", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanChange_64(IntPtr enc, bool val);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_get_CanCopy", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanCopy_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_get_CanCopy", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanCopy_64(IntPtr enc);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_put_CanCopy", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanCopy_32(IntPtr enc, bool val);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_put_CanCopy", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanCopy_64(IntPtr enc, bool val);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_get_CanEdit", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanEdit_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_get_CanEdit", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanEdit_64(IntPtr enc);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_put_CanEdit", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanEdit_32(IntPtr enc, bool val);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_put_CanEdit", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanEdit_64(IntPtr enc, bool val);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_get_CanFillForms", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanFillForms_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_get_CanFillForms", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanFillForms_64(IntPtr enc);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_put_CanFillForms", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanFillForms_32(IntPtr enc, bool val);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_put_CanFillForms", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanFillForms_64(IntPtr enc, bool val);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_get_CanExtract", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanExtract_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_get_CanExtract", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanExtract_64(IntPtr enc);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_put_CanExtract", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanExtract_32(IntPtr enc, bool val);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_put_CanExtract", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanExtract_64(IntPtr enc, bool val);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_get_CanAssemble", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanAssemble_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_get_CanAssemble", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanAssemble_64(IntPtr enc);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_put_CanAssemble", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanAssemble_32(IntPtr enc, bool val);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_put_CanAssemble", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanAssemble_64(IntPtr enc, bool val);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_get_CanPrintHi", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanPrintHi_32(IntPtr enc);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_get_CanPrintHi", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern bool get_CanPrintHi_64(IntPtr enc);

            [DllImport("ABCpdf10-32.dll", EntryPoint="NEncryption_put_CanPrintHi", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanPrintHi_32(IntPtr enc, bool val);
            [DllImport("ABCpdf10-64.dll", EntryPoint="NEncryption_put_CanPrintHi", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
            public static extern void put_CanPrintHi_64(IntPtr enc, bool val);
} // NEncryption.N
        #endregion

        /// <summary>
        /// The ternary picks the export for the current process width, the native side builds the
        /// object using ManagedInvoke.Data, and the private constructor then calls AddRef. If the
        /// native call returns zero, the resulting wrapper reports IsNull.
        /// </summary>
        public static NEncryption New() { return new NEncryption(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data) : N.New_64(ManagedInvoke.Data)); }
        /// <summary>
        /// The native delete runs before DecRef, so the native object is released first. _p keeps
        /// its old value afterwards, in this instance and in every copy.
        /// </summary>
        public void Delete() { if (Product.Uses32Bit) N.Delete_32(_p); else N.Delete_64(_p); ManagedInvoke.DecRef(_p); }

        /// <summary>
        /// The getter and setter each make their own native call, and any value is passed through
        /// unchanged, with no range check on this side.
        /// </summary>
        public int Type { get { return Product.Uses32Bit ? N.get_Type_32(_p) : N.get_Type_64(_p); } set { if (Product.Uses32Bit) N.put_Type_32(_p, value); else N.put_Type_64(_p, value); } }
        /// <summary>
        /// Reads return a new managed string on each call, copied from the native BSTR. Writes pass
        /// the value in for the duration of the call, as described at the put_Password binding.
        /// </summary>
        public string Password { get { return Product.Uses32Bit ? N.get_Password_32(_p) : N.get_Password_64(_p); } set { if (Product.Uses32Bit) N.put_Password_32(_p, value); else N.put_Password_64(_p, value); } }
        /// <summary>
        /// Works the same way as Password but goes to the separate owner-password exports, so
        /// setting one has no effect on the other from this side.
        /// </summary>
        public string OwnerPassword { get { return Product.Uses32Bit ? N.get_OwnerPassword_32(_p) : N.get_OwnerPassword_64(_p); } set { if (Product.Uses32Bit) N.put_OwnerPassword_32(_p, value); else N.put_OwnerPassword_64(_p, value); } }

        /// <summary>
        /// index goes to native code unchanged, with no bounds check here, so its valid range is
        /// whatever the native list holds.
        /// </summary>
        public int GetCryptMethod(int index) { return Product.Uses32Bit ? N.GetCryptMethod_32(_p, index) : N.GetCryptMethod_64(_p, index); }
        /// <summary>
        /// The count comes from methodList.Length: for example, a three-element array sends count
        /// 3, and an empty array sends count 0. A null array throws NullReferenceException when
        /// Length is read, before any native call.
        /// </summary>
        public void SetCryptMethods(int[] methodList) { if (Product.Uses32Bit) N.SetCryptMethods_32(_p, methodList, methodList.Length); else N.SetCryptMethods_64(_p, methodList, methodList.Length); }

        /// <summary>
        /// The value goes to and comes from the native side as a 4-byte BOOL, as described at
        /// get_EncryptMetadata_32.
        /// </summary>
        public bool EncryptMetadata { get { return Product.Uses32Bit ? N.get_EncryptMetadata_32(_p) : N.get_EncryptMetadata_64(_p); } set { if (Product.Uses32Bit) N.put_EncryptMetadata_32(_p, value); else N.put_EncryptMetadata_64(_p, value); } }
        /// <summary>
        /// Each permission flag from here on has its own pair of exports. Setting several flags
        /// therefore costs one native round trip per flag, and each flag is read back
        /// independently.
        /// </summary>
        public bool CanPrint { get { return Product.Uses32Bit ? N.get_CanPrint_32(_p) : N.get_CanPrint_64(_p); } set { if (Product.Uses32Bit) N.put_CanPrint_32(_p, value); else N.put_CanPrint_64(_p, value); } }
        public bool CanChange { get { return Product.Uses32Bit ? N.get_CanChange_32(_p) : N.get_CanChange_64(_p); } set { if (Product.Uses32Bit) N.put_CanChange_32(_p, value); else N.put_CanChange_64(_p, value); } }
        public bool CanCopy { get { return Product.Uses32Bit ? N.get_CanCopy_32(_p) : N.get_CanCopy_64(_p); } set { if (Product.Uses32Bit) N.put_CanCopy_32(_p, value); else N.put_CanCopy_64(_p, value); } }
        public bool CanEdit { get { return Product.Uses32Bit ? N.get_CanEdit_32(_p) : N.get_CanEdit_64(_p); } set { if (Product.Uses32Bit) N.put_CanEdit_32(_p, value); else N.put_CanEdit_64(_p, value); } }
        /// <summary>
        /// Works the same way as the other flags: a direct call through _p for each get or set,
        /// with nothing stored in the struct.
        /// </summary>
        public bool CanFillForms { get { return Product.Uses32Bit ? N.get_CanFillForms_32(_p) : N.get_CanFillForms_64(_p); } set { if (Product.Uses32Bit) N.put_CanFillForms_32(_p, value); else N.put_CanFillForms_64(_p, value); } }
        public bool CanExtract { get { return Product.Uses32Bit ? N.get_CanExtract_32(_p) : N.get_CanExtract_64(_p); } set { if (Product.Uses32Bit) N.put_CanExtract_32(_p, value); else N.put_CanExtract_64(_p, value); } }
        public bool CanAssemble { get { return Product.Uses32Bit ? N.get_CanAssemble_32(_p) : N.get_CanAssemble_64(_p); } set { if (Product.Uses32Bit) N.put_CanAssemble_32(_p, value); else N.put_CanAssemble_64(_p, value); } }
        /// <summary>
        /// Like every accessor above, this needs _p to hold the live address that New returned;
        /// calling it on an IsNull wrapper or after Delete passes an address that no longer refers
        /// to a live object.
        /// </summary>
        public bool CanPrintHi { get { return Product.Uses32Bit ? N.get_CanPrintHi_32(_p) : N.get_CanPrintHi_64(_p); } set { if (Product.Uses32Bit) N.put_CanPrintHi_32(_p, value); else N.put_CanPrintHi_64(_p, value); } }
    }
}
