using System;
using System.Security.Cryptography;
using System.Text;

namespace LandaRen.Core.Utilities
{
    /// <summary>
    /// Text encryption of the client API from version 2 on: AES-256-CBC with a key and IV derived
    /// from the client pass phrase, UTF-16 text, Base64 output. The same text always gives the same
    /// cipher text, so encrypted ids can be compared.
    /// </summary>
    public static class ClientEncryption
    {
        private const string PASS_PHRASE = "CLIENT_PASSPHRASE_PLACEHOLDER";
        private const string SALT_VALUE = "CLIENT_SALT_PLACEHOLDER";

        private static readonly Lazy<Tuple<byte[], byte[]>> KeyAndIv = new Lazy<Tuple<byte[], byte[]>>(() =>
        {
            using (var derive = new Rfc2898DeriveBytes(PASS_PHRASE, Encoding.ASCII.GetBytes(SALT_VALUE), 1000))
            {
                return Tuple.Create(derive.GetBytes(32), derive.GetBytes(16));
            }
        });

        public static string EncryptString(string clearText)
        {
            if (string.IsNullOrEmpty(clearText))
            {
                return string.Empty;
            }

            using (var aes = CreateAes())
            using (var encryptor = aes.CreateEncryptor())
            {
                var data = Encoding.Unicode.GetBytes(clearText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// Throws FormatException for text that is not Base64 and CryptographicException for text
        /// that was not encrypted with this key.
        /// </summary>
        public static string DecryptString(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            using (var aes = CreateAes())
            using (var decryptor = aes.CreateDecryptor())
            {
                var data = Convert.FromBase64String(cipherText);
                return Encoding.Unicode.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes CreateAes()
        {
            return new AesCryptoServiceProvider
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                Key = KeyAndIv.Value.Item1,
                IV = KeyAndIv.Value.Item2
            };
        }
    }
}
