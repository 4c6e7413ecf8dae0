using System.IO;
using System.Security.Cryptography;

namespace LandaRen.Core.Encryption
{
    /// <summary>
    /// Uses the .NET framework AES crypto service provider. This class encrypts a byte array passed in to it using AES with a key
    /// and initialization vector. You can generate the key and iv using the helper function provided in the code here. You should use
    /// key sizes greater than 128 because using any key smaller will be considered unacceptably weak by cryptographic standards.
    /// </summary>
    public class AesEncryption
    {
        /// <summary>
        /// Generates a cryptographically random number using the provider class and returns an array of bytes of the length you specified.
        /// </summary>
        /// <param name="length"></param>
        public byte[] GenerateRandomNumber(int length)
        {
            // A negative length throws OverflowException; zero returns an empty array.
            var randomBytes = new byte[length];
            using (var rngCryptoServiceProvider = new RNGCryptoServiceProvider())
            {
                rngCryptoServiceProvider.GetBytes(randomBytes);
            }
            return randomBytes;
        }

        /// <summary>
        /// Encrypts the provided message with aes encryption given.
        /// </summary>
        /// <param name="dataToEncrypt"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        public byte[] Encrypt(byte[] dataToEncrypt, byte[] key, byte[] iv)
        {
            using (var aesManaged = new AesCryptoServiceProvider())
            {
                // CBC with PKCS7. Key must be 16, 24 or 32 bytes and IV 16 bytes, or the setters
                // throw CryptographicException. Output is always padded up to the next multiple of
                // 16: a 46-byte message gives 48 bytes, and a 32-byte one also gives 48.
                aesManaged.Mode = CipherMode.CBC;
                aesManaged.Padding = PaddingMode.PKCS7;
                aesManaged.Key = key;
                aesManaged.IV = iv;
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, aesManaged.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(dataToEncrypt, 0, dataToEncrypt.Length);
                        // FlushFinalBlock writes the padded last block. Reading the stream before
                        // this call would lose that block.
                        cryptoStream.FlushFinalBlock();
                        return memoryStream.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts the provided message with aes encryption given.
        /// </summary>
        /// <param name="dataToDecrypt"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        public byte[] Decrypt(byte[] dataToDecrypt, byte[] key, byte[] iv)
        {
            using (var aesManaged = new AesCryptoServiceProvider())
            {
                aesManaged.Mode = CipherMode.CBC;
                aesManaged.Padding = PaddingMode.PKCS7;
                aesManaged.Key = key;
                aesManaged.IV = iv;
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, aesManaged.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(dataToDecrypt, 0, dataToDecrypt.Length);
                        // Padding is checked here, so a wrong key, a wrong IV or corrupted input
                        // usually throws CryptographicException.
                        cryptoStream.FlushFinalBlock();
                    }
                    // ToArray still works after the CryptoStream has closed the MemoryStream.
                    return memoryStream.ToArray();
                }
            }
        }
    }
}
