using System.Text;
using System.Text.RegularExpressions;

namespace CertificateSelector {
	/// <summary>
	/// The matches of a PatternMatcher in one text. HasMatches() tells whether anything matched;
	/// ReplaceAll() gives the text with every match replaced ($1 and the other substitutions apply, as
	/// in Regex.Replace).
	/// </summary>
	internal sealed class MatchResult {
		private string text;
		private MatchCollection matches;

		public MatchResult(string text, MatchCollection matches) {
			this.text = text;
			this.matches = matches;
		}

		public bool HasMatches() { return matches.Count > 0; }

		public string ReplaceAll(string replacement) {
			StringBuilder result = new StringBuilder();
			int last = 0;
			foreach (Match match in matches) {
				result.Append(text, last, match.Index - last).Append(match.Result(replacement));
				last = match.Index + match.Length;
			}
			return result.Append(text, last, text.Length - last).ToString();
		}
	}
}
