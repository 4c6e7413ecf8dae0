/*
 * Wraps an OCSP Request. Each getCertID call builds a new CertificateID from the request
 * certificate, and extensions pass through unchanged.
 */
using org.bouncycastle.asn1.ocsp;
using org.bouncycastle.asn1.x509;

namespace org.bouncycastle.ocsp 
{
	internal class Req
	{
		private Request req;
		public Req(Request req)
		{
			this.req = req;
		}

		public CertificateID getCertID() {
			return new CertificateID(req.getReqCert());
		}

		public X509Extensions getSingleRequestExtensions()
		{
			return req.getSingleRequestExtensions();
		}
	}
}
