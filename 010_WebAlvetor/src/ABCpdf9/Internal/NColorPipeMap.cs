/*
 * Owns a native color pipe map. New creates the map natively and registers the pointer with
 * ManagedInvoke.AddRef. Delete frees it natively and then calls ManagedInvoke.DecRef. GetColorPipe
 * asks the map for a pipe from a source to a destination color space for a given page. Each call
 * picks the 32-bit or 64-bit export from Product.Uses32Bit. As a struct, every copy holds the same
 * pointer, and equality and hashing use only that pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf9.Internal {
    [SecuritySafeCritical]
    [StructLayout(LayoutKind.Auto)]
    internal struct NColorPipeMap : INOwnedPtr, INPtr {
        /// <summary>
        /// SuppressUnmanagedCodeSecurity skips the runtime's unmanaged-code permission stack walk
        /// on these calls. SetLastError makes the runtime save the native last error after each
        /// one.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        private static class N {
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NColorPipeMap_New", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static IntPtr New_32(IntPtr invoke);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NColorPipeMap_New", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static IntPtr New_64(IntPtr invoke);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NColorPipeMap_Delete", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void Delete_32(IntPtr invoke, IntPtr pipeMap);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NColorPipeMap_Delete", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void Delete_64(IntPtr invoke, IntPtr pipeMap);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NColorPipeMap_GetColorPipe", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static IntPtr GetColorPipe_32(IntPtr page, IntPtr pipeMap, int flags, int renderingIntent, IntPtr srcColorSpace, IntPtr destColorSpace);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NColorPipeMap_GetColorPipe", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static IntPtr GetColorPipe_64(IntPtr page, IntPtr pipeMap, int flags, int renderingIntent, IntPtr srcColorSpace, IntPtr destColorSpace);
        }

        private IntPtr _p;

        /// <summary>
        /// Private, so New is the only way to get a registered instance. A default-constructed
        /// struct has a zero pointer, reports IsNull true and was never passed to AddRef.
        /// </summary>
        private NColorPipeMap(IntPtr p) {
            _p = p;
            ManagedInvoke.AddRef(_p);
        }

        public bool IsNull { get { return _p == IntPtr.Zero; } }
        public string AddressString { get { return Utilities.GetAddressString(_p); } }

        public override bool Equals(Object obj) { return (obj is NColorPipeMap && this == (NColorPipeMap)obj); }
        public override int GetHashCode() { return _p.GetHashCode(); }
        public static bool operator ==(NColorPipeMap v0, NColorPipeMap v1) { return (IntPtr)v0._p == (IntPtr)v1._p; }
        public static bool operator !=(NColorPipeMap v0, NColorPipeMap v1) { return (IntPtr)v0._p != (IntPtr)v1._p; }

        public static NColorPipeMap New() { return new NColorPipeMap(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data) : N.New_64(ManagedInvoke.Data)); }
        /// <summary>
        /// The native delete runs before DecRef on the same pointer. _p is not cleared, so this
        /// value and all its copies still report IsNull false afterwards and are not to be passed
        /// to native calls again.
        /// </summary>
        public void Delete() { if (Product.Uses32Bit) N.Delete_32(ManagedInvoke.Data, _p); else N.Delete_64(ManagedInvoke.Data, _p); ManagedInvoke.DecRef(_p); }
        /// <summary>
        /// Unlike New and Delete, the first native argument here is the page pointer rather than
        /// ManagedInvoke.Data. flags and renderingIntent pass through unchanged. The returned
        /// pointer is wrapped in an NColorPipe with no AddRef.
        /// </summary>
        public NColorPipe GetColorPipe(NIndirectObject page, int flags, int renderingIntent, NAtom srcColorSpace, NAtom destColorSpace) {
            return new NColorPipe(Product.Uses32Bit ? N.GetColorPipe_32(page.P, _p, flags, renderingIntent, srcColorSpace.P, destColorSpace.P) : N.GetColorPipe_64(page.P, _p, flags, renderingIntent, srcColorSpace.P, destColorSpace.P));
        }
    }
}
