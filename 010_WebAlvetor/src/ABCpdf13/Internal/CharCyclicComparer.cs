namespace WebAlvetor.ABCpdf13.Internal
{
    #region CharCyclicComparer

    /// <summary>
	/// Helper class for char comparisons.
	/// </summary>
    internal sealed class CharCyclicComparer : CyclicComparer<char>
    {
        #region Constructors

        /// <summary>
        /// The constructor.
        /// </summary>
        public CharCyclicComparer()
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Comparer.
        /// </summary>
        /// <param name="v0">First value.</param>
        /// <param name="v1">Second value.</param>
        /// <returns>Result of comparison.</returns>
        public override int Compare(char v0, char v1)
        {
            // Both chars widen to int, so the difference cannot overflow; it stays within -65535
            // to 65535, e.g. 'a' - 'c' = -2.
            return v0 - v1;
        }

        /// <summary>
        /// Comparer.
        /// </summary>
        /// <param name="v0">First value.</param>
        /// <param name="v1">Second value.</param>
        /// <returns>Result of comparison.</returns>
        public override int CompareAdjacent(char v0, char v1)
        {
            // Neighbouring chars differ by exactly one, e.g. 'b' against 'a' gives 1.
            return v0 - v1;
        }

        /// <summary>
        /// Subtract.
        /// </summary>
        /// <param name="v0">First value.</param>
        /// <param name="v1">Second value.</param>
        /// <returns>Result of subtraction.</returns>
        public override int Subtract(char v0, char v1)
        {
            // Signed distance, e.g. 'c' - 'a' = 2.
            return v0 - v1;
        }

        /// <summary>
        /// Add.
        /// </summary>
        /// <param name="v">Initial value.</param>
        /// <param name="diff">Value to add.</param>
        /// <returns>Result of addition.</returns>
        public override char Add(char v, int diff)
        {
            return (char)(v + diff);
        }

        #endregion Methods
    }

    #endregion CharCyclicComparer
}
