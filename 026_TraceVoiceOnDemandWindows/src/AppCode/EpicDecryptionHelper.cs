using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LandaRen.Core.Encryption;

namespace Trace.Clients.Helpers
{
    /// <summary>
    /// Reads the encrypted data of a tvod: link (Program.CheckForProtocolMessage). The data value
    /// is base64 of a 16-byte IV followed by the AES-CBC (PKCS7) encryption of the UTF-8 query
    /// text, for example "mrn=100200". The key is the EpicURLProtocolKey setting: an AES key of 16,
    /// 24 or 32 bytes in base64.
    /// </summary>
    public static class EpicDecryptionHelper
    {
        private const int IV_LENGTH = 16;

        public static string EpicDecryptionKey { get; private set; }

        /// <summary>
        /// Keeps the key of the setting; false when the setting holds no valid AES key.
        /// </summary>
        public static bool EnsureEpicDecryptionKeyIsLoaded(string keySetting)
        {
            if (ToAesKey(keySetting) == null)
            {
                return false;
            }

            EpicDecryptionKey = keySetting.Trim();
            return true;
        }

        /// <summary>
        /// Decrypts the data of a link. With isUrlSafe the base64 may be in its URL form ('-' and
        /// '_' for '+' and '/', padding left off). Data that was not encrypted with this key throws
        /// a CryptographicException or a FormatException.
        /// </summary>
        public static string Decrypt(string data, string key, bool isUrlSafe)
        {
            var aesKey = ToAesKey(key) ?? throw new CryptographicException("The decryption key is not valid.");
            var text = data.Trim();
            if (isUrlSafe)
            {
                text = text.Replace('-', '+').Replace('_', '/');
                text = text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
            }

            var bytes = Convert.FromBase64String(text);
            if (bytes.Length < IV_LENGTH * 2)
            {
                throw new CryptographicException("The data is too short.");
            }

            var clearBytes = new AesEncryption().Decrypt(bytes.Skip(IV_LENGTH).ToArray(), aesKey, bytes.Take(IV_LENGTH).ToArray());
            return Encoding.UTF8.GetString(clearBytes);
        }

        private static byte[] ToAesKey(string keySetting)
        {
            if (string.IsNullOrWhiteSpace(keySetting))
            {
                return null;
            }

            try
            {
                var key = Convert.FromBase64String(keySetting.Trim());
                return key.Length == 16 || key.Length == 24 || key.Length == 32 ? key : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
