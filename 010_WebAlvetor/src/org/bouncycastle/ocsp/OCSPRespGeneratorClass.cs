/*
 * Defines two small OCSP helpers: UnknownStatus, a certificate status with no data of its own, and
 * RequestObject, which holds a certificate ID and extensions until toRequest builds the ASN.1
 * Request.
 */
using org.bouncycastle.asn1;
using org.bouncycastle.asn1.ocsp;
using org.bouncycastle.asn1.x509;
using org.bouncycastle.x509;

namespace org.bouncycastle.ocsp
{
	internal class UnknownStatus : CertificateStatus
	{
		public UnknownStatus() :base()
		{
		}
	}

	internal class RequestObject
	{
		private CertificateID	certId;
		private X509Extensions	extensions;

		public RequestObject(
			CertificateID	certId,
			X509Extensions	extensions)
		{
			this.certId = certId;
			this.extensions = extensions;
		}

		public Request toRequest()
		{
			return new Request(certId.toASN1Object(), extensions);
		}
	}
}
