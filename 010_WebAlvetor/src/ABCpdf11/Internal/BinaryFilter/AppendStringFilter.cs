using System.Text;

namespace WebAlvetor.ABCpdf11.Internal.BinaryFilter
{
    /// <summary>
    /// AppendStringFilter appends a string at the end of the input.
    /// </summary>
    internal class AppendStringFilter : IBinaryFilter
    {
        private string _str;

        public AppendStringFilter(string str)
        {
            _str = str;
        }

        public FilterResult Filter(byte[] input, Encoding encoding)
        {
            // Start and End both equal the input length, so nothing is removed and the string
            // lands after all input.
            return new FilterResult(input.Length, input.Length, encoding.GetBytes(_str));
        }
    }
}
