/*
 * Wraps a native image object and exposes its loading, masking, frame, size and resolution
 * operations to managed code. New creates an image and registers its pointer with
 * ManagedInvoke.AddRef. The image is then filled from a file path, a byte array or a raw memory
 * block, and can be given a mask. Delete frees it natively and then calls ManagedInvoke.DecRef.
 * Every member forwards to the 32-bit or 64-bit export chosen at call time by Product.Uses32Bit.
 * The load and mask setters return native error text through an out string instead of a return
 * value.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace WebAlvetor.ABCpdf9.Internal {
    [SecuritySafeCritical]
    [StructLayout(LayoutKind.Auto)]
    internal struct NImage : INOwnedPtr, INPtr {
        /// <summary>
        /// Each entry point is declared twice, once per DLL, under the same EntryPoint name.
        /// SuppressUnmanagedCodeSecurity skips the unmanaged-code permission stack walk.
        /// SetLastError makes the runtime save the native last error after each call.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        private static class N {
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_New", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static IntPtr New_32(IntPtr invoke);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_New", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static IntPtr New_64(IntPtr invoke);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_Delete", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void Delete_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_Delete", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void Delete_64(IntPtr img);

            /// <summary>
            /// CharSet.Unicode sends path as a UTF-16 string. For the BStr out parameter, native
            /// code allocates the BSTR, and the marshaller converts it to a managed string and
            /// frees it, so managed code never frees it. A null BSTR arrives as null.
            /// </summary>
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_SetFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void SetFile_32(IntPtr img, string path, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_SetFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void SetFile_64(IntPtr img, string path, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            /// <summary>
            /// The byte array reaches native code as a pointer with no length of its own, so len is
            /// the only bound the native side gets.
            /// </summary>
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_SetData", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void SetData_32(IntPtr img, byte[] data, int len, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_SetData", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void SetData_64(IntPtr img, byte[] data, int len, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            /// <summary>
            /// data is passed by reference, so the native call can change the caller's pointer. pos
            /// and len are 64-bit on both platforms. adopt, like the other bool parameters and bool
            /// returns here, marshals as a 4-byte Win32 BOOL by default.
            /// </summary>
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_SetDataAdopt", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void SetDataAdopt_32(IntPtr img, ref IntPtr data, long pos, long len, bool adopt, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_SetDataAdopt", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void SetDataAdopt_64(IntPtr img, ref IntPtr data, long pos, long len, bool adopt, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            /// <summary>
            /// msk is passed as a raw pointer; the mask's own wrapper does no reference counting
            /// for this call.
            /// </summary>
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_SetMask", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void SetMask_32(IntPtr img, IntPtr msk, bool invert, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_SetMask", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void SetMask_64(IntPtr img, IntPtr msk, bool invert, [MarshalAs(UnmanagedType.BStr)] out string outErr);

            /// <summary>
            /// The marshaller converts the returned BSTR and frees it; a null BSTR becomes a null
            /// string.
            /// </summary>
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_get_Type", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public extern static string get_Type_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_get_Type", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public extern static string get_Type_64(IntPtr img);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_SetModule", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void SetModule_32(IntPtr img, int val);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_SetModule", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void SetModule_64(IntPtr img, int val);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_SetEPSDefaults", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void SetEPSDefaults_32(IntPtr img, int errorHandling);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_SetEPSDefaults", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void SetEPSDefaults_64(IntPtr img, int errorHandling);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_get_FrameCount", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static int get_FrameCount_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_get_FrameCount", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static int get_FrameCount_64(IntPtr img);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_get_FrameRate", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static double get_FrameRate_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_get_FrameRate", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static double get_FrameRate_64(IntPtr img);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_get_Frame", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static int get_Frame_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_get_Frame", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static int get_Frame_64(IntPtr img);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_put_Frame", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void put_Frame_32(IntPtr img, int val);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_put_Frame", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void put_Frame_64(IntPtr img, int val);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_get_Width", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static int get_Width_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_get_Width", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static int get_Width_64(IntPtr img);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_get_Height", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static int get_Height_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_get_Height", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static int get_Height_64(IntPtr img);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_get_HasRealRes", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static bool get_HasRealRes_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_get_HasRealRes", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static bool get_HasRealRes_64(IntPtr img);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_get_HRes", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static double get_HRes_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_get_HRes", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static double get_HRes_64(IntPtr img);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_get_VRes", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static double get_VRes_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_get_VRes", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static double get_VRes_64(IntPtr img);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_get_Selection", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static IntPtr get_Selection_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_get_Selection", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static IntPtr get_Selection_64(IntPtr img);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_get_BoundingBox", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static IntPtr get_BoundingBox_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_get_BoundingBox", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static IntPtr get_BoundingBox_64(IntPtr img);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_get_Indirect", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static bool get_Indirect_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_get_Indirect", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static bool get_Indirect_64(IntPtr img);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NImage_Clear", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void Clear_32(IntPtr img);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NImage_Clear", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, SetLastError = true, CharSet = CharSet.Unicode)]
            public extern static void Clear_64(IntPtr img);
        }

        /// <summary>
        /// The only state is the native image pointer. Copies of the struct share it, so anything
        /// done through one copy is seen through all of them.
        /// </summary>
        private IntPtr _p;

        /// <summary>
        /// Used only by New; it pairs with the DecRef in Delete.
        /// </summary>
        private NImage(IntPtr p) {
            _p = p;
            ManagedInvoke.AddRef(_p);
        }

        /// <summary>
        /// Wraps an existing pointer as it is, without calling AddRef, so this path registers
        /// nothing with ManagedInvoke.
        /// </summary>
        internal NImage(bool ownPtr, IntPtr p) {
            _p = p;
        }

        /// <summary>
        /// True for a default struct or a wrapper over a zero pointer. The native-calling members
        /// below do not check it before calling.
        /// </summary>
        public bool IsNull { get { return _p == IntPtr.Zero; } }
        internal IntPtr P { get { return _p; } }

        /// <summary>
        /// Two wrappers are equal exactly when they hold the same native pointer. A boxed value of
        /// any other type is never equal, and hashing uses the pointer alone.
        /// </summary>
        public override bool Equals(Object obj) { return (obj is NImage && this == (NImage)obj); }
        public override int GetHashCode() { return _p.GetHashCode(); }
        public static bool operator ==(NImage v0, NImage v1) { return (IntPtr)v0._p == (IntPtr)v1._p; }
        public static bool operator !=(NImage v0, NImage v1) { return (IntPtr)v0._p != (IntPtr)v1._p; }

        /// <summary>
        /// ManagedInvoke.Data is passed only here at creation; the other NImage exports take just
        /// the image pointer.
        /// </summary>
        public static NImage New() { return new NImage(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data) : N.New_64(ManagedInvoke.Data)); }

        /// <summary>
        /// The native delete comes first, then DecRef on the same value. _p keeps its old value, so
        /// IsNull stays false on this copy and on every other copy after the native image is freed.
        /// </summary>
        public void Delete() { if (Product.Uses32Bit) N.Delete_32(_p); else N.Delete_64(_p); ManagedInvoke.DecRef(_p); }

        public void SetFile(string path, out string outErr) {
            // DemandSpecial takes path by ref, and the value it leaves is the one native code
            // receives. It runs first, so if it throws, the native load never starts.
            XPath.DemandSpecial(FileIOPermissionAccess.Read, ref path);
            if (Product.Uses32Bit) N.SetFile_32(_p, path, out outErr);
            else N.SetFile_64(_p, path, out outErr);
        }

        /// <summary>
        /// No managed check ties len to data.Length; the caller keeps the two consistent.
        /// </summary>
        public void SetData(Byte[] data, int len, out string outErr) {
            if (Product.Uses32Bit) N.SetData_32(_p, data, len, out outErr);
            else N.SetData_64(_p, data, len, out outErr);
        }

        /// <summary>
        /// Forwards all arguments unchanged. Any pointer the native side writes back to data lands
        /// in the caller's variable.
        /// </summary>
        public void SetDataAdopt(ref IntPtr data, long pos, long len, bool adopt, out string outErr) {
            if (Product.Uses32Bit) N.SetDataAdopt_32(_p, ref data, pos, len, adopt, out outErr);
            else N.SetDataAdopt_64(_p, ref data, pos, len, adopt, out outErr);
        }

        /// <summary>
        /// A default msk sends a zero pointer as the mask; invert is forwarded as it is.
        /// </summary>
        public void SetMask(NImage msk, bool invert, out string outErr) {
            if (Product.Uses32Bit) N.SetMask_32(_p, msk._p, invert, out outErr);
            else N.SetMask_64(_p, msk._p, invert, out outErr);
        }

        /// <summary>
        /// Each read calls native code and builds a new string; nothing is cached.
        /// </summary>
        public string Type { get { return Product.Uses32Bit ? N.get_Type_32(_p) : N.get_Type_64(_p); } }

        /// <summary>
        /// val is forwarded without any managed range check.
        /// </summary>
        public void SetModule(int val) {
            if (Product.Uses32Bit) N.SetModule_32(_p, val);
            else N.SetModule_64(_p, val);
        }

        /// <summary>
        /// errorHandling is forwarded without any managed range check.
        /// </summary>
        public void SetEPSDefaults(int errorHandling) {
            if (Product.Uses32Bit) N.SetEPSDefaults_32(_p, errorHandling);
            else N.SetEPSDefaults_64(_p, errorHandling);
        }

        /// <summary>
        /// FrameCount and FrameRate are read from native code on every access and never stored.
        /// </summary>
        public int FrameCount { get { return Product.Uses32Bit ? N.get_FrameCount_32(_p) : N.get_FrameCount_64(_p); } }
        public double FrameRate { get { return Product.Uses32Bit ? N.get_FrameRate_32(_p) : N.get_FrameRate_64(_p); } }
        /// <summary>
        /// The setter sends value with no bounds check against FrameCount, and the getter returns
        /// whatever native code reports.
        /// </summary>
        public int Frame {
            get { return Product.Uses32Bit ? N.get_Frame_32(_p) : N.get_Frame_64(_p); }
            set { if (Product.Uses32Bit) N.put_Frame_32(_p, value); else N.put_Frame_64(_p, value); }
        }
        /// <summary>
        /// Width and Height are separate native reads, taken fresh each time.
        /// </summary>
        public int Width { get { return Product.Uses32Bit ? N.get_Width_32(_p) : N.get_Width_64(_p); } }
        public int Height { get { return Product.Uses32Bit ? N.get_Height_32(_p) : N.get_Height_64(_p); } }

        /// <summary>
        /// HasRealRes, HRes and VRes are three independent native reads. HRes and VRes return a
        /// double whatever HasRealRes reports.
        /// </summary>
        public bool HasRealRes { get { return Product.Uses32Bit ? N.get_HasRealRes_32(_p) : N.get_HasRealRes_64(_p); } }
        public double HRes { get { return Product.Uses32Bit ? N.get_HRes_32(_p) : N.get_HRes_64(_p); } }
        public double VRes { get { return Product.Uses32Bit ? N.get_VRes_32(_p) : N.get_VRes_64(_p); } }

        /// <summary>
        /// Each call builds a new NRect around the pointer native code returns, using the
        /// two-argument NRect form with false. get_BoundingBox below follows the same pattern.
        /// </summary>
        public NRect get_Selection() { return new NRect(false, Product.Uses32Bit ? N.get_Selection_32(_p) : N.get_Selection_64(_p)); }
        public NRect get_BoundingBox() { return new NRect(false, Product.Uses32Bit ? N.get_BoundingBox_32(_p) : N.get_BoundingBox_64(_p)); }
        /// <summary>
        /// The native BOOL result is converted to a managed bool by the default marshalling.
        /// </summary>
        public bool Indirect { get { return Product.Uses32Bit ? N.get_Indirect_32(_p) : N.get_Indirect_64(_p); } }
        /// <summary>
        /// Only the native export is called. Unlike Delete, Clear does not call
        /// ManagedInvoke.DecRef, and the pointer is left in place.
        /// </summary>
        public void Clear() { if (Product.Uses32Bit) N.Clear_32(_p); else N.Clear_64(_p); }
    }
}
