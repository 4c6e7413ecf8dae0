/*
 * Public ElGamal key that holds y alongside the group parameters given to the base class.
 */
namespace org.bouncycastle.crypto.parameters {
	using System;

	class ElGamalPublicKeyParameters
		: ElGamalKeyParameters
	{
		private org.bouncycastle.math.BigInteger  y;

		public ElGamalPublicKeyParameters(
			org.bouncycastle.math.BigInteger	y,
			ElGamalParameters parameters)
			: base(false, parameters)
		{
			this.y = y;
		}

		public org.bouncycastle.math.BigInteger getY()
		{
			return y;
		}

		/// <summary>
		/// Equality compares y, then the g and p of each side's parameters, rather than the
		/// parameter objects as a whole. Any other type falls back to base equality.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (obj is ElGamalPublicKeyParameters)
			{
				ElGamalPublicKeyParameters other = (ElGamalPublicKeyParameters)obj;

				return other.getY().Equals(y)
					&& other.getParameters().getG().Equals(this.getParameters().getG())
					&& other.getParameters().getP().Equals(this.getParameters().getP());
			}

			return base.Equals(obj);
		}

		/// <summary>
		/// The hash is left to the base class, and this method does not mix y into it.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
