/*
 * Declares settings calls into ABCpdfCE3.dll that take no object handle: a license string, an
 * error-logging flag, an int version and a Register call returning an int. Unlike the object
 * wrappers, these use StdCall, so the callee pops its own arguments.
 */
namespace WebAlvetor.ABCpdf3 {
	internal class NSettings
	{
		/// <summary>
		/// The export names carry stdcall decoration: a leading underscore plus @ and the argument
		/// byte count, which is 0 for no arguments and 4 for the single-argument setters.
		/// ExactSpelling makes the runtime look up that exact name.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="_NSettings_get_License@0", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)][return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public static extern string get_License();

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="_NSettings_put_License@4", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void      put_License(string val);

		/// <summary>
		/// The flag is marshalled as a 4-byte Win32 BOOL both ways, so any nonzero result reads as
		/// true.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="_NSettings_get_LogErrors@0", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern bool get_LogErrors();

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="_NSettings_put_LogErrors@4", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern void      put_LogErrors(bool val);

		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="_NSettings_get_Version@0", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern int  get_Version();

		/// <summary>
		/// Register takes no arguments, and its int result is passed back unchecked, so callers
		/// must inspect it themselves.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ABCpdfCE3.dll", EntryPoint="_NSettings_Register@0", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall, CharSet=System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
		public static extern int  Register();
	}
}
