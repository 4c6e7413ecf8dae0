using System;
using System.Text.RegularExpressions;

namespace CertificateSelector {
	internal sealed class PatternMatcher
	{
		/***
	The class constructor.
	***/
		public PatternMatcher(string patternp)
			: this(patternp, 0) {
		}

		private RegexOptions options = RegexOptions.None;
		private string pattern = "";

		public PatternMatcher(string s, int opts) {
			options = RegexOptions.None;
			// Bit 1 is checked first, so when bits 1 and 2 are both set only Singleline applies;
			// opts 3 behaves like 1.
			if ((opts & 1) == 1)
				options |= RegexOptions.Singleline;
			else if ((opts & 2) == 2)
				options |= RegexOptions.Multiline;
			// Bit 4 adds case-insensitive matching on its own; other bits are ignored.
			if ((opts & 4) == 4)
				options |= RegexOptions.IgnoreCase;
			options |= RegexOptions.CultureInvariant;
			pattern = s;
		}


		/***
	Checks to see if the argument matches the internal pattern.
	***/
		public bool IsMatch(string textp) {
			return Regex.IsMatch(textp, pattern, options);
		}

		/***
	Checks to see if the argument matches the internal pattern and
	returns the match results.
	***/
		public MatchResult Matches(String textp) {
			return new MatchResult(textp, Regex.Matches(textp, pattern, options));
		}

		/***
	Replaces all matches of this regular expression in the replaceInp
	argument with the matchInp argument, and returns the result in a
	String. 
	***/
		public static string Replace(String replaceinp, string patternp, string matchinp) {

			// Opts 0 gives case-sensitive matching with neither single-line nor multi-line mode.
			PatternMatcher re = new PatternMatcher(patternp, 0);
			MatchResult m;

			m = re.Matches(replaceinp);
			if (!(m.HasMatches()))
				return replaceinp;
			else
				return m.ReplaceAll(matchinp);
		}
	}
}
