/*
 * Bundles DSA domain parameters with a random source; the base receives the bit length of p minus
 * one as its strength.
 */
namespace org.bouncycastle.crypto.parameters {
	using org.bouncycastle.security;

	class DSAKeyGenerationParameters : KeyGenerationParameters {
		private DSAParameters parameters;

		public DSAKeyGenerationParameters(
			SecureRandom random,
			DSAParameters parameters)
			: base(random, parameters.getP().bitLength() - 1)
		{
			this.parameters = parameters;
		}

		public DSAParameters getParameters()
		{
			return this.parameters;
		}
	}
}
