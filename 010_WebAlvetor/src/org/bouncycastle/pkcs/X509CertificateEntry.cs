/*
 * Pairs an X509 certificate with a PKCS12 attribute table. The one-argument constructor supplies a
 * new empty Hashtable, so the base always gets a table.
 */
using org.bouncycastle.x509;

namespace org.bouncycastle.pkcs 
{
	internal class X509CertificateEntry : PKCS12Entry
	{
		private X509Certificate cert;

		public X509CertificateEntry(X509Certificate cert) : base(new System.Collections.Hashtable())
		{
			this.cert = cert;
		}

		public X509CertificateEntry(X509Certificate cert, System.Collections.Hashtable attributes) : base(attributes)
		{
			this.cert = cert;
		}

		public X509Certificate getCertificate() {
			return cert;
		}
	}
}
