/*
 * Declares native settings calls that, unlike the handle-based wrappers beside it, take no object
 * handle. These imports use stdcall, where the callee pops the arguments. They bind to decorated
 * export names whose @n suffix gives the argument bytes: @0 for no arguments and @4 for one 4-byte
 * value.
 */
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf5.Internal {
	internal sealed class NSettings	{

		[DllImport("ABCpdfCE5.dll", EntryPoint="_NSettings_get_License@0", ExactSpelling=true, CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Unicode, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_License();
		/// <summary>
		/// The string is sent as a UTF-16 pointer that is valid only during the call. The getter's
		/// BSTR is copied into a managed string and then freed by the marshaller.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="_NSettings_put_License@4", ExactSpelling=true, CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_License(string val);

		[DllImport("ABCpdfCE5.dll", EntryPoint="_NSettings_get_LogErrors@0", ExactSpelling=true, CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern bool get_LogErrors();
		[DllImport("ABCpdfCE5.dll", EntryPoint="_NSettings_put_LogErrors@4", ExactSpelling=true, CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern void put_LogErrors(bool val);

		[DllImport("ABCpdfCE5.dll", EntryPoint="_NSettings_get_Version@0", ExactSpelling=true, CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern int get_Version();

		[DllImport("ABCpdfCE5.dll", EntryPoint="_NSettings_Register@0", ExactSpelling=true, CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern int Register();

		/// <summary>
		/// As with get_License, the marshaller copies the BStr result into a managed string and
		/// frees the native BSTR.
		/// </summary>
		[DllImport("ABCpdfCE5.dll", EntryPoint="_NSettings_get_Key@0", ExactSpelling=true, CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Unicode, SetLastError=true)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string get_Key();

	}
}
