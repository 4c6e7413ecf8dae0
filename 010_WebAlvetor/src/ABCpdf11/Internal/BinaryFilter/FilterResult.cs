using System;

namespace WebAlvetor.ABCpdf11.Internal.BinaryFilter
{
    /// <summary>
    /// FilterResult is used for the binary byte replacements.
    /// </summary>
    internal sealed class FilterResult : IComparable<FilterResult>
    {
        /// <summary>
        /// The bytes that will replace the range Start to End
        /// If Null no bytes are replaced
        /// </summary>
        public byte[] Replacement;

        /// <summary>
        /// Start of the range to replace (0 being the start of the stream)
        /// The new bytes are writter here
        /// </summary>
        public int Start;

        /// <summary>
        /// End of the range to replace (0 being the start of the stream)
        /// </summary>
        public int End;

        /// <summary>
        /// End is exclusive, since Writer resumes copying input at End, so Start equal to End
        /// inserts without removing anything.
        /// </summary>
        public FilterResult(int start, int end, byte[] replacement)
        {
            Start = start;
            End = end;
            Replacement = replacement;
        }

        /// <summary>Compares to another result in order, ensures that they are in write order</summary>
        public int CompareTo(FilterResult other)
        {
            // A null other sorts after this one.
            if (other == null)
                return -1;

            // Only Start is compared, so results sharing a Start have no defined order after
            // List.Sort.
            return this.Start.CompareTo(other.Start);
        }
    }
}
