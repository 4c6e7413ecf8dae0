/*
 * Groups certificate and key helpers built on the Bouncy Castle library. CertificateStore loads
 * trusted X.509 certificates from files and checks whether a list of certificates chains up to one
 * of them. PrivateKeyFactory turns a PKCS#8 PrivateKeyInfo into key parameters chosen by its
 * algorithm identifier, and OCSPResp wraps an OCSP response and decodes its payload. ECPoint
 * implements point arithmetic on prime-field elliptic curves, and ParametersWithRandom pairs
 * cipher parameters with a SecureRandom.
 */
using System;
using System.Windows;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Resources;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using org.bouncycastle.crypto;
using org.bouncycastle.crypto.parameters;
using org.bouncycastle.security;
using org.bouncycastle.ocsp;
using org.bouncycastle.math.ec;
using WebAlvetor.ABCpdf7.Objects;
using WebAlvetor.ABCpdf7.Internal;
using WebAlvetor.ABCpdf7.Atoms;

namespace WebAlvetor.ABCpdf7 {
    /// <summary>
    /// Keeps trusted certificates together with the set of file names already loaded;
    /// VerifyCertificates checks a caller's list against them.
    /// </summary>
    class CertificateStore {

        private List<org.bouncycastle.x509.X509Certificate> mCertificates = new List<org.bouncycastle.x509.X509Certificate>();
        /// <summary>
        /// The keys are case-insensitive, so the same file named with different letter case is
        /// loaded only once.
        /// </summary>
        private HybridDictionary mFiles = new HybridDictionary(true);
        
        
        public CertificateStore() {}


        /// <summary>
        /// Returns a new array on every call, so callers can't change the store through it.
        /// </summary>
        public org.bouncycastle.x509.X509Certificate[] Certificates { get {
            org.bouncycastle.x509.X509Certificate[] certificates = new org.bouncycastle.x509.X509Certificate[mCertificates.Count];
            mCertificates.CopyTo(certificates);
            return certificates;
        } }


		public void AddFromFiles(string[] fileName) {
			foreach (string file in fileName) AddFromFile(file);
		}


        public void AddFromFile(string fileName) {
            // The name is recorded before the file is opened, so a file that fails to open or
            // parse isn't retried later; certificates read before a parse error stay in the list.
            if (mFiles.Contains(fileName)) return;
            mFiles.Add(fileName, true);
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
                org.bouncycastle.x509.X509CertificateParser parser = new org.bouncycastle.x509.X509CertificateParser(stream);
                // Reads certificates from the file until ReadCertificate returns null.
                while (true) {
                    org.bouncycastle.x509.X509Certificate certificate = parser.ReadCertificate();
                    if (certificate == null) break;
                    mCertificates.Add(certificate);
                }
            }
        }


        /// <summary>
        /// Every certificate has to be valid at calendar, and an empty list fails. The walk starts
        /// at certificates[0]. If any trusted certificate valid at calendar verifies the current
        /// one, the result is true; otherwise the walk moves to the first unused entry whose key
        /// verifies the current one, and fails when there is none. For example, with [leaf,
        /// intermediate] and a trusted root, the root doesn't verify leaf but intermediate does,
        /// and then the root verifies intermediate, giving true. The used array marks visited
        /// entries, so the walk ends within Length steps.
        /// </summary>
        public bool VerifyCertificates(org.bouncycastle.x509.X509Certificate[] certificates, DateTime calendar) {
            foreach (org.bouncycastle.x509.X509Certificate certificate in certificates) {
                if (certificate.isValid(calendar) == false) return false;
            }
            if (certificates.Length == 0) return false;
            bool[] used = new bool[certificates.Length];
            int current = 0;
            used[current] = true;
            while (true) {
                org.bouncycastle.x509.X509Certificate certificate = certificates[current];
                foreach (org.bouncycastle.x509.X509Certificate trustedCertificate in mCertificates) {
                    try {
                        // An exception from verify counts as no match, so the remaining trusted
                        // certificates are still tried.
                        if (trustedCertificate.isValid(calendar) && certificate.verify(trustedCertificate.getPublicKey())) return true;
                    } catch {}
                }
                int next = -1;
                for (int i = 0; i < certificates.Length; i++) {
                    if (!used[i] && IsSignedBy(certificate, certificates[i])) {
                        next = i;
                        break;
                    }
                }
                if (next < 0) return false;
                used[next] = true;
                current = next;
            }
        }


        /// <summary>
        /// True when issuer's public key verifies certificate's signature; any exception gives
        /// false.
        /// </summary>
        private static bool IsSignedBy(org.bouncycastle.x509.X509Certificate certificate, org.bouncycastle.x509.X509Certificate issuer) {
            try {
                return certificate.verify(issuer.getPublicKey());
            } catch {
                return false;
            }
        }


        /// <summary>
        /// Clearing mFiles as well lets the same files be loaded again.
        /// </summary>
        public void Clear() {
            mCertificates.Clear();
            mFiles.Clear();
        }


    }


}


namespace org.bouncycastle.security {


    class PrivateKeyFactory {

        /// <summary>
        /// Picks the key type by comparing the algorithm OID with RSA, Diffie-Hellman, ElGamal, DSA
        /// and EC in turn; any other OID throws.
        /// </summary>
        public static AsymmetricKeyParameter CreateKey(org.bouncycastle.asn1.pkcs.PrivateKeyInfo keyInfo) {
			

        	org.bouncycastle.asn1.x509.AlgorithmIdentifier algId = keyInfo.getAlgorithmId();
		    if (algId.getObjectId().Equals(org.bouncycastle.asn1.pkcs.PKCSObjectIdentifiers.rsaEncryption)) {
			    // An RSA key carries the full CRT set inside its private-key structure: modulus,
			    // both exponents, both primes, their exponents and the coefficient.
			    org.bouncycastle.asn1.pkcs.RSAPrivateKeyStructure keyStructure = new org.bouncycastle.asn1.pkcs.RSAPrivateKeyStructure((org.bouncycastle.asn1.ASN1Sequence)keyInfo.getPrivateKey());
			    return new RSAPrivateCrtKeyParameters(keyStructure.getModulus(), keyStructure.getPublicExponent(), keyStructure.getPrivateExponent(), keyStructure.getPrime1(), keyStructure.getPrime2(), keyStructure.getExponent1(), keyStructure.getExponent2(), keyStructure.getCoefficient());
            }

            if (algId.getObjectId().Equals(org.bouncycastle.asn1.pkcs.PKCSObjectIdentifiers.dhKeyAgreement)) {
                // For DH, ElGamal and DSA, the domain values come from the algorithm identifier's
                // parameters, and the private key itself is a bare integer x.
                org.bouncycastle.asn1.pkcs.DHParameter parameters = new org.bouncycastle.asn1.pkcs.DHParameter((org.bouncycastle.asn1.ASN1Sequence)keyInfo.getAlgorithmId().getParameters());
			    org.bouncycastle.asn1.DERInteger derX = (org.bouncycastle.asn1.DERInteger)keyInfo.getPrivateKey();
			    return new DHPrivateKeyParameters(derX.getValue(), new DHParameters(parameters.getP(),parameters.getG()));
            }

            if (algId.getObjectId().Equals(org.bouncycastle.asn1.oiw.OIWObjectIdentifiers.elGamalAlgorithm)) {
                org.bouncycastle.asn1.oiw.ElGamalParameter eg = new org.bouncycastle.asn1.oiw.ElGamalParameter((org.bouncycastle.asn1.ASN1Sequence)keyInfo.getAlgorithmId().getParameters());
                org.bouncycastle.asn1.DERInteger derX = (org.bouncycastle.asn1.DERInteger)keyInfo.getPrivateKey();
                return new ElGamalPrivateKeyParameters(derX.getValue(), new ElGamalParameters(eg.getP(), eg.getG()));
            }

            if (algId.getObjectId().Equals(org.bouncycastle.asn1.x9.X9ObjectIdentifiers.id_dsa)) {
                org.bouncycastle.asn1.x509.DSAParameter p = new org.bouncycastle.asn1.x509.DSAParameter((org.bouncycastle.asn1.ASN1Sequence)keyInfo.getAlgorithmId().getParameters());
			    org.bouncycastle.asn1.DERInteger derX = (org.bouncycastle.asn1.DERInteger)keyInfo.getPrivateKey();
			    return new DSAPrivateKeyParameters(derX.getValue(), new DSAParameters(p.getP(), p.getQ(), p.getG()));
            }

            if (algId.getObjectId().Equals(org.bouncycastle.asn1.x9.X9ObjectIdentifiers.id_ecPublicKey)) {
		        org.bouncycastle.asn1.x9.X962Parameters x962 = new org.bouncycastle.asn1.x9.X962Parameters((org.bouncycastle.asn1.ASN1Object)keyInfo.getAlgorithmId().getParameters());
                ECDomainParameters dp = null;
                // A named curve is looked up by OID in the X9.62 table; otherwise the parameters
                // are an explicit X9ECParameters sequence. Either way, the same five values build
                // the domain.
                if (x962.isNamedCurve()) {
                    org.bouncycastle.asn1.DERObjectIdentifier oid = (org.bouncycastle.asn1.DERObjectIdentifier)x962.getParameters();
                    org.bouncycastle.asn1.x9.X9ECParameters ecP = org.bouncycastle.asn1.x9.X962NamedCurves.getByOID(oid);
                    dp = new ECDomainParameters(ecP.getCurve(), ecP.getG(), ecP.getN(), ecP.getH(), ecP.getSeed());
                } else {
                    org.bouncycastle.asn1.x9.X9ECParameters ecP = new org.bouncycastle.asn1.x9.X9ECParameters((org.bouncycastle.asn1.ASN1Sequence)x962.getParameters());
                    dp = new ECDomainParameters(ecP.getCurve(), ecP.getG(), ecP.getN(), ecP.getH(), ecP.getSeed());
                }
			    // The private scalar comes from the SEC EC private-key structure and is paired
			    // with the domain built above.
			    org.bouncycastle.asn1.sec.ECPrivateKeyStructure ec = new org.bouncycastle.asn1.sec.ECPrivateKeyStructure((org.bouncycastle.asn1.ASN1Sequence)keyInfo.getPrivateKey());
                return new ECPrivateKeyParameters(ec.getKey(), dp);
            }

            throw new Exception("algorithm identifier in key not recognised");
		}

    }
}


namespace org.bouncycastle.ocsp {


    /// <summary>
    /// Holds a parsed OCSPResponse built from an existing object, from bytes or from a stream.
    /// </summary>
    class OCSPResp
    {

        private org.bouncycastle.asn1.ocsp.OCSPResponse resp;

        public OCSPResp(org.bouncycastle.asn1.ocsp.OCSPResponse resp)
        {
            this.resp = resp;
        }

        /// <summary>
        /// The byte form is parsed through a MemoryStream over the array.
        /// </summary>
        public OCSPResp(byte[] resp) : this(new MemoryStream(resp)){}

        public OCSPResp(Stream stream)
        {
            // Reads one ASN.1 object starting at the stream's current position.
            resp = org.bouncycastle.asn1.ocsp.OCSPResponse.getInstance(new org.bouncycastle.asn1.ASN1InputStream(stream).readObject());
        }

        /// <summary>
        /// Returns null when the response has no responseBytes, a BasicOCSPResp for the basic
        /// response type, and the raw octet string for any other type.
        /// </summary>
        public object getResponseObject() {
            org.bouncycastle.asn1.ocsp.ResponseBytes rb = resp.getResponseBytes();
            if (rb == null) return null;
            if (rb.getResponseType().Equals(org.bouncycastle.asn1.ocsp.OCSPObjectIdentifiers.id_pkix_ocsp_basic)) {
                try {
                    org.bouncycastle.asn1.ASN1InputStream inp = new org.bouncycastle.asn1.ASN1InputStream(new MemoryStream(rb.getResponse().getOctets()));
                    return new BasicOCSPResp(org.bouncycastle.asn1.ocsp.BasicOCSPResponse.getInstance(inp.readObject()));
                } catch (Exception e) {
                    // A decoding failure is rethrown as OCSPException, with the original as the
                    // inner exception.
                    throw new OCSPException("problem decoding object: " + e, e);
                }
            } else { 
                return rb.getResponse();
            }
        }

        public byte[] getEncoded()
        {
            // Re-encodes the held structure to its ASN.1 bytes.
            MemoryStream bOut = new MemoryStream();
            org.bouncycastle.asn1.ASN1OutputStream aOut = new org.bouncycastle.asn1.ASN1OutputStream(bOut);
            aOut.writeObject(resp);
            return bOut.ToArray();
        }
    }
}


namespace org.bouncycastle.math.ec
{
	/// <summary>
	/// Affine point on an elliptic curve that holds its curve and two field coordinates; Fp
	/// supplies the arithmetic for curves over a prime field.
	/// </summary>
	abstract class ECPoint
	{
		private ECCurve curve;

		private ECFieldElement x;
		private ECFieldElement y;

        public abstract byte[] getEncoded();

		public abstract ECPoint @add(ECPoint b);

		public abstract ECPoint subtract(ECPoint b);

		public abstract ECPoint twice();

		public abstract ECPoint multiply(BigInteger b);

		protected ECPoint(ECCurve curve, ECFieldElement x, ECFieldElement y)
		{
			this.curve = curve;
			this.x = x;
			this.y = y;
		}

		public ECFieldElement getX()
		{
			return x;
		}

		public ECFieldElement getY()
		{
			return y;
		}

		public override bool Equals(
			object other)
		{
			if (other == this)
			{
				return true;
			}

			if (!(other is ECPoint))
			{
				return false;
			}

			ECPoint o = (ECPoint)other;

			// Two points are equal when both coordinates match; the curve isn't compared.
			return x.Equals(o.x) && y.Equals(o.y);
		}

		public override int GetHashCode()
		{
            return base.GetHashCode();
        }

		internal class Fp
			: ECPoint
		{
			public Fp(ECCurve curve, ECFieldElement x, ECFieldElement y)
				: base(curve, x, y)
			{
			}

			/// <summary>
			/// Compressed encoding: a 0x03 prefix when y is odd and 0x02 when it is even, followed
			/// by the bytes x.toByteArray gives, so the total length is that array's length plus
			/// one.
			/// </summary>
			public override byte[] getEncoded() {
				byte PC;
                if (getY().toBigInteger().testBit(0)) {
                    PC = (byte) 0x03;
                } else {
                    PC = (byte) 0x02;
                }
                byte[] xBytes = getX().toBigInteger().toByteArray();
                byte[] retval = new byte[xBytes.Length + 1];
                retval[0] = PC;
                Array.Copy(xBytes, 0, retval, 1, xBytes.Length);
 				return retval;
			}

			/// <summary>
			/// Chord addition divides by x2 − x1, so points with equal x coordinates, P + P
			/// included, must not come here; twice handles doubling.
			/// </summary>
			public override ECPoint @add(ECPoint b)
			{
				// slope = (y2 - y1) / (x2 - x1)
				ECFieldElement gamma = b.y.subtract(y).divide(b.x.subtract(x));

				// x3 = slope^2 - x1 - x2
				ECFieldElement x3 = gamma.multiply(gamma).subtract(x).subtract(b.x);

				// y3 = slope * (x1 - x3) - y1
				ECFieldElement y3 = gamma.multiply(x.subtract(x3)).subtract(y);

				return new ECPoint.Fp(curve, x3, y3);
			}

			public override ECPoint twice()
			{
				// The constants 2 and 3 are lifted into the field so that every step stays in
				// field arithmetic.
				ECFieldElement two = curve.fromBigInteger(BigInteger.valueOf(2));
				ECFieldElement three = curve.fromBigInteger(BigInteger.valueOf(3));

				// slope = (3 * x1^2 + a) / (2 * y1)
				ECFieldElement gamma = x.multiply(x).multiply(three).@add(curve.getA()).divide(y.multiply(two));

				// x3: gamma * gamma - x1 - x1
				ECFieldElement x3 = gamma.multiply(gamma).subtract(x.multiply(two));

				// y3 = slope * (x1 - x3) - y1
				ECFieldElement y3 = gamma.multiply(x.subtract(x3)).subtract(y);

				return new ECPoint.Fp(curve, x3, y3);
			}

			public override ECPoint subtract(ECPoint p2)
			{
				// P − Q is computed as P + (x2, −y2).
				return @add(new ECPoint.Fp(curve, p2.x, p2.y.negate()));
			}

			/// <summary>
			/// Signed-digit multiplication compares h = 3k with k bit by bit, from the
			/// second-highest bit of h down to bit 1. At each bit R is doubled, then this point is
			/// added where h has a 1 and k a 0, and subtracted where h has a 0 and k a 1. For
			/// example, k = 5 gives h = 15: at bit 2, R = 2P and nothing is added; at bit 1, R =
			/// 4P, h has 1 and k has 0, so R becomes 5P.
			/// </summary>
			public override ECPoint multiply(BigInteger k)
			{
				BigInteger e = k;
				BigInteger h = e.multiply(BigInteger.valueOf(3));

				ECPoint R = this;

				for (int i = h.bitLength() - 2; i > 0; --i)
				{
					R = R.twice();

					if (h.testBit(i) && !e.testBit(i))
					{
						R = R.@add(this);
					}
					else if (!h.testBit(i) && e.testBit(i))
					{
						R = R.subtract(this);
					}
				}

				return R;
			}
		}
	}
}


namespace org.bouncycastle.crypto.parameters
{


    /// <summary>
    /// Pairs cipher parameters with the SecureRandom to use alongside them.
    /// </summary>
    class ParametersWithRandom: CipherParameters
    {

        private SecureRandom random;
        private CipherParameters parameters;

        public ParametersWithRandom(CipherParameters parameters, SecureRandom random)
        {
            this.random = random;
            this.parameters = parameters;
        }

        public ParametersWithRandom(CipherParameters parameters)
        {
            this.random = null;
            this.parameters = parameters;
        }

        public SecureRandom getRandom()
        {
            // Created on first request when none was given; later calls return the same instance.
            if (random == null) random = new SecureRandom();
            return random;
        }

        public CipherParameters getParameters()
        {
            return parameters;
        }

    }

}
