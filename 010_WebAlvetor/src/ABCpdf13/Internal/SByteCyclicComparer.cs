/*
 * Compares and steps signed bytes for the cyclic comparer base, using plain integer subtraction
 * and addition.
 */
namespace WebAlvetor.ABCpdf13.Internal
{
	sealed class SByteCyclicComparer : CyclicComparer<sbyte>
	{
		public SByteCyclicComparer() : base() { }
		public override int Compare(sbyte v0, sbyte v1) { return v0 - v1; }
		public override int CompareAdjacent(sbyte v0, sbyte v1) { return v0 - v1; }
		public override int Subtract(sbyte v0, sbyte v1) { return v0 - v1; }
		/// <summary>
		/// In an unchecked context the cast wraps, so 127 plus 1 gives -128.
		/// </summary>
		public override sbyte Add(sbyte v, int diff) { return (sbyte)(v + diff); }
	}
}
