/*
 * Public elliptic-curve key made of the point Q plus the curve domain, built with the base flag
 * set false.
 */
namespace org.bouncycastle.crypto.parameters {
	using System;

	using org.bouncycastle.math.ec;

	class ECPublicKeyParameters : ECKeyParameters {
		private ECPoint Q;

		public ECPublicKeyParameters(
			ECPoint Q,
			ECDomainParameters parameters)
			: base(false, parameters)
		{
			this.Q = Q;
		}

		public ECPoint getQ()
		{
			return Q;
		}

		/// <summary>
		/// Two instances are equal when both Q and the domain parameters match; any other object
		/// type falls back to base equality. The hash combines the same two parts by XOR, so equal
		/// keys hash alike.
		/// </summary>
		public override bool Equals(
			Object obj) 
		{
			if (obj is ECPublicKeyParameters)
			{
				ECPublicKeyParameters other = (ECPublicKeyParameters)obj;

				return other.getQ().Equals(getQ())
					&& other.getParameters().Equals(getParameters());
			}

			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return getQ().GetHashCode() ^ getParameters().GetHashCode();
		}
	}
}
