/*
 * Exception that carries a message and, optionally, the exception that caused it.
 */
namespace org.bouncycastle.ocsp {
	using System;

	class OCSPException
		: Exception
	{
		public OCSPException(string msg) : base(msg)
		{
		}

		public OCSPException(string msg, Exception ex) : base(msg, ex)
		{
		}
	}
}
