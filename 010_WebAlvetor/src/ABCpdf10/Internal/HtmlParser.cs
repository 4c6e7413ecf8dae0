/*
 * Rewrites one downloaded text resource held in the explorer's shared Visited dictionary and
 * reports the links it finds back to the explorer for download. Parse looks up the WebFile for
 * CurrentURI under the dictionary's lock, picks an encoding, decodes the bytes, optionally inserts
 * a saved-from comment and records the page title. For complete-page and archive saves it passes
 * each tag match to MatchEvaluatorHandler, which rewrites the link to a local
 * "<title>_files/<name>" path or an absolute URL and queues http/https targets through GotAHREF.
 * The re-encoded text is stored back under the same key, and CurrentURI and ContentEncoding must
 * be set before Parse.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WebAlvetor.ABCpdf10.Internal {
    internal sealed class HtmlParser {

        /// <summary>
        /// The WebFile being parsed, taken from Visited in Parse; MatchEvaluatorHandler reads its
        /// content type and attempt count.
        /// </summary>
        WebFile _file;

        public Uri CurrentURI;
        /// <summary>
        /// Relative hrefs resolve against this; it starts as CurrentURI without query or fragment
        /// and is replaced by each base element met during the replace pass.
        /// </summary>
        Uri _baseURI;
        UrlExplorer _explorer;
        /// <summary>
        /// Raw HTTP Content-Encoding header value; DetectEncoding searches it for a charset as its
        /// second source.
        /// </summary>
        public string ContentEncoding = "";

        public HtmlParser(UrlExplorer explorer) {
            _explorer = explorer;
        }

        public void Parse() {
            _baseURI = new Uri(CurrentURI.GetLeftPart(UriPartial.Path));
            string plainText;
            // Download threads share Visited, so reads and writes take its SyncRoot lock; with no
            // entry for the address _file is null and Parse changes nothing.
            lock (((ICollection)_explorer.Visited).SyncRoot) {
                _explorer.Visited.TryGetValue(CurrentURI.AbsoluteUri, out _file);
            }
            if (_file != null && _file.ResponseBytes.Length > 0) {
                // The encoding is kept on the file because SaveToFile later decodes ResponseBytes
                // with it.
                _file.DetectedEncoding = DetectEncoding(_file.ResponseBytes);
                plainText = _file.DetectedEncoding.GetString(_file.ResponseBytes);

                if (_explorer.AddWebMark) plainText = AddWebMark(plainText, _file.ResponseBytes.Length);
                // Only the first non-empty title is kept; Title may already come from the output
                // file name, and it later names the output file and the "_files" folder.
                if (_explorer.Title.Length == 0) _explorer.Title = HtmlRegex.Title.Match(plainText).Groups["Title"].ToString().Trim();
                // if web page is being saved to a single file, don't make any changes to its content
                if (_explorer.Action == UrlExplorer.ActionType.SaveToCompleteWebPage || _explorer.Action == UrlExplorer.ActionType.SaveToWebArchive) plainText = HtmlRegex.Tags.Replace(plainText, new MatchEvaluator(MatchEvaluatorHandler));
                // Re-encoding with the same detected encoding keeps ResponseBytes and
                // DetectedEncoding consistent for SaveToFile and other readers.
                _file.ResponseBytes = _file.DetectedEncoding.GetBytes(plainText);

                lock (((ICollection)_explorer.Visited).SyncRoot) {
                    _explorer.Visited[CurrentURI.AbsoluteUri] = _file;
                }
            }
        }

        /// <summary>
        /// Called once per HtmlRegex.Tags match; the returned string replaces the whole match,
        /// using the named groups Elem and Href.
        /// </summary>
        string MatchEvaluatorHandler(Match match) {
            string href; // contents of the found HREF attribute

            string plainText = match.ToString();
            string elem = match.Groups["Elem"].ToString();
            href = match.Groups["Href"].ToString();

            if (elem.Equals("base", StringComparison.OrdinalIgnoreCase)) {
                // From here on, later links resolve against this base. A relative base is resolved
                // against the current one.
                _baseURI = new Uri(_baseURI, href);
                // Returning an empty string removes the base tag from the saved text.
                return "";
            }

            // Takes the last path segment, e.g. "img/logo.gif" gives "logo.gif"; an href ending in
            // "/" gives "", so the match is returned unchanged and nothing is queued.
            string saveAs = Path.GetFileName(href);
            // link tag might contain css content here check it and remove if it is not such a file
            if (elem.Equals("link", StringComparison.OrdinalIgnoreCase)) {
                // A link tag is kept for download only when HtmlRegex.Rel matches its full text;
                // otherwise saveAs is cleared and the tag is left as it was.
                saveAs = HtmlRegex.Rel.IsMatch(plainText) ? saveAs : "";
            }

            if (saveAs.Length > 0) {
                // Characters matched by HtmlRegex.Filename in the title become "_", so title "T"
                // and "logo.gif" give "T_files/logo.gif"; this relative path is both written into
                // the page and passed on as the file's local path.
                saveAs = HtmlRegex.Filename.Replace(_explorer.Title, "_").ToString() + "_files/" + saveAs;
                // Archive saves keep the original href here and swap it for the absolute URL
                // below; the other modes write the local path into the tag.
                if (_explorer.Action != UrlExplorer.ActionType.SaveToWebArchive) {
                    // A url(...) match is rebuilt as "<Elem>(path)", an @import as "@import
                    // url(path)", and any other tag through HtmlRegex.Link with the path between
                    // its Prefix and Suffix groups.
                    if (elem.Equals("url", StringComparison.OrdinalIgnoreCase)) {
                        if (_file.ContentType.IndexOf("css", StringComparison.OrdinalIgnoreCase) > -1) // url(...) inside a stylesheet refers to files beside it
                            plainText = HtmlRegex.Tags.Replace(plainText, "${Elem}(" + Path.GetFileName(href) + ")");
                        else
                            plainText = HtmlRegex.Tags.Replace(plainText, "${Elem}(" + saveAs + ")");
                    }
                    else if (elem.Equals("@import", StringComparison.OrdinalIgnoreCase))
                        plainText = HtmlRegex.Tags.Replace(plainText, "${Elem} url(" + saveAs + ")");
                    else
                        plainText = HtmlRegex.Link.Replace(plainText, "${Prefix}" + saveAs + "${Suffix}");
                }
                try {
                    // An href that cannot form a URI throws UriFormatException; the catch drops
                    // the link but keeps any rewrite already made to the text.
                    Uri uri = new Uri(_baseURI, href);
                    // In archives every occurrence of the href in the match becomes absolute. The
                    // local path handed to GotAHREF has numeric character references decoded, and
                    // the current file's attempt count is passed along.
                    if (_explorer.Action == UrlExplorer.ActionType.SaveToWebArchive)
                        plainText = plainText.Replace(href, uri.AbsoluteUri);
                    // Only http and https links are followed. mailto and other schemes stay in
                    // the text but are never downloaded.
                    if (uri.Scheme.Equals("http") || uri.Scheme.Equals("https"))
                        _explorer.GotAHREF(uri, ConvertNCR(saveAs), _file.DownloadAttempts);
                } catch (UriFormatException) {
                }
            }
            return plainText;
        }

        /// <summary>
        /// Tries sources in order and stops at the first charset that Encoding.GetEncoding accepts;
        /// each lookup yields null when no charset is found or the name is unknown.
        /// </summary>
        Encoding DetectEncoding(byte[] responseBytes) {
            Encoding result;
            // 1st priority - forcedEncoding
            if (_explorer.ForcedEncoding != null) {
                return _explorer.ForcedEncoding;
            }
            // 2nd priority - http header (content encoding)
            result = CharsetToEncoding(HtmlRegex.ContentEncodingCharset.Match(ContentEncoding).Groups["Charset"].ToString().ToLowerInvariant());
            // 3rd priority - http header (content type)
            if (result == null) result = CharsetToEncoding(HtmlRegex.ContentTypeCharset.Match(_file.ContentType).Groups["Charset"].ToString().ToLowerInvariant());
            // 4th priority - meta tag
            if (result == null) result = CharsetToEncoding(HtmlRegex.MetaCharset.Match(Encoding.Default.GetString(responseBytes)).Groups["Charset"].ToString().ToLowerInvariant());
            // Fallback encoding
            if (result == null) result = Encoding.GetEncoding("Windows-1252");
            return result;
        }

        /// <summary>
        /// Returns null for an empty name and for a name GetEncoding rejects with
        /// ArgumentException, letting DetectEncoding fall through to its next source.
        /// </summary>
        Encoding CharsetToEncoding(string charset) {
            if (charset == "")
                return null;
            try {
                return Encoding.GetEncoding(charset);
            }
            catch (ArgumentException) {
                return null;
            }
        }

        /// <summary>
        /// Inserts a "saved from url" comment after the doctype, with the URL length padded to
        /// four digits, for example 512 gives "(0512)". Only the first doctype match is used.
        /// </summary>
        string AddWebMark(string plainText, int contentLength) {
            StringBuilder textBuilder = new StringBuilder();
            textBuilder.Append(Environment.NewLine)
                .Append("<!-- saved from url=(").Append(String.Format("{0:0000}", CurrentURI.AbsoluteUri.Length)).Append(")").Append(CurrentURI.AbsoluteUri).Append(" -->")
                .Append(Environment.NewLine);
            // Only the first Doctype match is replaced, by its Doctype group, the comment and its
            // Html group; text with no match is returned unchanged.
            return HtmlRegex.Doctype.Replace(plainText, "${Doctype}" + textBuilder.ToString() + "${Html}", 1);
        }


        /// <summary>
        /// Replaces decimal and hex numeric character references with their characters, e.g.
        /// "caf&amp;#233;.gif" becomes "café.gif" and "&amp;#x41;" becomes "A"; a reference that
        /// cannot be parsed becomes "?".
        /// </summary>
        internal static string ConvertNCR(string str) {
            // Length of the "&#" prefix, 2, skipped when extracting the number.
            int NCRpaddingLength = "&#".Length;
            int strLength = str.Length;
            StringBuilder buffer = new StringBuilder();

            // Text without any "&#" is returned as the same string without building a copy.
            if (str.IndexOf("&#", StringComparison.Ordinal) == -1)
                return str;

            for (int pos = 0; pos < strLength; ) {
                int start = str.IndexOf("&#", pos, StringComparison.Ordinal);
                // No further reference: the rest of the text is copied and the loop ends.
                if (start == -1) {
                    buffer.Append(str.Substring(pos));
                    break;
                }
                else {
                    buffer.Append(str.Substring(pos, start - pos));
                    // pos moves to the ";" closing this reference; with none, the text from "&#"
                    // on is copied literally.
                    pos = str.IndexOf(";", start, StringComparison.Ordinal);
                    if (pos == -1) {
                        buffer.Append(str.Substring(start));
                        break;
                    }
                    else {
                        // The digits between "&#" and ";", e.g. "x41" for "&#x41;".
                        string NCR = str.Substring(start + NCRpaddingLength, pos - (start + NCRpaddingLength));
                        try {
                            int styleOfCoding = 10; // 10 - decimal system
                            // An empty reference such as "&#;" makes the index throw
                            // IndexOutOfRangeException, caught below as "?".
                            if (NCR.Trim()[0] == 'x') {
                                styleOfCoding = 16; // 16 - hexademical system
                                NCR = NCR.Substring(1); // remove leading 'x'
                            }
                            // "x41" read in base 16 and "65" in base 10 both give 65, the
                            // character 'A'.
                            buffer.Append((char)Convert.ToInt32(NCR, styleOfCoding)); // convert to unicode
                        }
                        catch (FormatException) {
                            buffer.Append ('?'); // unknown character
                        }
                        catch (IndexOutOfRangeException) {
                            buffer.Append ('?'); // empty reference
                        }
                        catch (ArgumentOutOfRangeException) {
                            buffer.Append ('?'); // empty hex reference
                        }
                        catch (OverflowException) {
                            buffer.Append ('?'); // number too large
                        }
                        // Steps past the ";" so the next search starts after this reference.
                        pos++;
                    }
                }
            }
            return buffer.ToString();
        }
    }
}
