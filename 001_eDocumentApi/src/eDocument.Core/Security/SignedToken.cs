using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace eDocument.Core.Security
{
    /// <summary>
    /// JSON the API hands out and must get back unchanged: "{payload}.{signature}", both base64url, the signature
    /// RSA-SHA256 with the core model key.
    /// </summary>
    public static class SignedToken
    {
        public static string Create(JObject payload, RSA key)
        {
            byte[] data = Encoding.UTF8.GetBytes(payload.ToString(Formatting.None));
            byte[] signature = key.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return Encode(data) + "." + Encode(signature);
        }

        /// <summary>The payload of a token signed with the key; a SecurityException when it is not.</summary>
        public static JObject Read(string token, RSA key)
        {
            string[] parts = (token ?? string.Empty).Split('.');
            byte[] data, signature;
            try
            {
                if (parts.Length != 2) throw new FormatException();
                data = Decode(parts[0]);
                signature = Decode(parts[1]);
            }
            catch (FormatException)
            {
                throw new SecurityException("The token is malformed.");
            }
            if (!key.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                throw new SecurityException("The token's signature is not valid.");
            return JObject.Parse(Encoding.UTF8.GetString(data));
        }

        private static string Encode(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] Decode(string text)
        {
            string base64 = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }
    }
}
