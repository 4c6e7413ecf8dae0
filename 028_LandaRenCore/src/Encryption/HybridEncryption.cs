/*
 * Packs a byte array into an EncryptedPacket and unpacks it again. A fresh random session key and
 * IV drive AES encryption of the data, and RSA encrypts the session key. An HMAC-SHA256 keyed with
 * the session key covers the ciphertext, and a digital signature covers that HMAC. DecryptData
 * reverses this path: it recovers the session key with RSA, checks the HMAC and then the
 * signature, and decrypts with AES only after both pass.
 */
using System.Security.Cryptography;

namespace LandaRen.Core.Encryption
{
    /// <summary>
    /// This class combines uses the RSA asymmetric encryption to encrypt a randomly generated session key that is then 
    /// used with the AES symmetric encryption to encrypt a large amount of data. This is used to avoid a slow down 
    /// from encrypting large amounts of data with an asymmetric provider.
    /// </summary>
    public class HybridEncryption
    {
        /// <summary>
        /// One AesEncryption instance makes the session key and IV and does the encrypt and decrypt
        /// calls for every packet.
        /// </summary>
        private readonly AesEncryption aes = new AesEncryption();

        /// <summary>
        /// Encrypts the data, encodes an HMAC value with the session key passed, and then signs the HMAC with a digital signature.
        /// Returns an instance object of the encrypted packet that holds all cipher packages so decryption may happen on the other
        /// end successfully.
        /// </summary>
        /// <param name="original"></param>
        /// <param name="rsaParams"></param>
        /// <param name="digitalSignature"></param>
        public EncryptedPacket EncryptData(byte[] original, RsaWithRsaParameterKey rsaParams, DigitalSignature digitalSignature)
        {
            // A new 32-byte session key is made on every call, so no two packets share the key
            // used for both AES and the HMAC.
            var sessionKey = aes.GenerateRandomNumber(32);

            var encryptedPacket = new EncryptedPacket { Iv = aes.GenerateRandomNumber(16) };
            encryptedPacket.EncryptedData = aes.Encrypt(original, sessionKey, encryptedPacket.Iv);
            // Only the RSA-encrypted form of the session key is stored in the packet; the raw key
            // is never placed in it.
            encryptedPacket.EncryptedSessionKey = rsaParams.EncryptData(sessionKey);

            using (var hmacSha256 = new HMACSHA256(sessionKey))
            {
                // The HMAC is computed over the ciphertext rather than the plaintext, so the
                // receiver can check it before decrypting anything.
                encryptedPacket.Hmac = hmacSha256.ComputeHash(encryptedPacket.EncryptedData);
            }

            encryptedPacket.Signature = digitalSignature.SignData(encryptedPacket.Hmac);
            return encryptedPacket;
        }

        /// <summary>
        /// Decrypts the encrypted data in the encrypted packet passed in using the asymmetric algorithm RSA. This also checks that the
        /// HMAC hash matches and that the signature on the packet is verified. If not then a cryptographic exception is thrown.
        /// </summary>
        /// <param name="encryptedPacket"></param>
        /// <param name="rsaParams"></param>
        /// <param name="digitalSignature"></param>
        /// <returns></returns>
        public byte[] DecryptData(EncryptedPacket encryptedPacket, RsaWithRsaParameterKey rsaParams, DigitalSignature digitalSignature)
        {
            var sessionKey = rsaParams.DecryptData(encryptedPacket.EncryptedSessionKey);
            using (var hmacSha256 = new HMACSHA256(sessionKey))
            {
                var hmac = hmacSha256.ComputeHash(encryptedPacket.EncryptedData);
                // This check runs before any AES work, so altered ciphertext or a wrong session
                // key throws here and never reaches Decrypt.
                if (!Compare(encryptedPacket.Hmac, hmac))
                {
                    throw new CryptographicException("HMAC for decryption does not match encrypted packet.");
                }

                // The signature is checked against the packet's stored HMAC, which the comparison
                // above has just matched to the recomputed one.
                if (!digitalSignature.VerifySignature(encryptedPacket.Hmac, encryptedPacket.Signature))
                {
                    throw new CryptographicException("Digital signature cannot be verified.");
                }
            }
            return aes.Decrypt(encryptedPacket.EncryptedData, sessionKey, encryptedPacket.Iv);
        }

        /// <summary>
        /// Compares the arrays passed in to ensure that they are the same and do not have any mis matches in the bytes. If 
        /// one is found then false is returned. If all is equal then true is returned.
        /// </summary>
        /// <param name="array1"></param>
        /// <param name="array2"></param>
        private bool Compare(byte[] array1, byte[] array2)
        {
            // Starts from the length check and keeps walking the shorter array instead of
            // returning at the first mismatch; for example, lengths 32 and 31 compare 31 bytes and
            // still return false.
            var areEqual = array1.Length == array2.Length;
            for (int i = 0; i < array1.Length && i < array2.Length; i++)
            {
                areEqual &= array1[i] == array2[i];
            }
            return areEqual;
        }
    }
}
