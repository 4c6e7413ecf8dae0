/*
 * Escapes strings for URLs and HTML, and undoes the URL form. Each encoder scans the input once
 * and keeps num as the start of the run not yet copied. On the first character that needs changing
 * it creates a StringBuilder, flushes that run, appends the replacement and moves num past it.
 * When nothing changes, the input string itself is returned.
 */
using System;
using System.Text;
using System.Globalization;
using System.Security.Policy;

namespace WebAlvetor.ABCpdf8.Internal
{
    internal static class HttpUtils
    {
        /// <summary>
        /// Writes '%' plus lowercase hex; every caller passes a value up to 255, so this is two
        /// digits, e.g. '/' (47) gives "%2f".
        /// </summary>
        private static void AppendHexEscape(StringBuilder builder, char ch)
        {
            builder.Append("%");
            builder.Append(((int)ch).ToString("x2", NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Form-style encoding: ASCII letters, digits and !'()*-._ stay as they are, space becomes
        /// '+', other ASCII becomes %xx, and non-ASCII is escaped as UTF-8 bytes.
        /// </summary>
        public static string UrlEncode(string s)
        {
            if (String.IsNullOrEmpty(s)) return s;
            int num = 0;
            StringBuilder builder = null;
            for (int i = 0; i < s.Length; i++)
            {
                // Only characters outside 0-9, A-Z and a-z reach the switch; alphanumerics just
                // extend the pending run.
                if ((s[i] < '0' || s[i] > '9') && (s[i] < 'A' || s[i] > 'Z') && (s[i] < 'a' || s[i] > 'z'))
                {
                    switch (s[i])
                    {
                        case '!':
                        case '\'':
                        case '(':
                        case ')':
                        case '*':
                        case '-':
                        case '.':
                        case '_':
                            {
                                continue;
                            }

                        // Space becomes '+' rather than %20, which UrlDecode reverses.
                        case ' ':
                            {
                                if (builder == null) builder = new StringBuilder();
                                builder.Append(s, num, i - num);
                                builder.Append("+");
                                num = i + 1;
                                continue;
                            }
                        default:
                            {
                                if (builder == null) builder = new StringBuilder();
                                builder.Append(s, num, i - num);
                                // ASCII below 128 is a single UTF-8 byte, so its code is escaped
                                // directly.
                                if (s[i] < 128) // single byte char
                                {
                                    AppendHexEscape(builder, s[i]);
                                    num = i + 1;
                                }
                                else // multi-byte
                                {
                                    // From the first non-ASCII character on, the rest of the
                                    // string is converted to UTF-8 and handled byte by byte; this
                                    // branch returns, so the outer loop never resumes.
                                    byte[] bytes;
                                    // For i > 0 the buffer is the whole string's UTF-8 length
                                    // minus i, filled from index i; for i == 0 the whole string is
                                    // converted.
                                    if (i > 0)
                                    {
                                        int byteCount = Encoding.UTF8.GetByteCount(s);
                                        bytes = new byte[byteCount - i];
                                        byteCount = Encoding.UTF8.GetBytes(s, i, s.Length - i, bytes, 0);
                                    }
                                    else bytes = Encoding.UTF8.GetBytes(s);
                                    // num now indexes into bytes instead of s, since everything
                                    // before i has already been flushed to the builder.
                                    num = 0;
                                    for (int j = 0; j < bytes.Length; j++)
                                    {
                                        // Same rules by byte value: ASCII alphanumerics are kept,
                                        // and every byte of a multi-byte sequence is 128 or more,
                                        // so each is escaped; e.g. 'é' gives "%c3%a9".
                                        if ((bytes[j] < 48 || bytes[j] > 57) && (bytes[j] < 65 || bytes[j] > 90) && (bytes[j] < 97 || bytes[j] > 122))
                                        {
                                            switch (bytes[j])
                                            {
                                                case 32:
                                                    {
                                                        builder.Append(Encoding.UTF8.GetString(bytes, num, j - num));
                                                        builder.Append("+");
                                                        num = j + 1;
                                                        continue;
                                                    }
                                                case 33:
                                                case 39:
                                                case 40:
                                                case 41:
                                                case 42:
                                                case 45:
                                                case 46:
                                                case 95:
                                                    {
                                                        continue;
                                                    }
                                            }
                                            // Flushes the kept bytes, decoded back from UTF-8,
                                            // then escapes this byte.
                                            builder.Append(Encoding.UTF8.GetString(bytes, num, j - num));
                                            AppendHexEscape(builder, (char)bytes[j]);
                                            num = j + 1;
                                        }
                                    }
                                    // Appends the trailing run of kept bytes and returns the
                                    // finished string.
                                    builder.Append(Encoding.UTF8.GetString(bytes, num, bytes.Length - num));
                                    return builder.ToString();
                                }
                                break;
                            }
                    }
                }
            }
            // Tail after the last replacement is copied; num 0 means nothing changed.
            if (num == 0) return s;
            builder.Append(s, num, s.Length - num);
            return builder.ToString();
        }

        /// <summary>
        /// Turns '+' back into space before percent-decoding, so a literal plus must arrive as %2b;
        /// s must not be null.
        /// </summary>
        public static string UrlDecode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        /// <summary>
        /// Escapes only characters below '!', that is control characters and space, e.g. "a b"
        /// becomes "a%20b"; every other character, non-ASCII included, is left as is.
        /// </summary>
        public static string UrlPathEncode(string s)
        {
            if (String.IsNullOrEmpty(s)) return s;
            int num = 0;
            StringBuilder builder = null;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] < '!')
                {
                    if (builder == null) builder = new StringBuilder();
                    builder.Append(s, num, i - num);
                    AppendHexEscape(builder, s[i]);
                    num = i + 1;
                }
            }
            if (num == 0) return s;
            builder.Append(s, num, s.Length - num);
            return builder.ToString();
        }

        /// <summary>
        /// Replaces &lt;, &gt;, " and &amp; with named entities and characters 160-255 with decimal
        /// entities; apostrophes and characters above 255 pass through.
        /// </summary>
        public static string HtmlEncode(string s)
        {
            if (String.IsNullOrEmpty(s)) return s;
            int num = 0;
            StringBuilder builder = null;
            for (int i = 0; i < s.Length; i++)
            {
                string str;
                switch (s[i])
                {
                    case '<':
                        str = "&lt;";
                        break;
                    case '>':
                        str = "&gt;";
                        break;
                    case '"':
                        str = "&quot;";
                        break;
                    case '&':
                        str = "&amp;";
                        break;
                    default:
                        str = null;
                        // The range U+00A0 to U+00FF becomes &#n;, e.g. 'é' gives "&#233;"; this
                        // path appends directly and leaves str null.
                        if (s[i] >= '\x00a0' && s[i] <= 'ÿ')
                        {
                            if (builder == null)
                            {
                                builder = new StringBuilder(s.Length);
                            }
                            builder.Append(s, num, i - num);
                            builder.Append("&#");
                            builder.Append(((uint)s[i]).ToString(NumberFormatInfo.InvariantInfo));
                            builder.Append(";");
                            num = i + 1;
                        }
                        break;
                }
                if (str != null)
                {
                    if (builder == null)
                    {
                        builder = new StringBuilder(s.Length);
                    }
                    builder.Append(s, num, i - num);
                    builder.Append(str);
                    num = i + 1;
                }
            }
            if (num <= 0)
            {
                return s;
            }
            builder.Append(s, num, s.Length - num);
            return builder.ToString();
        }
    }
}
