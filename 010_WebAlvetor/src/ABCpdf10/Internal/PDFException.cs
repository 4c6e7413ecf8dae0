using System;
using System.Runtime.Serialization;

namespace WebAlvetor.ABCpdf10.Internal {

	/// <summary>
	///     Represents an ABCpdf exception that is thrown when a quasi-specific, ABCpdf-ish exception occurs. It can also contain a reference to the inner exception that was the indirect cause of this exception.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly")]
	[Serializable]
	public sealed class PDFException : ApplicationException {
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int _retryTask;

		internal PDFException() { }
		internal PDFException(string message) : base(message) { }
		internal PDFException(string message, Exception inner) : base(message, inner) { }
		/// <summary>
		/// Restores the retry marker written by GetObjectData; the key names must stay identical in
		/// both places.
		/// </summary>
		internal PDFException(SerializationInfo info, StreamingContext context) : base(info, context) {
			_retryTask = info.GetInt32("RetryTask");
		}
		[System.Security.SecurityCritical]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("RetryTask", _retryTask);
		}


		internal int RetryTask {
			get { return _retryTask; }
			set { _retryTask = value; }
		}


		// Convert the Exception to a ABCpdf Exception, retaining the inner exception.
		// Log the exception.
		internal static PDFException Transcode(Exception ex) {
			var options = new Options(); // default does logging
			return options.Transcode(ex);
		}

		// Convert the Exception to a PDFException with a message. 
		internal static PDFException Transcode(string message, string prefix, Exception ex) {
			var options = new Options(); // default does logging
			return options.Transcode(message, prefix, ex);
		}


		// like Transcode but if the Exception is a Target/Reflection exception, look inside as well
		internal static PDFException TranscodeTarget(string message, string prefix, Exception ex) {
			var options = new Options(); // default does logging
			return options.TranscodeTarget(message, prefix, ex);
		}


		// Create a new ABCpdf Exception.
		// Log the exception.
		// with a message 
		internal static PDFException Create(string msg) {
			var options = new Options(); // default does logging
			return options.Create(msg);
		}

		// with a message  and an HResult
		internal static PDFException Create(string msg, int hresult, Exception inner) {
			var options = new Options(); // default does logging
			return options.Create(msg, hresult, inner);
		}

		// with Exception to a ABCpdf Exception, retaining the inner exception
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		internal static PDFException Create(string msg, Exception inner) {
			var options = new Options(); // default does logging
			return options.Create(msg, inner);
		}


		// return entire exception stack, all exceptions' messages
		internal static string GetFullMessage(Exception e) {
			var msg = "";
			// Stops after 20 levels so a very deep or cyclic inner chain cannot loop forever;
			// empty messages are skipped.
			for (int i = 0; i < 20; i++) {
				if (e == null)
					break;
				if (e.Message.Length > 0) {
					if (i > 0)
						msg += " ";
					msg += e.Message;
				}
				e = e.InnerException;
			}
			return msg;
		}

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct Options {
			/// <summary>
			/// Default struct value is false, so every static helper logs when XSettings.LogErrors
			/// is on.
			/// </summary>
			public bool NoLog;

			public PDFException Transcode(Exception ex) {
				// An existing PDFException is returned as is and is not logged again.
				var e = ex as PDFException;
				if (e != null)
					return e;

				e = new PDFException(ex.Message, ex);

				if (!NoLog && XSettings.LogErrors)
					Log.Error(GetFullMessage(e));

				return e;
			}

			public PDFException Transcode(string message, string prefix, Exception ex) {
				var e = ex as PDFException;
				if (e == null)
					return Create(message, ex);

				// An existing PDFException is rebuilt with the prefix added, keeping its HResult
				// and inner exception, so the chain does not gain a redundant level.
				return Create(prefix + e.Message, e.HResult, e.InnerException);
			}

			public PDFException TranscodeTarget(string message, string prefix, Exception ex) {
				var e = ex as PDFException;

				// unlike Transcode(), which requires a PDFException
				// Transcode target will also take a Reflection/TargetInvocation/TargetParameter exception
				// and pull out the PDFException ourselves.
				if (e == null && ex.InnerException != null) {
					if (ex is System.Reflection.TargetInvocationException || ex is System.Reflection.TargetParameterCountException || ex is System.Reflection.TargetException) {
						ex = ex.InnerException;
						e = ex as PDFException;
					}
				}
				if (e == null)
					return Create(message, ex);

				return Create(prefix + e.Message, e.HResult, e.InnerException);
			}

			public PDFException Create(string msg) {
				// get the last HRESULT if we can
				return Create(msg, SafeUtils.Marshal_GetHRForLastWin32Error(), null);
			}

			/// <summary>
			/// A message naming a Windows error but no inner exception gets a matching system
			/// exception as its cause; since that call passes a non-null inner, it never recurses a
			/// second time.
			/// </summary>
			public PDFException Create(string msg, Exception inner) {
				// if there is no inner exception, try to recover a windows error from the message
				if (inner == null) {
					Exception e = ExtractWinErrorFromMessage(msg);
					if (e != null) {
						return Create(msg, e);
					}
				}

				// Trims, then appends a full stop unless the text already ends in '.', '!' or '?',
				// so "Bad page" becomes "Bad page." and an empty message stays empty.
				msg = msg.Trim();
				if (msg.Length > 0) {
					char ch = msg[msg.Length - 1];
					if (ch != '.' && ch != '!' && ch != '?')
						msg += '.';
				}
				var e2 = new PDFException(msg, inner);
				if (!NoLog && XSettings.LogErrors)
					Log.Error(GetFullMessage(e2));
				return e2;
			}

			public PDFException Create(string msg, int hresult, Exception inner) {
				if (inner == null) {
					inner = GetExceptionForHRSansCOMException(hresult);
				}

				var e = Create(msg, inner);
				// Set after Create so the given code replaces whatever HResult the constructor
				// assigned, even when no inner exception was found for it.
				e.HResult = hresult;
				return e;
			}

			// stands in for SafeUtils.Marshal_GetExceptionForHR(hr)
			private static Exception GetExceptionForHRSansCOMException(int hr) {
				Exception e = SafeUtils.Marshal_GetExceptionForHR(hr);
				// COM exceptions are dropped so a generic wrapper never becomes the cause; the
				// caller then proceeds with a null inner exception.
				if (e is System.Runtime.InteropServices.COMException) // we don't want COMExceptions
					return null;
				return e;
			}

			/// <summary>
			///     Extracts the windows error from the given message, if present.
			/// </summary>
			/// <param name="msg">The message.</param>
			/// <returns>The exception for the windows error if the message contains "Windows error", otherwise null.</returns>
			private static Exception ExtractWinErrorFromMessage(string msg) {
				if (String.IsNullOrEmpty(msg))
					return null;
				var rc = new System.Text.RegularExpressions.Regex(@"Windows error (\d+)");
				int winerr;
				// A missing or non-numeric match leaves the group value empty, so TryParse fails
				// and null is returned; a number too large for Int32 also fails here.
				bool found = Int32.TryParse(rc.Match(msg).Groups[1].Value, out winerr);
				if (!found)
					return null;

				int hr = WebAlvetor.ABCpdf10.Internal.HResult.FromWin32(winerr);
				return GetExceptionForHRSansCOMException(hr);
			}
		}
	}
}
