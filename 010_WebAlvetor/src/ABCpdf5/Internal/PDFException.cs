using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf5.Internal
{
	/// <summary>
	/// Create reads the last Win32 error, so call it right after the failing native call, before
	/// another call overwrites it.
	/// </summary>
	internal sealed class PDFException : System.ApplicationException
	{
		#region ** constructors

		public PDFException() {}
		public PDFException(string message) : base(message) {}
		public PDFException(string message, Exception inner) : base(message, inner) {}

		#endregion

		#region ** public

		// transcoder (any exception)
		static internal PDFException Transcode(System.Exception ex)
		{
			// Keeps the original as inner exception so its type and stack trace survive, while the
			// message reads the same.
			return new PDFException(ex.Message, ex);
		}

		// factory (exceptions in dll call sites)
		static internal PDFException Create(string msg)
		{
			// create managed exception
			PDFException ex = new PDFException(msg);

			// add native error code
			ex.HResult = System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error();

			// return exception
			return ex;
		}

		#endregion

	}
	
}
