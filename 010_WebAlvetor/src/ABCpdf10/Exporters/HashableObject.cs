/*
 * Gives exporter objects a string hash that serves as their identity. Subclasses call CreateHash
 * once their fields are set, and the default overload hashes ToString. The string is ASCII-encoded
 * and hashed with HashUtils.HashMD5, and each result byte is appended through
 * TextUtils.MakeStringHex.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WebAlvetor.ABCpdf10.Exporters
{
	internal abstract class HashableObject
	{
		private string mHash;

		protected virtual void CreateHash()
		{
			CreateHash(ToString());
		}
		protected void CreateHash(string identifier)
		{
			mHash = MakeHash(identifier);
		}
		protected void CreateHash(byte[] data)
		{
			mHash = MakeHash(data);
		}

		protected string MakeHash(string identifier)
		{
			// Encoding.ASCII turns each non-ASCII character into '?', so identifiers that differ
			// only in such characters hash alike.
			byte[] data = System.Text.Encoding.ASCII.GetBytes(identifier);
			byte[] hash = HashUtils.HashMD5(data);
			return ConvertToString(hash);
		}
		protected string MakeHash(byte[] data)
		{
			byte[] hash = HashUtils.HashMD5(data);
			return ConvertToString(hash);
		}
		protected string ConvertToString(byte[] hash)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(hash.Length);
			foreach (Byte b in hash)
				sb.Append(TextUtils.MakeStringHex((int)b));
			return sb.ToString();
		}
		
		public virtual string Hash
		{
			get { return mHash; }
			// Only this setter rejects spaces; CreateHash assigns the field directly.
			protected set
			{
				if (value.Contains(" "))
				{
					throw new ArgumentException("Hash may not contain spaces.");
				}
				mHash = value;
			}
		}
	}
}
