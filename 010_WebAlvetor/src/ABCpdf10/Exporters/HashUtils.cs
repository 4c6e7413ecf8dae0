/*
 * Builds space-separated keys from an object hash, a style hash and optional extra info, reads
 * single components back out of such keys, and computes MD5 digests of streams and byte arrays.
 * Keys from MakeHash are the input GetHashComponent expects: component 0 is the object hash and
 * component 1 the style hash. Both public MD5 methods go through BouncyCastle's MD5Digest.
 */
using System;
using System.IO;
using WebAlvetor.ABCpdf10;
using WebAlvetor.Org.BouncyCastle.Crypto;
using WebAlvetor.Org.BouncyCastle.Crypto.Digests;

namespace WebAlvetor.ABCpdf10.Exporters
{
    internal static class HashUtils
    {
        public static String MakeHash(String objHash, Style current, String objInfo)
        {
            // With objInfo null the key has two components, e.g. "a1 s2"; otherwise three, e.g.
            // "a1 s2 info".
            if (objInfo == null)
                return objHash + " " + current.Hash;

            return String.Format("{0} {1} {2}", objHash, current.Hash, objInfo);
        }

        // minCount should only be 1 or 2: 1 for just object's hash value, 2 for object and style hash values.
        public static String GetHashComponent(String hash, int index, int minCount)
        {
            int start = -1;
            int end = -1;

            // i is where the current component starts and found is the space that ends it. index
            // counts down the components to skip and minCount the components that must exist; the
            // chosen one is returned once both reach their limit, else null. Trace: "A B C", index
            // 1, minCount 2 skips "A" (index 0, minCount 1), then returns "B". For "A" with
            // minCount 2 no space is found while minCount is still 2, so the result is null.
            for (int i = 0; ; i++)
            {
                int found = hash.IndexOf(' ', i);
                if (found < 0)
                {
                    // Last component: bounds already recorded are reused, otherwise the remainder
                    // from i is the wanted component.
                    if (minCount <= 1 && index <= 0)
                    {
                        if (start >= 0)
                            return hash.Substring(start, end - start);
                        else
                            return hash.Substring(i);
                    }
                    return null;
                }

                if (index <= 0)
                {
                    if (start < 0)
                    {
                        start = i;
                        end = found;
                    }
                    if (minCount <= 1)
                        return hash.Substring(start, end - start);
                }
                else
                    index--;

                if (minCount > 0)
                    minCount--;

                // The loop's i++ steps past the space, so two adjacent spaces yield an empty
                // component.
                i = found;
            }
        }

        public static Byte[] HashMD5(Stream stream)
        {
            return BouncyCastleMD5(stream);
        }

        public static Byte[] HashMD5(Byte[] data)
        {
            return BouncyCastleMD5(data);
        }

		// Microsoft version
        private static Byte[] MicrosoftMD5(Stream stream)
        {
            using (System.Security.Cryptography.MD5 hasher = new System.Security.Cryptography.MD5CryptoServiceProvider())
                return hasher.ComputeHash(stream);
        }

        private static Byte[] MicrosoftMD5(Byte[] data)
        {
            using (System.Security.Cryptography.MD5 hasher = new System.Security.Cryptography.MD5CryptoServiceProvider())
                return hasher.ComputeHash(data);
        }

        private static Byte[] BouncyCastleMD5(Stream stream)
        {
            // Reads from the stream's current position to its end.
            Byte[] block = new Byte[1024];
            MD5Digest digest = new MD5Digest();

            int length;
            do
            {
                // Reading stops when Read returns no bytes. Each chunk is hashed before the next
                // read.
                length = stream.Read(block, 0, block.Length);
                digest.BlockUpdate(block, 0, length);
            } while (length > 0);

            byte[] encoding = new byte[digest.GetDigestSize()];
            digest.DoFinal(encoding, 0);
            return encoding;
        }

        private static Byte[] BouncyCastleMD5(Byte[] data)
        {
            MD5Digest digest = new MD5Digest();
            digest.BlockUpdate(data, 0, data.Length);

            byte[] encoding = new byte[digest.GetDigestSize()];
            digest.DoFinal(encoding, 0);
            return encoding;
        }
    }
}
