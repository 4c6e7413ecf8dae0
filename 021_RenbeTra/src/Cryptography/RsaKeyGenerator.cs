/*
 * Builds RSA key material from a configured prime source: SetRandomSource must be called first,
 * then GeneratePrimePair draws two probable primes whose product has exactly the requested bit
 * length and derives the private and CRT values from them.
 */
using System;

namespace Cryptography
{
	internal class RsaKeyGenerator
	{
		private const int DefaultCertainty = 12;
		private ProbablePrimeSource mPrimeSource;
		private static readonly BigNumber DefaultPublicExponent = BigNumber.ValueOf(65537L);

		public RsaKeyGenerator()
		{
		}

		/// <summary>
		/// A ProbablePrimeSource is kept as is; any other source is wrapped with exponent 65537 and
		/// DefaultCertainty passed as ExtraBits.
		/// </summary>
		internal void SetRandomSource(RandomBitSource source)
		{
			if (source is ProbablePrimeSource)
			{
				mPrimeSource = (ProbablePrimeSource)source;
				return;
			}
			mPrimeSource = new ProbablePrimeSource(DefaultPublicExponent, source.RandomProvider, source.BitCount, DefaultCertainty);
		}

		internal PrimePair GeneratePrimePair()
		{
			int bitCount = mPrimeSource.BitCount;
			// The first prime takes the larger half: for 1025 bits, firstBits is 513 and
			// secondBits 512.
			int firstBits = (bitCount + 1) / 2;
			int secondBits = bitCount - firstBits;
			BigNumber exponent = mPrimeSource.PublicExponent;
			BigNumber first;
			BigNumber second;
			BigNumber modulus;

			// Pick the first prime: not congruent to one modulo the exponent
			// and coprime with the exponent once decremented
			while (true)
			{
				first = new BigNumber(firstBits, 1, mPrimeSource.RandomProvider);
				if (first.Mod(exponent).Equals(BigNumber.One))
					continue;
				if (!first.IsProbablePrime(mPrimeSource.ExtraBits))
					continue;
				if (exponent.Gcd(first.Subtract(BigNumber.One)).Equals(BigNumber.One))
					break;
			}

			// Pick the second prime so that the modulus has the requested length
			while (true)
			{
				second = new BigNumber(secondBits, 1, mPrimeSource.RandomProvider);
				if (second.Equals(first))
					continue;
				if (second.Mod(exponent).Equals(BigNumber.One))
					continue;
				if (!second.IsProbablePrime(mPrimeSource.ExtraBits))
					continue;
				if (!exponent.Gcd(second.Subtract(BigNumber.One)).Equals(BigNumber.One))
					continue;

				modulus = first.Multiply(second);
				if (modulus.BitLength == bitCount)
					break;

				// When the product misses the target length, first becomes the larger of the two
				// primes and only second is redrawn.
				first = first.Max(second);
			}

			// Ordering first >= second makes coefficient below the inverse of the smaller prime
			// modulo the larger one.
			if (first.CompareTo(second) < 0)
			{
				BigNumber swap = first;
				first = second;
				second = swap;
			}

			BigNumber firstLessOne = first.Subtract(BigNumber.One);
			BigNumber secondLessOne = second.Subtract(BigNumber.One);
			BigNumber totient = firstLessOne.Multiply(secondLessOne);
			// The Gcd checks in both loops make exponent coprime with each decremented prime, so
			// this inverse modulo the totient exists.
			BigNumber privateExponent = exponent.ModInverse(totient);
			BigNumber firstExponent = privateExponent.Remainder(firstLessOne);
			BigNumber secondExponent = privateExponent.Remainder(secondLessOne);
			BigNumber coefficient = second.ModInverse(first);

			return new PrimePair(new KeyHalf(false, modulus, exponent), new CrtParameters(modulus, exponent, privateExponent, first, second, firstExponent, secondExponent, coefficient));
		}
	}
}
