using System;
using System.Security.Cryptography;

namespace LandaRen.Core.Encryption
{
    /// <summary>
    /// This class implements the RSA asymmetric encryption with a 2048 bit key. Encryption and decryption use OAEP padding.
    /// </summary>
    public class RsaWithRsaParameterKey
    {
        /// <summary>
        /// Gets or sets the RSA public key that is assigned.
        /// </summary>
        public RSAParameters PublicKey { get; set; }

        /// <summary>
        /// Holds the private parts and is needed only by DecryptData without an explicit key.
        /// </summary>
        public RSAParameters PrivateKey { get; set; }

        public byte[] EncryptData(byte[] dataToEncrypt)
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                rsa.PersistKeyInCsp = false;
                rsa.ImportParameters(PublicKey);
                // true selects OAEP padding. A 2048-bit key accepts at most 214 bytes per call and
                // always returns 256 bytes; longer input throws CryptographicException.
                return rsa.Encrypt(dataToEncrypt, true);
            }
        }

        /// <summary>
        /// Encrypts data using the specific key given.
        /// </summary>
        /// <param name="dataToEncrypt"></param>
        /// <param name="keyToUse"></param>
        public byte[] EncryptData(byte[] dataToEncrypt, RSAParameters keyToUse)
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                rsa.PersistKeyInCsp = false;
                // The imported key replaces the one generated by the constructor, so its size, not
                // 2048, sets the limits.
                rsa.ImportParameters(keyToUse);
                return rsa.Encrypt(dataToEncrypt, true);
            }
        }

        /// <summary>
        /// Decrypts the previously plaintext encrypted message given.
        /// </summary>
        /// <param name="dataToDecrypt"></param>
        public byte[] DecryptData(byte[] dataToDecrypt)
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                rsa.PersistKeyInCsp = false;
                rsa.ImportParameters(PrivateKey);
                // Decryption needs the private parts. Ciphertext from a different key or padding
                // mode throws CryptographicException.
                return rsa.Decrypt(dataToDecrypt, true);
            }
        }

        /// <summary>
        /// Decrypts the data with a key passed manually.
        /// </summary>
        /// <param name="dataToDecrypt"></param>
        /// <param name="keyToUse"></param>
        public byte[] DecryptData(byte[] dataToDecrypt, RSAParameters keyToUse)
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                rsa.PersistKeyInCsp = false;
                rsa.ImportParameters(keyToUse);
                return rsa.Decrypt(dataToDecrypt, true);
            }
        }

        /// <summary>
        /// Generates the public and private key for RSA as a private (2048) / public key. You must handle the distribution of
        /// the public and private key in a secure way.
        /// </summary>
        public void AssignKey()
        {
            // Generates one fresh pair: PublicKey holds only modulus and exponent, while
            // PrivateKey holds everything. Data encrypted with this PublicKey decrypts only with
            // this PrivateKey.
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                rsa.PersistKeyInCsp = false;
                PublicKey = rsa.ExportParameters(false);
                PrivateKey = rsa.ExportParameters(true);
            }
        }
    }
}
