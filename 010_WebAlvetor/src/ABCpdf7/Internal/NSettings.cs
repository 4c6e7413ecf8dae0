/*
 * Exposes the native engine's version, startup and shutdown, license, error-logging, key and
 * temp-directory settings to managed code as static calls. Each public method asserts
 * unmanaged-code permission and forwards its arguments to a private P/Invoke declaration,
 * returning the native result as is. Apart from get_Version, InitializeCoreEngine and
 * FinalizeCoreEngine, every wrapper passes ManagedInvoke.Data as the first native argument.
 * InitializeCoreEngine returns an IntPtr, and FinalizeCoreEngine takes an app domain id and an
 * IntPtr of that kind.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace WebAlvetor.ABCpdf7.Internal {
	/// <summary>
	/// Every import uses the Cdecl calling convention and ExactSpelling, so the runtime binds to
	/// the exact export name without trying A or W suffixes. SetLastError lets callers read
	/// Marshal.GetLastWin32Error after any call.
	/// </summary>
	internal static class NSettings {

		// native entry points
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_get_Version", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		private static extern Int32 _get_Version();

		/// <summary>
		/// The two structures are passed by reference, and the In attribute tells the marshaler not
		/// to copy them back after the call.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_InitializeCoreEngine", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		private static extern IntPtr _InitializeCoreEngine(Int32 appDomainId, [In] ref ManagedMethodList methodList, [In] ref StructSizeList structSizeList);

		/// <summary>
		/// Takes an app domain id and an IntPtr, the same types that InitializeCoreEngine receives
		/// and returns.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_FinalizeCoreEngine", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		private static extern void _FinalizeCoreEngine(Int32 appDomainId, IntPtr invoke);

		/// <summary>
		/// The BStr return makes the marshaler copy the native BSTR into a managed string and then
		/// free the native copy.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_get_License", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern String _get_License(IntPtr inInvoke);

		/// <summary>
		/// CharSet.Unicode passes the managed string to native code as UTF-16 characters.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_put_License", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		private static extern void _put_License(IntPtr inInvoke, String val);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_get_LicenseType", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		private static extern Int32 _get_LicenseType(IntPtr inInvoke);

		/// <summary>
		/// A Boolean with no MarshalAs is marshaled as a 4-byte Win32 BOOL, so any nonzero native
		/// value reads as true.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_get_LogErrors", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		private static extern Boolean _get_LogErrors(IntPtr inInvoke);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_put_LogErrors", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		private static extern void _put_LogErrors(IntPtr inInvoke, Boolean val);

		/// <summary>
		/// The Int32 result is handed back to callers unchanged, with no checking here.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_Register", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		private static extern Int32 _Register(IntPtr inInvoke);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_get_Key", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern String _get_Key(IntPtr inInvoke);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_get_TempDir", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		private static extern String _get_TempDir(IntPtr inInvoke);

		/// <summary>
		/// The permanent flag is passed through as a 4-byte BOOL alongside the UTF-16 license text.
		/// </summary>
		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_InstallLicense", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		private static extern Boolean _InstallLicense(IntPtr inInvoke, String license, Boolean permanent);

		[DllImport("ABCpdfCE7.dll", EntryPoint = "NSettings_InstallTrialLicense", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		private static extern Boolean _InstallTrialLicense(IntPtr inInvoke, String license);

		// methods
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 get_Version() {
			// Unlike the later wrappers, this call passes no handle argument.
			return _get_Version();
		}

		/// <summary>
		/// The permission assert stops the runtime's security stack walk at this frame. As a
		/// result, callers that lack unmanaged-code permission can still reach the native call
		/// through this method.
		/// </summary>
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static IntPtr InitializeCoreEngine(Int32 appDomainId, ref ManagedMethodList methodList, ref StructSizeList structSizeList) {
			return _InitializeCoreEngine(appDomainId, ref methodList, ref structSizeList);
		}

		/// <summary>
		/// This wrapper only forwards its arguments. It does not check whether the IntPtr is zero.
		/// </summary>
		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void FinalizeCoreEngine(Int32 appDomainId, IntPtr invoke) {
			_FinalizeCoreEngine(appDomainId, invoke);
		}

		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static string get_License() {
			// ManagedInvoke.Data is read again on every call, so each wrapper uses whatever value
			// it holds at that moment.
			return _get_License(ManagedInvoke.Data);
		}

		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_License(String val) {
			_put_License(ManagedInvoke.Data, val);
		}

		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 get_LicenseType() {
			return _get_LicenseType(ManagedInvoke.Data);
		}

		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Boolean get_LogErrors() {
			return _get_LogErrors(ManagedInvoke.Data);
		}

		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static void put_LogErrors(Boolean val) {
			_put_LogErrors(ManagedInvoke.Data, val);
		}

		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Int32 Register() {
			return _Register(ManagedInvoke.Data);
		}

		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static String get_Key() {
			return _get_Key(ManagedInvoke.Data);
		}

		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static String get_TempDir() {
			return _get_TempDir(ManagedInvoke.Data);
		}

		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Boolean InstallLicense(String license, Boolean permanent) {
			// The Boolean result comes straight from native code. No exception is raised here when
			// it is false.
			return _InstallLicense(ManagedInvoke.Data, license, permanent);
		}

		[SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static Boolean InstallTrialLicense(String license) {
			// Same pattern as InstallLicense but without a permanent flag. The license string is
			// passed through unchanged.
			return _InstallTrialLicense(ManagedInvoke.Data, license);
		}
	}
}
