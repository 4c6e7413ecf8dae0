/*
 * Rewrites one downloaded HTML or CSS page so that it can be saved or rendered: Parse reads the
 * stored bytes for CurrentURI from the explorer's Visited map and decodes them with a detected
 * charset. It may insert a saved-from comment and may take the page title, then runs every tag
 * match through MatchEvaluatorHandler before re-encoding the text and storing it back. The handler
 * shares _baseURI and _file with Parse, so CurrentURI, and ContentEncoding if known, must be set
 * before Parse runs. Each linked file found is pointed at a local "<title>_files/" path and queued
 * with the explorer for download.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace WebAlvetor.ABCpdf7.Internal {
	internal sealed class HtmlParser {

		public Uri CurrentURI;
		public string ContentEncoding = "";
		private WebFile _file;
		private Uri _baseURI;
		private WebAlvetor.ABCpdf7.Internal.UrlExplorer _explorer;

		public HtmlParser(WebAlvetor.ABCpdf7.Internal.UrlExplorer explorer) {
			_explorer = explorer;
		}
		public void Parse() {
			_baseURI = new Uri(CurrentURI.GetLeftPart(UriPartial.Path));
			// Visited is read and written back only under its SyncRoot lock, so concurrent parsers
			// see either the old or the rewritten entry.
			lock (((System.Collections.ICollection)_explorer.Visited).SyncRoot) {
				_explorer.Visited.TryGetValue(CurrentURI.AbsoluteUri, out _file);
			}
			// A missing entry or an empty body leaves Visited untouched.
			if (_file != null && _file.ResponseBytes.Length > 0) {
				_file.DetectedEncoding = DetectEncoding(_file.ResponseBytes);
				string plainText = _file.DetectedEncoding.GetString(_file.ResponseBytes);
				if (_explorer.AddWebMark) {
					plainText = AddWebMark(plainText, _file.ResponseBytes.Length);
				}
				// The title must be set before the tag rewrite, because the handler builds the
				// local folder name from it; if no title matches, it stays empty.
				if (_explorer.Title.Length == 0) {
					_explorer.Title = HtmlRegex.Title.Match(plainText).Groups["Title"].ToString().Trim();
				}
				if (_explorer.Action == WebAlvetor.ABCpdf7.Internal.UrlExplorer.ActionType.SaveToCompleteWebPage || _explorer.Action == WebAlvetor.ABCpdf7.Internal.UrlExplorer.ActionType.Default) {
					plainText = HtmlRegex.Tags.Replace(plainText, MatchEvaluatorHandler);
				}
				// Re-encoding with the same detected encoding keeps the stored bytes consistent
				// with DetectedEncoding.
				_file.ResponseBytes = _file.DetectedEncoding.GetBytes(plainText);
				lock (((System.Collections.ICollection)_explorer.Visited).SyncRoot) {
					_explorer.Visited[CurrentURI.AbsoluteUri] = _file;
				}
			}
		}
		private string MatchEvaluatorHandler(Match match) {
			string html = match.ToString();
			string elem = match.Groups["Elem"].ToString();
			string href = match.Groups["Href"].ToString();
			// Regex.Replace evaluates matches in document order, so a base tag only affects links
			// that come after it.
			if (elem.ToLower().Equals("base")) {
				// Tweak the base url
				_baseURI = new Uri(_baseURI, href);
				return "";  // Remove it from the output
			}
			// Only the last path segment is kept, so "img/a.png" gives "a.png"; an href ending in
			// a slash gives an empty name, and that tag is neither rewritten nor queued.
			string filename = Path.GetFileName(href);
			if (elem.ToLower().Equals("link")) {
				// A link tag is localised only when the Rel pattern matches it; otherwise the name
				// is blanked and the tag passes through.
				filename = HtmlRegex.Rel.IsMatch(html) ? filename : "";	// Link can be: 1) alternate stylesheet 2) shortcut icon
			}
			if (filename.Length > 0) {
				// Modify the source links to point at the local location
				filename = HtmlRegex.Filename.Replace(_explorer.Title, "_") + "_files/" + filename;
				// In Default mode the tag is not pointed at the local copy; instead its href is
				// made absolute further down.
				if (_explorer.Action != WebAlvetor.ABCpdf7.Internal.UrlExplorer.ActionType.Default) {
					if (elem.ToLower().Equals("url")) {
						// Inside a file whose content type mentions css, url() gets only the bare
						// file name, without the folder prefix.
						if (_file.ContentType.ToLower().IndexOf("css")!=-1) {
							// Link from .CSS file
							html = HtmlRegex.Tags.Replace(html, "${Elem}(" + Path.GetFileName(href) + ")");
						}
						else {
							html = HtmlRegex.Tags.Replace(html, "${Elem}(" + filename + ")");
						}
					}
					else if (elem.ToLower().Equals("@import")) {
						html = HtmlRegex.Tags.Replace(html, "${Elem} url(" + filename + ")");
					}
					else {
						html = HtmlRegex.Link.Replace(html, "${Prefix}" + filename + "${Suffix}");
					}
				}

				// Queue the linked file for downloading
				try {
					// A malformed href throws UriFormatException; it is swallowed, so the tag
					// keeps any rewrite already made but nothing is queued.
					Uri subLink = new Uri(_baseURI, href);
					if (_explorer.Action==WebAlvetor.ABCpdf7.Internal.UrlExplorer.ActionType.Default) {
						html = html.Replace(href, subLink.AbsoluteUri);
					}
					// Links with any other scheme are left as they are and never queued.
					if (subLink.Scheme.Equals("http") || subLink.Scheme.Equals("https")) {
						// The local name goes through ConvertNCR, so numeric references such as
						// &#65; become real characters in the saved file name.
						_explorer.GotAHREF(subLink, ConvertNCR(filename), _file.DownloadAttempts);
					}
				}
				catch (UriFormatException){}
			}
			return html;
		}
		private Encoding DetectEncoding(byte[] responseBytes) {
			if (_explorer.ForcedEncoding != null) {
				return _explorer.ForcedEncoding;
			}
            //Following the guidance at http://www.w3.org/International/O-HTTP-charset.html#processing
			Encoding encoding = CharsetToEncoding(HtmlRegex.ContentEncodingCharset.Match(ContentEncoding).Groups["Charset"].ToString().ToLower());
			if (encoding == null) {
				encoding = CharsetToEncoding(HtmlRegex.ContentTypeCharset.Match(_file.ContentType).Groups["Charset"].ToString().ToLower());
			}
			if (encoding == null) {
				// Encoding.Default is used only to make the raw bytes searchable for the meta
				// charset.
				encoding = CharsetToEncoding(HtmlRegex.MetaCharset.Match(Encoding.Default.GetString(responseBytes)).Groups["Charset"].ToString().ToLower());
			}
			if (encoding == null) {
				encoding = Encoding.GetEncoding("Windows-1252");
			}
			return encoding;
		}
		/// <summary>
		/// Returns null rather than throwing, both for an empty name and for a name the framework
		/// does not know.
		/// </summary>
		private Encoding CharsetToEncoding(string charset) {
			if (charset == "") {
				return null;
			}
			try {
				return Encoding.GetEncoding(charset);
			}
			catch (ArgumentException) {
				return null;
			}
		}

		private string AddWebMark(string plainText, int contentLength) {
			// Insert Web Mark of Authenticity (see http://support.microsoft.com/kb/q266022/)
			StringBuilder str = new StringBuilder();
			str.Append(Environment.NewLine);
			// The URL length is padded to four digits, so a 23-character URL is written as
			// "(0023)".
			str.Append("<!-- saved from url=(").Append(string.Format("{0:0000}",CurrentURI.AbsoluteUri.Length)).Append(")").Append(CurrentURI.AbsoluteUri).Append(" -->");
			str.Append(Environment.NewLine);
			// Only the first Doctype match is replaced; if the pattern does not match, the text is
			// returned unchanged.
			return HtmlRegex.Doctype.Replace(plainText, "${Doctype}" + str.ToString() + "${Html}", 1);
		}
		/// <summary>
		/// Converts each "&amp;#...;" reference to its character: "a&amp;#65;b" becomes "aAb" and
		/// "&amp;#x41;" becomes "A"; an unparsable body such as "&amp;#;" or "&amp;#zz;" gives '?',
		/// and a reference with no closing ';' is copied through as is.
		/// </summary>
		internal static string ConvertNCR(string str) {
			// Convert Numerical Character References
			int offset = "&#".Length;
			int strLen = str.Length;
			StringBuilder converted = new StringBuilder();
			int start;
			int end = 0;
			if (str.IndexOf("&#") != -1) {
				while (end < strLen) {
					start = str.IndexOf("&#", end);
					if (start == -1) {
						converted.Append(str.Substring(end));
						break;
					}
					converted.Append(str.Substring(end, start - end));
					// end moves to the ';' and is then stepped past it, so scanning resumes right
					// after the reference.
					end = str.IndexOf(";", start);
					if (end == -1) {
						converted.Append(str.Substring(start));
						break;
					}
					string unconverted = str.Substring(start + offset, end - (start + offset));
					try {
						int fromBase = 10;
						// Only a lowercase 'x' selects hex; "X41" fails to parse and becomes '?'.
						if (unconverted.Trim()[0] == 'x') {
							fromBase = 16;
							unconverted = unconverted.Substring(1, unconverted.Length - 1);
						}
						converted.Append((char)Convert.ToInt32(unconverted, fromBase));
					}
					catch (FormatException) {
						converted.Append('?');
					}
					catch (IndexOutOfRangeException) {
						converted.Append('?');
					}
					catch (ArgumentOutOfRangeException) {
						converted.Append('?');
					}
					catch (OverflowException) {
						converted.Append('?');
					}
					end++;
				}
			}
			else {
				return str;
			}
			return converted.ToString();
		}
	}
}
