using System;
using System.Linq;
using System.Security.Cryptography;
using System.IO;

using WebAlvetor.Org.BouncyCastle.Crypto.Digests;
using WebAlvetor.ABCpdf11.Internal;

namespace WebAlvetor.ABCpdf11.Internal
{
    /// <summary>
    /// A collection of utilities that deal with hashing values.
    /// </summary>
    internal static class HashUtils
    {
        /// <summary>
        /// Mix the hash of an XObject/Font/etc. with a Style object to generate
        /// a hash for their combined uses.
        /// </summary>
        /// <param name="objHash">Hash of an object that can carry a style, like an
        /// XObject or a Font.</param>
        /// <param name="current">The style that's being applied to the object.</param>
        /// <param name="objInfo">Optional string to identify an instance of the style
        /// applied to the object.  For instance, for text, there is one style block
        /// per pair of fonts that need to be swapped, e.g. Times -> Helvetica.  The
        /// string would identify one of those blocks.  Pass null to leave this empty.</param>
        public static string MakeHash(string objHash, Style current, string objInfo)
        {
            // With no objInfo the result has two space-separated parts, otherwise three;
            // GetHashComponent relies on single spaces as the only separator.
            if (objInfo == null)
                return string.Concat(objHash, " ", current.Hash);
            else
                return string.Format("{0} {1} {2}", objHash, current.Hash, objInfo);
        }

        /// <summary>
        /// Examines a hash, split on spaces, and returns the requested part.
        /// </summary>
        /// <param name="hash">Hash to examine.</param>
        /// <param name="index">Minimum index of part.  Indices \lt 0 are treated as 0.</param>
        /// <param name="minCount">Minimum count of parts.</param>
        public static string GetHashComponent(string hash, int index, int minCount)
        {
            // codeBeg and codeEnd remember the first part at or after the requested index, so that
            // part is returned once enough parts have been seen.
            int codeBeg = -1, codeEnd = -1;
            int beg = 0;
            while (true)
            {
                int end = hash.IndexOf(' ', beg);
                if (end < 0)
                {
                    // Reaching the last part is only a match if no more parts are still required;
                    // with minCount 2 and a single-part hash the result is null.
                    if (minCount <= 1 && index <= 0)
                    {
                        // When an earlier part was already chosen, it wins over the trailing part;
                        // e.g. "a b c" with index 0 and minCount 3 returns "a".
                        if (codeBeg >= 0)
                            return hash.Substring(codeBeg, codeEnd - codeBeg);
                        else
                            return hash.Substring(beg);
                    }
                    else
                        return null;
                }
                // Parts before the requested index are skipped by counting index down; a negative
                // index behaves like 0.
                if (index <= 0)
                {
                    if (codeBeg < 0)
                    {
                        codeBeg = beg;
                        codeEnd = end;
                    }
                    // Return early once the remaining required count is met, so "a b" with index 0
                    // and minCount 1 gives "a" without scanning further.
                    if (minCount <= 1)
                        return hash.Substring(codeBeg, codeEnd - codeBeg);
                }
                else
                    index--;
                // minCount is never driven below zero, so a large starting value only delays the
                // match and never wraps.
                if (minCount > 0)
                    minCount--;
                // Skips the space itself; two adjacent spaces yield an empty part that still
                // counts toward index and minCount.
                beg = end + 1;
            }
        }

        /// <summary>
        /// Compute the MD5 hash of data in a stream.  Remember to put the stream
        /// in the correct state before calling this function.
        /// </summary>
        /// <param name="stream">Data to hash</param>
        public static byte[] HashMD5(Stream stream)
        {
            // Both public overloads go through the Bouncy Castle digest; the MicrosoftMD5 helpers
            // are not called from here.
            return BouncyCastleMD5(stream);
        }

        public static byte[] HashMD5(byte[] data)
        {
            return BouncyCastleMD5(data);
        }

        private static byte[] MicrosoftMD5(Stream stream)
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
                return md5.ComputeHash(stream);
        }

        private static byte[] MicrosoftMD5(byte[] data)
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
                return md5.ComputeHash(data);
        }

        private static byte[] BouncyCastleMD5(Stream stream)
        {
            // Reads in 1024-byte chunks from the current position to the end, so the stream is
            // left at its end afterwards.
            byte[] data = new byte[1024];
            MD5Digest digest = new MD5Digest();
            while (true)
            {
                int dataRead = stream.Read(data, 0, data.Length);
                // A zero-byte read marks end of stream; an empty stream still yields the 16-byte
                // digest of no data.
                if (dataRead <= 0) break;
                digest.BlockUpdate(data, 0, dataRead);
            }

            // DoFinal writes the digest and resets the MD5Digest, which is then discarded.
            byte[] hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);

            return hash;
        }

        private static byte[] BouncyCastleMD5(byte[] data)
        {
            MD5Digest digest = new MD5Digest();
            digest.BlockUpdate(data, 0, data.Length);
            byte[] hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);

            return hash;
        }
    }
}
