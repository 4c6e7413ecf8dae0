/*
 * Parses a block of MIME-style headers (from, subject, content-type, content-location and similar)
 * into a SortedList keyed by the lower-case header name. It also provides helpers that clean up
 * names, content IDs and RFC 2047 encoded words. ParseHeaders reads lines until a blank line,
 * joins continuation lines to the header before them and passes each finished value through
 * Decode. ParseContentType can then split a content-type value into its main type and its
 * key=value parameters, storing them in the same list. DecodeName and EncodeName are the
 * URL-decoding and URL-encoding counterparts.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace WebAlvetor.ABCpdf6.Internal
{
    internal class MhtParseHelper
    {
        /// <summary>
        /// Known header names in lower case, checked in this order. A line starts a header when its
        /// lower-cased text begins with one of them, and that name becomes the key stored in the
        /// list.
        /// </summary>
        static string[] MhtmlHeaders = new string[] { "from", "subject", "date", "mime-version", "content-type", "x-mimeole", "content-transfer-encoding", "content-location", "name", "content-id" };

        internal static void ParseHeaders(StreamReader reader, ref SortedList headers)
        {
            // The list passed in is replaced rather than added to, so the caller gets only this
            // block's headers.
            headers = new SortedList();

            string line = null;
            string last_key = null;
            string last_data = string.Empty;

            // Reading stops at the end of the stream or at the first empty line, which ends a MIME
            // header block. The reader is left just after that line.
            while ((line = reader.ReadLine()) != null && line != String.Empty)
            {
                // remove whitespace
                line = line.Trim();

                bool header_found = false;
                for (int i = 0; i < MhtmlHeaders.Length; i++)
                {
                    if (line.ToLower().StartsWith(MhtmlHeaders[i]))
                    {
                        // A new header closes the previous one, so the previous collected value is
                        // decoded and stored now. SortedList.Add throws ArgumentException if the
                        // same name was already stored.
                        if (last_key != null)
                            headers.Add(last_key, Decode(last_data));

                        last_key = MhtmlHeaders[i];
                        // Skips the name plus one character, on the assumption that the colon
                        // follows at once. For "Subject: Hi", headerlen is 8 and the trimmed value
                        // is "Hi".
                        int headerlen = MhtmlHeaders[i].Length + 1;
                        if (line.Length > headerlen)
                            last_data = line.Substring(headerlen).Trim();
                        else
                            last_data = string.Empty;
                        header_found = true;
                        break;
                    }
                }

                // Any other line continues the current header. It is appended trimmed, with no
                // space between it and the earlier text.
                if (!header_found)
                {
                    last_data += line.Trim();
                }
            }

            // Stores the final header, which no later header line closed. If no header was
            // recognised, last_key is still null here and Add throws ArgumentNullException.
            headers.Add(last_key, Decode(last_data));
        }

        /// <summary>
        /// A segment with '=' becomes a parameter, with its value trimmed of spaces and double
        /// quotes. A segment without '=' overwrites the "content-type" entry. Keys already present
        /// are not changed. Example: "text/html; charset=\"utf-8\"" sets content-type to text/html
        /// and adds charset = utf-8.
        /// </summary>
        internal static void ParseContentType(ref SortedList headers, string contentType)
        {
            string[] cts = contentType.Split(new char[1] { ';' });
            foreach (string ct in cts)
            {
                string[] parts = ct.Split(new char[1] { '=' }, 2);

                string key = parts[0].Trim();
                if (!headers.Contains(key))
                {
                    if (parts.Length > 1)
                        headers.Add(key, parts[1].Trim().Trim(new char[] { '\"' }));
                    else if (key.Length > 0)
                        headers["content-type"] = key;
                }
            }
        }

        /// <summary>
        /// Removes escaped and plain double quotes and single quotes, then URL-decodes, so "+"
        /// becomes a space and %XX sequences become characters.
        /// </summary>
        internal static string DecodeName(string name)
        {
            string decoded = name.Trim();
            decoded = decoded.Replace("\\\"", "");
            decoded = decoded.Replace("\"", "");
            decoded = decoded.Replace("'", "");
            decoded = HttpUtility.UrlDecode(decoded);
            return decoded;
        }

        internal static string EncodeName(string name)
        {
            return HttpUtility.UrlEncode(name);
        }

        /// <summary>
        /// Strips at most one leading '&lt;' and one trailing '&gt;', each on its own.
        /// "&lt;part1&gt;" becomes "part1".
        /// </summary>
        internal static string DecodeContentID(string contentID)
        {
            string decoded = contentID.Trim();
            if (decoded.StartsWith("<"))
                decoded = decoded.Remove(0, 1);
            if (decoded.EndsWith(">"))
                decoded = decoded.Remove(decoded.Length - 1, 1);
            return decoded;
        }

        /// <summary>
        /// Matches any single one of the characters / \ : * ? " &lt; &gt; | and !.
        /// </summary>
        internal static Regex filename = new Regex(@"[\/\\\:\*\?\""\<\>\|!]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        // Decodes an RFC2047-type encoded string
        // =?charset?encoding?encoded text?= eg UTF8 Q encoded string
        internal static string Decode(string data)
        {
            // Only the first encoded word is decoded; text before "=?" and after the encoded text
            // is dropped. Splitting "=?charset?Q?text?=" after "=?" gives the tokens charset, Q,
            // text and "=". Any encoding letter other than Q or B returns the input unchanged.
            int start = data.IndexOf("=?");
            if (start != -1)
            {
                string[] tokens = data.Substring(start + 2).Split('?');
                if (tokens.Length > 2)
                {
                    string charset = tokens[0];
                    string encoding = tokens[1];
                    string encodedtext = tokens[2];

                    try
                    {
                        // An unknown charset name makes GetEncoding throw, and that exception
                        // reaches the caller.
                        Encoding enc = Encoding.GetEncoding(charset);

                        if (encoding.ToUpper() == "Q")
                            return enc.GetString(QuotedPrintable.Decode(encodedtext));
                        else if (encoding.ToUpper() == "B")
                            return enc.GetString(Convert.FromBase64String(encodedtext));
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            return data;
        }
    }
}
