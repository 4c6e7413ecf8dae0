/*
 * Extends RandomBitSource with a public exponent and an ExtraBits count, which RsaKeyGenerator
 * reads when drawing and testing candidate primes.
 */
using System.Security.Cryptography;

namespace Cryptography
{
	internal class ProbablePrimeSource : RandomBitSource
	{
		private readonly BigNumber mPublicExponent;
		private readonly int mExtraBits;

		/// <summary>
		/// Stores both extras unchecked; the base constructor validates provider and bit count.
		/// </summary>
		internal ProbablePrimeSource(BigNumber publicExponent, RNGCryptoServiceProvider randomProvider, int bitCount, int extraBits) : base(randomProvider, bitCount)
		{
			this.mPublicExponent = publicExponent;
			this.mExtraBits = extraBits;
		}

		internal BigNumber PublicExponent
		{
			get
			{
				return mPublicExponent;
			}
		}

		internal int ExtraBits
		{
			get
			{
				return mExtraBits;
			}
		}
	}
}
