using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf4
{
	/// <summary>
	/// Exception from a PDF operation.
	/// </summary>
	internal sealed class PDFException : System.ApplicationException
	{
		// Standard constructor
		public PDFException() { }
		public PDFException(string message) : base(message) { }
		public PDFException(string message, Exception inner) : base(message, inner) { }

		// Transcode the current exception (so we can tell it's ABCpdf that generated it)
		internal static PDFException Transcode(Exception ex)
		{
			// Keeps the original exception as InnerException, so its stack trace and type are not
			// lost.
			return new PDFException(ex.Message, ex);
		}
		
		// Create a new PDFException, with given message (and get interop error code).
		internal static PDFException Create(string msg)
		{
			PDFException ex = new PDFException(msg);
			// This reads the error saved by the last P/Invoke marked SetLastError, so Create must
			// be called straight after the failing native call, before any other call overwrites
			// that error.
			ex.HResult = Marshal.GetHRForLastWin32Error();
			return ex;
		}
	}
}
