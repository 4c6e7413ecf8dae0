/*
 * Obtains timestamp tokens from a time-stamping authority over HTTP, using the BouncyCastle TSP
 * and CMS types. TimeStampCmsSignature parses CMS signed data and has the SHA-256 hash of the
 * first signer's signature value timestamped once. It then attaches that token to every signer as
 * the unsigned signature-time-stamp attribute and re-encodes the result. TimeStampDocumentDigest
 * timestamps a digest the caller already computed, and GetTSACertificates timestamps random bytes
 * only to read the certificates returned with the token. Each path goes through GetTimeStampToken,
 * which builds a request with a nonce, posts it and validates the response against that request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using WebAlvetor.Org.BouncyCastle.Cms;
using WebAlvetor.Org.BouncyCastle.Tsp;
using WebAlvetor.Org.BouncyCastle.Math;
using WebAlvetor.Org.BouncyCastle.Asn1;
using WebAlvetor.Org.BouncyCastle.Asn1.Cms;
using WebAlvetor.Org.BouncyCastle.Asn1.Pkcs;
using WebAlvetor.Org.BouncyCastle.X509.Store;
using WebAlvetor.Org.BouncyCastle.X509;
using Attribute = WebAlvetor.Org.BouncyCastle.Asn1.Cms.Attribute;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed class TimeStampCryptography
    {

        /// <summary>
        /// Set once by the constructor; GetRequest turns any user info in it into credentials.
        /// </summary>
        private Uri m_TsaServerUrl = null;
        public TimeStampCryptography(Uri tsaServerUrl)
        {
            m_TsaServerUrl = tsaServerUrl;
        }
        public Uri TsaServerUrl
        {
            get
            {
                return m_TsaServerUrl;
            }
        }
        public byte[] TimeStampCmsSignature(byte[] cmsSignature)
        {
            CmsSignedData cms = new CmsSignedData(cmsSignature);
            SignerInformationStore signerInfos = cms.GetSignerInfos();
            SignerInformation[] v = new SignerInformation[signerInfos.Count];
            TimeStampToken tsToken;
            byte[] tsTokenBytes = null;
            int ii = 0;
            foreach (SignerInformation signer in signerInfos.GetSigners())
            {
                // The token is requested only once, and later signers receive the same token
                // bytes.
                if (tsTokenBytes == null)
                {
                    byte[] signature = signer.GetSignature();
                    // The message imprint is the SHA-256 of the signer's signature value, which is
                    // what a signature timestamp covers.
                    byte[] msgImprintDigest = System.Security.Cryptography.SHA256.Create().ComputeHash(signature);
                    tsToken = GetTimeStampToken(msgImprintDigest, TspAlgorithms.Sha256);
                    tsTokenBytes = tsToken.GetEncoded();
                }

                /*
                    * Add the timestamp token to the signer information as
                    * an unsigned attribute.
                    */
                Asn1InputStream input = new Asn1InputStream(tsTokenBytes);
                // The encoded token is parsed back into an ASN.1 object so it can become the
                // single value of the attribute set.
                Asn1Object tsTokenDer = input.ReadObject();

                DerSet v2 = new DerSet(tsTokenDer);

                Attribute aa = new Attribute(PkcsObjectIdentifiers.IdAASignatureTimeStampToken, v2);

                Asn1EncodableVector v1 = new Asn1EncodableVector();
                v1.Add(aa);

                AttributeTable at = new AttributeTable(v1);

                // Each signer is rebuilt with this table as its whole unsigned attribute set, so
                // that signer's existing unsigned attributes are replaced rather than extended.
                v[ii] = SignerInformation.ReplaceUnsignedAttributes(signer, at);
                ii++;
            }

            SignerInformationStore newSignerInfos = new SignerInformationStore(v);
            // Keeps the rest of the CMS structure and swaps in the rebuilt signers.
            CmsSignedData signedData = CmsSignedData.ReplaceSigners(cms, newSignerInfos);
            return signedData.GetEncoded();
        }
        /// <summary>
        /// digest must already be computed with the algorithm named by algoOid; the method returns
        /// the encoded token.
        /// </summary>
        public byte[] TimeStampDocumentDigest(byte[] digest, string algoOid)
        {
            TimeStampToken tsToken = GetTimeStampToken(digest, algoOid);
            return tsToken.GetEncoded();
        }
        public List<X509Certificate> GetTSACertificates()
        {
            //Getting the certificates from the TSA server without a hashed token
            //is not possible. 
            System.Random rand = new Random();
            // The 32 random bytes are hashed only to give the request a valid SHA-256 imprint; the
            // token itself is then discarded.
            byte[] temp = new byte[32];
            rand.NextBytes(temp);
            TimeStampToken tsToken = GetTimeStampToken(System.Security.Cryptography.SHA256.Create().ComputeHash(temp), TspAlgorithms.Sha256);

            IX509Store certificates = tsToken.GetCertificates("Collection");
            List<X509Certificate> ret = new List<X509Certificate>();

            // A null selector matches every certificate in the store.
            foreach (X509Certificate o in certificates.GetMatches(null))
            {
                ret.Add(o);
            }
            return ret;
        }

        private TimeStampToken GetTimeStampToken(byte[] data, string algorithmOid)
        {
            TimeStampRequestGenerator generator = new TimeStampRequestGenerator();
            // Asks the TSA to include its certificate in the token, which GetTSACertificates
            // reads.
            generator.SetCertReq(true);

            // The nonce is sent with the request and checked again by Validate, which ties the
            // response to this request.
            BigInteger nonce = BigInteger.ProbablePrime(64, new Random());

            TimeStampRequest timeStampRequest = generator.Generate(algorithmOid, data, nonce);
            byte[] requestBytes = timeStampRequest.GetEncoded();

            WebRequest req = GetRequest(m_TsaServerUrl);

            req.Method = "POST";
            // The content type RFC 3161 defines for time-stamp queries.
            req.ContentType = "application/timestamp-query";
            req.ContentLength = requestBytes.Length;

            if (req is HttpWebRequest httpRequest)
                httpRequest.UserAgent = "ABCpdf";

            using (Stream stream = req.GetRequestStream())
            {
                stream.Write(requestBytes, 0, requestBytes.Length);
            }

            TimeStampResponse timeStampResponse;

            // The response stream is read inside the using blocks, before the response is
            // disposed.
            using (var resp = req.GetResponse())
            using (var respStream = new BufferedStream(resp.GetResponseStream()))
            {
                timeStampResponse = new TimeStampResponse(respStream);
            }

            // Checks the response against the request, including the nonce and message imprint,
            // and throws if they differ.
            timeStampResponse.Validate(timeStampRequest);
            return timeStampResponse.TimeStampToken;
        }

        /// <summary>
        /// Builds the web request. Credentials embedded in the URL as user:password are moved into
        /// a NetworkCredential and removed from the URL that is sent.
        /// </summary>
        private static WebRequest GetRequest(Uri uri)
        {
            WebRequest req;
            string userInfo = uri.UserInfo;
            if (String.IsNullOrEmpty(userInfo))
            {
                req = WebRequest.Create(uri);
            }
            else
            {
                int colonPos = userInfo.IndexOf(':');
                // User info without a colon is rejected.
                if (colonPos < 0)
                    throw PDFException.Create("URL contains malformed username:password pair.");
                string user = uri.AbsoluteUri;
                int i = user.IndexOf(userInfo);
                req = WebRequest.Create(user.Remove(i, userInfo.Length + 1));
                // Splits at the first colon, so the password part may itself contain colons.
                req.Credentials = new NetworkCredential(userInfo.Substring(0, colonPos), userInfo.Substring(colonPos + 1));
            }
            return req;
        }
    }
}
