/*
 * Exposes the native engine's settings, licensing, preference and file-check calls to managed
 * code. Each call goes to either the 32-bit or the 64-bit build of the native DLL, chosen on every
 * call by Product.Uses32Bit. InitializeCoreEngine returns a native pointer, and FinalizeCoreEngine
 * and AddRefCoreEngine take such a pointer explicitly. Most other members pass ManagedInvoke.Data
 * as their first argument, so their results depend on what that value holds when they are called.
 * TaskGardenIPC is the only member with its own logic: it maps a stored preference to a transport
 * and falls back to a check of the OS version.
 */
namespace WebAlvetor.ABCpdf11.Internal
{
	using System;
	using System.Runtime.InteropServices;
	using System.Security;
	using Microsoft.Win32;
	using WebAlvetor.TaskGarden;

	/// <summary>
	/// SecuritySafeCritical lets security-transparent callers use these members even though the
	/// class makes unmanaged calls.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static class NSettings
	{
		#region p/invoke
		/// <summary>
		/// Holds the extern declarations. SuppressUnmanagedCodeSecurity skips the runtime's
		/// unmanaged-code permission stack walk on each call. Every native entry point is declared
		/// twice with the same EntryPoint, once per DLL. Only the variant matching the process
		/// bitness may be invoked, because loading a DLL of the other bitness fails with
		/// BadImageFormatException. SetLastError lets callers read Marshal.GetLastWin32Error after
		/// a call.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		private static class N
		{
			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_get_Version", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern int get_Version_32();
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_get_Version", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern int get_Version_64();

			/// <summary>
			/// The two structs are passed by reference and marked In, so the native side receives
			/// their addresses and nothing is copied back into the managed structs.
			/// </summary>
			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_InitializeCoreEngine", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern IntPtr InitializeCoreEngine_32(int appDomainId, [In] ref ManagedMethodList methodList, [In] ref StructSizeList structSizeList);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_InitializeCoreEngine", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern IntPtr InitializeCoreEngine_64(int appDomainId, [In] ref ManagedMethodList methodList, [In] ref StructSizeList structSizeList);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_FinalizeCoreEngine", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern void FinalizeCoreEngine_32(int appDomainId, IntPtr invoke);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_FinalizeCoreEngine", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern void FinalizeCoreEngine_64(int appDomainId, IntPtr invoke);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_AddRefCoreEngine", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern int AddRefCoreEngine_32(IntPtr invoke, bool negative);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_AddRefCoreEngine", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern int AddRefCoreEngine_64(IntPtr invoke, bool negative);

			/// <summary>
			/// The BStr return attribute makes the marshaller copy the returned BSTR into a managed
			/// string and then free the native BSTR.
			/// </summary>
			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_get_License", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			internal static extern string get_License_32(IntPtr invoke);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_get_License", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			internal static extern string get_License_64(IntPtr invoke);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_put_License", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern void put_License_32(IntPtr invoke, string val);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_put_License", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern void put_License_64(IntPtr invoke, string val);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_get_Licensee", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			internal static extern string get_Licensee_32(IntPtr invoke);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_get_Licensee", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			internal static extern string get_Licensee_64(IntPtr invoke);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_get_LicenseType", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern int get_LicenseType_32(IntPtr invoke);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_get_LicenseType", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern int get_LicenseType_64(IntPtr invoke);

			/// <summary>
			/// A bool return with no MarshalAs attribute is marshalled as a 4-byte Win32 BOOL, and
			/// any nonzero value reads as true.
			/// </summary>
			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_get_LogErrors", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern bool get_LogErrors_32(IntPtr invoke);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_get_LogErrors", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern bool get_LogErrors_64(IntPtr invoke);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_put_LogErrors", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern void put_LogErrors_32(IntPtr invoke, bool val);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_put_LogErrors", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern void put_LogErrors_64(IntPtr invoke, bool val);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_Register", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern int Register_32(IntPtr invoke);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_Register", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern int Register_64(IntPtr invoke);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_get_Key", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			internal static extern string get_Key_32(IntPtr invoke);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_get_Key", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			internal static extern string get_Key_64(IntPtr invoke);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_get_TempDir", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			internal static extern string get_TempDir_32(IntPtr invoke);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_get_TempDir", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			internal static extern string get_TempDir_64(IntPtr invoke);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_GetPrefString", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			internal static extern string GetPrefString_32(IntPtr invoke, string type);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_GetPrefString", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			[return: MarshalAs(UnmanagedType.BStr)]
			internal static extern string GetPrefString_64(IntPtr invoke, string type);

			/// <summary>
			/// Both GetPrefInt overloads bind to the same native entry point. This one passes a raw
			/// pointer and is used with IntPtr.Zero for reads, so no value reaches the native side.
			/// </summary>
			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_GetPrefInt", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern int GetPrefInt_32(IntPtr invoke, string type, IntPtr val);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_GetPrefInt", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern int GetPrefInt_64(IntPtr invoke, string type, IntPtr val);

			/// <summary>
			/// This overload passes the address of an int and is used by SetPrefInt. It therefore
			/// reaches the same native function as a read, only with a non-null value pointer.
			/// </summary>
			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_GetPrefInt", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern int GetPrefInt_32(IntPtr invoke, string type, [In] ref int val);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_GetPrefInt", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern int GetPrefInt_64(IntPtr invoke, string type, [In] ref int val);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_GetFileVersion", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern bool GetFileVersion_32(IntPtr invoke, string path, ref int major, ref int minor, ref int build, ref int rev);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_GetFileVersion", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern bool GetFileVersion_64(IntPtr invoke, string path, ref int major, ref int minor, ref int build, ref int rev);

			/// <summary>
			/// The native side allocates the reason as a BSTR, and the marshaller converts it into
			/// the out string.
			/// </summary>
			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_FileSignatureOK", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern bool FileSignatureOK_32(IntPtr invoke, string path, [MarshalAs(UnmanagedType.BStr)] out string outReason);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_FileSignatureOK", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern bool FileSignatureOK_64(IntPtr invoke, string path, [MarshalAs(UnmanagedType.BStr)] out string outReason);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_InstallLicense", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern bool InstallLicense_32(IntPtr invoke, string license, bool permanent);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_InstallLicense", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern bool InstallLicense_64(IntPtr invoke, string license, bool permanent);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_InstallTrialLicense", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern bool InstallTrialLicense_32(IntPtr invoke, string license);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_InstallTrialLicense", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern bool InstallTrialLicense_64(IntPtr invoke, string license);

			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_get_LicenseValid", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern bool get_LicenseValid_32(IntPtr invoke);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_get_LicenseValid", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl, SetLastError=true)]
			internal static extern bool get_LicenseValid_64(IntPtr invoke);

			/// <summary>
			/// Unlike the other declarations, these omit SetLastError. After this call,
			/// Marshal.GetLastWin32Error does not reflect any error it set.
			/// </summary>
			[DllImport("ABCpdf11-32.dll", EntryPoint="NSettings_ConfigureMSHtml", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
			internal static extern int ConfigureMSHtml_32(IntPtr invoke, int method, [MarshalAs(UnmanagedType.BStr)] out string outErr);
			[DllImport("ABCpdf11-64.dll", EntryPoint="NSettings_ConfigureMSHtml", ExactSpelling=true, CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
			internal static extern int ConfigureMSHtml_64(IntPtr invoke, int method, [MarshalAs(UnmanagedType.BStr)] out string outErr);
		}
		#endregion p/invoke

		#region License
		/// <summary>
		/// Unlike most members here, Version passes no handle, so its result does not depend on
		/// ManagedInvoke.Data.
		/// </summary>
		public static int Version
		{
			get
			{
				return Product.Uses32Bit ? N.get_Version_32() : N.get_Version_64();
			}
		}

		/// <summary>
		/// Returns the native pointer produced for this appDomainId. The struct arguments are
		/// forwarded by reference to the extern of the matching bitness.
		/// </summary>
		public static IntPtr InitializeCoreEngine(int appDomainId, ref ManagedMethodList methodList, ref StructSizeList structSizeList)
		{
			return Product.Uses32Bit ?
				N.InitializeCoreEngine_32(appDomainId, ref methodList, ref structSizeList) :
				N.InitializeCoreEngine_64(appDomainId, ref methodList, ref structSizeList);
		}
		/// <summary>
		/// Takes the same kind of appDomainId and pointer that InitializeCoreEngine deals in, and
		/// hands both to the native side unchanged.
		/// </summary>
		public static void FinalizeCoreEngine(int appDomainId, IntPtr invoke)
		{
			if (Product.Uses32Bit) N.FinalizeCoreEngine_32(appDomainId, invoke);
			else N.FinalizeCoreEngine_64(appDomainId, invoke);
		}

		/// <summary>
		/// The negative flag and the pointer are forwarded as given. The returned int comes
		/// straight from the native function.
		/// </summary>
		public static int AddRefCoreEngine(IntPtr invoke, bool negative)
		{
			return Product.Uses32Bit ? N.AddRefCoreEngine_32(invoke, negative) : N.AddRefCoreEngine_64(invoke, negative);
		}

		/// <summary>
		/// The license text is read from the native side on every call. Nothing is cached here.
		/// </summary>
		public static string get_License()
		{
			return Product.Uses32Bit ? N.get_License_32(ManagedInvoke.Data) : N.get_License_64(ManagedInvoke.Data);
		}
		/// <summary>
		/// Forwards the string unchanged. Any validation of it happens natively.
		/// </summary>
		public static void put_License(string val)
		{
			if (Product.Uses32Bit) N.put_License_32(ManagedInvoke.Data, val);
			else N.put_License_64(ManagedInvoke.Data, val);
		}

		public static string get_Licensee()
		{
			return Product.Uses32Bit ? N.get_Licensee_32(ManagedInvoke.Data) : N.get_Licensee_64(ManagedInvoke.Data);
		}
		/// <summary>
		/// Returns the raw native integer. LicenseIsPro casts this value to the LicenseType enum.
		/// </summary>
		public static int LicenseType
		{
			get
			{
				return Product.Uses32Bit ? N.get_LicenseType_32(ManagedInvoke.Data) : N.get_LicenseType_64(ManagedInvoke.Data);
			}
		}
		/// <summary>
		/// Both accessors go to the native side, so a value just set is only read back if the
		/// native side stores it.
		/// </summary>
		public static bool LogErrors
		{
			get
			{
				return Product.Uses32Bit ? N.get_LogErrors_32(ManagedInvoke.Data) : N.get_LogErrors_64(ManagedInvoke.Data);
			}
			set
			{
				if (Product.Uses32Bit) N.put_LogErrors_32(ManagedInvoke.Data, value);
				else N.put_LogErrors_64(ManagedInvoke.Data, value);
			}
		}

		/// <summary>
		/// Casting accepts any integer, including undefined enum values. Only Professional and
		/// TimePeriod give true. For example, a native result that matches neither member returns
		/// false.
		/// </summary>
		public static bool LicenseIsPro()
		{
			WebAlvetor.ABCpdf11.LicenseType lt = (WebAlvetor.ABCpdf11.LicenseType)LicenseType;
			return lt == WebAlvetor.ABCpdf11.LicenseType.Professional || lt == WebAlvetor.ABCpdf11.LicenseType.TimePeriod;
		}

		/// <summary>
		/// Reads the IPCTransport preference each time the property is accessed. The value 1
		/// selects named pipes and 2 selects standard streams. Any other value, including 0, uses
		/// the OS rule below.
		/// </summary>
		public static InterProcessCommunication TaskGardenIPC
		{
			get
			{
				int pref = GetPrefInt("IPCTransport");
				switch (pref)
				{
					case 1: return InterProcessCommunication.NamedPipe;
					case 2: return InterProcessCommunication.StandardStreams;
					default:
						{
							// StandardStreams is the default. It is also what remains if reading
							// OSVersion throws, because the empty catch swallows the exception.
							InterProcessCommunication ipc = InterProcessCommunication.StandardStreams;
							try
							{
								OperatingSystem os = Environment.OSVersion;
								// Switches to named pipes only on Windows NT-family systems with a
								// major version below 6. For example, version 5.1 gives NamedPipe,
								// while 6.1 or 10.0 keeps StandardStreams.
								if (os.Platform == PlatformID.Win32NT && os.Version.Major < 6)
									ipc = InterProcessCommunication.NamedPipe;
							}
							catch { }
							return ipc;
						}
				}
			}
		}
		#endregion License

		#region Miscellaneous
		/// <summary>
		/// Returns the native int unchanged. Its meaning is defined by the native Register
		/// function.
		/// </summary>
		public static int Register()
		{
			return Product.Uses32Bit ? N.Register_32(ManagedInvoke.Data) : N.Register_64(ManagedInvoke.Data);
		}

		/// <summary>
		/// Like the other string getters, this gets a managed copy of a native BSTR on each call.
		/// </summary>
		public static string get_Key()
		{
			return Product.Uses32Bit ? N.get_Key_32(ManagedInvoke.Data) : N.get_Key_64(ManagedInvoke.Data);
		}

		public static string get_TempDir()
		{
			return Product.Uses32Bit ? N.get_TempDir_32(ManagedInvoke.Data) : N.get_TempDir_64(ManagedInvoke.Data);
		}

		/// <summary>
		/// The preference name is passed as a Unicode string. What comes back for an unknown name
		/// is decided natively.
		/// </summary>
		public static string GetPrefString(string type)
		{
			return Product.Uses32Bit ? N.GetPrefString_32(ManagedInvoke.Data, type) : N.GetPrefString_64(ManagedInvoke.Data, type);
		}

		/// <summary>
		/// Passes IntPtr.Zero as the value pointer, so the native function gets no value to apply
		/// and the call acts as a read. The returned int is the stored preference.
		/// </summary>
		public static int GetPrefInt(string type)
		{
			return Product.Uses32Bit ? N.GetPrefInt_32(ManagedInvoke.Data, type, IntPtr.Zero) : N.GetPrefInt_64(ManagedInvoke.Data, type, IntPtr.Zero);
		}

		/// <summary>
		/// Sends the address of val through the same native GetPrefInt entry point, which makes the
		/// call a write. Any nonzero native result gives true. For example, a result of 1 returns
		/// true and 0 returns false.
		/// </summary>
		public static bool SetPrefInt(string type, int val)
		{
			return (Product.Uses32Bit ? N.GetPrefInt_32(ManagedInvoke.Data, type, ref val) : N.GetPrefInt_64(ManagedInvoke.Data, type, ref val)) != 0;
		}

		/// <summary>
		/// The four version parts are passed by reference both ways. This wrapper does not set them
		/// when the native call returns false, so on failure they hold whatever the native side
		/// left there.
		/// </summary>
		public static bool GetFileVersion(string path, ref int major, ref int minor, ref int build, ref int rev)
		{
			return Product.Uses32Bit ?
				N.GetFileVersion_32(ManagedInvoke.Data, path, ref major, ref minor, ref build, ref rev) :
				N.GetFileVersion_64(ManagedInvoke.Data, path, ref major, ref minor, ref build, ref rev);
		}

		/// <summary>
		/// Clears reason first so it starts as null. The native out argument then overwrites it
		/// with the returned BSTR, which the marshaller turns into a managed string or null.
		/// </summary>
		public static bool FileSignatureOK(string path, ref string reason)
		{
			reason = null;
			return Product.Uses32Bit ? N.FileSignatureOK_32(ManagedInvoke.Data, path, out reason) : N.FileSignatureOK_64(ManagedInvoke.Data, path, out reason);
		}

		/// <summary>
		/// The permanent flag is forwarded unchanged. The result is the native success flag.
		/// </summary>
		public static bool InstallLicense(string license, bool permanent)
		{
			return Product.Uses32Bit ? N.InstallLicense_32(ManagedInvoke.Data, license, permanent) : N.InstallLicense_64(ManagedInvoke.Data, license, permanent);
		}

		/// <summary>
		/// Takes a license string just as InstallLicense does, but calls the separate native
		/// trial-install entry point and passes no permanent flag.
		/// </summary>
		public static bool InstallTrialLicense(string license)
		{
			return Product.Uses32Bit ? N.InstallTrialLicense_32(ManagedInvoke.Data, license) : N.InstallTrialLicense_64(ManagedInvoke.Data, license);
		}

		/// <summary>
		/// Queried natively on each call. A change made through put_License or InstallLicense is
		/// visible here only through the native state.
		/// </summary>
		public static bool get_LicenseValid()
		{
			return Product.Uses32Bit ? N.get_LicenseValid_32(ManagedInvoke.Data) : N.get_LicenseValid_64(ManagedInvoke.Data);
		}

		/// <summary>
		/// Sets outErr to null before the call, as FileSignatureOK does with reason. The native out
		/// argument then replaces it, and the int result is returned unchanged.
		/// </summary>
		public static int ConfigureMSHtml(int method, out string outErr)
		{
			outErr = null;
			return Product.Uses32Bit ? N.ConfigureMSHtml_32(ManagedInvoke.Data, method, out outErr) : N.ConfigureMSHtml_64(ManagedInvoke.Data, method, out outErr);
		}

		#endregion Miscellaneous
	}
}
