/*
 * Collects static helpers for small PDF-library jobs: classifying PDF characters, reading and
 * writing PDF date strings, invariant-culture parsing, quoting command-line arguments, search and
 * replace in strings and byte arrays, reading text from streams and unmanaged memory, and
 * converting loosely typed COM values. The escape and unescape methods form a pair: fields escaped
 * against a delimiter can be joined with it, then split and decoded again, and both sides cache
 * their search array through a ref parameter. LoadLibrary owns a native module handle and turns
 * its exports into delegates, and MonitorSettings uses it to query DPI on each access.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Drawing;
using System.Globalization;
using WebAlvetor.ABCpdf11.Internal;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal{

#region Utilities

	internal static class Utilities
	{
		/// <summary>
		/// Builds a pointer with every bit set from -1 on each read.
		/// </summary>
		public static IntPtr MinusOnePtr	{ get { return (IntPtr)(-1); } }

		/// <summary>
		/// Packs the first four chars into one int, high byte first, so "ABCD" gives 0x41424344;
		/// the string must have at least four chars.
		/// </summary>
		public static int GetCode (string inVal)
		{
			return (inVal[0]<<24) | (inVal[1]<<16) |(inVal[2]<<8) | inVal[3];
		}

		/// <summary>
		/// Updates v0 in place with the two-argument overload, so a running hash can be folded over
		/// many values.
		/// </summary>
		public static void CombineHash (ref int v0, int v1)
		{
			v0 = CombineHash (v0, v1);
		}

		/// <summary>
		/// Multiplies by 23, adds v1, then adds v0's top four bits so they are not lost entirely;
		/// for example v0=1, v1=2 gives 25, and unchecked lets large values wrap instead of
		/// throwing.
		/// </summary>
		public static int CombineHash (int v0, int v1)
		{
			return unchecked(v0*23 + v1 + (int)((uint)v0 >> 28));
		}

		public static bool ExceedsClrLimit (long v)
		{
			return v > int.MaxValue;
		}

		/// <summary>
		/// Tests whether v0 + v1 would pass int.MaxValue without computing the sum, so the check
		/// itself cannot overflow a long near its limit.
		/// </summary>
		public static bool ExceedsClrLimit (long v0, long v1)
		{
			return v0 > int.MaxValue || v1 > (int.MaxValue - v0);
		}

        /// <summary>
        /// PDF white space is these six characters, including NUL and form feed, which .NET's own
        /// white-space tests treat differently.
        /// </summary>
        public static bool IsPdfWhiteSpace(char ch)
        {
            return ch == ' '
                || ch == '\r'
                || ch == '\n'
                || ch == '\t'
                || ch == '\0'
                || ch == '\f'
                ;
        }

        /// <summary>
        /// The ten PDF delimiter characters that end a name, number or keyword token.
        /// </summary>
        public static bool IsPdfDelimiter(char ch)
        {
            return ch == '(' || ch == ')'
                || ch == '<' || ch == '>'
                || ch == '{' || ch == '}'
                || ch == '[' || ch == ']'
                || ch == '%' || ch == '/'
                ;
        }

        /// <summary>
        /// A regular character is anything that is neither PDF white space nor a delimiter, so it
        /// can continue a token.
        /// </summary>
        public static bool IsPdfRegular(char ch)
        {
            return !IsPdfWhiteSpace(ch)
                && !IsPdfDelimiter(ch)
                ;
        }

		/// <summary>
		/// Matches space and the control range tab through carriage return, which covers tab, line
		/// feed, vertical tab, form feed and carriage return.
		/// </summary>
		public static bool IsParsedWhite (char c)
		{
			return (c == ' ') || ((c >= '\t') && (c <= '\r'));
		}

		// check for char.IsWhiteSpace
		public static bool IsTrimmed (char c)
		{
            switch (c)
            {
            case '\u0009':
            case '\u000A':
            case '\u000B':
            case '\u000C':
            case '\u000D':
            case '\u0020':
            case '\u0085':
            case '\u00A0':
            case '\u1680':
            case '\u180E':
            case '\u2028':
            case '\u2029':
            case '\u202F':
            case '\u205F':
            case '\u3000':
            case '\uFEFF':
                return true;
            }
            // Covers U+2000 through U+200B inclusive, which the switch above leaves out.
            return c >= '\u2000' && c <= '\u200B';
		}

		/// <summary>
		/// Scans forward from i and returns -1 when i is already past the end or every remaining
		/// char is trimmable.
		/// </summary>
		public static int IndexOfNotTrimmed (string s, int i)
		{
			while (i < s.Length) if (!IsTrimmed (s[i])) return i; else i++;
			return -1;
		}

        /// <summary>
        /// Returns arg unchanged when it needs no quoting; otherwise it wraps arg in quotes,
        /// escapes embedded quotes, and doubles any backslashes that end up in front of a quote.
        /// With useCmd the quotes become ^" and cmd metacharacters gain a caret. Example without
        /// cmd: a"b yields "a\"b".
        /// </summary>
        public static string EscapeCommandLineArg (string arg, bool useCmd)
        {
            // http://blogs.msdn.com/oldnewthing/archive/2010/09/29/10067469.aspx

            StringBuilder sb = null;
            // quote marks that white space was seen; lastI is where text not yet copied to sb
            // starts; bsI is the start of the current run of backslashes, or -1.
            bool quote = false;
            int lastI = 0;
            int bsI = -1;

            for (int i = 0; i < arg.Length; i++)
            {
                switch (arg[i])
                {
                case '\\':
                    // Only the first backslash of a run is recorded, so the run is bsI up to the
                    // current char.
                    if (bsI < 0)
                    {
                        bsI = i;
                    }
                    break;

                case '"':
                    // The builder is only created on the first char that forces escaping, and its
                    // opening quote is written at once.
                    if (sb == null)
                    {
                        sb = new StringBuilder(arg.Length + (useCmd ? 6 : 3));
                        sb.Append(useCmd ? "^\"" : "\"");
                    }

                    sb.Append(arg, lastI, i - lastI);

                    // Backslashes just before a quote are written a second time. Example: a\"
                    // becomes "a\\\"" with the closing quote added at the end, so the backslash
                    // stays literal and the quote stays escaped.
                    if (bsI >= 0)
                    {
                        sb.Append(arg, bsI, i - bsI);
                        bsI = -1;
                    }

                    sb.Append(useCmd ? "\\^\"" : "\\\"");
                    lastI = i + 1;
                    break;

                case ' ': case '\t':
                case '\n': case '\r':
                case '\v': case '\f':
                case '\u00A0':
                    // White space only forces outer quotes and needs no builder; any non-backslash
                    // char ends a backslash run.
                    quote = true;
                    bsI = -1;
                    break;

                case '(': case ')':
                case '%': case '!':
                case '^': case '<':
                case '>': case '&':
                case '|':
                    // These chars are only escaped for cmd, with a caret in front; without useCmd
                    // they pass through unchanged.
                    if (useCmd)
                    {
                        if (sb == null)
                        {
                            sb = new StringBuilder(arg.Length + 5);
                            sb.Append("^\"");
                        }

                        sb.Append(arg, lastI, i - lastI);
                        sb.Append('^').Append(arg[i]);
                        lastI = i + 1;
                    }
                    bsI = -1;
                    break;

                default:
                    bsI = -1;
                    break;
                }
            }

            // With no builder, an argument without white space is returned as it is.
            if (sb == null)
            {
                if (!quote)
                {
                    return arg;
                }
            }
            else
            {
                // Copies the text left after the last escaped char, then repeats any trailing
                // backslash run so the closing quote is not escaped.
                sb.Append(arg, lastI, arg.Length - lastI);
                if (bsI >= 0)
                {
                    sb.Append(arg, bsI, arg.Length - bsI);
                }
                sb.Append(useCmd ? "^\"" : "\"");
                return sb.ToString();
            }

            // Trailing backslashes are written a second time so they do not escape the closing
            // quote.
            return "\"" + arg + (bsI >= 0 ? arg.Substring(bsI) : "") + "\"";
        }
 
        // http://msdn.microsoft.com/en-us/library/cc704588.aspx
		public static string ExitCodeToError (uint code)
		{
            // Maps a process exit code to its status name; any code not listed returns null, so
            // callers must cope with an unnamed code.
            switch (code)
            {
            // success
            case 0x00000080: return "STATUS_ABANDONED_WAIT_0";
            case 0x000000C0: return "STATUS_USER_APC";
            case 0x00000102: return "STATUS_TIMEOUT";
            case 0x00000103: return "STATUS_PENDING";
            case 0x00010001: return "DBG_EXCEPTION_HANDLED";
            case 0x00010002: return "DBG_CONTINUE";

            // informational
            case 0x40000005: return "STATUS_SEGMENT_NOTIFICATION";
            case 0x40000015: return "STATUS_FATAL_APP_EXIT";
            case 0x40010003: return "DBG_TERMINATE_THREAD";
            case 0x40010004: return "DBG_TERMINATE_PROCESS";
            case 0x40010005: return "DBG_CONTROL_C";
            case 0x40010006: return "DBG_PRINTEXCEPTION_C";
            case 0x40010007: return "DBG_RIPEXCEPTION";
            case 0x40010008: return "DBG_CONTROL_BREAK";
            case 0x40010009: return "DBG_COMMAND_EXCEPTION";

            // warning
            case 0x80000001: return "STATUS_GUARD_PAGE_VIOLATION";
            case 0x80000002: return "STATUS_DATATYPE_MISALIGNMENT";
            case 0x80000003: return "STATUS_BREAKPOINT";
            case 0x80000004: return "STATUS_SINGLE_STEP";
            case 0x80000026: return "STATUS_LONGJUMP";
            case 0x80000029: return "STATUS_UNWIND_CONSOLIDATE";
            case 0x80010001: return "DBG_EXCEPTION_NOT_HANDLED";

            // error
            case 0xC0000005: return "STATUS_ACCESS_VIOLATION";
            case 0xC0000006: return "STATUS_IN_PAGE_ERROR";
            case 0xC0000008: return "STATUS_INVALID_HANDLE";
            case 0xC000000D: return "STATUS_INVALID_PARAMETER";
            case 0xC0000017: return "STATUS_NO_MEMORY";
            case 0xC000001D: return "STATUS_ILLEGAL_INSTRUCTION";
            case 0xC0000025: return "STATUS_NONCONTINUABLE_EXCEPTION";
            case 0xC0000026: return "STATUS_INVALID_DISPOSITION";
            case 0xC000008C: return "STATUS_ARRAY_BOUNDS_EXCEEDED";
            case 0xC000008D: return "STATUS_FLOAT_DENORMAL_OPERAND";
            case 0xC000008E: return "STATUS_FLOAT_DIVIDE_BY_ZERO";
            case 0xC000008F: return "STATUS_FLOAT_INEXACT_RESULT";
            case 0xC0000090: return "STATUS_FLOAT_INVALID_OPERATION";
            case 0xC0000091: return "STATUS_FLOAT_OVERFLOW";
            case 0xC0000092: return "STATUS_FLOAT_STACK_CHECK";
            case 0xC0000093: return "STATUS_FLOAT_UNDERFLOW";
            case 0xC0000094: return "STATUS_INTEGER_DIVIDE_BY_ZERO";
            case 0xC0000095: return "STATUS_INTEGER_OVERFLOW";
            case 0xC0000096: return "STATUS_PRIVILEGED_INSTRUCTION";
            case 0xC00000FD: return "STATUS_STACK_OVERFLOW";
            case 0xC0000135: return "STATUS_DLL_NOT_FOUND";
            case 0xC0000138: return "STATUS_ORDINAL_NOT_FOUND";
            case 0xC0000139: return "STATUS_ENTRYPOINT_NOT_FOUND";
            case 0xC000013A: return "STATUS_CONTROL_C_EXIT";
            case 0xC0000142: return "STATUS_DLL_INIT_FAILED";
            case 0xC00002B4: return "STATUS_FLOAT_MULTIPLE_FAULTS";
            case 0xC00002B5: return "STATUS_FLOAT_MULTIPLE_TRAPS";
            case 0xC00002C9: return "STATUS_REG_NAT_CONSUMPTION";
            case 0xC0000374: return "STATUS_HEAP_CORRUPTION";
            case 0xC0000409: return "STATUS_STACK_BUFFER_OVERRUN";
            case 0xC0000417: return "STATUS_INVALID_CRUNTIME_PARAMETER";
            case 0xC0000420: return "STATUS_ASSERTION_FAILURE";
            case 0xC015000F: return "STATUS_SXS_EARLY_DEACTIVATION";
            case 0xC0150010: return "STATUS_SXS_INVALID_DEACTIVATION";
            }
            return null;
		}

        /// <summary>
        /// Replaces every char from oldChars with newChar. Empty or one-element lists take fast
        /// paths; otherwise only the span from the first to the last match is rewritten.
        /// </summary>
        public static string Replace (string s, char[] oldChars, char newChar)
        {
            if (oldChars.Length == 0)
            {
                return s;
            }
            
            if (oldChars.Length == 1)
            {
                return s.Replace(oldChars[0], newChar);
            }
            
            // e is the last match; when nothing matches, the original string is returned without
            // copying.
            int e = s.LastIndexOfAny(oldChars);
            
            if (e < 0)
            {
                return s;
            }

            // Searches only before e; if nothing is found, s[e] is the only match, so a plain
            // single-char Replace is enough.
            int i = s.IndexOfAny(oldChars, 0, e);
            
            if (i < 0)
            {
                return s.Replace(s[e], newChar);
            }

            // Example: "a.b/c" with '.' and '/' gives i=1, e=3, length 3, and each old char is
            // replaced inside that window to give "a_b_c".
            StringBuilder sb = new StringBuilder(s);
            int length = e + 1 - i;
            
            foreach (char c in oldChars)
            {
                sb.Replace(c, newChar, i, length);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the substring at index of length count with oldChars replaced by newChar; the
        /// whole string is never copied, only that window.
        /// </summary>
        public static string ReplaceSubstring (string s, int index, int count, char[] oldChars, char newChar)
        {
            if (oldChars.Length == 0 || count <= 0 || index < 0 || index + count > s.Length)
            {
                return s.Substring(index, count);
            }

            if (oldChars.Length == 1)
            {
                return s.Substring(index, count).Replace(oldChars[0], newChar);
            }
            
            // Searches backward from the window's last char over count chars, so e is the last
            // match inside the window.
            int e = s.LastIndexOfAny(oldChars, index + count - 1, count);
            
            if (e < 0)
            {
                return s.Substring(index, count);
            }

            // Looks for a first match between index and e; none means s[e] is the only match in
            // the window.
            int i = s.IndexOfAny(oldChars, index, e - index);
            
            if (i < 0)
            {
                return s.Substring(index, count).Replace(s[e], newChar);
            }

            // The builder holds only the window, so the match span is recomputed and i is rebased
            // by subtracting index. Example: index 3 and matches at 4 and 6 give count 3 and i 1.
            StringBuilder sb = new StringBuilder(s, index, count, count);
            count = e + 1 - i;
            i -= index;
            
            foreach (char c in oldChars)
            {
                sb.Replace(c, newChar, i, count);
            }

            return sb.ToString();
        }

		/// <summary>
		/// Replaces each non-overlapping match of search with replace, scanning left to right. It
		/// returns data itself when data is shorter than search or search is empty.
		/// </summary>
		public static byte [] Replace (byte [] data, byte [] search, byte [] replace)
		{
			if (data.Length < search.Length || search.Length == 0) return data;
			List<byte> list = new List<byte> ((int)(data.Length*1.1));
			int i = 0;
			// last is one past the final position where a full match can start.
			int last = data.Length-search.Length+1;
			i = 0;
			while (i < last)
			{
				bool ok = true;
				for (int j = 0; j < search.Length; j++)
				{
					ok = data[i+j] == search[j];
					if (!ok) break;
				}
				if (ok)
				{
					list.AddRange (replace);
					// After a match, i is moved past the matched bytes, so matches never overlap.
					// Example: {1,2,3,2,3} with search {2,3} and replace {9} gives {1,9,9}.
					i += search.Length-1;
				}
				else
				{
					list.Add (data[i]);
				}
				i++;
			}
			while (i < data.Length) list.Add (data[i++]);
			// The loop just above copies the bytes after the last possible match start.
			return list.ToArray ();
		}

		/// <summary>
		/// Maps the six affine elements in order and narrows each to float; a null input gives a
		/// null matrix.
		/// </summary>
		public static System.Drawing.Drawing2D.Matrix ToMatrix (WebAlvetor.FlashEngine.MatrixD matrix)
		{
			return (matrix == null) ? null : new System.Drawing.Drawing2D.Matrix (
				(float)matrix.Matrix00,
				(float)matrix.Matrix01,
				(float)matrix.Matrix10,
				(float)matrix.Matrix11,
				(float)matrix.Matrix20,
				(float)matrix.Matrix21);
		}

		/// <summary>
		/// NumberStyles.Integer accepts surrounding white space and a leading sign but no
		/// separators or decimals, and the invariant culture keeps results the same on every
		/// machine.
		/// </summary>
		public static bool TryParseInt32 (string s, out int outV)
		{
			System.Globalization.NumberStyles flags = System.Globalization.NumberStyles.Integer;
			System.Globalization.NumberFormatInfo info = System.Globalization.NumberFormatInfo.InvariantInfo;

            return int.TryParse(s, flags, info, out outV);
		}

		public static bool TryParseUInt32 (string s, out uint outV)
		{
			System.Globalization.NumberStyles flags = System.Globalization.NumberStyles.Integer;
			System.Globalization.NumberFormatInfo info = System.Globalization.NumberFormatInfo.InvariantInfo;
			return uint.TryParse (s, flags, info, out outV);
		}

		public static bool TryParseInt64 (string s, out long outV)
		{
			System.Globalization.NumberStyles flags = System.Globalization.NumberStyles.Integer;
			System.Globalization.NumberFormatInfo info = System.Globalization.NumberFormatInfo.InvariantInfo;
			return long.TryParse (s, flags, info, out outV);
		}

		/// <summary>
		/// NumberStyles.Float also accepts a decimal point and an exponent, but no thousands
		/// separators.
		/// </summary>
		public static bool TryParseDouble (string s, out double outV)
		{
			System.Globalization.NumberStyles flags = System.Globalization.NumberStyles.Float;
			System.Globalization.NumberFormatInfo info = System.Globalization.NumberFormatInfo.InvariantInfo;
			return System.Double.TryParse (s, flags, info, out outV);
		}

		/// <summary>
		/// Tries the enum names first, ignoring case, which also admits numeric strings; then each
		/// alias key is compared ordinally, ignoring case. On failure outV keeps the caller's
		/// value.
		/// </summary>
		public static bool TryParseEnum<T> (string s, KeyValuePair<string, T>[] aliasList, ref T outV)
			where T : struct, IConvertible
		{
			T parsed;
			if (System.Enum.TryParse<T> (s, true, out parsed))
			{
				outV = parsed;
				return true;
			}
			if (aliasList != null)
			{
                for (int i = 0; i < aliasList.Length; i++)
				{
					if (s.Equals (aliasList[i].Key, System.StringComparison.OrdinalIgnoreCase))
					{
						outV = aliasList[i].Value;
						return true;
					}
				}
			}

			return false;
		}

        /// <summary>
        /// Parses a PDF date string such as D:YYYYMMDDHHmmSS followed by a zone, and returns
        /// default(DateTime) when the text is empty or cannot be read.
        /// </summary>
        public static DateTime ParsePdfDate(string s, bool allowLocal)
        {
            // A "D'" anywhere rejects the string outright.
            if (string.IsNullOrEmpty (s) || (s.IndexOf ("D'", StringComparison.Ordinal) >= 0))
            {
                return new DateTime ();
            }

            int i = 0;
            // Every colon checked must follow a 'D', so a colon inside the digits rejects the
            // string.
            while ((i = s.IndexOf (':', i + 1)) >= 1)
            {
                if (s[i - 1] != 'D')
                {
                    return new DateTime ();
                }
            }
            
            // not pretty, but it works and simplifies the format list
            s = s.Replace ('\'', ':');

            DateTime result;
            int z = s.IndexOf ('Z');
            if (z < 0)
            {
                // Patterns run from full precision down to year only, with and without the D:
                // prefix. Without allowLocal, AdjustToUniversal returns the instant as UTC.
                if (DateTime.TryParseExact (s, new string [] {
                    @"D\:yyyyMMddHHmmsszzz\:",
                    @"D\:yyyyMMddHHmmsszz\:",
                    @"D\:yyyyMMddHHmmzzz\:",
                    @"D\:yyyyMMddHHmmzz\:",
                    @"D\:yyyyMMddHHzzz\:",
                    @"D\:yyyyMMddHHzz\:",
                    @"D\:yyyyMMddzzz\:",
                    @"D\:yyyyMMddzz\:",
                    @"D\:yyyyMMzzz\:",
                    @"D\:yyyyMMzz\:",
                    @"D\:yyyyzzz\:",
                    @"D\:yyyyzz\:",
                    @"yyyyMMddHHmmsszzz\:",
                    @"yyyyMMddHHmmsszz\:",
                    @"yyyyMMddHHmmzzz\:",
                    @"yyyyMMddHHmmzz\:",
                    @"yyyyMMddHHzzz\:",
                    @"yyyyMMddHHzz\:",
                    @"yyyyMMddzzz\:",
                    @"yyyyMMddzz\:",
                    @"yyyyMMzzz\:",
                    @"yyyyMMzz\:",
                    @"yyyyzzz\:",
                    @"yyyyzz\:",
                }, DateTimeFormatInfo.InvariantInfo, allowLocal
                    ? (DateTimeStyles.NoCurrentDateDefault | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite)
                    : (DateTimeStyles.NoCurrentDateDefault | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AdjustToUniversal)
                    , out result))
                {
                    return result;
                }
            }
            else
            {
                // Checks the text after 'Z'; because apostrophes were already turned into colons,
                // any char there other than white space or a digit gives default(DateTime).
                for (int j = z; ++j < s.Length; )
                {
                    if (!IsParsedWhite (s[j]))
                    {
                        if (s[j] < '0' || s[j] > '9')
                        {
                            if (s[j] != '\'')
                            {
                                return new DateTime ();
                            }
                        }
                    }
                }
                // The zone part is dropped so the plain patterns below can parse the rest, and
                // AssumeUniversal treats it as UTC.
                s = s.Substring (0, z);
            }

            // Also the fallback when no 'Z' is present and no offset pattern matched; the time is
            // then read with no zone.
            DateTime.TryParseExact (s, new string [] {
                @"D\:yyyyMMddHHmmss",
                @"D\:yyyyMMddHHmm",
                @"D\:yyyyMMddHH",
                @"D\:yyyyMMdd",
                @"D\:yyyyMM",
                @"D\:yyyy",
                @"yyyyMMddHHmmss",
                @"yyyyMMddHHmm",
                @"yyyyMMddHH",
                @"yyyyMMdd",
                @"yyyyMM",
                @"yyyy",
            }, CultureInfo.InvariantCulture, (z < 0
                ? (DateTimeStyles.NoCurrentDateDefault | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite)
                : (DateTimeStyles.NoCurrentDateDefault | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AssumeUniversal)), out result);

            // When no pattern matched, TryParseExact has set result to DateTime.MinValue.
            return result;
        }

		/// <summary>
		/// Writes the inverse of ParsePdfDate: UTC dates end in Z, local dates carry an offset, and
		/// dates of unspecified kind get no zone.
		/// </summary>
		public static string FormatPdfDate (DateTime date)
		{
			switch (date.Kind)
			{
			case DateTimeKind.Utc:
				return string.Format (DateTimeFormatInfo.InvariantInfo, @"D:{0:yyyyMMddHHmmss}Z", date);

			case DateTimeKind.Local:
				// The offset is the local time minus the same instant in UTC; a zero offset is
				// written as Z.
				TimeSpan offset = date.Subtract (date.ToUniversalTime ());
				if (offset == TimeSpan.Zero)
				{
					goto case DateTimeKind.Utc;
				}
				// The hours format gives the sign, so a +5:30 offset is written +05'30'.
				return string.Format (CultureInfo.InvariantCulture, @"D:{0:yyyyMMddHHmmss}{1:+00;-00}'{2:00}'", date, offset.Hours, offset.Minutes);

			default:
				return string.Format (DateTimeFormatInfo.InvariantInfo, @"D:{0:yyyyMMddHHmmss}", date);
			}
		}

		/// <summary>
		/// Compares each byte with the char code at the same position, so chars above 255 can never
		/// match.
		/// </summary>
		public static bool StartsWith (byte[] data, string value)
		{
			if (data.Length < value.Length)
			{
				return false;
			}
			
			for (int i = 0; i < value.Length; ++i)
			{
				if (data[i] != value[i])
				{
					return false;
				}
			}
			return true;
		}

		public static int IndexOf (byte[] data, string value)
		{
			return IndexOf (data, value, 0, data.Length);
		}

		/// <summary>
		/// Finds value's chars as bytes within data[index, index+count); an empty value returns 0.
		/// </summary>
		public static int IndexOf (byte[] data, string value, int index, int count)
		{
			if (value.Length <= 0)
			{
				return 0;
			}
			
			if (count < value.Length)
			{
				return -1;
			}
			
			// end is one past the last position where value can start, and Array.IndexOf jumps
			// straight to each candidate first byte.
			int end = index + count - value.Length + 1;
			byte firstChar = (byte)value[0];
			int i = Array.IndexOf (data, firstChar, index, end - index);
			if (value.Length == 1)
			{
				return i;
			}
			
			// Each candidate is checked char by char; on a mismatch the search resumes one byte
			// later. Example: "xxabc" and "abc" gives end 3, a candidate at 2, and result 2.
			while (i >= 0)
			{
				for (int j = 1; j < value.Length; ++j)
				{
					if (data[i + j] != value[j])
					{
						goto next;
					}
				}
				return i;
				
				next:
				{
					++i;
					i = Array.IndexOf (data, firstChar, i, end - i);
				}
			}
			return -1;
		}

		/// <summary>
		/// Each entry goes through FindFileExtension too, so it must contain a dot, as in ".pdf" or
		/// "*.pdf"; a bare "pdf" yields an empty extension and only matches paths that have none.
		/// </summary>
		public static bool HasFileExtension (string path, string [] extensions)
		{
			string ext = FindFileExtension (path);
			for (int i = 0; i < extensions.Length; ++i)
			{
				string match = FindFileExtension (extensions [i]);
				if (match.Equals (ext, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		public static string FindFileExtension (string inPath)
		{
			if (inPath == null)
			{
				return null;
			}

			// The extension counts only if the last dot comes after every separator, so
			// "dir.v2/file" gives "" and "a.tar.gz" gives "gz".
			int pos = inPath.LastIndexOfAny (new char [] { '.', '\\', '/', ':' });
			if (pos >= 0 && inPath[pos] == '.')
			{
				return inPath.Substring (pos + 1);
			}

			return "";
		}

		/// <summary>
		/// Returns the text after the last backslash, slash or colon, or the whole path when none
		/// occurs.
		/// </summary>
		public static string FindFileName (string inPath)
		{
			if (inPath == null)
			{
				return null;
			}

			int pos = inPath.LastIndexOfAny (new char [] { '\\', '/', ':' });
			if (pos >= 0)
			{
				return inPath.Substring (pos + 1);
			}

			return inPath;
		}

		/// <summary>
		/// Works like FindFileName, so any query text after the last slash is kept in the result.
		/// </summary>
		public static string FindURLFileName (string inURL)
		{
			if (inURL == null)
			{
				return null;
			}
			int pos = inURL.LastIndexOfAny (new char [] { '\\', '/', ':' });
			if (pos >= 0)
			{
				return inURL.Substring (pos + 1);
			}
			return inURL;
		}

		public static string ArraySummary (byte [] inArray)
		{
			using (MemoryStream s = new MemoryStream (inArray))
			{
				return StreamSummary(s);
            }
		}

		public static string StreamSummary (Stream inStream)
		{
			return StreamSummary(inStream, 16);
		}

		/// <summary>
		/// Builds a debug line with the current position, the length and the first theNum byte
		/// values, ending in ",..." when the stream is longer. The stream must be seekable, since
		/// it is read from 0 and its position is then restored.
		/// </summary>
		public static string StreamSummary(Stream inStream, int theNum)
		{
			long	pos1;
			int		i, b;
			string	s, s1;

			pos1 = inStream.Position;
			b = 0;
			s = "";
			s1 = "";

			s = "At " + pos1.ToString() + " of " + inStream.Length + ".";

			inStream.Position = 0;

			if (inStream.Length < theNum)
				theNum = (int)inStream.Length;
			for (i = 1; i <= theNum; i++)
			{
				b = inStream.ReadByte();
				s1 += b.ToString();
				if (i != theNum)
					s1 += ", ";
			}
			inStream.Position = pos1;
			if(theNum == inStream.Length)
				return s + " [" + s1 + "]";
			else
				return s + " [" + s1 + ",...]";
		}

		/// <summary>
		/// Returns an empty string when both streams hold the same bytes, otherwise a message
		/// naming the length mismatch or the first differing offset.
		/// </summary>
		public static string EqualStream(Stream inS1, Stream inS2)
		{
			long	pos1, pos2, i, len;

			if (inS1.Length != inS2.Length)
				return "Length mismatch - " + inS1.Length + " vs " + inS2.Length + ".";
			pos1 = inS1.Position;
			pos2 = inS2.Position;
			len = inS1.Length;
			inS1.Position = inS2.Position = 0;

			for (i = 0 ; i < len ; i++)
			{
				if(inS1.ReadByte() != inS2.ReadByte())
					return "Difference detected at position " + i + ".";
			}

			inS1.Position = pos1;
			inS2.Position = pos2;
		
			return "";
		}

        /// <summary>
        /// Decodes from the current position to the end with the given code page and restores the
        /// position afterwards. Remaining data of up to 32768 bytes is decoded in a single read,
        /// and an empty remainder gives "".
        /// </summary>
        public static string StreamToString(Stream inStream, int inCodePage)
        {
            long initPos = inStream.Position;
            long count = inStream.Length - initPos;
            byte[] data = new byte[Math.Min(32768L, count)];
            int actual = inStream.Read(data, 0, data.Length);
            Encoding enc = Encoding.GetEncoding(inCodePage);

            if (actual >= count)
            {
                inStream.Position = initPos;
                return enc.GetString(data, 0, actual);
            }
            else
            {
                if (actual <= 0)
                {
                    // A short first read that returns nothing is treated as a failure instead of
                    // returning partial text.
                    throw PDFException.Create("Failed to read from stream.");
                }

                char[] chs = new char[enc.GetMaxCharCount(data.Length)];
                // A Decoder keeps multibyte sequences that are split across 32 KB reads; flush is
                // passed only on the chunk that reaches the end.
                Decoder dec = enc.GetDecoder();
                StringBuilder sb = new StringBuilder();
                do
                {
                    int charCount = dec.GetChars(data, 0, actual, chs, 0, (actual >= count));
                    sb.Append(chs, 0, charCount);
                    if (actual >= count)
                    {
                        inStream.Position = initPos;
                        return sb.ToString();
                    }
                    count -= actual;
                    actual = inStream.Read(data, 0, data.Length);
                }
                while (actual > 0);

                // The stream ended before the expected length was read.
                throw PDFException.Create("Failed to read from stream.");
            }
        }

		/// <summary>
		/// Reads a NUL-terminated byte string from unmanaged memory and decodes it with encoding; a
		/// zero pointer gives null and a leading zero byte gives "".
		/// </summary>
		public static string PtrToStringA (IntPtr p, Encoding encoding)
		{
			int bufferLen = 256;

			if (p == IntPtr.Zero)
			{
				return null;
			}

			byte b0 = SafeUtils.Marshal_ReadByte (p);
			if (b0 == 0)
			{
				return "";
			}

			// Strings shorter than 256 bytes are decoded straight from this buffer once the
			// terminator is found.
			byte[] buffer = new byte[bufferLen];

			buffer[0] = b0;
			for (int i = 1; i < buffer.Length; ++i)
			{
				buffer[i] = SafeUtils.Marshal_ReadByte (p, i);
				if (buffer[i] == 0)
				{
					return encoding.GetString (buffer, 0, i);
				}
			}

			// Longer strings are decoded in 256-byte chunks through one Decoder, so a multibyte
			// char split between chunks is still decoded correctly.
			Decoder decoder = encoding.GetDecoder ();
			int newCount = decoder.GetCharCount (buffer, 0, buffer.Length);
			char[] chars = new char[newCount];
			decoder.GetChars (buffer, 0, buffer.Length, chars, 0);
			StringBuilder sb = new StringBuilder ();
			sb.Append (chars, 0, newCount);
			int indexP = buffer.Length;

			for (; ; )
			{
				for (int i = 0; i < buffer.Length; ++i)
				{
					buffer[i] = SafeUtils.Marshal_ReadByte (p, indexP++);
					if (buffer[i] == 0)
					{
						// A terminator at the start of a chunk means the previous chunk already
						// held all the text.
						if (i > 0)
						{
							newCount = decoder.GetCharCount (buffer, 0, i);
							if (chars.Length < newCount)
							{
								chars = new char [newCount];
							}
							decoder.GetChars (buffer, 0, i, chars, 0);
							sb.Append (chars, 0, newCount);
						}
						return sb.ToString ();
					}
				}
				newCount = decoder.GetCharCount (buffer, 0, buffer.Length);
				if (chars.Length < newCount)
				{
					chars = new char [newCount];
				}
				decoder.GetChars (buffer, 0, buffer.Length, chars, 0);
				sb.Append (chars, 0, newCount);
			}
		}

        /// <summary>
        /// Encodes text as UTF-8; the byte order mark is added only when includeHeader is set and
        /// some char is above 127, so pure ASCII never gets one.
        /// </summary>
        public static byte[] StringToData(string text, bool includeHeader)
        {
            if (includeHeader)
            {
                bool simpleString = true;

                foreach (char ch in text)
                {
                    if (ch > 127)
                    {
                        simpleString = false;
                        break;
                    }
                }

                if (simpleString)
                {
                    includeHeader = false;
                }
            }

            byte[] data;

            if (!includeHeader)
            {
                return Encoding.UTF8.GetBytes (text);
            }
            else
            {
                byte[] preamble = Encoding.UTF8.GetPreamble ();
                int len = preamble.Length + Encoding.UTF8.GetByteCount (text);
                data = new byte[len];

                Array.Copy (preamble, data, preamble.Length);
                Encoding.UTF8.GetBytes (text, 0, text.Length, data, preamble.Length);
                return data;
            }
        }

		/// <summary>
		/// Writes the same bytes StringToData would return, straight into dest.
		/// </summary>
		public static void StringToStream (string text, bool includeHeader, Stream dest)
		{
            if (includeHeader)
            {
                bool simpleString = true;

                foreach (char ch in text)
                {
                    if (ch > 127)
                    {
                        simpleString = false;
                        break;
                    }
                }

                if (simpleString)
                {
                    includeHeader = false;
                }
            }

			if (includeHeader)
            {
                byte [] preamble = Encoding.UTF8.GetPreamble ();
				dest.Write (preamble, 0, preamble.Length);
            }

			byte [] data = Encoding.UTF8.GetBytes (text);
			dest.Write (data, 0, data.Length);
		}

		/// <summary>
		/// Writes the pointer as lowercase hex with no prefix, which ParseAddress reads back.
		/// </summary>
		public static string GetAddressString (IntPtr p)
		{
			NumberFormatInfo info = NumberFormatInfo.InvariantInfo;
			return ((ulong)p.ToInt64 ()).ToString ("x", info);
		}

		/// <summary>
		/// Parses count hex digits starting at i, in either case; any other char, including an "0x"
		/// prefix, fails and gives IntPtr.Zero. Example: "1f" gives 31.
		/// </summary>
		public static bool ParseAddress (string s, int i, int count, out IntPtr outP)
		{
			int length = i + count;
			if (s == null || i < 0 || count <= 0 || length > s.Length)
			{
				outP = IntPtr.Zero;
				return false;
			}

			ulong v = 0;

			for (; i < length; ++i)
			{
				char ch = s[i];
				if (ch >= '0' && ch <= '9')
				{
					v = (uint)(ch - '0') + 16 * v;
				}
				else if (ch >= 'A' && ch <= 'F')
				{
					v = (uint)(ch - 'A' + 10) + 16 * v;
				}
				else if (ch >= 'a' && ch <= 'f')
				{
					v = (uint)(ch - 'a' + 10) + 16 * v;
				}
				else
				{
					outP = IntPtr.Zero;
					return false;
				}
			}

			outP = new IntPtr ((long)v);
			return true;
		}

		/// <summary>
		/// Returns s unchanged when it needs no escaping, otherwise the escaped form described at
		/// AppendEscapeStringInternal.
		/// </summary>
		public static string EscapeString (string s, char delimiter, ref char[] escArr)
		{
			return EscapeString (s, 0, s.Length, delimiter, ref escArr);
		}

		public static string EscapeString (string s, int index, int count, char delimiter, ref char[] escArr)
		{
			StringBuilder sb = AppendEscapeStringInternal (null, s, index, count, delimiter, ref escArr);
			return sb != null ? sb.ToString () : s.Substring (index, count);
		}

		public static void AppendEscapeString (StringBuilder builder, string s, char delimiter, ref char[] escArr)
		{
			AppendEscapeString (builder, s, 0, s.Length, delimiter, ref escArr);
		}

		/// <summary>
		/// Appends either the escaped form or the raw range, so the builder receives the field
		/// either way.
		/// </summary>
		public static void AppendEscapeString (StringBuilder builder, string s, int index, int count, char delimiter, ref char[] escArr)
		{
			StringBuilder sb = AppendEscapeStringInternal (builder, s, index, count, delimiter, ref escArr);
			if (sb == null)
			{
				builder.Append (s, index, count);
			}
		}

		/// <summary>
		/// Escapes s[index, index+count) so it can sit between delimiters: the output starts with
		/// \x1a, each delimiter becomes \x1a\x1a and each \x1a becomes \x1a c \x1a. Returns null
		/// when no escaping is needed.
		/// </summary>
		private static StringBuilder AppendEscapeStringInternal (StringBuilder builder, string s, int index, int count, char delimiter, ref char[] escArr)
		{
			int length = index + count;
            if (s.Length < length)
            {
                return null;
            }
			// The array is built from the first delimiter used and cached through ref, so a cached
			// array must only be reused with that same delimiter.
			if (escArr == null)
			{
				escArr = new char[] { delimiter, '\x1a' };
			}
			int i = s.IndexOfAny (escArr, index, count);
			// Escaping is needed when a delimiter occurs, or when the range starts with \x1a,
			// because UnescapeString takes a leading \x1a as the escape marker; a \x1a elsewhere
			// with no delimiter after it is left as it is.
			int j = i <= 0 || s[i] == delimiter ? i : s.IndexOf (delimiter, i + 1, length - (i + 1));
			if (j < 0)
			{
				return null;
			}

			if (builder == null)
			{
				builder = new StringBuilder ();
			}
			builder.Append ('\x1a');
			do
			{
				builder.Append (s, index, i - index);
				// Example with delimiter ',': "x\x1ay,z" becomes \x1a x \x1a c \x1a y \x1a \x1a z.
				builder.Append (s[i] == delimiter ? "\x1a\x1a" : "\x1ac\x1a");
				index = i + 1;
				i = s.IndexOfAny (escArr, index, length - index);
			}
			while (i >= 0);
			builder.Append (s, index, length - index);
			return builder;
		}

		/// <summary>
		/// Reverses AppendEscapeStringInternal for one field; text not starting with \x1a is
		/// returned unchanged.
		/// </summary>
		private static string UnescapeString (string s, string delimiter, ref char [] escArr)
		{
			if (s.Length <= 0 || s[0] != '\x1a')
			{
				return s;
			}
			if (escArr == null)
			{
				escArr = new char [] { '\x1a' };
			}
			string[] sa = s.Split (escArr);
			// Splitting on \x1a puts an escape code at every even index from 2: an empty entry was
			// a delimiter, a non-empty one was a \x1a. Example: the escaped "x\x1ay,z" splits to
			// "", x, c, y, "", z and is joined back to "x\x1ay,z".
			for (int i = 2; i < sa.Length; i += 2)
			{
				s = sa[i];
				if (s.Length <= 0)
				{
					sa[i] = delimiter;
				}
				else
				{
					sa[i] = "\x1a";
				}
			}
			return string.Concat (sa);
		}

		/// <summary>
		/// Lazily splits s on the delimiter's first char and unescapes each field, caching the
		/// split array in escArr[iEsc]. Empty s yields nothing, and "a,b," yields "a", "b" and "".
		/// </summary>
		public static IEnumerable<string> UnescapeStringToStringEnumerable (string s, string delimiter, char[][] escArr, int iEsc)
		{
			for (int j = s.Length <= 0 ? -1 : 0, i; j >= 0; j = i < 0 ? -1 : i + 1)
			{
				i = s.IndexOf (delimiter[0], j);
				yield return UnescapeString (i < 0 ? s.Substring (j) : s.Substring (j, i - j), delimiter, ref escArr[iEsc]);
			}
		}

		/// <summary>
		/// Eager version of the enumerable form: split on the delimiter's first char, then unescape
		/// each field; empty input gives an empty array.
		/// </summary>
		public static string[] UnescapeStringToStringArray (string s, string delimiter)
		{
			if (s.Length <= 0)
			{
				return new string[0];
			}

            char[] escArr = null;
            string[] sa = s.Split(new char[] { delimiter[0] });
			
            for (int i = 0; i < sa.Length; i++)
			{
				sa[i] = UnescapeString (sa[i], delimiter, ref escArr);
			}

            return sa;
		}

		/// <summary>
		/// Reads alternating number and text fields, so "3,abc,7,x" gives num {3,7} and txt
		/// {"abc","x"}. An unpaired last field is ignored.
		/// </summary>
		public static void UnescapeStringToIntStringArray (string s, string delimiter, out int[] num, out string[] txt)
		{
			string[] sa = null;
			int length = 0;
			if (s.Length > 0)
			{
				sa = s.Split (new char[] { delimiter[0] });
				length = sa.Length / 2;
			}

			num = new int[length];
			txt = new string[length];
			
			if (length > 0)
			{
				char[] escArr = null;

                for (int i = 0; i < length; i++)
                {
                	try
                	{
                		// A field that is not a number becomes 0 instead of stopping the parse.
                		num[i] = Convert.ToInt32 (sa[i * 2], CultureInfo.InvariantCulture);
                	}
                	catch (FormatException)
                	{
                		num[i] = 0;
                	}
                	txt[i] = UnescapeString (sa[i * 2 + 1], delimiter, ref escArr);
                }
			}
		}

		/// <summary>
		/// Splits on commas only; empty or non-numeric entries become 0, so "1,,x" gives {1,0,0}.
		/// </summary>
		public static int[] StringToIntArray (string s)
		{
			if (s.Length <= 0)
			{
				return new int[0];
			}

			string[] sa = s.Split (new char[] { ',' });
			int length = sa.Length;
			int[] da = new int[length];

            for (int i = 0; i < length; i++)
			{
				try
				{
					da[i] = Convert.ToInt32 (sa[i], CultureInfo.InvariantCulture);
				}
				catch (FormatException)
				{
					da[i] = 0;
				}
			}

			return da;
		}

		/// <summary>
		/// Spaces, commas and semicolons all separate values and empty entries are dropped, so "1,
		/// 2;3" gives {1,2,3}. A bad token throws instead of becoming 0.
		/// </summary>
		public static int[] StringParamToIntArray (string s)
		{
			string[] sa = s.Split (new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
			int[] ia = new int[sa.Length];

            for (int i = 0; i < ia.Length; i++)
            {
                ia[i] = int.Parse (sa[i], NumberFormatInfo.InvariantInfo);
            }

            return ia;
		}

		/// <summary>
		/// Same splitting as the int version, parsed as invariant-culture doubles.
		/// </summary>
		public static double[] StringParamToDoubleArray (string s)
		{
			string[] sa = s.Split (new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
			double[] da = new double[sa.Length];

            for (int i = 0; i < da.Length; i++)
            {
                da[i] = double.Parse (sa[i], NumberFormatInfo.InvariantInfo);
            }

            return da;
		}

		/// <summary>
		/// Keeps the first occurrence of each item in order; when there are no duplicates the same
		/// array is returned and no list is built.
		/// </summary>
		public static T[] RemoveDuplicates<T> (T[] items)
		{
			if (items.Length <= 1)
			{
				return items;
			}

			List<T> list = null;
            HashSet<T> set = new HashSet<T>();

			for (int i = 0; i < items.Length; ++i)
            {
				if (set.Add (items[i]))
				{
					if (list != null)
					{
						list.Add (items[i]);
					}
					continue;
				}

				// The list is created at the first duplicate and seeded with the items before it.
				// Example: {a,b,a,c} seeds {a,b} at i=2 and ends as {a,b,c}.
				if (list == null)
				{
					list = new List<T> (i);
					for (int j = 0; j < i; ++j)
						list.Add (items[j]);
				}
			}

			return list == null ? items : list.ToArray ();
		}

		/// <summary>
		/// Copies into an object array, boxing value-type elements; null in gives null out.
		/// </summary>
		public static object[] ToObjectArray (Array array)
		{
			if (array == null)
			{
				return null;
			}

			object[] values = new object[array.Length];
			Array.Copy (array, values, array.Length);
			return values;
		}

        public static object[] ToObjectArray (System.Collections.ICollection list)
        {
            return ToObjectArray(list, list == null ? 0 : list.Count);
        }

        /// <summary>
        /// Copies at most count items; an enumeration shorter than count leaves nulls at the end,
        /// and a count of zero or less gives an empty array.
        /// </summary>
        public static object[] ToObjectArray (System.Collections.IEnumerable list, int count)
        {
            if (list == null)
            {
                return null;
            }

            object[] values = new object[count];
            if (count <= 0)
            {
                return values;
            }

            // Arrays take a single Array.Copy; other collections are enumerated until count items
            // are taken.
            Array array = list as Array;
            if (array != null)
            {
                Array.Copy (array, values, count);
            }
            else
            {
                int i = 0;
                foreach (object value in list)
                {
                    values[i] = value;
                    if (++i >= count)
                    {
                        break;
                    }
                }
            }

            return values;
        }

        // helper function to convert from com type to a .net type
		public static bool ComToInt32 (object value, ref int result)
		{
			// Type.Missing means an omitted COM argument, so it fails and result is kept; null
			// counts as zero. Any other value converts through IConvertible with the invariant
			// culture, and a failed conversion returns false.
			if (value == System.Type.Missing)
				return false;
			if (value == null)
			{
				result = 0;
				return true;
			}
			System.IConvertible convertible = value as System.IConvertible;
			if (convertible == null)
				return false;
			try
			{
				result = convertible.ToInt32 (System.Globalization.CultureInfo.InvariantCulture);
				return true;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Returns def when the value is missing or cannot be converted.
		/// </summary>
		public static int ComToInt32 (object value, int def)
		{
			ComToInt32 (value, ref def);
			return def;
		}

		/// <summary>
		/// Same rules as ComToInt32, with null giving 0.0.
		/// </summary>
		public static bool ComToDouble (object value, ref double result)
		{
			if (value == System.Type.Missing)
				return false;
			if (value == null)
			{
				result = 0.0;
				return true;
			}
			System.IConvertible convertible = value as System.IConvertible;
			if (convertible == null)
				return false;
			try
			{
				result = convertible.ToDouble (System.Globalization.CultureInfo.InvariantCulture);
				return true;
			}
			catch
			{
			}
			return false;
		}

		public static double ComToDouble (object value, double def)
		{
			ComToDouble (value, ref def);
			return def;
		}

		/// <summary>
		/// Same rules as ComToInt32, with null giving false.
		/// </summary>
		public static bool ComToBoolean (object value, ref bool result)
		{
			if (value == System.Type.Missing)
				return false;
			if (value == null)
			{
				result = false;
				return true;
			}
			System.IConvertible convertible = value as System.IConvertible;
			if (convertible == null)
				return false;
			try
			{
				result = convertible.ToBoolean (System.Globalization.CultureInfo.InvariantCulture);
				return true;
			}
			catch
			{
			}
			return false;
		}

		public static bool ComToBoolean (object value, bool def)
		{
			ComToBoolean (value, ref def);
			return def;
		}

		/// <summary>
		/// Null gives a null string. Otherwise conversion tries IConvertible, then an
		/// invariant-culture custom formatter, then value.ToString(), moving to the next step when
		/// one throws.
		/// </summary>
		public static bool ComToString (object value, ref string result)
		{
			if (value == System.Type.Missing)
				return false;
			if (value == null)
			{
				result = null;
				return true;
			}
			System.IConvertible convertible = value as System.IConvertible;
			bool convert;
			if (convertible != null)
			{
				try
				{
					result = convertible.ToString (System.Globalization.CultureInfo.InvariantCulture);
					convert = true;
				}
				catch
				{
					goto tryFormat;
				}
				goto check;
			}

			System.ICustomFormatter customFormatter = System.Globalization.CultureInfo.InvariantCulture.GetFormat (value.GetType ()) as System.ICustomFormatter;
			if (customFormatter != null)
			{
				try
				{
					result = customFormatter.Format (null, value, System.Globalization.CultureInfo.InvariantCulture);
					convert = true;
				}
				catch
				{
					goto tryFormat;
				}
				goto check;
			}

		// Last step for values the two steps above could not convert; only when ToString throws
		// does the method return false.
		tryFormat:
			try
			{
				result = value.ToString ();
				convert = true;
			}
			catch
			{
				goto fail;
			}
			goto check;

		fail:
			return false;

		check:
			return convert;
		}

		/// <summary>
		/// Returns def when the value is missing or no conversion succeeded.
		/// </summary>
		public static string ComToString (object value, string def)
		{
			ComToString (value, ref def);
			return def;
		}

		/// <summary>
		/// Empty or null text counts as failure before any enum name or alias is tried.
		/// </summary>
		public static bool ComToStringEnum<T> (object value, KeyValuePair<string, T>[] aliasList, ref T result)
			where T : struct, System.IConvertible
		{
			string s = null;
			return ComToString (value, ref s) && !string.IsNullOrEmpty (s) && TryParseEnum (s, aliasList, ref result);
		}

		public static T ComToStringEnum<T> (object value, KeyValuePair<string, T>[] aliasList, T def)
			where T : struct, System.IConvertible
		{
			ComToStringEnum (value, aliasList, ref def);
			return def;
		}

		/// <summary>
		/// Null gives a null rect and true; an IXRect is used as it is; otherwise the value's
		/// string form is parsed by XRect. A value with no string form, such as Type.Missing,
		/// returns false.
		/// </summary>
		public static bool ComToXRect (object value, ref IXRect result)
		{
			if (value == null)
			{
				result = null;
				return true;
			}

			IXRect xrect = value as IXRect;
			if (xrect != null)
			{
				result = xrect;
				return true;
			}

			string s = ComToString (value, null);
			if (s != null)
			{
				result = new XRect (s);
				return true;
			}

			return false;
		}

		public static IXRect ComToXRect (object value, IXRect def)
		{
			ComToXRect (value, ref def);
			return def;
		}

        /// <summary>
        /// Owns one native module handle from SafePInvoke.LoadLibrary and frees it once, on Dispose
        /// or finalization; a zero handle means the load failed.
        /// </summary>
        public sealed class LoadLibrary : IDisposable
        {
            public LoadLibrary(string library)
            {
                _handle = SafePInvoke.LoadLibrary(library);
            }

            /// <summary>
            /// Returns null when the module did not load or has no export of that name. The
            /// delegate calls into the module, so it should only be used while this object is
            /// alive.
            /// </summary>
            public Delegate GetDelegate(string name, Type type)
            {
                Delegate dlg = null;

                if (_handle != IntPtr.Zero)
                {
                    IntPtr proc = SafePInvoke.GetProcAddress(_handle, name);
                    if (proc != IntPtr.Zero)
                    {
                        dlg = (Delegate)SafeUtils.Marshal_GetDelegateForFunctionPointer(proc, type);
                    }
                }

                return dlg;
            }

            ~LoadLibrary()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private LoadLibrary()
            {
            }

            /// <summary>
            /// _disposed makes repeat calls harmless, and the handle is cleared once freed so
            /// FreeLibrary runs at most once.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    _disposed = true;
                    if (_handle != IntPtr.Zero)
                    {
                        SafePInvoke.FreeLibrary(_handle);
                        _handle = IntPtr.Zero;
                    }
                }
            }

            private bool _disposed;
            private IntPtr _handle = IntPtr.Zero;
        }

        public sealed class MonitorSettings
        {
            /// <summary>
            /// Loads Shcore.dll on every access. When the DLL or export is absent, the getter
            /// reports PROCESS_DPI_UNAWARE and the setter does nothing; the returned HRESULT is
            /// ignored in both cases.
            /// </summary>
            public static PROCESS_DPI_AWARENESS ProcessDpiAwareness
            {
                [System.Security.SuppressUnmanagedCodeSecurity]
                get
                {
                    PROCESS_DPI_AWARENESS value = PROCESS_DPI_AWARENESS.PROCESS_DPI_UNAWARE;

                    using (LoadLibrary lib = new LoadLibrary("Shcore.dll"))
                    {
                        var dlg = (GetProcessDpiAwarenessDelegate)lib.GetDelegate("GetProcessDpiAwareness", typeof(GetProcessDpiAwarenessDelegate));
                        int hr = (dlg != null) ? dlg(IntPtr.Zero, ref value) : 0;
                    }

                    return value;
                }
                set
                {
                    using (LoadLibrary lib = new LoadLibrary("Shcore.dll"))
                    {
                        var dlg = (SetProcessDpiAwarenessDelegate)lib.GetDelegate("SetProcessDpiAwareness", typeof(SetProcessDpiAwarenessDelegate));
                        int hr = (dlg != null) ? dlg(value) : 0;
                    }
                }
            }

            /// <summary>
            /// Starts from 96 by 96 and replaces it with the screen device context's values when
            /// GetDC succeeds; the context is released before the libraries are freed by the using
            /// blocks.
            /// </summary>
            public static PointF DefaultDpi
            {
                [System.Security.SuppressUnmanagedCodeSecurity]
                get
                {
                    PointF defaultDpi = new PointF (96f, 96f);

                    using (LoadLibrary gdi32 = new LoadLibrary ("Gdi32.dll"))
                    using (LoadLibrary user32 = new LoadLibrary ("User32.dll"))
                    {
                        var dlgGetDC = (GetDCDelegate)user32.GetDelegate ("GetDC", typeof (GetDCDelegate));
                        var dlgReleaseDC = (ReleaseDCDelegate)user32.GetDelegate ("ReleaseDC", typeof (ReleaseDCDelegate));
                        var dlgGetDeviceCaps = (GetDeviceCapsDelegate)gdi32.GetDelegate ("GetDeviceCaps", typeof (GetDeviceCapsDelegate));
                        IntPtr scrHdc = dlgGetDC (IntPtr.Zero);
                        if (scrHdc != IntPtr.Zero)
                        {
                            // The two GetDeviceCaps indices whose results become the horizontal
                            // and vertical DPI.
                            defaultDpi.X = dlgGetDeviceCaps (scrHdc, 88);
                            defaultDpi.Y = dlgGetDeviceCaps (scrHdc, 90);
                            dlgReleaseDC (IntPtr.Zero, scrHdc);
                        }
                    }

                    return defaultDpi;
                }
            }

            /// <summary>
            /// Divides the DPI by 96, so 144 DPI gives a scale of 1.5.
            /// </summary>
            public static PointF DefaultScale
            {
                get
                {
                    var scale = DefaultDpi;
                    scale.X /= 96f;
                    scale.Y /= 96f;
                    return scale;
                }
            }

            public enum PROCESS_DPI_AWARENESS
            {
                PROCESS_DPI_UNAWARE = 0,
                PROCESS_SYSTEM_DPI_AWARE = 1,
                PROCESS_PER_MONITOR_DPI_AWARE = 2
            }

            /// <summary>
            /// Winapi picks the platform's default calling convention for these native exports.
            /// </summary>
            [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
            private delegate IntPtr GetDCDelegate(IntPtr handle);

            [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
            private delegate int GetDeviceCapsDelegate(IntPtr hdc, int nIndex);

            [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
            private delegate int GetProcessDpiAwarenessDelegate(IntPtr handle, ref PROCESS_DPI_AWARENESS value);

            [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
            private delegate int ReleaseDCDelegate(IntPtr hWnd, IntPtr hDC);

            [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
            private delegate int SetProcessDpiAwarenessDelegate(PROCESS_DPI_AWARENESS value);
        }
	}

#endregion // Utilities

}
