/*
 * Exposes a native engine's settings, licensing and engine-lifetime calls to managed code. The
 * same native exports exist in a 32-bit and a 64-bit DLL. Each public wrapper tests
 * Product.Uses32Bit and forwards to the matching _32 or _64 import in the nested class N. Version
 * and the three CoreEngine calls take their handle or nothing as arguments. Every other wrapper
 * passes ManagedInvoke.Data as the first argument, so that value must already point at the native
 * engine. The class keeps no state of its own. TaskGardenIPC is the only member with logic beyond
 * dispatch: it combines a native preference with an operating-system check.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf9.Internal
{

    /// <summary>
    /// SecuritySafeCritical lets security-transparent callers use these wrappers, even though the
    /// wrappers reach security-critical platform-invoke code underneath.
    /// </summary>
    [SecuritySafeCritical]
    internal static class NSettings
    {

        /// <summary>
        /// SuppressUnmanagedCodeSecurity skips the runtime's stack walk for unmanaged-code
        /// permission on each call into these imports, so callers' permissions are not checked at
        /// call time.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        static class N
        {
            /// <summary>
            /// Each import pairs the same EntryPoint with two DLL names, and only the one matching
            /// the process bitness is ever called. Loading a DLL of the other bitness would throw
            /// BadImageFormatException. All imports use Cdecl and Unicode string marshaling.
            /// ExactSpelling stops the runtime from probing for A/W suffixed names. SetLastError
            /// lets Marshal.GetLastWin32Error read the native error code after the call.
            /// </summary>
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_get_Version", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    public static extern	int	get_Version_32	();
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_get_Version", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
		    public static extern	int	get_Version_64	();
	
            /// <summary>
            /// The two structs are passed by reference with [In], which asks the marshaler only for
            /// inbound data, so native changes to them are not expected back in methodList or
            /// structSizeList.
            /// </summary>
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_InitializeCoreEngine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    public static extern	System.IntPtr	InitializeCoreEngine_32	(int appDomainId, [In] ref ManagedMethodList methodList, [In] ref StructSizeList structSizeList);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_InitializeCoreEngine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            public static extern	System.IntPtr	InitializeCoreEngine_64	(int appDomainId, [In] ref ManagedMethodList methodList, [In] ref StructSizeList structSizeList);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_FinalizeCoreEngine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
            public static extern	void	FinalizeCoreEngine_32	(int appDomainId, System.IntPtr invoke);
			
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_FinalizeCoreEngine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
            public static extern	void	FinalizeCoreEngine_64	(int appDomainId, System.IntPtr invoke);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_AddRefCoreEngine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
            public static extern	int	AddRefCoreEngine_32	(System.IntPtr invoke, System.Boolean negative);

            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_AddRefCoreEngine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true)]
            public static extern	int	AddRefCoreEngine_64	(System.IntPtr invoke, System.Boolean negative);

	
            /// <summary>
            /// With a BStr return, the marshaler turns the returned BSTR into a managed string and
            /// frees the native BSTR itself. The same pattern applies to the other string getters
            /// below.
            /// </summary>
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_get_License", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    [return: MarshalAs(UnmanagedType.BStr)]
		    public static extern	System.String	get_License_32	(System.IntPtr invoke);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_get_License", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern	System.String	get_License_64	(System.IntPtr invoke);

            /// <summary>
            /// With CharSet.Unicode the string argument goes to native code as a UTF-16 pointer,
            /// and a null string arrives as a null pointer.
            /// </summary>
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_put_License", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    public static extern	void	put_License_32	(System.IntPtr invoke, System.String val);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_put_License", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            public static extern	void	put_License_64	(System.IntPtr invoke, System.String val);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_get_Licensee", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    [return: MarshalAs(UnmanagedType.BStr)]
		    public static extern	System.String	get_Licensee_32	(System.IntPtr invoke);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_get_Licensee", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern	System.String	get_Licensee_64	(System.IntPtr invoke);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_get_LicenseType", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    public static extern	int	get_LicenseType_32	(System.IntPtr invoke);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_get_LicenseType", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            public static extern	int	get_LicenseType_64	(System.IntPtr invoke);

            /// <summary>
            /// System.Boolean with no MarshalAs is marshaled as a 4-byte Win32 BOOL, where any
            /// nonzero value becomes true.
            /// </summary>
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_get_LogErrors", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    public static extern	System.Boolean	get_LogErrors_32	(System.IntPtr invoke);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_get_LogErrors", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            public static extern	System.Boolean	get_LogErrors_64	(System.IntPtr invoke);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_put_LogErrors", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    public static extern	void	put_LogErrors_32	(System.IntPtr invoke, System.Boolean val);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_put_LogErrors", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            public static extern	void	put_LogErrors_64	(System.IntPtr invoke, System.Boolean val);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_Register", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    public static extern	int	Register_32	(System.IntPtr invoke);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_Register", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            public static extern	int	Register_64	(System.IntPtr invoke);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_get_Key", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    [return: MarshalAs(UnmanagedType.BStr)]
		    public static extern	System.String	get_Key_32	(System.IntPtr invoke);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_get_Key", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern	System.String	get_Key_64	(System.IntPtr invoke);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_get_TempDir", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    [return: MarshalAs(UnmanagedType.BStr)]
		    public static extern	System.String	get_TempDir_32	(System.IntPtr invoke);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_get_TempDir", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern	System.String	get_TempDir_64	(System.IntPtr invoke);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_GetPrefString", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    [return: MarshalAs(UnmanagedType.BStr)]
		    public static extern	System.String	GetPrefString_32	(System.IntPtr invoke, System.String type);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_GetPrefString", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            [return: MarshalAs(UnmanagedType.BStr)]
            public static extern	System.String	GetPrefString_64	(System.IntPtr invoke, System.String type);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_GetPrefInt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    public static extern	int	GetPrefInt_32	(System.IntPtr invoke, System.String type);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_GetPrefInt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            public static extern	int	GetPrefInt_64	(System.IntPtr invoke, System.String type);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_InstallLicense", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    public static extern	System.Boolean	InstallLicense_32	(System.IntPtr invoke, System.String license, System.Boolean permanent);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_InstallLicense", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            public static extern	System.Boolean	InstallLicense_64	(System.IntPtr invoke, System.String license, System.Boolean permanent);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_InstallTrialLicense", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    public static extern	System.Boolean	InstallTrialLicense_32	(System.IntPtr invoke, System.String license);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_InstallTrialLicense", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            public static extern	System.Boolean	InstallTrialLicense_64	(System.IntPtr invoke, System.String license);

            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_get_LicenseValid", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
		    public static extern	System.Boolean	get_LicenseValid_32	(System.IntPtr invoke);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_get_LicenseValid", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true), ]
            public static extern	System.Boolean	get_LicenseValid_64	(System.IntPtr invoke);

            /// <summary>
            /// Unlike the other imports, these two do not set SetLastError, so
            /// Marshal.GetLastWin32Error says nothing about them. Error text comes back through the
            /// outErr BSTR instead.
            /// </summary>
            [DllImport("ABCpdf9-32.dll", EntryPoint = "NSettings_ConfigureMSHtml", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl), ]
		    public static extern	int	ConfigureMSHtml_32	(System.IntPtr invoke, int method, [MarshalAs(UnmanagedType.BStr)] out System.String outErr);
	
            [DllImport("ABCpdf9-64.dll", EntryPoint = "NSettings_ConfigureMSHtml", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl), ]
            public static extern	int	ConfigureMSHtml_64	(System.IntPtr invoke, int method, [MarshalAs(UnmanagedType.BStr)] out System.String outErr);
        }

        /// <summary>
        /// Version takes no handle, so it does not depend on ManagedInvoke.Data being set.
        /// </summary>
        public static int Version
        {
            get
            {
                return Product.Uses32Bit ? N.get_Version_32() : N.get_Version_64();
            }
        }

        /// <summary>
        /// The returned IntPtr is the kind of value FinalizeCoreEngine and AddRefCoreEngine take as
        /// invoke. This class hands the pointer back to the caller and does not store it.
        /// methodList and structSizeList are passed through by reference unchanged.
        /// </summary>
        public static IntPtr InitializeCoreEngine(int appDomainId, ref ManagedMethodList methodList, ref StructSizeList structSizeList)
        {
            return Product.Uses32Bit ? N.InitializeCoreEngine_32(appDomainId, ref methodList, ref structSizeList) : N.InitializeCoreEngine_64(appDomainId, ref methodList, ref structSizeList);
        }

        /// <summary>
        /// Returns nothing, so any native failure during finalization is not reported through this
        /// wrapper.
        /// </summary>
        public static void FinalizeCoreEngine(int appDomainId, IntPtr invoke)
        {
            if (Product.Uses32Bit)
            {
                N.FinalizeCoreEngine_32(appDomainId, invoke);                
            }
            else
            {
                N.FinalizeCoreEngine_64(appDomainId, invoke);
            }
        }

        /// <summary>
        /// Both the native integer result and the negative flag pass through unchanged; their
        /// meaning is decided on the native side.
        /// </summary>
        public static int AddRefCoreEngine(IntPtr invoke, Boolean negative)
        {
            return Product.Uses32Bit ? N.AddRefCoreEngine_32(invoke, negative) : N.AddRefCoreEngine_64(invoke, negative);
        }

        /// <summary>
        /// Reads through ManagedInvoke.Data, so it needs the handle held there; a null BSTR from
        /// native code comes back as null.
        /// </summary>
        public static string get_License()
        {
            return Product.Uses32Bit ? N.get_License_32(ManagedInvoke.Data) : N.get_License_64(ManagedInvoke.Data);
        }

        /// <summary>
        /// Sends val to the engine behind ManagedInvoke.Data; nothing is returned, so the caller
        /// gets no success flag here.
        /// </summary>
        public static void put_License(string val)
        {
            if (Product.Uses32Bit)
            {
                N.put_License_32(ManagedInvoke.Data, val);
            }
            else
            {
                N.put_License_64(ManagedInvoke.Data, val);
            }
        }

        public static string get_Licensee()
        {
            return Product.Uses32Bit ? N.get_Licensee_32(ManagedInvoke.Data) : N.get_Licensee_64(ManagedInvoke.Data);
        }

        /// <summary>
        /// Returns the raw native integer. LicenseIsPro is the member that interprets it as the
        /// LicenseType enum.
        /// </summary>
        public static int LicenseType
        {
            get
            {
                return Product.Uses32Bit ? N.get_LicenseType_32(ManagedInvoke.Data) : N.get_LicenseType_64(ManagedInvoke.Data);
            }
        }

        /// <summary>
        /// Both the getter and the setter reach native code on every access, so no value is cached
        /// on the managed side.
        /// </summary>
        public static Boolean LogErrors
        {
            get
            {
                return Product.Uses32Bit ? N.get_LogErrors_32(ManagedInvoke.Data) : N.get_LogErrors_64(ManagedInvoke.Data);
            }
            set
            {
                if (Product.Uses32Bit)
                {
                    N.put_LogErrors_32(ManagedInvoke.Data, value);
                }
                else
                {
                    N.put_LogErrors_64(ManagedInvoke.Data, value);
                }
            }
        }

        /// <summary>
        /// Makes a single native call through LicenseType and then compares the result. It returns
        /// true only for Professional or TimePeriod. Any other value gives false, including an
        /// integer with no named enum member.
        /// </summary>
        public static Boolean LicenseIsPro()
        {
            // In the cast, LicenseType resolves as a type to the enum, while the operand resolves
            // to this class's property. The next line spells out the full enum name so its
            // comparisons cannot be read as the property.
            LicenseType type = (LicenseType)LicenseType;
            return type == WebAlvetor.ABCpdf9.LicenseType.Professional || type == WebAlvetor.ABCpdf9.LicenseType.TimePeriod;
        }

        /// <summary>
        /// The IPCTransport preference wins when it is 1 (NamedPipe) or 2 (StandardStreams). Any
        /// other value, such as 0 or -1, falls through to the OS-based default below. For example,
        /// a preference of 0 on Win32NT with Version.Major 5 yields NamedPipe, while Major 10
        /// yields StandardStreams.
        /// </summary>
        public static TaskGarden.InterProcessCommunication TaskGardenIPC
        {
            get
            {
                int val = GetPrefInt("IPCTransport");
                switch (val)
                {
                    case 1:
                        return TaskGarden.InterProcessCommunication.NamedPipe;
                    case 2:
                        return TaskGarden.InterProcessCommunication.StandardStreams;

                }
                // The default is assigned before the try, so if reading Environment.OSVersion
                // throws, the empty catch still leaves StandardStreams as the result.
                TaskGarden.InterProcessCommunication transport = TaskGarden.InterProcessCommunication.StandardStreams;
                try
                { // windows xp / 2003 operating systems other than theirselves had issues back in the day, so by default use standard io where works
                    OperatingSystem os = Environment.OSVersion;
                    // Both conditions must hold, so non-NT platforms keep StandardStreams whatever
                    // their version number.
                    if (os.Platform == PlatformID.Win32NT && os.Version.Major < 6)
                    {
                        transport = TaskGarden.InterProcessCommunication.NamedPipe;
                    }
                }
                catch
                { // slight possibility if slim version of .net framework installed for example
                }
                return transport;
            }
        }

        /// <summary>
        /// Forwards the engine handle and returns the native integer unchanged, without
        /// interpreting it.
        /// </summary>
        public static int Register()
        {
            return Product.Uses32Bit ? N.Register_32(ManagedInvoke.Data) : N.Register_64(ManagedInvoke.Data);
        }

        /// <summary>
        /// Returns whatever string the engine reports, marshaled from a BSTR; no checks are done on
        /// the managed side.
        /// </summary>
        public static string get_Key()
        {
            return Product.Uses32Bit ? N.get_Key_32(ManagedInvoke.Data) : N.get_Key_64(ManagedInvoke.Data);
        }

        /// <summary>
        /// The path string comes straight from native code; this wrapper neither checks nor creates
        /// the directory.
        /// </summary>
        public static string get_TempDir()
        {
            return Product.Uses32Bit ? N.get_TempDir_32(ManagedInvoke.Data) : N.get_TempDir_64(ManagedInvoke.Data);
        }

        /// <summary>
        /// type is the preference name sent to native code. The lookup and any default for an
        /// unknown name happen natively.
        /// </summary>
        public static string GetPrefString(String type)
        {
            return Product.Uses32Bit ? N.GetPrefString_32(ManagedInvoke.Data, type) : N.GetPrefString_64(ManagedInvoke.Data, type);
        }

        /// <summary>
        /// Same lookup as GetPrefString but returns an integer. TaskGardenIPC calls it with
        /// "IPCTransport" and treats only 1 and 2 as explicit choices.
        /// </summary>
        public static int GetPrefInt(String type)
        {
            return Product.Uses32Bit ? N.GetPrefInt_32(ManagedInvoke.Data, type) : N.GetPrefInt_64(ManagedInvoke.Data, type);
        }

        /// <summary>
        /// Forwards both the license text and the permanent flag; the boolean result is the native
        /// report of success.
        /// </summary>
        public static Boolean InstallLicense(String license, Boolean permanent)
        {
            return Product.Uses32Bit ? N.InstallLicense_32(ManagedInvoke.Data, license, permanent) : N.InstallLicense_64(ManagedInvoke.Data, license, permanent);
        }

        /// <summary>
        /// Same call shape as InstallLicense but without the permanent flag, and with a different
        /// native entry point.
        /// </summary>
        public static Boolean InstallTrialLicense(String license)
        {
            return Product.Uses32Bit ? N.InstallTrialLicense_32(ManagedInvoke.Data, license) : N.InstallTrialLicense_64(ManagedInvoke.Data, license);
        }

        /// <summary>
        /// Validity is decided natively on every call; nothing is cached here.
        /// </summary>
        public static Boolean get_LicenseValid()
        {
            return Product.Uses32Bit ? N.get_LicenseValid_32(ManagedInvoke.Data) : N.get_LicenseValid_64(ManagedInvoke.Data);
        }

        public static int ConfigureMSHtml(int method, out String outErr)
        {
            // outErr starts as null, and the out argument of the native call then replaces it. A
            // null BSTR from native code marshals to a null string, so callers should check outErr
            // for null before using it.
            outErr = null;
            return Product.Uses32Bit ? N.ConfigureMSHtml_32(ManagedInvoke.Data, method, out outErr) : N.ConfigureMSHtml_64(ManagedInvoke.Data, method, out outErr);
        }

    }

}
