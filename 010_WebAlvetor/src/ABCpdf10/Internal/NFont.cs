/*
 * Forwards font queries to the native rendering library, choosing the 32-bit or 64-bit DLL export
 * on each call from Product.Uses32Bit. Every wrapper passes ManagedInvoke.Data as the first native
 * argument and returns the native result unchanged. The public methods add no checks or caching of
 * their own. Nested class N holds one P/Invoke declaration per export and bitness.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf10.Internal
{
    /// <summary>
    /// SecuritySafeCritical lets security-transparent callers use these wrappers even though they
    /// reach critical native imports.
    /// </summary>
    [SecuritySafeCritical]
    static class NFont
    {
        /// <summary>
        /// Both branches call the same NFont_GetCount export, and only the DLL differs, so the
        /// 32-bit and 64-bit DLLs must expose matching signatures.
        /// </summary>
        public static int GetCount()
        {
            if (Product.Uses32Bit) return N.GetCount_32(ManagedInvoke.Data);
            return N.GetCount_64(ManagedInvoke.Data);
        }

        /// <summary>
        /// The text is marshalled as UTF-16, and the family name comes back as a BSTR that is
        /// converted to a managed string.
        /// </summary>
        public static string FindFamily(string text)
        {
            if (Product.Uses32Bit) return N.FindFamily_32(ManagedInvoke.Data, text);
            return N.FindFamily_64(ManagedInvoke.Data, text);
        }

        public static string FindName(string text)
        {
            if (Product.Uses32Bit) return N.FindName_32(ManagedInvoke.Data, text);
            return N.FindName_64(ManagedInvoke.Data, text);
        }

        /// <summary>
        /// Returns whatever int width the native export computes for the text in the font at
        /// fontIndex; no scaling is applied here.
        /// </summary>
        public static int TextWidth(int fontIndex, string text)
        {
            if (Product.Uses32Bit) return N.TextWidth_32(ManagedInvoke.Data, fontIndex, text);
            return N.TextWidth_64(ManagedInvoke.Data, fontIndex, text);
        }

        /// <summary>
        /// GetOptionString and GetOptionInt take the same fontIndex and option pair, and the option
        /// number is passed through untouched, so its meaning is fixed by the native export.
        /// </summary>
        public static string GetOptionString(int fontIndex, int option)
        {
            if (Product.Uses32Bit) return N.GetOptionString_32(ManagedInvoke.Data, fontIndex, option);
            return N.GetOptionString_64(ManagedInvoke.Data, fontIndex, option);
        }

        public static int GetOptionInt(int fontIndex, int option)
        {
            if (Product.Uses32Bit) return N.GetOptionInt_32(ManagedInvoke.Data, fontIndex, option);
            return N.GetOptionInt_64(ManagedInvoke.Data, fontIndex, option);
        }

        /// <summary>
        /// map is passed by reference, so the native call can replace the pointer the caller holds;
        /// the int result is returned as is.
        /// </summary>
        public static int GetToUnicodeEncoding(string lang, bool vert, ref System.IntPtr map)
        {
            if (Product.Uses32Bit) return N.GetToUnicodeEncoding_32(ManagedInvoke.Data, lang, vert, ref map);
            return N.GetToUnicodeEncoding_64(ManagedInvoke.Data, lang, vert, ref map);
        }

        /// <summary>
        /// Has the same shape as GetToUnicodeEncoding and differs only in the
        /// NFont_GetToCIDEncoding export it reaches.
        /// </summary>
        public static int GetToCIDEncoding(string lang, bool vert, ref System.IntPtr map)
        {
            if (Product.Uses32Bit) return N.GetToCIDEncoding_32(ManagedInvoke.Data, lang, vert, ref map);
            return N.GetToCIDEncoding_64(ManagedInvoke.Data, lang, vert, ref map);
        }

        /// <summary>
        /// SuppressUnmanagedCodeSecurity skips the runtime's unmanaged-code permission stack walk
        /// on each call into these imports.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        static class N
        {
            /// <summary>
            /// Each import uses Cdecl and UTF-16 strings, ExactSpelling so that no A- or W-suffixed
            /// name is looked up, and SetLastError so that Marshal.GetLastWin32Error reflects the
            /// native call.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NFont_GetCount", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetCount_32(System.IntPtr invoke);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NFont_GetCount", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetCount_64(System.IntPtr invoke);


            /// <summary>
            /// For a BStr return, the marshaller builds a managed string from the native BSTR and
            /// then frees the BSTR with SysFreeString.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NFont_FindFamily", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string FindFamily_32(System.IntPtr invoke, string text);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NFont_FindFamily", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string FindFamily_64(System.IntPtr invoke, string text);


            [DllImport("ABCpdf10-32.dll", EntryPoint = "NFont_FindName", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string FindName_32(System.IntPtr invoke, string text);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NFont_FindName", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string FindName_64(System.IntPtr invoke, string text);


            /// <summary>
            /// fontIndex is a plain 32-bit int in both builds; only the pointer-sized invoke
            /// argument changes width between the two DLLs.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NFont_TextWidth", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int TextWidth_32(System.IntPtr invoke, int fontIndex, string text);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NFont_TextWidth", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int TextWidth_64(System.IntPtr invoke, int fontIndex, string text);


            [DllImport("ABCpdf10-32.dll", EntryPoint = "NFont_GetOptionString", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string GetOptionString_32(System.IntPtr invoke, int fontIndex, int option);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NFont_GetOptionString", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string GetOptionString_64(System.IntPtr invoke, int fontIndex, int option);


            [DllImport("ABCpdf10-32.dll", EntryPoint = "NFont_GetOptionInt", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetOptionInt_32(System.IntPtr invoke, int fontIndex, int option);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NFont_GetOptionInt", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetOptionInt_64(System.IntPtr invoke, int fontIndex, int option);

            /// <summary>
            /// The bool vert argument uses default P/Invoke marshalling as a 4-byte Win32 BOOL.
            /// </summary>
            [DllImport("ABCpdf10-32.dll", EntryPoint = "NFont_GetToUnicodeEncoding", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetToUnicodeEncoding_32(System.IntPtr invoke, string lang, bool vert, ref System.IntPtr map);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NFont_GetToUnicodeEncoding", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetToUnicodeEncoding_64(System.IntPtr invoke, string lang, bool vert, ref System.IntPtr map);

            [DllImport("ABCpdf10-32.dll", EntryPoint = "NFont_GetToCIDEncoding", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetToCIDEncoding_32(System.IntPtr invoke, string lang, bool vert, ref System.IntPtr map);
            [DllImport("ABCpdf10-64.dll", EntryPoint = "NFont_GetToCIDEncoding", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetToCIDEncoding_64(System.IntPtr invoke, string lang, bool vert, ref System.IntPtr map);
        }
    }
}
