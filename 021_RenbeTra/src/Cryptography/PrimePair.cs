/*
 * Holds two ValidationFlag values as an immutable pair, checked once at construction.
 */
using System;

namespace Cryptography
{
	internal class PrimePair
	{
		private readonly ValidationFlag mFirst;
		private readonly ValidationFlag mSecond;

		/// <summary>
		/// The first flag must report IsValid false and the second IsValid true; otherwise
		/// ArgumentException is thrown and no pair exists.
		/// </summary>
		internal PrimePair(ValidationFlag first, ValidationFlag second)
		{
			if (first.IsValid)
			{
				throw new ArgumentException(LocalizedStrings.GetString(13234), LocalizedStrings.GetString(13277));
			}
			if (!second.IsValid)
			{
				throw new ArgumentException(LocalizedStrings.GetString(13308), LocalizedStrings.GetString(13353));
			}
			this.mFirst = first;
			this.mSecond = second;
		}

		internal ValidationFlag First
		{
			get
			{
				return mFirst;
			}
		}

		internal ValidationFlag Second
		{
			get
			{
				return mSecond;
			}
		}
	}
}
