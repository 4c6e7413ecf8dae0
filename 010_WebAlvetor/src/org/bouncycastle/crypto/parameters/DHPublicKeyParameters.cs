/*
 * Holds a Diffie-Hellman public value y next to the group parameters kept by the base class. Two
 * instances are equal when both y and the parameters match; any other object is compared by the
 * base. The hash code comes from the base alone.
 */
using org.bouncycastle.math;
using System;

namespace org.bouncycastle.crypto.parameters 
{
	internal class DHPublicKeyParameters : DHKeyParameters
	{
		private BigInteger y;

		public DHPublicKeyParameters(BigInteger y, DHParameters parameters) : base(false, parameters)
		{
			this.y = y;
		}

		public BigInteger getY()
		{
			return y;
		}
		
		public override bool Equals(Object obj)
		{
			if (obj is DHPublicKeyParameters) 
			{
				bool eq = ((DHPublicKeyParameters)obj).getY().Equals(this.y);
				return eq && ((DHPublicKeyParameters)obj).getParameters().Equals(this.getParameters());
			}
			
			return base.Equals(obj);
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
