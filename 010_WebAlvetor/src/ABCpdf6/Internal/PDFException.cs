/*
 * Carries the library's internal errors, and its static helpers turn any exception into one. An
 * existing PDFException passes through or gains a prefix. Any other exception is wrapped as the
 * inner exception under a message that ends in a period.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Web;

namespace WebAlvetor.ABCpdf6.Internal
{
	/// <summary>
	/// A special exception type used to signal internal errors.
	/// </summary>
	[Serializable]
	public sealed class PDFException : ApplicationException
	{
		#region Construction
		internal PDFException() : base() {}
		internal PDFException(string message) : base(message) { }
		internal PDFException(string message, Exception inner) : base(message, inner) { }
		internal PDFException(SerializationInfo info, StreamingContext context) : base(info, context) {}
		#endregion

		#region Transcode
		internal static PDFException Transcode(Exception ex)
		{
			return (ex is PDFException) ? (PDFException) ex : new PDFException(ex.Message, ex);
		}

		internal static PDFException Transcode(string message, string prefix, Exception ex)
		{
			PDFException pdf = ex as PDFException;
			if (pdf == null)
			{
				return Create(message, ex);
			}
			else
			{
				// Rebuilds with the prefix ahead of the old message, keeping its HResult and inner
				// exception instead of nesting the original.
				return Create(prefix + pdf.Message, pdf.HResult, pdf.InnerException);
			}
		}
		#endregion

		#region Create
		internal static PDFException Create(string msg)
		{
			// The HResult comes from the last Win32 error recorded on this thread.
			return Create(msg, Marshal.GetHRForLastWin32Error(), null);
		}

		internal static PDFException Create(string msg, Exception inner)
		{
			msg = msg.Trim();

			// Appends a period only when one is missing: "Bad file " becomes "Bad file.", and an
			// empty message stays empty.
			if (msg.Length > 0 && msg[msg.Length-1] != '.')
			{
				msg += '.';
			}
			return new PDFException(msg, inner);
		}

		internal static PDFException Create(string msg, int hresult, Exception inner)
		{
			PDFException pdf = Create(msg, inner);

			pdf.HResult = hresult;
			return pdf;
		}
		#endregion
	}
}
