using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WebAlvetor.ABCpdf11.Internal.BinaryFilter
{
    /// <summary>
    /// ReplaceRegexFilter replaces a regex with a single static replacement.
    /// </summary>
    internal sealed class ReplaceRegexFilter : IBinaryFilter
    {
        private string _replacmenet;
        private IEnumerable<Regex> _regexes;

        /// <summary>
        /// regexes is a list of the regular expressions to try.  Has to have two capture
        /// groups, the first will be replaced by the single rep.
        /// </summary>
        /// <param name="regexes">The list of regular expressions to try and match</param>
        /// <param name="replacemnet">The replacement for the regex</param>

        public ReplaceRegexFilter(IEnumerable<Regex> regexes, string replacemnet)
        {
            _regexes = regexes;
            _replacmenet = replacemnet;
        }

        public FilterResult Filter(byte[] input, Encoding encoding)
        {
            // Take some of the input (this needs to be bigger than the expected expressions we're matching

            string take = FilterUtils.Take(input, 1024, encoding);

            // Only the first regex that matches, in list order, produces a result.
            foreach (var regex in _regexes)
            {
                Match match = regex.Match(take);
                if (match.Success == true)
                {
                    // Only characters up to and including the first character of group 2 are
                    // needed to work out the byte offsets.
                    char[] chars = take.ToCharArray(0, match.Groups[2].Index + 1);

                    // Character indices become byte offsets here because Writer works on bytes,
                    // and with a multibyte encoding the two differ.
                    int start = encoding.GetByteCount(chars, 0, match.Groups[1].Index);
                    // The range runs from group 1 through the first character of group 2, e.g.
                    // group 1 at 3 and group 2 at 7 covers characters 3 to 7.
                    int end = start + encoding.GetByteCount(chars, match.Groups[1].Index, match.Groups[2].Index + 1 - match.Groups[1].Index);

                    // A null replacement removes the range and inserts nothing.
                    return new FilterResult(start, end, _replacmenet == null ? null : encoding.GetBytes(_replacmenet));
                }
            }

            // Nothing matched within the inspected prefix, so the input stays unchanged.
            return null;
        }
    }
}
