/*
 * Pairs DH domain parameters with a random source and gives the base class a strength one bit
 * shorter than p, for example 1023 for a 1024-bit p.
 */
namespace org.bouncycastle.crypto.parameters {
	using org.bouncycastle.security;

	class DHKeyGenerationParameters : KeyGenerationParameters {
		private DHParameters	parameters;

		public DHKeyGenerationParameters(
			SecureRandom		random,
			DHParameters		parameters)
			: base(random, parameters.getP().bitLength() - 1)
		{
			this.parameters = parameters;
		}

		public DHParameters getParameters()
		{
			return this.parameters;
		}
	}
}
