namespace org.bouncycastle.crypto.generators {
	using System;
	using org.bouncycastle.crypto.parameters;
	using org.bouncycastle.math;
	using org.bouncycastle.security;

	class ElGamalParametersGenerator {
		private static BigInteger ONE = BigInteger.valueOf(1L);
		private static BigInteger TWO = BigInteger.valueOf(2L);

		private int size;
		private int certainty;
		private SecureRandom random;

		/**
		 * Initialise the generator.
		 *
		 * @param size bit length for the prime p
		 * @param certainty level of certainty for the prime number tests
		 * @param random a source of random data
		 */
		public void init(
			int			size,
			int			certainty,
			SecureRandom	random) 
		{
			this.size = size;
			this.certainty = certainty;
			this.random = random;
		}
    
		/**
		 * which generates the p and g values from the given parameters,
		 * returning the ElGamalParameters object.
		 * <p>
		 * Note: can take a while...
		 */
		public ElGamalParameters generateParameters() 
		{
			//
			// find a safe prime p where p = 2*q + 1, where p and q are prime.
			//
			BigInteger    p;
			BigInteger    q;
			// q gets size-1 bits so that p = 2q+1 has exactly size bits. For example, size 512
			// gives a 511-bit q and a 512-bit p.
			int           bits = size - 1;

			do 
			{
				q = new BigInteger(bits, certainty, random);
				p = q.multiply(TWO).add(ONE);
			} while (!p.isProbablePrime(certainty));

			BigInteger    g;

			do 
			{
				g = new BigInteger(bits, random);

			} while (g.modPow(TWO, p).Equals(ONE) || g.modPow(q, p).Equals(ONE));

			return new ElGamalParameters(p, g);
		}
	}
}
