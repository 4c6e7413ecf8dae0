using System.Security.Cryptography;
using System.Text;

namespace LandaRen.Core.Utilities
{
    public static class Sha1Encryption
    {
        /// <summary>
        /// Non-ASCII characters are encoded as '?' before hashing, so inputs differing only in
        /// those characters give the same hash; null input throws.
        /// </summary>
        public static byte[] GetHash(string input)
        {
            var encoding = new ASCIIEncoding();
            byte[] data = encoding.GetBytes(input);

            using var s = new SHA1Managed();
            return s.ComputeHash(data);
        }

        public static byte[] GetSha256Hash(string input)
        {
            var encoding = new ASCIIEncoding();
            byte[] data = encoding.GetBytes(input);

            using var s = new SHA256Managed();
            return s.ComputeHash(data);
        }
    }
}
