/*
 * Wraps a set of native entry points so managed code can call one native engine without caring
 * whether the process is 32- or 64-bit. The nested class declares each entry point twice, once per
 * DLL build, and every public wrapper checks Product.Uses32Bit and forwards to the matching
 * import. Apart from the engine lifetime calls and Version, the wrappers pass ManagedInvoke.Data
 * as the first argument, unchecked, so whatever handle that field holds at call time is what the
 * native side receives. A few members add managed logic on top: a license-tier check and a choice
 * of inter-process transport built from a preference and the OS version.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebAlvetor.ABCpdf10.Internal
{
	/// <summary>
	/// Marks the class as callable from transparent code while it performs critical operations,
	/// here the calls into unmanaged code.
	/// </summary>
	[SecuritySafeCritical]
	static class NSettings
	{
		#region natives
		/// <summary>
		/// Skips the runtime's per-call unmanaged-code permission stack walk for these imports, so
		/// every caller of the public wrappers reaches native code without that check. Each import
		/// is Cdecl with Unicode strings, and every import except the two for ConfigureMSHtml sets
		/// SetLastError, so the Win32 error after such a call can be read with
		/// Marshal.GetLastWin32Error.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		static class N
		{
			/// <summary>
			/// A DllImport library is resolved only when one of its methods is first called, so a
			/// process that only takes one branch of the Uses32Bit checks never needs the other DLL
			/// to be present.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_get_Version", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern int get_Version_32();
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_get_Version", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern int get_Version_64();
			/// <summary>
			/// Both structures are passed by reference with [In], so the native side gets a pointer
			/// to them but no changes are copied back into the caller's structures.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_InitializeCoreEngine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern IntPtr InitializeCoreEngine_32(int appDomainId, [In] ref ManagedMethodList methodList, [In] ref StructSizeList structSizeList);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_InitializeCoreEngine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern IntPtr InitializeCoreEngine_64(int appDomainId, [In] ref ManagedMethodList methodList, [In] ref StructSizeList structSizeList);
			/// <summary>
			/// Receives the appDomainId along with an invoke handle; the wrapper passes both
			/// through unchanged.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_FinalizeCoreEngine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern void FinalizeCoreEngine_32(int appDomainId, IntPtr invoke);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_FinalizeCoreEngine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern void FinalizeCoreEngine_64(int appDomainId, IntPtr invoke);
			/// <summary>
			/// The managed bool is marshalled by default as a 4-byte Win32 BOOL, as are all Boolean
			/// parameters and returns in this class.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_AddRefCoreEngine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern int AddRefCoreEngine_32(IntPtr invoke, Boolean negative);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_AddRefCoreEngine", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern int AddRefCoreEngine_64(IntPtr invoke, Boolean negative);

			/// <summary>
			/// The native function returns a BSTR, which the marshaller turns into a managed string
			/// and then frees, so the caller owns no native memory afterwards.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_get_License", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_License_32(IntPtr invoke);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_get_License", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_License_64(IntPtr invoke);
			/// <summary>
			/// The managed string is marshalled as a null-terminated UTF-16 pointer, valid only for
			/// the duration of the call.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_put_License", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern void put_License_32(IntPtr invoke, string val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_put_License", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern void put_License_64(IntPtr invoke, string val);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_get_Licensee", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_Licensee_32(IntPtr invoke);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_get_Licensee", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_Licensee_64(IntPtr invoke);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_get_LicenseType", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern int get_LicenseType_32(IntPtr invoke);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_get_LicenseType", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern int get_LicenseType_64(IntPtr invoke);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_get_LogErrors", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern Boolean get_LogErrors_32(IntPtr invoke);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_get_LogErrors", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern Boolean get_LogErrors_64(IntPtr invoke);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_put_LogErrors", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern void put_LogErrors_32(IntPtr invoke, Boolean val);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_put_LogErrors", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern void put_LogErrors_64(IntPtr invoke, Boolean val);

			/// <summary>
			/// Returns the native int as is; the wrapper does not interpret it.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_Register", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern int Register_32(IntPtr invoke);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_Register", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern int Register_64(IntPtr invoke);

			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_get_Key", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_Key_32(IntPtr invoke);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_get_Key", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_Key_64(IntPtr invoke);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_get_TempDir", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_TempDir_32(IntPtr invoke);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_get_TempDir", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string get_TempDir_64(IntPtr invoke);

			/// <summary>
			/// The preference name goes in as a UTF-16 string and the value comes back as a BSTR
			/// that the marshaller frees.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_GetPrefString", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetPrefString_32(IntPtr invoke, string type);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_GetPrefString", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			public static extern string GetPrefString_64(IntPtr invoke, string type);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_GetPrefInt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern int GetPrefInt_32(IntPtr invoke, string type);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_GetPrefInt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern int GetPrefInt_64(IntPtr invoke, string type);
			/// <summary>
			/// The four ints are passed as pointers to the caller's variables, so the native side
			/// can write into them directly.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_GetFileVersion", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern Boolean GetFileVersion_32(IntPtr invoke, string path, ref int major, ref int minor, ref int build, ref int rev);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_GetFileVersion", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern Boolean GetFileVersion_64(IntPtr invoke, string path, ref int major, ref int minor, ref int build, ref int rev);
			/// <summary>
			/// outReason is an out BSTR: the marshaller converts whatever the native side stores
			/// into a managed string and frees the native copy.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_FileSignatureOK", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern Boolean FileSignatureOK_32(IntPtr invoke, string path, [MarshalAs(UnmanagedType.BStr)] out string outReason);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_FileSignatureOK", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern Boolean FileSignatureOK_64(IntPtr invoke, string path, [MarshalAs(UnmanagedType.BStr)] out string outReason);

			/// <summary>
			/// permanent is passed as a 4-byte BOOL alongside the license text.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_InstallLicense", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern Boolean InstallLicense_32(IntPtr invoke, string license, Boolean permanent);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_InstallLicense", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern Boolean InstallLicense_64(IntPtr invoke, string license, Boolean permanent);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_InstallTrialLicense", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern Boolean InstallTrialLicense_32(IntPtr invoke, string license);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_InstallTrialLicense", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern Boolean InstallTrialLicense_64(IntPtr invoke, string license);
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_get_LicenseValid", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern Boolean get_LicenseValid_32(IntPtr invoke);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_get_LicenseValid", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true)]
			public static extern Boolean get_LicenseValid_64(IntPtr invoke);
			/// <summary>
			/// Unlike the others, these two imports do not set SetLastError, so
			/// Marshal.GetLastWin32Error is not updated by these calls.
			/// </summary>
			[DllImport("ABCpdf10-32.dll", EntryPoint = "NSettings_ConfigureMSHtml", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
			public static extern int ConfigureMSHtml_32(IntPtr invoke, int method, [MarshalAs(UnmanagedType.BStr)] out string outErr);
			[DllImport("ABCpdf10-64.dll", EntryPoint = "NSettings_ConfigureMSHtml", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
			public static extern int ConfigureMSHtml_64(IntPtr invoke, int method, [MarshalAs(UnmanagedType.BStr)] out string outErr);
		}
		#endregion

		#region crass functions
		/// <summary>
		/// Reads the native version number without passing any handle, so it does not depend on
		/// ManagedInvoke.Data.
		/// </summary>
		public static Int32 Version
		{
			get
			{
				// Product.Uses32Bit picks the import here and in every wrapper below, so the
				// managed call path is the same for both process bitnesses.
				if (Product.Uses32Bit)
					return N.get_Version_32();
				else
					return N.get_Version_64();
			}
		}

		/// <summary>
		/// Returns the native pointer unchanged; this wrapper does not keep it, check it against
		/// zero or store it anywhere.
		/// </summary>
		public static IntPtr InitializeCoreEngine(int appDomainId, ref ManagedMethodList methodList, ref StructSizeList structSizeList)
		{
			if (Product.Uses32Bit)
				return N.InitializeCoreEngine_32(appDomainId, ref methodList, ref structSizeList);
			else
				return N.InitializeCoreEngine_64(appDomainId, ref methodList, ref structSizeList);
		}

		/// <summary>
		/// Takes the invoke handle from its caller rather than from ManagedInvoke.Data, as do
		/// InitializeCoreEngine and AddRefCoreEngine.
		/// </summary>
		public static void FinalizeCoreEngine(int appDomainId, IntPtr invoke)
		{
			if (Product.Uses32Bit)
				N.FinalizeCoreEngine_32(appDomainId, invoke);
			else
				N.FinalizeCoreEngine_64(appDomainId, invoke);
		}

		/// <summary>
		/// Forwards the handle and the negative flag and returns the native int without
		/// interpreting it.
		/// </summary>
		public static Int32 AddRefCoreEngine(IntPtr invoke, Boolean negative)
		{
			if (Product.Uses32Bit)
				return N.AddRefCoreEngine_32(invoke, negative);
			else
				return N.AddRefCoreEngine_64(invoke, negative);
		}

		/// <summary>
		/// The string comes back through BSTR marshalling, so the caller receives a managed copy
		/// and no native memory to free.
		/// </summary>
		public static string get_License()
		{
			if (Product.Uses32Bit)
				return N.get_License_32(ManagedInvoke.Data);
			else
				return N.get_License_64(ManagedInvoke.Data);
		}

		public static void put_License(string val)
		{
			if (Product.Uses32Bit)
				N.put_License_32(ManagedInvoke.Data, val);
			else
				N.put_License_64(ManagedInvoke.Data, val);
		}

		public static string get_Licensee()
		{
			if (Product.Uses32Bit)
				return N.get_Licensee_32(ManagedInvoke.Data);
			else
				return N.get_Licensee_64(ManagedInvoke.Data);
		}

		/// <summary>
		/// Returns the raw native int; LicenseIsPro maps it onto the managed LicenseType enum.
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
		/// Both accessors call into native code on every access, so no value is cached on the
		/// managed side.
		/// </summary>
		public static Boolean LogErrors
		{
			get
			{
				if (Product.Uses32Bit)
					return N.get_LogErrors_32(ManagedInvoke.Data);
				else
					return N.get_LogErrors_64(ManagedInvoke.Data);
			}
			set
			{
				if (Product.Uses32Bit)
					N.put_LogErrors_32(ManagedInvoke.Data, value);
				else
					N.put_LogErrors_64(ManagedInvoke.Data, value);
			}
		}

		/// <summary>
		/// Reads LicenseType once per call, so each call triggers a native round trip.
		/// </summary>
		public static bool LicenseIsPro()
		{
			// Casting an int to an enum never fails, so an undefined native value simply matches
			// neither member below and the method returns false.
			WebAlvetor.ABCpdf10.LicenseType lt = (WebAlvetor.ABCpdf10.LicenseType)LicenseType;
			return lt == WebAlvetor.ABCpdf10.LicenseType.Professional || lt == WebAlvetor.ABCpdf10.LicenseType.TimePeriod;
		}

		/// <summary>
		/// Resolves the transport on every read from the IPCTransport preference, with an
		/// OS-version fallback when the preference is neither 1 nor 2.
		/// </summary>
		public static WebAlvetor.TaskGarden.InterProcessCommunication TaskGardenIPC
		{
			get
			{
				// Goes through GetPrefInt, so this getter also passes ManagedInvoke.Data to native
				// code.
				int pipeType = GetPrefInt("IPCTransport");
				switch (pipeType)
				{
					// An explicit preference of 1 always selects NamedPipe, whatever the operating
					// system.
					case 1:
						return WebAlvetor.TaskGarden.InterProcessCommunication.NamedPipe;
					case 2:
						return WebAlvetor.TaskGarden.InterProcessCommunication.StandardStreams;
					// Any other value, including 0 or a negative number, starts from
					// StandardStreams and may switch to NamedPipe below.
					default:
						WebAlvetor.TaskGarden.InterProcessCommunication ipc = WebAlvetor.TaskGarden.InterProcessCommunication.StandardStreams;
						// Any exception while reading the OS version is swallowed, so the getter
						// still returns the StandardStreams default instead of throwing.
						try
						{
							System.OperatingSystem os = System.Environment.OSVersion;
							// Example: with a preference of 0, a Win32NT platform reporting
							// version 5.1 yields NamedPipe, while version 6.1 or any non-NT
							// platform keeps StandardStreams.
							if (os.Platform == PlatformID.Win32NT && os.Version.Major < 6)
								ipc = WebAlvetor.TaskGarden.InterProcessCommunication.NamedPipe;
						}
						catch { }
						// Returned from the default branch whether or not the OS check ran to
						// completion.
						return ipc;
				}
			}
		}

		/// <summary>
		/// Returns the native int directly, with no mapping to a managed type.
		/// </summary>
		public static int Register()
		{
			if (Product.Uses32Bit)
				return N.Register_32(ManagedInvoke.Data);
			else
				return N.Register_64(ManagedInvoke.Data);
		}

		public static string get_Key()
		{
			if (Product.Uses32Bit)
				return N.get_Key_32(ManagedInvoke.Data);
			else
				return N.get_Key_64(ManagedInvoke.Data);
		}

		public static string get_TempDir()
		{
			if (Product.Uses32Bit)
				return N.get_TempDir_32(ManagedInvoke.Data);
			else
				return N.get_TempDir_64(ManagedInvoke.Data);
		}

		public static string GetPrefString(string type)
		{
			if (Product.Uses32Bit)
				return N.GetPrefString_32(ManagedInvoke.Data, type);
			else
				return N.GetPrefString_64(ManagedInvoke.Data, type);
		}

		/// <summary>
		/// GetPrefString and GetPrefInt share the same preference-name argument; this one returns
		/// the native int as is.
		/// </summary>
		public static int GetPrefInt(string type)
		{
			if (Product.Uses32Bit)
				return N.GetPrefInt_32(ManagedInvoke.Data, type);
			else
				return N.GetPrefInt_64(ManagedInvoke.Data, type);
		}

		/// <summary>
		/// The ref ints are handed to native code as pointers, so the caller's variables receive
		/// whatever the native side writes, and the bool result says whether the native call
		/// reports success.
		/// </summary>
		public static bool GetFileVersion(string path, ref int major, ref int minor, ref int build, ref int rev)
		{
			if (Product.Uses32Bit)
				return N.GetFileVersion_32(ManagedInvoke.Data, path, ref major, ref minor, ref build, ref rev);
			else
				return N.GetFileVersion_64(ManagedInvoke.Data, path, ref major, ref minor, ref build, ref rev);
		}

		/// <summary>
		/// Exposes the native out string through a ref parameter, so the caller can pass in an
		/// existing variable.
		/// </summary>
		public static bool FileSignatureOK(string path, ref string reason)
		{
			// Because reason is a ref parameter, this clears the caller's variable at once, so it
			// holds null rather than its old value if the native call throws before returning.
			reason = null;
			if (Product.Uses32Bit)
				return N.FileSignatureOK_32(ManagedInvoke.Data, path, out reason);
			else
				return N.FileSignatureOK_64(ManagedInvoke.Data, path, out reason);
		}

		/// <summary>
		/// Both the license text and the permanent flag pass straight through, and the native BOOL
		/// becomes the bool result.
		/// </summary>
		public static bool InstallLicense(string license, bool permanent)
		{
			if (Product.Uses32Bit)
				return N.InstallLicense_32(ManagedInvoke.Data, license, permanent);
			else
				return N.InstallLicense_64(ManagedInvoke.Data, license, permanent);
		}

		public static bool InstallTrialLicense(string license)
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
		/// Returns the native int together with the out string from the same call, and does not
		/// interpret either one.
		/// </summary>
		public static int ConfigureMSHtml(int method, out string outErr)
		{
			// Sets outErr before the call so it has a known null value if the native call throws
			// before the marshaller assigns it.
			outErr = null;
			if (Product.Uses32Bit)
				return N.ConfigureMSHtml_32(ManagedInvoke.Data, method, out outErr);
			else
				return N.ConfigureMSHtml_64(ManagedInvoke.Data, method, out outErr);
		}
		#endregion
	}
}
