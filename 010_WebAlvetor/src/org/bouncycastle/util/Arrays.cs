namespace org.bouncycastle.util
{
	/// <summary>
	/// General array utilities.
	/// </summary>
	internal static class Arrays
	{
		/// <returns>true if the two arrays are identical, otherwise false.</returns>
		public static bool areEqual(
			byte[]	a,
			byte[]	b)
		{
			// A null array throws; two empty arrays are equal; the loop stops at the first
			// mismatch.
			if (a.Length != b.Length)
			{
				return false;
			}

			for (int i = 0; i != a.Length; i++)
			{
				if (a[i] != b[i])
				{
					return false;
				}
			}

			return true;
		}
	}
}
