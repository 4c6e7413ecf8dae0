/*
 * Wraps a native stream-converter handle in a value type and creates, runs and deletes it through
 * P/Invoke. Every call picks the 32-bit or 64-bit native library from Product.Uses32Bit. New wraps
 * the pointer returned by native code, Convert passes buffers to that pointer, and Delete frees
 * it. The struct holds only the pointer, so copies refer to the same native object and compare
 * equal. Delete leaves the pointer unchanged, so copies still report non-null afterwards.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;


namespace WebAlvetor.ABCpdf8.Internal
{
    /// <summary>Interface for NStreamConvert</summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct NStreamConvert
    {
        #region Public consts

        /// <summary>Type</summary>
        public const int Zlib = 0x7A6C6962; // 'zlib'

        /// <summary>Flags</summary>
        public const int FlagCompress = 0x00;
        /// <summary>
        /// 0x01 and 0x02 occupy separate bits, so FlagDecompress | FlagAdvanced gives 3 without
        /// overlap; FlagCompress is zero and adds no bit.
        /// </summary>
        public const int FlagDecompress = 0x01;
        public const int FlagAdvanced = 0x02;

        #endregion

        #region Handle

        /// <summary>
        /// IntPtr.Zero means no converter; default(NStreamConvert) starts this way.
        /// </summary>
        private IntPtr _p;

        /// <summary>
        /// Private, so a live handle comes only from New.
        /// </summary>
        private NStreamConvert(IntPtr p)
        {
            _p = p;
        }

        public bool IsNull
        {
            get { return _p == IntPtr.Zero; }
        }

        public override bool Equals(object obj)
        {
            // Non-NStreamConvert objects give false; otherwise the result defers to ==, so only
            // pointers are compared.
            return obj is NStreamConvert && this == (NStreamConvert)obj;
        }

        public override int GetHashCode()
        {
            // Hashes the pointer, consistent with ==.
            return _p.GetHashCode();
        }

        public static bool operator ==(NStreamConvert v0, NStreamConvert v1)
        {
            return v0._p == v1._p;
        }

        public static bool operator !=(NStreamConvert v0, NStreamConvert v1)
        {
            return v0._p != v1._p;
        }

        #endregion

        #region Public static methods

        public static NStreamConvert New(int type, int index, int flags, string parameters)
        {
            // CharSet.Unicode marshals parameters as UTF-16.
            return new NStreamConvert(Product.Uses32Bit ? N.New_32(ManagedInvoke.Data, type, index, flags, parameters) : N.New_64(ManagedInvoke.Data, type, index, flags, parameters));
        }

        public void Delete()
        {
            // _p is not cleared, so IsNull stays false after deletion.
            if (Product.Uses32Bit)
                N.Delete_32(_p);
            else
                N.Delete_64(_p);
        }

        public Int32 Convert(Int32 flags, Byte[] data, Int32 index, Int32 len, Byte[] outData, Int32 outIndex, Int32 outSize, out Int32 outLen)
        {
            // The return value and outLen come straight from the native call.
            if (Product.Uses32Bit)
                return N.Convert_32(_p, flags, data, index, len, outData, outIndex, outSize, out outLen);
            else
                return N.Convert_64(_p, flags, data, index, len, outData, outIndex, outSize, out outLen);
        }

        #endregion

        #region Native

        /// <summary>
        /// Skips the runtime security stack walk on each native call.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        private static class N
        {
            /// <summary>
            /// Each entry point is imported from both DLLs under the same name, and the DLL loads
            /// only on first call, so a process touches only the one matching its bitness.
            /// </summary>
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NDoc_NewStreamConvert", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr New_32(IntPtr invoke, Int32 type, Int32 index, Int32 flags, String parameters);

            [DllImport("ABCpdf8-64.dll", EntryPoint = "NDoc_NewStreamConvert", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr New_64(IntPtr invoke, Int32 type, Int32 index, Int32 flags, String parameters);

            [DllImport("ABCpdf8-32.dll", EntryPoint = "NDoc_DeleteStreamConvert", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Delete_32(IntPtr convert);

            [DllImport("ABCpdf8-64.dll", EntryPoint = "NDoc_DeleteStreamConvert", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void Delete_64(IntPtr convert);

            [DllImport("ABCpdf8-32.dll", EntryPoint = "NDoc_ConvertStream", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern Int32 Convert_32(IntPtr convert, Int32 flags, Byte[] data, Int32 index, Int32 len, Byte[] outData, Int32 outIndex, Int32 outSize, out Int32 outLen);

            [DllImport("ABCpdf8-64.dll", EntryPoint = "NDoc_ConvertStream", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern Int32 Convert_64(IntPtr convert, Int32 flags, Byte[] data, Int32 index, Int32 len, Byte[] outData, Int32 outIndex, Int32 outSize, out Int32 outLen);
        }

        #endregion
    }
}
