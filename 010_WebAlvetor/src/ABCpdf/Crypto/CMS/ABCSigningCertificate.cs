/*
 * Wraps a Windows certificate that has a private key and produces raw RSA or DSA signatures with
 * it. The constructor picks an algorithm OID from the private key type and rejects any other key
 * type with a PDFException. SignData maps a signature-algorithm OID to a hash OID through
 * getHashAlgorithm. It then signs with the certificate's own key object or, in silent mode with a
 * password, with a hardware key container reopened from CspParameters. Any failure during signing
 * is rethrown as a PDFException carrying the original message.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Security.Cryptography;
using WebAlvetor.ABCpdf6.Internal;

namespace WebAlvetor.ABCpdf.Crypto.CMS
{
    internal class ABCSigningCertificate
    {
        X509Certificate2 SigningCert;
        SecureString password;
        /// <summary>
        /// Set once by the constructor: one OID for RSA keys, another for DSA keys.
        /// </summary>
        public string DigestAlgorithmOid;

        public ABCSigningCertificate(X509Certificate2 cert, SecureString passwd)
        {
            SigningCert = cert;
            password = passwd;
            if (SigningCert.PrivateKey is RSACryptoServiceProvider)
            {
                DigestAlgorithmOid = "1.2.840.113549.1.1.1";
            }
            else if (SigningCert.PrivateKey is DSACryptoServiceProvider)
            {
                DigestAlgorithmOid = "1.2.840.10040.4.1";
            }
            else
            {
                throw new PDFException("Invalid digest encryption standard in private key");
            }
        }

        public virtual byte[] SignData(byte[] data, string digestAlgorithm, Boolean silent)
        {
            // When silent is false or no password was given, no CspParameters are built and the
            // certificate's key object signs directly; only silent signing with a password can
            // reopen the key container.
            Boolean doSilentChange = (!silent || password == null);
            String hashAlgoOid = getHashAlgorithm(digestAlgorithm);
            byte[] signature;
            try
            {
                RSACryptoServiceProvider rsaProvider = SigningCert.PrivateKey as RSACryptoServiceProvider;
                if (rsaProvider != null)
                {
                    CspParameters rsaParams = (doSilentChange) ? null : GetCspParameters(rsaProvider, silent);
                    // RSA signs with the mapped hash OID; for example 1.2.840.113549.1.1.11
                    // becomes 2.16.840.1.101.3.4.2.1 before this call.
                    signature = (rsaParams == null) ? rsaProvider.SignData(data, hashAlgoOid) : new RSACryptoServiceProvider(rsaParams).SignData(data, hashAlgoOid);
                }
                else
                {
                    DSACryptoServiceProvider dsaProvider = SigningCert.PrivateKey as DSACryptoServiceProvider;
                    if (dsaProvider != null)
                    {
                        CspParameters dsaParams = (doSilentChange) ? null : GetCspParameters(dsaProvider, silent);
                        // DSA SignData takes no hash argument, so digestAlgorithm has no effect on
                        // this path.
                        signature = (dsaParams == null) ? dsaProvider.SignData(data) : new DSACryptoServiceProvider(dsaParams).SignData(data);
                    }
                    else
                    {
                        throw new Exception("Invalid private key");
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept; the inner exception's type and stack are not passed
                // on.
                throw new PDFException("Failed to sign data: " + ex.Message);
            }
            return signature;
        }

        string getHashAlgorithm(string digestAlgorithm)
        {
            if (digestAlgorithm == "1.2.840.113549.1.1.5")  //sha1
            {
                 return("1.3.14.3.2.26");
            }
            else if (digestAlgorithm == "1.2.840.113549.1.1.11") //sha256
            {
                return("2.16.840.1.101.3.4.2.1");
            }
            else if (digestAlgorithm == "1.2.840.113549.1.1.12") //sha384
            {
                return("2.16.840.1.101.3.4.2.2");
            }
            else if (digestAlgorithm == "1.2.840.113549.1.1.13") //sha512
            {
                return("2.16.840.1.101.3.4.2.3");
            }
            // Unrecognised OIDs are passed through unchanged, so a caller may already supply a
            // hash OID.
            return digestAlgorithm;
        }


        protected virtual CspParameters GetCspParameters(ICspAsymmetricAlgorithm csp, Boolean silent)
        {
            CspParameters cspParams = null;
            // Only keys on a hardware device get parameters; software keys return null and
            // SignData falls back to the certificate's own key object.
            if (csp.CspKeyContainerInfo.HardwareDevice)
            {
                // Provider type 1 with the same provider name and unique container name reopens
                // the existing key container, and the stored password is attached to it.
                cspParams = new CspParameters(1, csp.CspKeyContainerInfo.ProviderName, csp.CspKeyContainerInfo.UniqueKeyContainerName);
                cspParams.KeyPassword = password;
                // NoPrompt keeps silent signing from showing a PIN dialog; otherwise the provider
                // may prompt the user.
                cspParams.Flags = silent ? CspProviderFlags.NoPrompt : CspProviderFlags.UseUserProtectedKey;
            }
            return cspParams;
        }

        public byte[] GetCertHash(string algo)
        {
            // Hashes the DER-encoded certificate bytes with SHA-256.
            var x = System.Security.Cryptography.SHA256.Create();
            return x.ComputeHash(SigningCert.RawData);
        }
    }
}
