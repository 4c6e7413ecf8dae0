/*
 * Private ElGamal key that holds the exponent x, with the group parameters kept by the base class.
 */
using org.bouncycastle.math;

namespace org.bouncycastle.crypto.parameters 
{
	internal class ElGamalPrivateKeyParameters : ElGamalKeyParameters
	{
		private BigInteger x;

		public ElGamalPrivateKeyParameters(BigInteger x, ElGamalParameters parameters) : base(true, parameters)
		{
			this.x = x;
		}

		public BigInteger getX()
		{
			return x;
		}

		public override bool Equals(object obj)
		{
			// The parameters are compared through G and P, not through whole-object equality. If
			// x, G or P differ, or the object is of another type, the result falls back to the
			// base check, which compares parameters only.
			if (obj is ElGamalPrivateKeyParameters
				&& ((ElGamalPrivateKeyParameters)obj).getX().Equals(x)
				&& ((ElGamalPrivateKeyParameters)obj).getParameters().getG().Equals(this.getParameters().getG())
				&& ((ElGamalPrivateKeyParameters)obj).getParameters().getP().Equals(this.getParameters().getP()))
			{
				return true;
			}

			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
    }
}
