/*
 * Exposes native font queries as managed static methods: font count, family and name lookup, text
 * width, per-font option values and encoding maps. Each public method checks Product.Uses32Bit and
 * forwards to the matching entry point in the 32-bit or 64-bit native library through the nested N
 * class. It passes ManagedInvoke.Data as the first argument, so that handle must be valid before
 * any call. Both declarations in each pair name the same exported symbol, and only the process
 * bitness decides which library is called.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf11.Internal
{
    /// <summary>
    /// SecuritySafeCritical lets security-transparent callers use these wrappers even though they
    /// reach critical native calls.
    /// </summary>
    [SecuritySafeCritical]
    static class NFont
    {
        /// <summary>
        /// DllImport binds on the first call, so only the library on the branch actually taken is
        /// loaded, and the other file is never touched.
        /// </summary>
        public static Int32 GetCount()
        {
            if (Product.Uses32Bit) return N.GetCount_32(ManagedInvoke.Data);
            return N.GetCount_64(ManagedInvoke.Data);
        }

        /// <summary>
        /// The native side returns a BSTR, which the marshaler copies into a managed String and
        /// then frees, so callers get an ordinary string.
        /// </summary>
        public static String FindFamily(String text)
        {
            if (Product.Uses32Bit) return N.FindFamily_32(ManagedInvoke.Data, text);
            return N.FindFamily_64(ManagedInvoke.Data, text);
        }

        public static String FindName(String text)
        {
            if (Product.Uses32Bit) return N.FindName_32(ManagedInvoke.Data, text);
            return N.FindName_64(ManagedInvoke.Data, text);
        }

        /// <summary>
        /// fontIndex is passed through without any range check here, so validity is decided
        /// entirely by the native library.
        /// </summary>
        public static Int32 TextWidth(Int32 fontIndex, String text)
        {
            if (Product.Uses32Bit) return N.TextWidth_32(ManagedInvoke.Data, fontIndex, text);
            return N.TextWidth_64(ManagedInvoke.Data, fontIndex, text);
        }

        /// <summary>
        /// option is an opaque selector passed unchanged to the native library, and the String and
        /// Int32 variants go to separate exports.
        /// </summary>
        public static String GetOptionString(Int32 fontIndex, Int32 option)
        {
            if (Product.Uses32Bit) return N.GetOptionString_32(ManagedInvoke.Data, fontIndex, option);
            return N.GetOptionString_64(ManagedInvoke.Data, fontIndex, option);
        }

        public static Int32 GetOptionInt(Int32 fontIndex, Int32 option)
        {
            if (Product.Uses32Bit) return N.GetOptionInt_32(ManagedInvoke.Data, fontIndex, option);
            return N.GetOptionInt_64(ManagedInvoke.Data, fontIndex, option);
        }

        /// <summary>
        /// map is passed by reference, so the native call can overwrite the caller's IntPtr. The
        /// Int32 result and the pointer both come back as the native code produced them, and vert
        /// is marshaled as a 4-byte Win32 BOOL by default.
        /// </summary>
        public static Int32 GetToUnicodeEncoding(String lang, Boolean vert, ref IntPtr map)
        {
            if (Product.Uses32Bit) return N.GetToUnicodeEncoding_32(ManagedInvoke.Data, lang, vert, ref map);
            return N.GetToUnicodeEncoding_64(ManagedInvoke.Data, lang, vert, ref map);
        }

        public static Int32 GetToCIDEncoding(String lang, Boolean vert, ref IntPtr map)
        {
            if (Product.Uses32Bit) return N.GetToCIDEncoding_32(ManagedInvoke.Data, lang, vert, ref map);
            return N.GetToCIDEncoding_64(ManagedInvoke.Data, lang, vert, ref map);
        }

        /// <summary>
        /// SuppressUnmanagedCodeSecurity drops the per-call permission demand for unmanaged code,
        /// so the security stack walk is skipped on every call into these externs.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        static class N
        {
            /// <summary>
            /// Cdecl matches the native exports, and ExactSpelling stops the runtime from probing
            /// for A- or W-suffixed names. SetLastError keeps the native error code available to
            /// Marshal.GetLastWin32Error after the call.
            /// </summary>
            [DllImport("ABCpdf11-32.dll", EntryPoint = "NFont_GetCount", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            public static extern Int32 GetCount_32(IntPtr invoke);
            [DllImport("ABCpdf11-64.dll", EntryPoint = "NFont_GetCount", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            public static extern Int32 GetCount_64(IntPtr invoke);

            /// <summary>
            /// CharSet.Unicode sends the text argument to the native side as a null-terminated
            /// UTF-16 string.
            /// </summary>
            [DllImport("ABCpdf11-32.dll", EntryPoint = "NFont_FindFamily", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern String FindFamily_32(IntPtr invoke, String text);
            [DllImport("ABCpdf11-64.dll", EntryPoint = "NFont_FindFamily", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern String FindFamily_64(IntPtr invoke, String text);

            [DllImport("ABCpdf11-32.dll", EntryPoint = "NFont_FindName", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern String FindName_32(IntPtr invoke, String text);
            [DllImport("ABCpdf11-64.dll", EntryPoint = "NFont_FindName", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern String FindName_64(IntPtr invoke, String text);

            [DllImport("ABCpdf11-32.dll", EntryPoint = "NFont_TextWidth", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            public static extern Int32 TextWidth_32(IntPtr invoke, Int32 fontIndex, String text);
            [DllImport("ABCpdf11-64.dll", EntryPoint = "NFont_TextWidth", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            public static extern Int32 TextWidth_64(IntPtr invoke, Int32 fontIndex, String text);

            [DllImport("ABCpdf11-32.dll", EntryPoint = "NFont_GetOptionString", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern String GetOptionString_32(IntPtr invoke, Int32 fontIndex, Int32 option);
            [DllImport("ABCpdf11-64.dll", EntryPoint = "NFont_GetOptionString", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern String GetOptionString_64(IntPtr invoke, Int32 fontIndex, Int32 option);

            [DllImport("ABCpdf11-32.dll", EntryPoint = "NFont_GetOptionInt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            public static extern Int32 GetOptionInt_32(IntPtr invoke, Int32 fontIndex, Int32 option);
            [DllImport("ABCpdf11-64.dll", EntryPoint = "NFont_GetOptionInt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            public static extern Int32 GetOptionInt_64(IntPtr invoke, Int32 fontIndex, Int32 option);

            /// <summary>
            /// This declaration uses the same export name as the 64-bit one below, and the two
            /// differ only in the library file they load.
            /// </summary>
            [DllImport("ABCpdf11-32.dll", EntryPoint = "NFont_GetToUnicodeEncoding", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            public static extern Int32 GetToUnicodeEncoding_32(IntPtr invoke, String lang, Boolean vert, ref IntPtr map);
            [DllImport("ABCpdf11-64.dll", EntryPoint = "NFont_GetToUnicodeEncoding", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            public static extern Int32 GetToUnicodeEncoding_64(IntPtr invoke, String lang, Boolean vert, ref IntPtr map);

            [DllImport("ABCpdf11-32.dll", EntryPoint = "NFont_GetToCIDEncoding", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            public static extern Int32 GetToCIDEncoding_32(IntPtr invoke, String lang, Boolean vert, ref IntPtr map);
            [DllImport("ABCpdf11-64.dll", EntryPoint = "NFont_GetToCIDEncoding", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            public static extern Int32 GetToCIDEncoding_64(IntPtr invoke, String lang, Boolean vert, ref IntPtr map);
        }
    }
}
