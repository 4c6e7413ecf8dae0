/*
 * Collects X.509 certificates and builds a CMS (PKCS#7) SignedData blob for PDF signatures.
 * CertificateCache gathers certificates from .NET objects, files or byte arrays into one
 * collection and skips duplicates by thumbprint. ABCCMSSigner either loads a signing certificate
 * with its chain, or reads certificates from an existing CMS signature or a timestamp server. It
 * then hashes content, signs the authenticated attributes and encodes the SignedData, while
 * keeping a running size estimate used to reserve space. Its PAdES helpers fetch OCSP responses
 * and CRLs over HTTP for long-term validation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using WebAlvetor.ABCpdf.Crypto.CMS;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using WebAlvetor.Org.BouncyCastle.Asn1;
using WebAlvetor.Org.BouncyCastle.X509;
using WebAlvetor.Org.BouncyCastle.Crypto.Parameters;
using System.IO;
using System.Net;
using WebAlvetor.Org.BouncyCastle.Ocsp;
using WebAlvetor.Org.BouncyCastle.Asn1.Cms;
using WebAlvetor.Org.BouncyCastle.Asn1.X509;
using WebAlvetor.Org.BouncyCastle.Asn1.Ocsp;
using X509Certificate = WebAlvetor.Org.BouncyCastle.X509.X509Certificate;
using X509Extension = WebAlvetor.Org.BouncyCastle.Asn1.X509.X509Extension;

namespace WebAlvetor.ABCpdf11.Internal
{
	#region CertificateCache

	/// <summary>
	/// Keeps certificates and their hash strings in two parallel lists that stay in step:
	/// AddInternal appends to both or to neither, and Clear empties both.
	/// </summary>
	internal sealed class CertificateCache
	{
		#region caching
		private X509Certificate2Collection mCertificates = new X509Certificate2Collection();
		private List<string> mCertificateHashes = new List<string>();

		public X509Certificate2Collection Certificates { get { return mCertificates; } }
		public List<string> CertificateHashes { get { return mCertificateHashes; } }

		private void AddInternal(X509Certificate2 cert)
		{
			// Duplicates are found by thumbprint, so the same certificate arriving from different
			// sources is stored once.
			string hash = cert.GetCertHashString();
			if (mCertificateHashes.Contains(hash))
				return;
			mCertificates.Add(cert);
			mCertificateHashes.Add(hash);
		}

		/// <summary>
		/// Reads certificates from the stream until the parser returns null, so a source holding
		/// several concatenated certificates adds all of them. Each one is re-encoded as a .NET
		/// X509Certificate2 before the duplicate check.
		/// </summary>
		private void AddInternal(Stream stream)
		{
			X509CertificateParser parser = new X509CertificateParser();
			X509Certificate cert;
			while ((cert = parser.ReadCertificate(stream)) != null)
			{
				X509Certificate2 dotNetcert2 = new X509Certificate2(cert.GetEncoded());
				AddInternal(dotNetcert2);
			}
		}

		public void Add(X509Certificate2 cert)
		{
			// The collection check comes first, and AddInternal then checks again by hash.
			if (!mCertificates.Contains(cert))
				AddInternal(cert);
		}

		public void Add(string filePath)
		{
			// The stream is opened read-only and is closed after parsing, even if parsing throws.
			using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
			{
				AddInternal(fs);
			}
		}

		public void Add(byte[] data)
		{
			using (MemoryStream ms = new MemoryStream(data, false))
			{
				AddInternal(ms);
			}
		}

		public void Add(string[] filePaths)
		{
			// Paths are handled in order, and an exception from one file stops the loop.
			// Certificates from earlier files stay in the cache.
			foreach (string filePath in filePaths)
				Add(filePath);
		}

		public void Clear()
		{
			mCertificates.Clear();
			mCertificateHashes.Clear();
		}

		#endregion
	}

	#endregion

	/// <summary>
	/// A class to support .NET cryptography.
	/// </summary>
	internal class ABCCMSSigner : PdfPKCS7
	{
		#region constructors

		/// <summary>
		/// Constructor used when no signing key is held. Given a CMS string, it takes certificates
		/// from that signature; otherwise it takes them from the timestamp server at tsaUrl. A
		/// failure in either case is rethrown as a PDFException with its own message.
		/// </summary>
		public ABCCMSSigner(Uri tsaUrl, Objects.Signature.Compliance compliance, string cmsSigString = null)
		{
			Compliance = compliance;
            if (cmsSigString != null)
            {
                try
                {
                    ProcessCMS(cmsSigString);
                }
                catch (Exception ex)
                {
                    throw PDFException.Transcode("Failed to obtain certificates from PDF signature.", "", ex);
                }
            }
            else
            {
                try
                {
                    certs = new TimeStampCryptography(tsaUrl).GetTSACertificates();
                }
                catch (Exception ex)
                {
                    throw PDFException.Transcode("Failed to obtain certificates from Timestamping Authority Server.", "", ex);
                }
            }
        }

		/// <summary>
		/// Constructor used for signing. It takes the signature algorithm from the certificate and
		/// the digest algorithm from digestAlgoOid, and registers the digest in digestalgos so
		/// GetEncodedCms lists it. The signing certificate's size counts twice in
		/// BaseCMSLengthEstimate. BuildCertificatePath then replaces certs with the full chain and
		/// adds each chain element's size again.
		/// </summary>
		public ABCCMSSigner(X509Certificate2 dotNetcert2, SecureString password, bool silent, Oid digestAlgoOid, Objects.Signature.Compliance compliance)
		{
			SigningCert = new ABCSigningCertificate(dotNetcert2, password);
			Silent = silent;

			digestEncryptionAlgorithm = SigningCert.DigestAlgorithmOid;

			SetAlgorithm(digestAlgoOid.Value);
			digestalgos[digestAlgorithm] = null;
			Compliance = compliance;
			version = signerversion = 1;
			certs = new List<X509Certificate>();
			certs.Add(new X509CertificateParser().ReadCertificate(dotNetcert2.GetRawCertData()));
			// signCert is taken from this one-entry list before BuildCertificatePath replaces
			// certs, so signCert keeps pointing at this parsed leaf.
			signCert = certs[0];
			BaseCMSLengthEstimate += 2 * dotNetcert2.RawData.Length;
			BuildCertificatePath(dotNetcert2);
		}

		#endregion

		#region fields

		public ABCSigningCertificate SigningCert { get; private set; }
		public string Reason { get; set; }
		public Objects.Signature.Compliance Compliance { get; private set; }
		/// <summary>
		/// Running total of raw certificate bytes, used as the input to GuessMaximumCmsLength.
		/// </summary>
		public int BaseCMSLengthEstimate { get; private set; }

		public bool Silent;

		private string hashAlgorithm = "2.16.840.1.101.3.4.2.1";//SHA256;

		/// <summary>
		/// Uppercase hex SHA-1 of the CMS signature bytes; only ProcessCMS sets it.
		/// </summary>
		public string SigDigestForVRIKey;

		#endregion

		#region methods

		/// <summary>
		/// Maps a signature algorithm OID to its hash OID (for example ID_SHA256RSA to ID_SHA256)
		/// for ComputeHash and the certificate hash. Any other OID is used unchanged as the hash
		/// OID.
		/// </summary>
		private void SetAlgorithm(string digestAlgo)
		{
			digestAlgorithm = digestAlgo;
			if (digestAlgorithm == ID_SHA1RSA)
				hashAlgorithm = ID_SHA1;
			else if (digestAlgorithm == ID_SHA256RSA)
				hashAlgorithm = ID_SHA256;
			else if (digestAlgorithm == ID_SHA384RSA)
				hashAlgorithm = ID_SHA384;
			else if (digestAlgorithm == ID_SHA512RSA)
				hashAlgorithm = ID_SHA512;
			else
				hashAlgorithm = digestAlgorithm;
		}

		/// <summary>
		/// The result of Build is not checked, and AllFlags tells the chain engine to ignore
		/// validation errors. certs therefore holds whatever elements were found, in chain order
		/// from the end-entity certificate, so certs[1] is the issuer when one was found.
		/// </summary>
		private void BuildCertificatePath(X509Certificate2 dotNetcert)
		{
			certs = new List<X509Certificate>();

			X509Chain chain = new X509Chain();
			chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllFlags;
			chain.Build(dotNetcert);

			X509CertificateParser parser = new X509CertificateParser();
			foreach (X509ChainElement e in chain.ChainElements)
			{
				certs.Add(parser.ReadCertificate(e.Certificate.GetRawCertData()));
				BaseCMSLengthEstimate += e.Certificate.RawData.Length;
			}
		}

        private void ProcessCMS(string cmsSigString)
        {
            byte[] content = new byte[cmsSigString.Length];
            for (int i = 0; i < cmsSigString.Length; i++)
            {
                content[i] = (byte)cmsSigString[i];
            }

            byte[] digest = System.Security.Cryptography.SHA1.Create().ComputeHash(content);
            StringBuilder hx = new StringBuilder(digest.Length * 2);
            // For example, digest bytes 0x0a and 0xff give "0aff", which is uppercased to "0AFF".
            foreach (var b in digest)
                hx.AppendFormat("{0:x2}", b);
            SigDigestForVRIKey = hx.ToString().ToUpper();

            System.Security.Cryptography.Pkcs.SignedCms signed =
                new System.Security.Cryptography.Pkcs.SignedCms();
            signed.Decode(content);
            if (signed.SignerInfos.Count > 0)
            {
                X509Certificate2 dotNetcert2 = signed.SignerInfos[0].Certificate;
                signCert = new X509CertificateParser().ReadCertificate(dotNetcert2.GetRawCertData());
            }
            certs = new List<X509Certificate>();
            foreach (X509Certificate2 dotNetcert2 in signed.Certificates)
            {
                certs.Add(new X509CertificateParser().ReadCertificate(dotNetcert2.GetRawCertData()));
            }

            if (certs.Count > 0)
                signCert = certs[0];

            // TSA certificates are collected in a separate list and appended after the loop, so
            // certs is not changed while it is being enumerated.
            List<X509Certificate> additionalCerts = new List<X509Certificate>();
            foreach (var cert in certs)
            {
                Uri uri = ABCCertInfo.GetTSAUri(cert);
                if (uri != null)
                    additionalCerts.AddRange(new TimeStampCryptography(uri).GetTSACertificates());
            }
            certs.AddRange(additionalCerts);
        }

        /// <summary>
        /// A wild guess, based loosely on indications found in the PDF spec that a CMS signature blob can be about
        /// 3000 bytes for every 1000 bytes of signer + chain + (for PAdES) timestamp server + chain + OCSP response.
        /// Given that the PDF signature algorithm prefers to expand hex blobs to their previous size, we'd rather overestimate
        /// and provide wasted space than have to reserve extra space later.
        /// </summary>
        internal int GuessMaximumCmsLength(int sigSizeMultiplier)
        {
            // Integer arithmetic with a 2000-byte floor. For example, an estimate of 3000 with
            // multiplier 30 gives 90000 / 10 = 9000, while an estimate of 500 gives 1500 and is
            // raised to 2000.
            return Math.Max(2000, (BaseCMSLengthEstimate * sigSizeMultiplier) / 10);
        }

		#endregion

		/// <summary>
		/// Get the subject name from the certificate
		/// </summary>
		/// <returns>the subject name</returns>
		public new String GetSignerName() {
			// Hides the base method and always reports the name from signCert.
			return GetSignerName(signCert);
		}
		
		/// <summary>
		/// Get the document hash for signing 
		/// </summary>
		/// <param name="content">The content to hash</param>
		/// <returns>the digest</returns>
		public byte[] ComputeHash(byte[] content)
		{
			byte[] hash = null;
			// Returns null when hashAlgorithm is none of the four listed OIDs.
			switch(hashAlgorithm)
			{
				case ID_SHA1:
					hash = System.Security.Cryptography.SHA1.Create().ComputeHash(content);
					break;
				case ID_SHA256:
					hash = System.Security.Cryptography.SHA256.Create().ComputeHash(content);
					break;
				case ID_SHA384:
					hash = System.Security.Cryptography.SHA384.Create().ComputeHash(content);
					break;
				case ID_SHA512:
					hash = System.Security.Cryptography.SHA512.Create().ComputeHash(content);
					break;
			}
			return hash;
		}

		/// <summary>
		/// Hashes the content, signs the DER SET of authenticated attributes, and wraps everything
		/// in ContentInfo{signedData, SignedData{version, digestAlgorithms, encapContentInfo, [0]
		/// certificates, signerInfos}}. The content itself is embedded only when pkcsSignedData is
		/// set.
		/// </summary>
		public byte[] GetEncodedCms(byte[] content)
		{
			byte[] sh = ComputeHash(content);
			MemoryStream bOut = new MemoryStream();
			Asn1OutputStream dout = new Asn1OutputStream(bOut);
			// The signature covers the attributes encoded as a DER SET, while the signer info
			// stores them under an implicit [0] tag. Both are built from the same hash sh so their
			// contents match.
			dout.WriteObject(new DerSet(GetAuthenticatedAttributes(sh)));
			dout.Close();

			digest = SigningCert.SignData(bOut.ToArray(), digestAlgorithm, Silent);

			// Algorithm Identifiers
			Asn1EncodableVector digestAlgorithms = new Asn1EncodableVector(new Asn1Encodable[0]);
			foreach (string Name in digestalgos.Keys)
			{
				AlgorithmIdentifier AlgoId = new AlgorithmIdentifier(new DerObjectIdentifier(Name), DerNull.Instance);
				digestAlgorithms.Add(AlgoId);
			}
			DerSet digestAlgorithm_c = new DerSet(digestAlgorithms);

			// Encapsulated Content Info
			Asn1EncodableVector v = new Asn1EncodableVector(new Asn1Encodable[0]);
			v.Add(new DerObjectIdentifier(ID_PKCS7_DATA));
			if (pkcsSignedData != null)
			{
				v.Add(new DerTaggedObject(0, new DerOctetString(pkcsSignedData)));
			}
			DerSequence contentinfo = new DerSequence(v);

			// Certificates
			Asn1EncodableVector C = new Asn1EncodableVector(new Asn1Encodable[0]);
			foreach (X509Certificate cert in certs)
			{
				// Each certificate is re-read as an ASN.1 object so that its encoded bytes are
				// embedded unchanged.
				Asn1InputStream tempstream = new Asn1InputStream(new MemoryStream(cert.GetEncoded()));
				C.Add(tempstream.ReadObject());
			}
			DerSet certificates_c = new DerSet(C);

			// SignerInfo
			Asn1EncodableVector signerinfo = new Asn1EncodableVector(new Asn1Encodable[0]);
			signerinfo.Add(new DerInteger(1));
			// The signer is identified by the issuer name taken from signCert's TBS certificate,
			// together with its serial number.
			IssuerAndSerialNumber encSid = new IssuerAndSerialNumber(new X509Name((Asn1Sequence)PdfPKCS7.GetIssuer(signCert.GetTbsCertificate())), new DerInteger(signCert.SerialNumber));
			signerinfo.Add(encSid);
			signerinfo.Add(new AlgorithmIdentifier(new DerObjectIdentifier(digestAlgorithm), DerNull.Instance));
			Asn1EncodableVector attribute = GetAuthenticatedAttributes(sh);
			signerinfo.Add(new DerTaggedObject(false, 0, new DerSet(attribute)));
			signerinfo.Add(new AlgorithmIdentifier(new DerObjectIdentifier(digestEncryptionAlgorithm), DerNull.Instance));
			signerinfo.Add(new DerOctetString(digest));
			Asn1EncodableVector body = new Asn1EncodableVector(new Asn1Encodable[0]);
			body.Add(new DerInteger(version));
			body.Add(digestAlgorithm_c);
			body.Add(contentinfo);
			body.Add(new DerTaggedObject(false, 0, certificates_c));
			body.Add(new DerSet(new DerSequence(signerinfo)));
			Asn1EncodableVector whole = new Asn1EncodableVector(new Asn1Encodable[0]);
			whole.Add(new DerObjectIdentifier(ID_PKCS7_SIGNED_DATA));
			whole.Add(new DerTaggedObject(0, new DerSequence(body)));
			bOut = new MemoryStream();
			dout = new Asn1OutputStream(bOut);
			dout.WriteObject(new DerSequence(whole));
			dout.Close();

			return bOut.ToArray();
		}

		/// <summary>
		/// Builds three attributes: content type set to data, message digest holding the given
		/// hash, and signing-certificate-v2 holding the signing certificate's hash computed with
		/// hashAlgorithm. That last structure carries only the hash, with no algorithm identifier
		/// or issuer serial.
		/// </summary>
		private Asn1EncodableVector GetAuthenticatedAttributes(byte[] digest)
		{
			Asn1EncodableVector contentType = new Asn1EncodableVector(new Asn1Encodable[0]);
			contentType.Add(new DerObjectIdentifier(ID_CONTENT_TYPE));
			contentType.Add(new DerSet(new DerObjectIdentifier(ID_PKCS7_DATA)));

			Asn1EncodableVector v = new Asn1EncodableVector(new Asn1Encodable[0]);
			v.Add(new DerObjectIdentifier(ID_MESSAGE_DIGEST));
			v.Add(new DerSet(new DerOctetString(digest)));

			Asn1EncodableVector sv = new Asn1EncodableVector(new Asn1Encodable[0]); 
			sv.Add(new DerObjectIdentifier(ID_ESS_CERTIFICATE_V2));
			Asn1EncodableVector v2 = new Asn1EncodableVector(new Asn1Encodable[0]);
			v2.Add(new DerSequence(new DerSequence(new DerOctetString(SigningCert.GetCertHash(hashAlgorithm)))));
			sv.Add(new DerSet(new DerSequence(v2)));

			Asn1EncodableVector whole = new Asn1EncodableVector(new Asn1Encodable[0]);
			whole.Add(new DerSequence(contentType));
			whole.Add(new DerSequence(v));
			whole.Add(new DerSequence(sv));
			return whole;
		}
		

		#region PAdES
		internal bool TimestampIsRequired()
		{
			// True only for the PAdES levels B_T, B_LT and B_LTA.
			return
				   Compliance == Objects.Signature.Compliance.PAdES_B_T
				|| Compliance == Objects.Signature.Compliance.PAdES_B_LT
				|| Compliance == Objects.Signature.Compliance.PAdES_B_LTA;
		}

		internal Uri GetSigningCertTSAUri()
		{
			return ABCCertInfo.GetTSAUri(signCert);
		}
		/// <summary>
		/// Queries every OCSP URL listed in each certificate in certs and skips null responses. An
		/// exception for one certificate abandons that certificate's remaining URLs, and the loop
		/// continues with the next certificate.
		/// </summary>
		internal List<byte[]> GetOcspResp()
		{
			List<byte[]> ocspRepo = new List<byte[]>();
			foreach (var cert in certs)
			{
				try
				{
					ABCCertInfo info = new ABCCertInfo(cert);
					if (info.OCSPUrls.Count > 0)
					{
						foreach (var s in info.OCSPUrls)
						{
							byte [] resp = GetOcspResp(s);
							if (resp != null)
								ocspRepo.Add(resp);
						}

					}
				}
				catch (Exception)
				{
				}
			}
			return ocspRepo;
		}

		private byte[] GetOcspResp(string ocspUrl)
		{
			// Fewer than two certificates gives null. The request always identifies certs[1] by
			// SHA-1 and its serial number, whichever certificate the URL came from.
			if (certs.Count < 2)
				return null;
			OcspResp ocspResp = null;
			OcspReqGenerator gen = new OcspReqGenerator();
			CertificateID cid = new CertificateID(ID_SHA1, certs[1], certs[1].SerialNumber);
			gen.AddRequest(cid);
			Hashtable dct = new Hashtable();
			// The nonce is the bytes of a fresh GUID, wrapped in one octet string and then encoded
			// inside another, so each request differs.
			dct[OcspObjectIdentifiers.PkixOcspNonce] = new X509Extension(false, new DerOctetString(new DerOctetString(Guid.NewGuid().ToByteArray()).GetEncoded()));
			X509Extensions sss = new X509Extensions(dct);
			gen.SetRequestExtensions(sss);

			byte[] req = gen.Generate().GetEncoded();
			
            HttpWebRequest con = (HttpWebRequest)WebRequest.Create(ocspUrl);
			con.ContentLength = req.Length;
            con.ContentType = "application/ocsp-request";
            con.Accept = "application/ocsp-response";
			con.Method = "POST";
			Stream ois = con.GetRequestStream();
			ois.Write(req, 0, req.Length);
			ois.Close();
			HttpWebResponse response = (HttpWebResponse)con.GetResponse();
			// A status other than OK throws, and the exception reaches the catch in the
			// list-returning GetOcspResp.
			if (response.StatusCode != HttpStatusCode.OK) {
				throw new PDFException("invalid.http.response.1" + response.StatusCode);
			}
			using (Stream inp = (Stream)response.GetResponseStream()) {
				ocspResp = new OcspResp(inp);
				// An OCSP response status of 0 means success; any other status makes the method
				// return null.
				if (ocspResp.Status != 0) {
					ocspResp = null;
				}
				inp.Close();
				response.Close();
			}
			if (ocspResp == null)
				return null;
			return ocspResp.GetEncoded();
		}

		internal List<byte[]> GetOnlineCRL()
		{
			// Downloads each CRL distribution point of certs[1] and returns the raw bytes in URL
			// order. With fewer than two certificates the list is empty. A failed download
			// propagates to the caller, because nothing here catches it.
			List<byte[]> crlList = new List<byte[]>();

			if (certs.Count >= 2)
			{
				ABCCertInfo info = new ABCCertInfo(certs[1]);
				foreach (var s in info.CRLDistributionPointUrls)
				{
					WebClient wc = new WebClient();
					byte[] resp = wc.DownloadData(s);
					crlList.Add(resp);
				}
			}
			return crlList;
		}

		#endregion

	}
}
