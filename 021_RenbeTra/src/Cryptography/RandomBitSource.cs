/*
 * Pairs a random number provider with a requested bit count, validating both at construction and
 * exposing them through getters only.
 */
using System;
using System.Security.Cryptography;

namespace Cryptography
{
	internal class RandomBitSource
	{
		private RNGCryptoServiceProvider mRandomProvider;
		private int mBitCount;

		internal RandomBitSource(RNGCryptoServiceProvider randomProvider, int bitCount)
		{
			// A null provider throws ArgumentNullException before any field is set.
			if (randomProvider == null)
			{
				throw new ArgumentNullException(LocalizedStrings.GetString(13386));
			}
			// Zero or negative counts throw; 1 is the smallest accepted value.
			if (bitCount < 1)
			{
				throw new ArgumentException(LocalizedStrings.GetString(13399), LocalizedStrings.GetString(13466));
			}
			this.mRandomProvider = randomProvider;
			this.mBitCount = bitCount;
		}

		internal RNGCryptoServiceProvider RandomProvider
		{
			get
			{
				return mRandomProvider;
			}
		}

		internal int BitCount
		{
			get
			{
				return mBitCount;
			}
		}
	}
}
