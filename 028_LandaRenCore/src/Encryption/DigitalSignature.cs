using System.Security.Cryptography;

namespace LandaRen.Core.Encryption
{
    /// <summary>
    /// This class uses an RSA software provider to sign a hash and verify the signature passed with it. The hash passed in is
    /// expected to be a SHA256 sized hash.
    /// </summary>
    public class DigitalSignature
    {
        /// <summary>
        /// Gets or sets the RSA parameters.
        /// </summary>
        public RSAParameters PublicKey { get; set; }

        /// <summary>
        /// Gets or sets the RSA parameters.
        /// </summary>
        public RSAParameters PrivateKey { get; set; }

        /// <summary>
        /// Assigns the RSA parameters for RSA security provider.
        /// </summary>
        public void AssignNewKey()
        {
            // A fresh 2048-bit pair is generated here. ExportParameters(false) holds only modulus
            // and exponent; true adds the private parts.
            using (var rsaCryptoServiceProvider = new RSACryptoServiceProvider(2048))
            {
                // Keeps the generated key out of the persistent key container.
                rsaCryptoServiceProvider.PersistKeyInCsp = false;

                PublicKey = rsaCryptoServiceProvider.ExportParameters(false);
                PrivateKey = rsaCryptoServiceProvider.ExportParameters(true);
            }
        }

        /// <summary>
        /// Returns the array of bytes that represent the data signed by the class.
        /// </summary>
        /// <param name="hashOfDataToSign"></param>
        public byte[] SignData(byte[] hashOfDataToSign)
        {
            // ImportParameters replaces the key generated by the constructor, so the imported key
            // decides the size actually used.
            using (var rsaCryptoServiceProvider = new RSACryptoServiceProvider(2048))
            {
                rsaCryptoServiceProvider.PersistKeyInCsp = false;

                // PrivateKey must hold the private parts; a public-only or unassigned value cannot
                // sign.
                rsaCryptoServiceProvider.ImportParameters(PrivateKey);
                var rsaFormatter = new RSAPKCS1SignatureFormatter(rsaCryptoServiceProvider);
                // PKCS#1 v1.5 over a precomputed hash. The input is not hashed here and must
                // already be a 32-byte SHA256-sized value.
                rsaFormatter.SetHashAlgorithm("SHA256");
                return rsaFormatter.CreateSignature(hashOfDataToSign);
            }
        }

        /// <summary>
        /// Signs the data using the specific key given.
        /// </summary>
        /// <param name="hashOfDataToSign"></param>
        /// <param name="keyToUse"></param>
        public byte[] SignData(byte[] hashOfDataToSign, RSAParameters keyToUse)
        {
            // Same as the overload above, but with an explicit key, so this instance's PrivateKey
            // is ignored.
            using (var rsaCryptoServiceProvider = new RSACryptoServiceProvider(2048))
            {
                rsaCryptoServiceProvider.PersistKeyInCsp = false;

                rsaCryptoServiceProvider.ImportParameters(keyToUse);
                var rsaFormatter = new RSAPKCS1SignatureFormatter(rsaCryptoServiceProvider);
                rsaFormatter.SetHashAlgorithm("SHA256");
                return rsaFormatter.CreateSignature(hashOfDataToSign);
            }
        }

        /// <summary>
        /// Verifies the signature generated earlier by this software provider..
        /// </summary>
        /// <param name="hashOfDataToSign"></param>
        /// <param name="signature"></param>
        public bool VerifySignature(byte[] hashOfDataToSign, byte[] signature)
        {
            using (var rsaCryptoServiceProvider = new RSACryptoServiceProvider(2048))
            {
                // Only the public key is needed. A mismatch returns false rather than throwing.
                rsaCryptoServiceProvider.ImportParameters(PublicKey);

                var rsaDeFormatter = new RSAPKCS1SignatureDeformatter(rsaCryptoServiceProvider);
                rsaDeFormatter.SetHashAlgorithm("SHA256");
                return rsaDeFormatter.VerifySignature(hashOfDataToSign, signature);
            }
        }

        /// <summary>
        /// Verifies the signature generated earlier by this software provider using the specific key file given.
        /// </summary>
        /// <param name="hashOfDataToSign"></param>
        /// <param name="signature"></param>
        /// <param name="keyToUse"></param>
        public bool VerifySignature(byte[] hashOfDataToSign, byte[] signature, RSAParameters keyToUse)
        {
            // Same check against an explicit key; this instance's PublicKey is ignored.
            using (var rsaCryptoServiceProvider = new RSACryptoServiceProvider(2048))
            {
                rsaCryptoServiceProvider.ImportParameters(keyToUse);

                var rsaDeFormatter = new RSAPKCS1SignatureDeformatter(rsaCryptoServiceProvider);
                rsaDeFormatter.SetHashAlgorithm("SHA256");
                return rsaDeFormatter.VerifySignature(hashOfDataToSign, signature);
            }
        }
    }
}
