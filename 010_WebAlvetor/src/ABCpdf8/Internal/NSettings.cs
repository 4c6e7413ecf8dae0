/*
 * Routes settings, licensing, engine-lifetime and IE-compatibility requests from managed code to
 * one of two native libraries, ABCpdf8-32.dll or ABCpdf8-64.dll, which export the same NSettings_*
 * entry points. The nested class N declares every entry point twice, once per library, and each
 * public member of the outer class reads Product.Uses32Bit on every call and forwards its
 * arguments unchanged to the matching declaration. Most calls pass ManagedInvoke.Data as the
 * native handle, the engine calls take an app-domain id instead, and the IE-compatibility calls
 * report problems through an out error pointer. The class has no fields, so nothing is cached
 * between calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
namespace WebAlvetor.ABCpdf8.Internal
{
    /// <summary>
    /// Each member here follows the same pattern: if Product.Uses32Bit is true it calls the _32
    /// declaration, otherwise the _64 one. The runtime resolves a DllImport library only when one
    /// of its methods is first called, so only the library for the branch actually taken has to
    /// load. Loading a DLL whose bitness differs from the process fails with
    /// BadImageFormatException, so the flag must agree with the running process.
    /// </summary>
    static class NSettings
    {
        /// <summary>
        /// Holds the raw P/Invoke declarations, kept private so callers can only reach them through
        /// the bitness switch in the outer class. Each pair differs only in the DLL name; the
        /// EntryPoint strings are identical.
        /// </summary>
        private static class N
        {
            /// <summary>
            /// ExactSpelling stops the runtime from trying A/W-suffixed names, so the export must
            /// match EntryPoint exactly. Cdecl makes the caller clean the stack, which matters on
            /// x86 and is ignored on x64. SuppressUnmanagedCodeSecurity skips the per-call stack
            /// walk for unmanaged-code permission under code access security.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_get_Version", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_Version_32();
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_get_Version", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_Version_64();
        
            /// <summary>
            /// The two struct arguments are passed by reference, so the native side receives
            /// pointers to them; the IntPtr returned is handed back unchanged by the outer wrapper.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_InitializeCoreEngine", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr InitializeCoreEngine_32(int appDomainId, [In] ref ManagedMethodList methodList, [In] ref StructSizeList structSizeList);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_InitializeCoreEngine", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr InitializeCoreEngine_64(int appDomainId, [In] ref ManagedMethodList methodList, [In] ref StructSizeList structSizeList);
        
            /// <summary>
            /// Takes both the app-domain id and an invoke handle, whereas the destruct call below
            /// takes only the id.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_FinalizeCoreEngine", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FinalizeCoreEngine_32(int appDomainId, IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_FinalizeCoreEngine", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void FinalizeCoreEngine_64(int appDomainId, IntPtr invoke);

            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_DestructCoreEngine", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void DestructCoreEngine_32(int appDomainId);
         
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_DestructCoreEngine", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void DestructCoreEngine_64(int appDomainId);
         
            /// <summary>
            /// A BStr return is converted to a managed string, and the marshaller frees the native
            /// BSTR afterwards, so callers never handle that memory.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_get_License", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_License_32(IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_get_License", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_License_64(IntPtr invoke);
        
            /// <summary>
            /// With CharSet.Unicode the string argument is marshalled as a UTF-16 wide-character
            /// pointer.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_put_License", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_License_32(IntPtr invoke, string val);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_put_License", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_License_64(IntPtr invoke, string val);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_get_Licensee", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_Licensee_32(IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_get_Licensee", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_Licensee_64(IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_get_LicenseType", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_LicenseType_32(IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_get_LicenseType", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int get_LicenseType_64(IntPtr invoke);
        
            /// <summary>
            /// A bool with no MarshalAs is marshalled as a four-byte Win32 BOOL, so the native side
            /// must return and accept a 32-bit value, not a one-byte bool.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_get_LogErrors", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool get_LogErrors_32(IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_get_LogErrors", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool get_LogErrors_64(IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_put_LogErrors", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_LogErrors_32(IntPtr invoke, bool val);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_put_LogErrors", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void put_LogErrors_64(IntPtr invoke, bool val);
        
            /// <summary>
            /// The int result is passed back to the caller unchanged; its meaning is set by the
            /// native library.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_Register", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Register_32(IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_Register", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int Register_64(IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_get_Key", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_Key_32(IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_get_Key", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_Key_64(IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_get_TempDir", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_TempDir_32(IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_get_TempDir", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern string get_TempDir_64(IntPtr invoke);
        
            /// <summary>
            /// The permanent flag travels as a four-byte BOOL, like the other bool parameters here.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_InstallLicense", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool InstallLicense_32(IntPtr invoke, string license, bool permanent);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_InstallLicense", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool InstallLicense_64(IntPtr invoke, string license, bool permanent);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_InstallTrialLicense", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool InstallTrialLicense_32(IntPtr invoke, string license);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_InstallTrialLicense", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool InstallTrialLicense_64(IntPtr invoke, string license);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_get_LicenseValid", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool get_LicenseValid_32(IntPtr invoke);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_get_LicenseValid", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool get_LicenseValid_64(IntPtr invoke);
        
            /// <summary>
            /// The IE-compatibility and IE9 declarations omit SetLastError and take no invoke
            /// handle; they report problems through the out err pointer instead of the Win32
            /// last-error value.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_ActivateIECompatibility", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ActivateIECompatibility_32(out IntPtr err);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_ActivateIECompatibility", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ActivateIECompatibility_64(out IntPtr err);
        
            /// <summary>
            /// Returns its answer as a BOOL and also fills err, so callers need to check both.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_CanActivateIECompatibility", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool CanActivateIECompatibility_32(out IntPtr err);
        
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_CanActivateIECompatibility", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool CanActivateIECompatibility_64(out IntPtr err);
        
            /// <summary>
            /// The returned IntPtr is an opaque handle that ReleaseIE9GDIRegistryHack accepts as
            /// its hack argument.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_NewIE9GDIRegistryHack", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr NewIE9GDIRegistryHack_32(out IntPtr err);
         
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_NewIE9GDIRegistryHack", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr NewIE9GDIRegistryHack_64(out IntPtr err);
         
            /// <summary>
            /// Takes the handle produced by NewIE9GDIRegistryHack and fills err like the other IE
            /// calls.
            /// </summary>
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-32.dll", EntryPoint = "NSettings_ReleaseIE9GDIRegistryHack", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool ReleaseIE9GDIRegistryHack_32(IntPtr hack, out IntPtr err);
         
            [SuppressUnmanagedCodeSecurity]
            [DllImport("ABCpdf8-64.dll", EntryPoint = "NSettings_ReleaseIE9GDIRegistryHack", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool ReleaseIE9GDIRegistryHack_64(IntPtr hack, out IntPtr err);
        }

        /// <summary>
        /// Calls the native library again on every read rather than storing the number. For
        /// example, with Product.Uses32Bit true the call goes to NSettings_get_Version in
        /// ABCpdf8-32.dll.
        /// </summary>
        public static Int32 Version
        {
            get
            {
                if (Product.Uses32Bit)
                    return N.get_Version_32();
                else
                    return N.get_Version_64();
            }
        }
        /// <summary>
        /// Passes the app-domain id and both structs by reference to the selected library and
        /// returns the native IntPtr as is. No null check is made here, so callers must inspect the
        /// result themselves.
        /// </summary>
        public static IntPtr InitializeCoreEngine(Int32 appDomainId, ref ManagedMethodList methodList, ref StructSizeList structSizeList)
        {
            if (Product.Uses32Bit)
                return N.InitializeCoreEngine_32(appDomainId, ref methodList, ref structSizeList);
            else
                return N.InitializeCoreEngine_64(appDomainId, ref methodList, ref structSizeList);
        }
        /// <summary>
        /// The invoke argument comes from the caller, not from ManagedInvoke.Data, so the handle to
        /// finalize is chosen explicitly.
        /// </summary>
        public static void FinalizeCoreEngine(Int32 appDomainId, IntPtr invoke)
        {
            if (Product.Uses32Bit)
                N.FinalizeCoreEngine_32(appDomainId, invoke);
            else
                N.FinalizeCoreEngine_64(appDomainId, invoke);
        }
        /// <summary>
        /// Identifies the engine only by app-domain id and needs no invoke handle.
        /// </summary>
        public static void DestructCoreEngine(Int32 appDomainId)
        {
            if (Product.Uses32Bit)
                N.DestructCoreEngine_32(appDomainId);
            else
                N.DestructCoreEngine_64(appDomainId);
        }
        /// <summary>
        /// Reads the license string through the handle in ManagedInvoke.Data; the BSTR result
        /// reaches the caller as a managed string.
        /// </summary>
        public static String get_License()
        {
            if (Product.Uses32Bit)
                return N.get_License_32(ManagedInvoke.Data);
            else
                return N.get_License_64(ManagedInvoke.Data);
        }
        /// <summary>
        /// Sends val to the native side through the same ManagedInvoke.Data handle that get_License
        /// reads from.
        /// </summary>
        public static void put_License(String val)
        {
            if (Product.Uses32Bit)
                N.put_License_32(ManagedInvoke.Data, val);
            else
                N.put_License_64(ManagedInvoke.Data, val);
        }
        public static String get_Licensee()
        {
            if (Product.Uses32Bit)
                return N.get_Licensee_32(ManagedInvoke.Data);
            else
                return N.get_Licensee_64(ManagedInvoke.Data);
        }
        /// <summary>
        /// Returns the native integer as is; no mapping to an enum is done at this level.
        /// </summary>
        public static Int32 LicenseType
        {
            get
            {
                if (Product.Uses32Bit)
                    return N.get_LicenseType_32(ManagedInvoke.Data);
                else
                    return N.get_LicenseType_64(ManagedInvoke.Data);
            }
        }
        /// <summary>
        /// The getter and setter both go to the native library every time, so a value set here is
        /// read back from native state, not from a managed copy.
        /// </summary>
        public static bool LogErrors
        {
            get
            {
                if (Product.Uses32Bit)
                    return N.get_LogErrors_32(ManagedInvoke.Data);
                else
                    return N.get_LogErrors_64(ManagedInvoke.Data);
            }
            // value is marshalled as a four-byte BOOL to NSettings_put_LogErrors.
            set
            {
                if (Product.Uses32Bit)
                    N.put_LogErrors_32(ManagedInvoke.Data, value);
                else
                    N.put_LogErrors_64(ManagedInvoke.Data, value);
            }
        }
        /// <summary>
        /// Performs no check on the returned int; whatever the native call reports is handed
        /// straight back.
        /// </summary>
        public static Int32 Register()
        {
            if (Product.Uses32Bit)
                return N.Register_32(ManagedInvoke.Data);
            else
                return N.Register_64(ManagedInvoke.Data);
        }
        public static String get_Key()
        {
            if (Product.Uses32Bit)
                return N.get_Key_32(ManagedInvoke.Data);
            else
                return N.get_Key_64(ManagedInvoke.Data);
        }
        public static String get_TempDir()
        {
            if (Product.Uses32Bit)
                return N.get_TempDir_32(ManagedInvoke.Data);
            else
                return N.get_TempDir_64(ManagedInvoke.Data);
        }
        /// <summary>
        /// Forwards the license text and the permanent flag and returns the native success result
        /// unchanged.
        /// </summary>
        public static bool InstallLicense(String license, bool permanent)
        {
            if (Product.Uses32Bit)
                return N.InstallLicense_32(ManagedInvoke.Data, license, permanent);
            else
                return N.InstallLicense_64(ManagedInvoke.Data, license, permanent);
        }
        /// <summary>
        /// Unlike InstallLicense, this takes no permanent flag; only the license text and the
        /// handle are sent.
        /// </summary>
        public static bool InstallTrialLicense(String license)
        {
            if (Product.Uses32Bit)
                return N.InstallTrialLicense_32(ManagedInvoke.Data, license);
            else
                return N.InstallTrialLicense_64(ManagedInvoke.Data, license);
        }
        public static bool get_LicenseValid()
        {
            if (Product.Uses32Bit)
                return N.get_LicenseValid_32(ManagedInvoke.Data);
            else
                return N.get_LicenseValid_64(ManagedInvoke.Data);
        }
        /// <summary>
        /// err is assigned by the native call in both branches, which satisfies the out rule; the
        /// wrapper does not read or release it.
        /// </summary>
        public static void ActivateIECompatibility(out IntPtr err)
        {
            if (Product.Uses32Bit)
                N.ActivateIECompatibility_32(out err);
            else
                N.ActivateIECompatibility_64(out err);
        }        
        /// <summary>
        /// Returns the native bool and passes err back untouched, so interpreting or freeing the
        /// error pointer is left to the caller.
        /// </summary>
        public static bool CanActivateIECompatibility(out IntPtr err)
        {
            if (Product.Uses32Bit)
                return N.CanActivateIECompatibility_32(out err);
            else
                return N.CanActivateIECompatibility_64(out err);
        }        
        /// <summary>
        /// Returns the native handle, which is meant for ReleaseIE9GdiRegistryHack; the managed
        /// names use "Gdi" while the native exports use "GDI".
        /// </summary>
        public static IntPtr NewIE9GdiRegistryHack(out IntPtr err)
        {
            if (Product.Uses32Bit)
                return N.NewIE9GDIRegistryHack_32(out err);
            else
                return N.NewIE9GDIRegistryHack_64(out err);
        }        
        /// <summary>
        /// Hands the handle back to the library selected by Product.Uses32Bit, so Product.Uses32Bit
        /// must give the same answer here as it did when NewIE9GdiRegistryHack created the handle.
        /// </summary>
        public static void ReleaseIE9GdiRegistryHack(IntPtr hack, out IntPtr err)
        {
            if (Product.Uses32Bit)
                N.ReleaseIE9GDIRegistryHack_32(hack, out err);
            else
                N.ReleaseIE9GDIRegistryHack_64(hack, out err);
        }        
    }
}
