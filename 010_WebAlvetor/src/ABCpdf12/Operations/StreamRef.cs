using System;

namespace WebAlvetor.ABCpdf12.Operations
{
	/// <summary>
	/// Mutable value type pairing an ID with an offset; copies are independent.
	/// </summary>
	internal struct StreamRef
	{
		public int ID;
		public int Offset;

		/// <summary>
		/// Stores both values unchecked, so negative or zero values are kept.
		/// </summary>
		public StreamRef(Int32 id, Int32 offset)
		{
			ID = id;
			Offset = offset;
		}
	}
}
