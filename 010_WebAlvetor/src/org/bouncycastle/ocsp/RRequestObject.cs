/*
 * Holds a certificate ID and extensions until toRequest builds an ASN.1 Request from them.
 */
namespace org.bouncycastle.ocsp {
	using org.bouncycastle.asn1.x509;

	class RRequestObject
	{
		private CertificateID	certId;
		private X509Extensions	extensions;

		public RRequestObject(
			CertificateID			certId,
			org.bouncycastle.asn1.x509.X509Extensions extensions)
		{
			this.certId = certId;
			this.extensions = extensions;
		}

		/// <summary>
		/// Converts the certificate ID afresh on each call and passes the stored extensions through
		/// unchanged.
		/// </summary>
		public org.bouncycastle.asn1.ocsp.Request toRequest()
		{
			return new org.bouncycastle.asn1.ocsp.Request(certId.toASN1Object(), extensions);
		}
	}
}
