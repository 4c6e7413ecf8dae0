/*
 * Wraps a pointer to an effect object held by a native library, and forwards every call to one of
 * two native DLLs, picked on each call by Product.Uses32Bit. NewFromString creates the native
 * object and the private constructor registers the pointer with ManagedInvoke.AddRef. Delete frees
 * the native object and then calls ManagedInvoke.DecRef, so these two calls form a pair. The
 * struct holds only the pointer, so copies share one native object and compare equal.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using WebAlvetor.ABCpdf10.Interop;
using uint32 = System.UInt32;
using int32 = System.Int32;
namespace WebAlvetor.ABCpdf10.Internal
{    
    [StructLayout(LayoutKind.Auto)]
    [SecuritySafeCritical]
    internal struct NEffect : INOwnedPtr, INPtr
    {        
        // data
        IntPtr _p;

        // construction        
        NEffect(IntPtr p)
        {
            _p = p;
            // Registers the new pointer with ManagedInvoke, and Delete's DecRef balances it. Only
            // effects built through this constructor get this registration.
            ManagedInvoke.AddRef(_p);
        }

        #region internal
        /// <summary>
        /// Wraps an existing pointer without calling AddRef; the bool argument is not read and only
        /// makes this overload different from the private one.
        /// </summary>
        internal NEffect(bool ownPtr /* ignored */, IntPtr p)
        {
            _p = p;
        }
        #endregion

        // queries
        public bool IsNull { get { return _p == IntPtr.Zero; } }        
        /// <summary>
        /// Formats the raw pointer through Utilities, so two wrappers of one native object show the
        /// same text.
        /// </summary>
        public string AddressString { get { return Utilities.GetAddressString(_p); } }
        
        #region internal
        internal IntPtr P { get { return _p; } }
        #endregion
        
        #region object overrides
        /// <summary>
        /// A boxed value of any other type, or null, gives false; an NEffect is compared by pointer
        /// through the == operator.
        /// </summary>
        public override bool Equals(object obj) { return obj is NEffect && this == (NEffect)obj; }
        /// <summary>
        /// Hashes the pointer, matching equality, so equal wrappers land in the same hash bucket.
        /// </summary>
        public override int GetHashCode() { return _p.GetHashCode(); }
        #endregion
        
        // comparisons
        public static bool operator ==(NEffect v0, NEffect v1) { return v0._p == v1._p; }
        public static bool operator !=(NEffect v0, NEffect v1) { return v0._p != v1._p; }
        
        //
        // factory methods
        //
        
        public static NEffect NewFromString(string val)
        {
            // ManagedInvoke.Data goes to the native side as its first argument, and the returned
            // pointer passes through the AddRef constructor.
            return new NEffect(
                Product.Uses32Bit 
                    ? N.NewFromString_32(ManagedInvoke.Data, val)
                    : N.NewFromString_64(ManagedInvoke.Data, val));
        }
        
        //
        // methods
        //
        
        public void Delete() { if (Product.Uses32Bit) { N.Delete_32(_p); } else { N.Delete_64(_p); }; ManagedInvoke.DecRef(_p); }        
        /// <summary>
        /// The native string comes back as a BSTR, and the marshaler turns it into a managed
        /// string.
        /// </summary>
        public string Description { get { return Product.Uses32Bit ? N.get_Description_32(_p) : N.get_Description_64(_p); } }        
        public string Parameters { get { return Product.Uses32Bit ? N.get_Parameters_32(_p) : N.get_Parameters_64(_p); } }        
        /// <summary>
        /// Passes the name and value to the native object and returns the string the native call
        /// gives back.
        /// </summary>
        public string ApplyParameter(string name, string value) { return Product.Uses32Bit ? N.ApplyParameter_32(_p, name, value) : N.ApplyParameter_64(_p, name, value); }        
        /// <summary>
        /// Passes the raw pointer of the indirect object, taken from its P, together with this
        /// effect's pointer.
        /// </summary>
        public string Apply(NIndirectObject io) { return Product.Uses32Bit ? N.Apply_32(_p, io.P) : N.Apply_64(_p, io.P); }        
        /// <summary>
        /// Static because it needs no effect instance; the native call takes no arguments.
        /// </summary>
        public static string GetNames() { return Product.Uses32Bit ? N.GetNames_32() : N.GetNames_64(); }        
        
        /// <summary>
        /// Turns off the runtime's stack walk for unmanaged code permission on these P/Invoke
        /// calls.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        static class N
        {
            /// <summary>
            /// Both DLLs export the same entry point names, so each call differs only in the DLL it
            /// binds to.
            /// </summary>
            const string dll32 = "ABCpdf10-32.dll";
            const string dll64 = "ABCpdf10-64.dll";
            /// <summary>
            /// Must match how the native exports are compiled, or the stack is unbalanced after
            /// each call.
            /// </summary>
            const CallingConvention cc = CallingConvention.Cdecl;
            const CharSet chs = CharSet.Unicode;

            /// <summary>
            /// Marshals the string as a null-terminated UTF-16 pointer, and SetLastError keeps the
            /// native error code for Marshal.GetLastWin32Error.
            /// </summary>
            [DllImport(dll32, EntryPoint = "NEffect_NewFromString", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            public static extern IntPtr NewFromString_32(IntPtr invoke, [MarshalAs(UnmanagedType.LPWStr)] string val);
            [DllImport(dll64, EntryPoint = "NEffect_NewFromString", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            public static extern IntPtr NewFromString_64(IntPtr invoke, [MarshalAs(UnmanagedType.LPWStr)] string val);
            [DllImport(dll32, EntryPoint = "NEffect_Delete", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            public static extern void Delete_32(IntPtr eff);
            [DllImport(dll64, EntryPoint = "NEffect_Delete", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            public static extern void Delete_64(IntPtr eff);
            /// <summary>
            /// With BStr on the return, the marshaler copies the string and then frees the native
            /// BSTR with SysFreeString.
            /// </summary>
            [DllImport(dll32, EntryPoint = "NEffect_get_Description", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_Description_32(IntPtr eff);
            [DllImport(dll64, EntryPoint = "NEffect_get_Description", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_Description_64(IntPtr eff);
            [DllImport(dll32, EntryPoint = "NEffect_get_Parameters", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_Parameters_32(IntPtr eff);
            [DllImport(dll64, EntryPoint = "NEffect_get_Parameters", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_Parameters_64(IntPtr eff);
            [DllImport(dll32, EntryPoint = "NEffect_ApplyParameter", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string ApplyParameter_32(IntPtr eff, [MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string val);
            [DllImport(dll64, EntryPoint = "NEffect_ApplyParameter", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string ApplyParameter_64(IntPtr eff, [MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string val);
            /// <summary>
            /// The second argument is the native pointer of an indirect object, not a managed
            /// reference.
            /// </summary>
            [DllImport(dll32, EntryPoint = "NEffect_Apply", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string Apply_32(IntPtr eff, IntPtr io);
            [DllImport(dll64, EntryPoint = "NEffect_Apply", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string Apply_64(IntPtr eff, IntPtr io);
            [DllImport(dll32, EntryPoint = "NEffect_GetNames", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string GetNames_32();
            [DllImport(dll64, EntryPoint = "NEffect_GetNames", CallingConvention = cc, CharSet = chs, SetLastError = true, ExactSpelling = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string GetNames_64();
        }
        
    }
}
