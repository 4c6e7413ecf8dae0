/*
 * Immutable flag object whose only state is the IsValid value fixed at construction.
 */
namespace Cryptography
{
	internal class ValidationFlag : ObjectBase
	{
		private readonly bool mIsValid;

		internal ValidationFlag(bool isValid)
		{
			this.mIsValid = isValid;
		}

		internal bool IsValid
		{
			get
			{
				return mIsValid;
			}
		}
	}
}
