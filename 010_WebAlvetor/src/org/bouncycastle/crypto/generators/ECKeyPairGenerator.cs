/*
 * Generates elliptic-curve key pairs. init must run first, because it stores the curve domain and
 * the random source and generateKeyPair reads both. generateKeyPair draws a private scalar d and
 * returns it with the public point Q = G·d.
 */
namespace org.bouncycastle.crypto.generators {
	using System;

	using org.bouncycastle.crypto.parameters;
	using org.bouncycastle.math.ec;
	using org.bouncycastle.security;

	class ECKeyPairGenerator : AsymmetricCipherKeyPairGenerator
	{
		private ECDomainParameters parameters;
		private SecureRandom random;

		public void init(KeyGenerationParameters param)
		{
			ECKeyGenerationParameters ecP = (ECKeyGenerationParameters)param;

			this.random = ecP.getRandom();
			this.parameters = ecP.getDomainParameters();
		}

		public AsymmetricCipherKeyPair generateKeyPair()
		{
			org.bouncycastle.math.BigInteger n = parameters.getN();
			org.bouncycastle.math.BigInteger d;

			// Rejection sampling: a random value with the bit length of n is redrawn while it is
			// zero or not below n, so d ends up in 1..n-1.
			do 
			{
				d = new org.bouncycastle.math.BigInteger(n.bitLength(), random);
			} 
			while (d.Equals(ECConstants.ZERO) || (d.compareTo(n) >= 0));

			ECPoint Q = parameters.getG().multiply(d);

			return new AsymmetricCipherKeyPair(
				new ECPublicKeyParameters(Q, parameters),
				new ECPrivateKeyParameters(d, parameters));
		}
	}
}
