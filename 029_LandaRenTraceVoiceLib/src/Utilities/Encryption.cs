namespace LandaRen.TraceVoice.Lib.Utilities
{
    using System;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Process-wide key and IV derived once from fixed constants. Every call shares them, so equal
    /// plaintexts give equal ciphertexts. Changing either constant makes data already written
    /// undecryptable.
    /// </summary>
    internal class EncryptionKey
    {
        private const string KEY_VALUE = "ENCRYPTION_KEY_PLACEHOLDER";
        private const string SALT_VALUE = "ENCRYPTION_SALT_PLACEHOLDER";
        /// <summary>
        /// Initialized when the type is first used, so derivation runs once per process.
        /// </summary>
        private static EncryptionKey encryptionKeyInstance = new EncryptionKey();
        private readonly byte[] keyBytes;
        private readonly byte[] ivBytes;

        public byte[] Key => this.keyBytes;

        public byte[] IV => this.ivBytes;

        public static EncryptionKey Instance => encryptionKeyInstance;

        private EncryptionKey()
        {
            // This constructor uses 1000 iterations of HMAC-SHA1 by default, and the salt must be
            // at least 8 bytes or it throws.
            var pkdf2 = new Rfc2898DeriveBytes(KEY_VALUE, Encoding.ASCII.GetBytes(SALT_VALUE));
            // Successive GetBytes calls continue one output stream. The first 32 bytes form the
            // AES-256 key and the next 16 the IV, so swapping the calls changes both.
            this.keyBytes = pkdf2.GetBytes(32);
            this.ivBytes = pkdf2.GetBytes(16);
        }
    }

    public static class Encryption
    {
        public static string EncryptString(string clearText)
        {
            // Null and empty input return string.Empty unencrypted. DecryptString maps these back
            // the same way.
            if (string.IsNullOrEmpty(clearText))
            {
                return string.Empty;
            }

            // UTF-16 text, which DecryptString must decode with the same encoding.
            return Convert.ToBase64String(EncryptBytes(Encoding.Unicode.GetBytes(clearText)));
        }

        /// <summary>
        /// PKCS7 always pads to the next 16-byte multiple. For example, 10 bytes become 16 and 16
        /// bytes become 32. Null input throws.
        /// </summary>
        public static byte[] EncryptBytes(byte[] clearData)
        {
            using (var cryptoProvider = new AesCryptoServiceProvider())
            {
                cryptoProvider.Mode = CipherMode.CBC;
                cryptoProvider.Padding = PaddingMode.PKCS7;
                cryptoProvider.Key = EncryptionKey.Instance.Key;
                cryptoProvider.IV = EncryptionKey.Instance.IV;
                using (var memoryStream = new MemoryStream())
                {
                    var encryptionStream = new CryptoStream(memoryStream, cryptoProvider.CreateEncryptor(), CryptoStreamMode.Write);
                    encryptionStream.Write(clearData, 0, clearData.Length);
                    // FlushFinalBlock must run before ToArray, or the padded last block is
                    // missing.
                    encryptionStream.FlushFinalBlock();
                    return memoryStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Streams 4096-byte chunks. The output file is created or truncated before reading starts,
        /// and the final zero-length write adds nothing.
        /// </summary>
        public static void EncryptFile(string fileIn, string fileOut)
        {
            using (var inputStream = new FileStream(fileIn, FileMode.Open, FileAccess.Read))
            {
                using (var outputStream = new FileStream(fileOut, FileMode.Create, FileAccess.Write))
                {
                    using (var cryptoProvider = new AesCryptoServiceProvider())
                    {
                        cryptoProvider.Mode = CipherMode.CBC;
                        cryptoProvider.Padding = PaddingMode.PKCS7;
                        cryptoProvider.Key = EncryptionKey.Instance.Key;
                        cryptoProvider.IV = EncryptionKey.Instance.IV;

                        using (var cryptoStream = new CryptoStream(outputStream, cryptoProvider.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            var buffer = new byte[4096];
                            int read;
                            do
                            {
                                read = inputStream.Read(buffer, 0, 4096);
                                cryptoStream.Write(buffer, 0, read);
                            }
                            while (read != 0);

                            cryptoStream.FlushFinalBlock();
                        }
                    }

                    outputStream.Close();
                }

                inputStream.Close();
            }
        }

        /// <summary>
        /// Same as the file overload, but reads from an in-memory array.
        /// </summary>
        public static void EncryptFile(byte[] toEncrypt, string fileOut)
        {
            using (var inputStream = new MemoryStream(toEncrypt))
            {
                using (var outputStream = new FileStream(fileOut, FileMode.Create, FileAccess.Write))
                {
                    using (var cryptoProvider = new AesCryptoServiceProvider())
                    {
                        cryptoProvider.Mode = CipherMode.CBC;
                        cryptoProvider.Padding = PaddingMode.PKCS7;
                        cryptoProvider.Key = EncryptionKey.Instance.Key;
                        cryptoProvider.IV = EncryptionKey.Instance.IV;

                        using (var cryptoStream = new CryptoStream(outputStream, cryptoProvider.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            var buffer = new byte[4096];
                            int read;
                            do
                            {
                                read = inputStream.Read(buffer, 0, 4096);
                                cryptoStream.Write(buffer, 0, read);
                            }
                            while (read != 0);

                            cryptoStream.FlushFinalBlock();
                        }
                    }

                    outputStream.Close();
                }

                inputStream.Close();
            }
        }

        /// <summary>
        /// Expects Base64 text from EncryptString. Invalid Base64 throws FormatException, and a
        /// wrong key or corrupt data usually fails the padding check with CryptographicException.
        /// </summary>
        public static string DecryptString(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            var bytes = Decrypt(Convert.FromBase64String(cipherText));
            return Encoding.Unicode.GetString(bytes);
        }

        /// <summary>
        /// Input length must be a multiple of 16, or FlushFinalBlock throws.
        /// </summary>
        public static byte[] Decrypt(byte[] cipherData)
        {
            using (var cryptoProvider = new AesCryptoServiceProvider())
            {
                cryptoProvider.Mode = CipherMode.CBC;
                cryptoProvider.Padding = PaddingMode.PKCS7;
                cryptoProvider.Key = EncryptionKey.Instance.Key;
                cryptoProvider.IV = EncryptionKey.Instance.IV;
                using (var memoryStream = new MemoryStream())
                {
                    var decryptionStream = new CryptoStream(memoryStream, cryptoProvider.CreateDecryptor(), CryptoStreamMode.Write);
                    decryptionStream.Write(cipherData, 0, cipherData.Length);
                    decryptionStream.FlushFinalBlock();
                    return memoryStream.ToArray();
                }
            }
        }

        public static byte[] Decrypt(string base64Data)
        {
            return Decrypt(Convert.FromBase64String(base64Data));
        }

        /// <summary>
        /// fileOut is truncated when opened, so a failed decryption leaves it partial or empty.
        /// </summary>
        public static void DecryptFile(string fileIn, string fileOut)
        {
            using (var inputStream = new FileStream(fileIn, FileMode.Open, FileAccess.Read))
            {
                using (var outputStream = new FileStream(fileOut, FileMode.Create, FileAccess.Write))
                {
                    using (var cryptoProvider = new AesCryptoServiceProvider())
                    {
                        cryptoProvider.Mode = CipherMode.CBC;
                        cryptoProvider.Padding = PaddingMode.PKCS7;
                        cryptoProvider.Key = EncryptionKey.Instance.Key;
                        cryptoProvider.IV = EncryptionKey.Instance.IV;

                        using (var cryptoStream = new CryptoStream(outputStream, cryptoProvider.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            var buffer = new byte[4096];
                            int read;

                            do
                            {
                                read = inputStream.Read(buffer, 0, 4096);
                                cryptoStream.Write(buffer, 0, read);
                            }
                            while (read != 0);

                            cryptoStream.FlushFinalBlock();
                        }
                    }

                    outputStream.Close();
                }

                inputStream.Close();
            }
        }

        /// <summary>
        /// Returns the whole plaintext in memory rather than writing a file.
        /// </summary>
        public static byte[] DecryptFile(string fileIn)
        {
            byte[] decrypted;

            using (var inputStream = new FileStream(fileIn, FileMode.Open, FileAccess.Read))
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoProvider = new AesCryptoServiceProvider())
                    {
                        cryptoProvider.Mode = CipherMode.CBC;
                        cryptoProvider.Padding = PaddingMode.PKCS7;
                        cryptoProvider.Key = EncryptionKey.Instance.Key;
                        cryptoProvider.IV = EncryptionKey.Instance.IV;

                        using (var cryptoStream = new CryptoStream(memoryStream, cryptoProvider.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            var buffer = new byte[4096];
                            int read;

                            do
                            {
                                read = inputStream.Read(buffer, 0, 4096);
                                cryptoStream.Write(buffer, 0, read);
                            }
                            while (read != 0);

                            cryptoStream.FlushFinalBlock();
                        }
                    }

                    decrypted = memoryStream.ToArray();
                    memoryStream.Close();
                }

                inputStream.Close();
            }

            return decrypted;
        }

        public static object DeserializeObject(byte[] byteArray)
        {
            // Null in gives null out. An empty array reaches the formatter and throws.
            if (byteArray == null)
            {
                return null;
            }

            object o;
            using (var memoryStream = new MemoryStream(byteArray))
            {
                var binFormat = new BinaryFormatter();
                // Simple style matches assemblies by name only, so data written by another
                // assembly version still loads.
                binFormat.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                memoryStream.Seek(0, SeekOrigin.Begin);

                o = binFormat.Deserialize(memoryStream);
                memoryStream.Close();
            }

            return o;
        }

        /// <summary>
        /// Every object in the graph must be Serializable, or SerializationException is thrown.
        /// </summary>
        public static byte[] SerializeObject(object o)
        {
            byte[] objectData;
            using (var memoryStream = new MemoryStream())
            {
                var binFormat = new BinaryFormatter();
                binFormat.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                binFormat.Serialize(memoryStream, o);
                objectData = memoryStream.ToArray();
                memoryStream.Close();
            }

            return objectData;
        }
    }
}
