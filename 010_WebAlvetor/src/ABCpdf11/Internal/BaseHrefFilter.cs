using System.Text;
using System.Text.RegularExpressions;
using WebAlvetor.ABCpdf11.Internal.BinaryFilter;

namespace WebAlvetor.ABCpdf11.Internal {
	internal sealed class BaseHrefFilter : IBinaryFilter {
		// factor constructor
		public BaseHrefFilter(string baseHref) {
			_baseHref = baseHref;
		}

		// implementation
		private static Regex[] GetHeadTagRegex() {
			return new Regex[] { new Regex("(<)head[^<>]*(>)", RegexOptions.IgnoreCase) };
		}
		private static Regex[] GetHtmlTagRegex() {
			return new Regex[] { new Regex("(<)html[^<>]*(>)", RegexOptions.IgnoreCase) };
		}
		private static Regex GetBaseTagRegex() {
			return new Regex("<base\\s+href=", RegexOptions.IgnoreCase);
		}

		// add base-href if nothing better exists
		public FilterResult Filter(byte[] input, Encoding encoding) {
			// bail if we already have a base tag
			string front = FilterUtils.Take(input, 1024, encoding);
			// Only the first 1024 bytes are searched, so a base tag placed later in the page is
			// not seen and a second one is added.
			if( GetBaseTagRegex().Match(front).Success )
				return null;

			// hit the head
			string tag = "<head><base href='" + _baseHref + "'/>";
			// The first head tag found is rewritten with the base element placed straight after
			// it; a null result means no head tag matched.
			FilterResult result = new ReplaceRegexFilter(GetHeadTagRegex(), tag).Filter(input, encoding);
			if( result != null )
				return result;

			// create head from html
			return new ReplaceRegexFilter(GetHtmlTagRegex(), "<html>" + tag + "</head>").Filter(input, encoding);
		}

		// data
		private string _baseHref;
	}
}
