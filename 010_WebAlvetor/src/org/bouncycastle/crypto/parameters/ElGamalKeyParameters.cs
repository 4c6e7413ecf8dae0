/*
 * Base for ElGamal key objects. It stores the shared ElGamalParameters and passes the private or
 * public flag to AsymmetricKeyParameter.
 */
using org.bouncycastle.math;
using System;

namespace org.bouncycastle.crypto.parameters 
{
	internal class ElGamalKeyParameters : AsymmetricKeyParameter
	{
		private ElGamalParameters parameters;

		protected ElGamalKeyParameters(bool isPrivate, ElGamalParameters parameters) : base(isPrivate)
		{
			this.parameters = parameters;
		}

		public ElGamalParameters getParameters()
		{
			return this.parameters;
		}

		public override bool Equals(Object obj)
		{
			if (!typeof(ElGamalKeyParameters).IsInstanceOfType(obj))
				return false;

			ElGamalKeyParameters other = (ElGamalKeyParameters)obj;

			// Any ElGamalKeyParameters instance, subclasses included, can match. A null parameters
			// field matches only another null; otherwise the parameters' own Equals decides.
			return (this.parameters == null) ? other.getParameters() == null : this.parameters.Equals(other.getParameters());
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
