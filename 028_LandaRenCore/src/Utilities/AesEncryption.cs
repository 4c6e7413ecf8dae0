using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LandaRen.Core.Utilities
{
    /// <summary>
    /// Text encryption shared by the Trace programs and services (API version 1 headers, the
    /// feedback page link): AES-256-CBC with a key derived from the shared pass phrase, a random
    /// IV in front of the cipher text, all as Base64.
    /// </summary>
    public static class AesEncryption
    {
        private const string PASS_PHRASE = "AES256_PASSPHRASE_PLACEHOLDER";
        private const string SALT_VALUE = "AES256_SALT_PLACEHOLDER";

        private static readonly Lazy<byte[]> Key = new Lazy<byte[]>(() =>
        {
            using (var derive = new Rfc2898DeriveBytes(PASS_PHRASE, Encoding.ASCII.GetBytes(SALT_VALUE), 1000))
            {
                return derive.GetBytes(32);
            }
        });

        public static string Encrypt256(string clearText)
        {
            if (string.IsNullOrEmpty(clearText))
            {
                return string.Empty;
            }

            using (var aes = new AesCryptoServiceProvider { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7, Key = Key.Value })
            {
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var data = Encoding.UTF8.GetBytes(clearText);
                        crypto.Write(data, 0, data.Length);
                        crypto.FlushFinalBlock();
                        return Convert.ToBase64String(output.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Throws FormatException for text that is not Base64 and CryptographicException for text
        /// that was not encrypted with this key.
        /// </summary>
        public static string Decrypt256(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            var data = Convert.FromBase64String(cipherText);
            if (data.Length < 32)
            {
                throw new CryptographicException("The text is too short to hold an IV and a block.");
            }

            using (var aes = new AesCryptoServiceProvider { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7, Key = Key.Value })
            {
                var iv = new byte[16];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    var clear = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(clear);
                }
            }
        }
    }
}
