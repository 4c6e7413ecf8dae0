/*
 * Wraps interop failures in one exception type: Transcode keeps the caught exception as
 * InnerException, while Create stores the last Win32 error as HResult, e.g. error 5 becomes
 * 0x80070005.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf3 {
	internal class PDFException : ApplicationException {
		public PDFException() {
		} public PDFException(string message)
			: base(message) {
		} public PDFException(string message, Exception inner)
			: base(message, inner) {
		}

		internal static PDFException Transcode(Exception ex) {
			return new PDFException(ex.Message, ex);
		}

		/// <summary>
		/// Call Create immediately after the failing native call, since any later call declared
		/// with SetLastError overwrites the saved error.
		/// </summary>
		internal static PDFException Create(string msg) {
			PDFException exc = new PDFException(msg);
			exc.HResult = Marshal.GetHRForLastWin32Error();
			return exc;
		}
	}
}
