/*
 * Decides which part of a text range can carry a placeholder hyperlink whose address encodes a
 * CommandUri, and adds that link. ToAddAsHyperlink narrows the range so that it avoids form fields
 * listed in AvoidRanges, holds no more links than allowed and, for bookmarks, passes the style
 * test. It then returns either a new entry from CUris or an existing command URI found in a link
 * already there. AddHyperlink must follow on the same value, because it uses the range and the old
 * address kept in the struct's fields. Close then disposes the sub-range, link collection and font
 * objects those calls obtained.
 */
using System;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal.MSOfficeDetails
{
    /// <summary>
    /// Being a struct, the state set by ToAddAsHyperlink lives in the variable it was called on, so
    /// AddHyperlink and Close must be called on that same variable, not on a copy.
    /// </summary>
    internal struct CommandUriAdder
    {
        public CommandUriCollection CUris;
        public AvoidRangesT AvoidRanges;
        DispatcherObject _range;
        DispatcherObject _subRange;
        DispatcherObject _originalLinks;
        /// <summary>
        /// Full address of the one link already in the range when maximizing. It is null when there
        /// is none, or when that link was itself a command URI.
        /// </summary>
        string _uri;
        DispatcherObject _font;

        /// <summary>
        /// Releases only the objects this struct obtained itself. _range is not disposed here,
        /// because it is either the caller's range or the same object as _subRange.
        /// </summary>
        public void Close()
        {
            if (_subRange != null)
            {
                _subRange.Dispose();
                _subRange = null;
            }
            if (_originalLinks != null)
            {
                _originalLinks.Dispose();
                _originalLinks = null;
            }
            if (_font != null)
            {
                _font.Dispose();
                _font = null;
            }
        }

        /// <summary>
        /// Underline and font colour are read before the link is added and written back afterwards,
        /// so whatever Hyperlinks.Add does to them is undone. The font object is kept in _font so
        /// that Close can dispose it.
        /// </summary>
        public void AddHyperlink(DispatcherObject hyperlinks, CommandUri curi)
        {
            // An address found on the range by ToAddAsHyperlink is stored on the command URI
            // before the command URI's string becomes the new link's address.
            if (_uri != null)
                curi.SetUri(_uri);

            object oUnderline = _range.GetPropValue ("Underline");
            _font = _range.GetProp ("Font");
            object oFontColor = _font.GetPropValue ("Color");
            hyperlinks.Call ("Add", new object [] { _range.Value, curi.ToString () });
            _range.SetProp("Underline", oUnderline);
            _font.SetProp("Color", oFontColor);
        }

        /// <summary>
        /// Returns the CommandUri to link, or null when no usable range exists. On return, _range
        /// is the range to link, possibly a narrowed duplicate. maxLinkCount holds the number of
        /// links found. A value above the allowed count (1 when maximizeRange, else 0), or
        /// int.MaxValue when a form field or the style test rules the range out, sends control into
        /// the search below.
        /// </summary>
        public CommandUri ToAddAsHyperlink (DispatcherObject range, bool maximizeRange, int maxWideDistance, CommandUri.ContentType contentType)
        {
            object[] rangeSet = null;
            _range = range;
            _subRange = null;
            _originalLinks = null;
            _uri = null;
            bool alreadyTested = false;
            int start;
            int end;
            int maxLinkCount = 0;
            int formFieldHint = 0;
            start = (int)_range.GetPropValue("Start");
            end = (int)_range.GetPropValue("End");
            // Long ranges are first tried with only their first maxWideDistance characters. For
            // example, start 100, end 250 and maxWideDistance 50 test 100–150. If that prefix has
            // no links and has reliable text, it becomes the range, trimmed at both ends.
            if (!maximizeRange && maxWideDistance > 0 && maxWideDistance < int.MaxValue && end - start > maxWideDistance)
            {
                _subRange = _range.GetProp("Duplicate");
                rangeSet = new object [] { start, start + maxWideDistance };
                _subRange.Call("SetRange", rangeSet);
                _originalLinks = _subRange.GetProp("Hyperlinks");
                maxLinkCount = _originalLinks.Count;
                if (maxLinkCount <= (maximizeRange ? 1 : 0))
                {
                    int outLeadingBadChars;
                    int outTrailingBadChars;
                    if (TextContainsReliableChars (_subRange, out outLeadingBadChars, out outTrailingBadChars))
                    {
                        alreadyTested = true;
                        int maybeStart = start;
                        int maybeEnd = start + maxWideDistance;
                        if (outLeadingBadChars > 0 || outTrailingBadChars > 0)
                        {
                            if (outLeadingBadChars > 0)
                                rangeSet[0] = maybeStart = start + outLeadingBadChars;
                            if (outTrailingBadChars > 0)
                                rangeSet[1] = maybeEnd = start + maxWideDistance - outTrailingBadChars;
                            _subRange.Call("SetRange", rangeSet);
                        }
                        // A form field or a failed style test in the trimmed prefix cancels the
                        // shortcut and forces the search.
                        if ((-1 != GetFormFieldEnd(AvoidRanges, ref formFieldHint, maybeStart, maybeEnd)) || !TextStyleIsSimple (contentType, _subRange))
                        {
                            alreadyTested = false;
                            maxLinkCount = int.MaxValue;
                        }
                        _range = _subRange;
                    }
                }
                // The prefix was not taken, so the whole range is tested. If it is usable, the
                // duplicate is widened back to start–end and the prefix's link collection is
                // dropped, while maxLinkCount keeps the prefix's link count.
                if (!ReferenceEquals (_range, _subRange))
                {
                    if ((-1 != GetFormFieldEnd(AvoidRanges, ref formFieldHint, start, end)) || !TextStyleIsSimple (contentType, _range))
                    {
                        maxLinkCount = int.MaxValue;
                    }
                    else
                    {
                        rangeSet[1] = end;
                        _subRange.Call("SetRange", rangeSet);
                        _originalLinks.Dispose();
                        _originalLinks = null;
                    }
                }
                rangeSet = null;
            }
            else if (maxWideDistance <= 0 || (-1 != GetFormFieldEnd(AvoidRanges, ref formFieldHint, start, end)) || !TextStyleIsSimple (contentType, _range))
            {
                maxLinkCount = int.MaxValue;
            }
            // Links are counted on the chosen range only when nothing above ruled it out or
            // counted them already.
            if (maxLinkCount <= 0 && _originalLinks == null)
            {
                _originalLinks = _range.GetProp("Hyperlinks");
                maxLinkCount = _originalLinks.Count;
            }
            bool forceForkByUndefCoalesce = false;
            // When maximizing, one existing link may stay and its address is kept for
            // AddHyperlink. If that address is already a command URI, the search is forced
            // instead, and the expanding pass below runs even though maximizing.
            if (maximizeRange && maxLinkCount == 1)
            {
                using (DispatcherObject hyperlink = _originalLinks.GetItemCall(1))
                    _uri = GetFullAddress(hyperlink);
                if (CommandUri.IsCommandUri(_uri))
                {
                    _uri = null;
                    forceForkByUndefCoalesce = true;
                    maxLinkCount = int.MaxValue;
                }
            }
            CommandUri newCommandUri = null;
            if (maxLinkCount > (maximizeRange ? 1 : 0))
            {
                // locate where to expand the range to, if any
                int hintStart = start;
                int hintEnd = end;
                if (start < end)
                {
                    if (_subRange == null)
                        _subRange = _range.GetProp("Duplicate");
                    // The first pass looks for a link-free part (maxLinkCount 0) and records, as
                    // hints, the span of single characters that carry one link. When that part is
                    // missing, or starts after the first such character, the second pass searches
                    // the hint span for a part holding one link (exactly one unless maximizing)
                    // and collects its address into outUri.
                    bool expandTo = !maximizeRange | forceForkByUndefCoalesce;
                    if (expandTo)
                        rangeSet = FindSubrangeWithHyperlinks(_subRange, ref start, end, maxWideDistance, !maximizeRange, 0, 1, out hintStart, out hintEnd, null, CUris, AvoidRanges, formFieldHint, contentType, out newCommandUri);
                    // The first pass gets no address list, so it never returns an existing command
                    // URI; only the second pass can.
                    newCommandUri = null;
                    // find start position by shrinking range
                    if (rangeSet == null || hintStart < start)
                    {
                        // With a link-free result, the second pass is limited to the linked
                        // characters before it. With neither a result nor a hint, there is nothing
                        // to link.
                        if (rangeSet != null)
                            hintEnd = start;
                        else if (hintStart >= hintEnd)
                            return null;
                        object [] oldRangeSet = rangeSet;
                        int newStart;
                        int newEnd;
                        string [] outUri = new string [1];
                        rangeSet = FindSubrangeWithHyperlinks(_subRange, ref hintStart, hintEnd, maxWideDistance, !maximizeRange, 1, -1, out newStart, out newEnd, outUri, CUris, AvoidRanges, formFieldHint, contentType, out newCommandUri);
                        // A failed second pass falls back to the first pass's result. The
                        // duplicate is set back to it, because the failed search left it
                        // elsewhere.
                        if (rangeSet == null)
                        {
                            if (oldRangeSet == null)
                                return null;
                            rangeSet = oldRangeSet;
                            _subRange.Call("SetRange", rangeSet);
                        }
                        _uri = outUri [0];
                    }
                }
                // A search result was already trimmed and checked for reliable text, so the
                // non-null rangeSet skips the check below.
                if (rangeSet != null)
                {
                    _range = _subRange;
                    alreadyTested = false;
                }
            }
            // A range that did not come from a search still needs its text checked. With no
            // reliable character nothing is linked; otherwise the bad characters at its ends are
            // cut off on the duplicate.
            if (!alreadyTested && rangeSet == null)
            {
                int outLeadingBadChars;
                int outTrailingBadChars;
                if (!TextContainsReliableChars (_range, out outLeadingBadChars, out outTrailingBadChars))
                    return null;
                if (outLeadingBadChars > 0 || outTrailingBadChars > 0)
                {
                    if (_subRange == null)
                        _subRange = _range.GetProp ("Duplicate");
                    start = (int) _range.GetPropValue ("Start");
                    end = (int) _range.GetPropValue ("End");
                    rangeSet = new object [] { start + outLeadingBadChars, end - outTrailingBadChars };
                    _subRange.Call ("SetRange", rangeSet);
                    _range = _subRange;
                }
            }
            // Without a matched command URI a new one is created. A matched one is returned with
            // _uri cleared, so AddHyperlink does not pass the old link's address to SetUri.
            if (newCommandUri == null)
                return CUris.Add();
            _uri = null;
            return newCommandUri;
        }

        /// <summary>
        /// Scans start positions i from start towards end. At each position it grows the range [i,
        /// curEnd] as far as the search reaches while it overlaps no form field, passes the style
        /// test and holds at most maxLinkCount links (exactly that many when strictLinkCount). The
        /// first such range with reliable text is trimmed, set on range and returned as {start,
        /// end}, with start updated to i. Null means no position qualified. The out hints give the
        /// first position, and the last position plus one, of single characters whose link count
        /// matches hintLinkCount.
        /// </summary>
        private static object[] FindSubrangeWithHyperlinks (DispatcherObject range, ref int start, int end, int maxWideDistance, bool strictLinkCount, int maxLinkCount, int hintLinkCount, out int outHintStart, out int outHintEnd, string [] outUriList, CommandUriCollection curis, AvoidRangesT avoidRanges, int formFieldHint, CommandUri.ContentType contentType, out CommandUri outCUri)
        {
            outHintStart = end;
            outHintEnd = end;
            outCUri = null;
            object [] rangeSet = new object [2];
            int i = start;
            int lastPassEnd;
            // test ranges beginning at each position in turn
            for (; i < end; i = lastPassEnd)
            {
                DispatcherObject tHyperlinks = null;
                int lastPassHyperlinkCount = 0;
                int maxPassHyperlinkCount = 0;
                int hyperlinkCount;
                bool skipRange = false;

                // bind the range to the maximum range we're permitted to test
                int testMax = (end - start <= maxWideDistance ? end : Math.Max (i + 1, start + maxWideDistance));
                // If nothing passes, lastPassEnd stays i + 1 and the outer loop moves on one
                // character.
                lastPassEnd = i + 1;
                int curEnd = lastPassEnd;
                rangeSet[0] = i;
                // A passing curEnd is recorded in lastPassEnd and grows halfway towards testMax; a
                // failing one shrinks halfway back towards lastPassEnd. With testMax 30 the
                // sequence runs: 1 passes, 30 fails, 15 passes, 22 fails, then 18 is tested.
                for (; ;)
                {
                    rangeSet[1] = curEnd;
                    range.Call("SetRange", rangeSet);
                    int testEnd = GetFormFieldEnd(avoidRanges, ref formFieldHint, i, curEnd);
                    bool textStyleIsSimple = testEnd < 0 && TextStyleIsSimple (contentType, range);
                    hyperlinkCount = 0;
                    // count the hyperlinks when there is no form field and the text style is simple
                    if (testEnd < 0 & textStyleIsSimple)
                    {
                        DispatcherObject subHyperlinks = range.GetProp("Hyperlinks");
                        hyperlinkCount = subHyperlinks.Count;
                        // remember the hyperlinks of the range with the most links thus far
                        if (hyperlinkCount <= maxLinkCount && hyperlinkCount > maxPassHyperlinkCount)
                        {
                            maxPassHyperlinkCount = hyperlinkCount;
                            tHyperlinks = subHyperlinks;
                        }
                        else
                        {
                            // Collections not kept in tHyperlinks are released at once; the kept
                            // one is disposed when this position is finished.
                            subHyperlinks.Dispose();
                            subHyperlinks = null;
                        }
                    }
                    // if the current subrange is valid, grow it by a binary search towards the maximum
                    if (testEnd < 0 & textStyleIsSimple && hyperlinkCount <= maxLinkCount)
                    {
                        if (!strictLinkCount || hyperlinkCount == maxLinkCount)
                        {
                            lastPassHyperlinkCount = hyperlinkCount;
                            lastPassEnd = curEnd;
                            // if we've reached the end, don't waste time on the binary search
                            if (curEnd >= testMax)
                                break;
                            // after the first character, try the whole range at once
                            if (curEnd <= i + 1)
                            {
                                curEnd = testMax;
                                continue;
                            }
                            if (curEnd + 1 >= testMax)
                                break;
                            curEnd = (curEnd + testMax) / 2;
                            continue;
                        }
                    }
                    // the first character alone is not valid
                    if (curEnd <= i + 1)
                    {
                        // A form field under the first character makes the position unusable.
                        // testEnd is where that field ends, so the outer loop jumps past it
                        // instead of testing each covered character.
                        if (testEnd >= 0)
                        {
                            // skip over the form field
                            if (testEnd > 0 && lastPassEnd < testEnd)
                                lastPassEnd = Math.Min (end, testEnd);
                            skipRange = true;
                            break;
                        }
                        // For hints only: a lone character whose link count equals hintLinkCount
                        // (or is not above it when not strict) extends the hint span. outHintStart
                        // is set once, while outHintEnd follows the latest match. With
                        // hintLinkCount -1 this never happens.
                        if (hyperlinkCount > hintLinkCount || strictLinkCount && hyperlinkCount != hintLinkCount)
                            break;
                        outHintEnd = i + 1;
                        if (outHintStart < end)
                            break;
                        outHintStart = i;
                        break;
                    }
                    // narrow it down, continue the binary search
                    if (curEnd <= lastPassEnd + 1)
                    {
                        rangeSet[1] = lastPassEnd;
                        range.Call("SetRange", rangeSet);
                        hyperlinkCount = lastPassHyperlinkCount;
                        break;
                    }
                    curEnd = (curEnd + lastPassEnd) / 2;
                }

                int outLeadingBadChars;
                int outTrailingBadChars;
                // A found range is accepted only if its text is reliable and, when addresses are
                // wanted, none of its links is an unusable command URI.
                if (!skipRange && hyperlinkCount <= maxLinkCount && (!strictLinkCount || hyperlinkCount == maxLinkCount) && TextContainsReliableChars(range, out outLeadingBadChars, out outTrailingBadChars))
                {
                    int j = maxPassHyperlinkCount;
                    if (outUriList != null)
                    {
                        // get all the URLs as stand-alone strings
                        j = 0;
                        for (; j < maxPassHyperlinkCount; ++j)
                        {
                            using (DispatcherObject hyperlink = tHyperlinks.GetItemCall(j + 1))
                            {
                                outUriList[j] = GetFullAddress(hyperlink);
                            }
                            // The first command-URI link is matched to its CommandUri by ID,
                            // unless that entry already holds content of this type. A second
                            // command URI, or a rejected one, clears the collected addresses and
                            // makes this position fail.
                            if (CommandUri.IsCommandUri(outUriList[j]))
                            {
                                bool setThis = false;
                                if (outCUri == null)
                                {
                                    // reuse the existing command uri unless it already holds this kind of content
                                    setThis = true;
                                    int thisID = CommandUri.IDFromString(outUriList[j]);
                                    outCUri = curis[thisID];
                                    if (outCUri.ContainsContent(contentType))
                                    {
                                        outCUri = null;
                                        setThis = false;
                                    }
                                }
                                if (!setThis)
                                {
                                    System.Array.Clear(outUriList, 0, j + 1);
                                    break;
                                }
                            }
                        }
                    }
                    // check we didn't stop at an unusable hyperlink
                    if (j >= maxPassHyperlinkCount)
                    {
                        if (tHyperlinks != null)
                            tHyperlinks.Dispose();
                        // Example: [10, 15] with 2 leading and 1 trailing bad characters becomes
                        // [12, 14].
                        if (outLeadingBadChars > 0 || outTrailingBadChars > 0)
                        {
                            if (outLeadingBadChars > 0)
                                rangeSet[0] = (int) rangeSet[0] + outLeadingBadChars;
                            if (outTrailingBadChars > 0)
                                rangeSet[1] = (int)rangeSet[1] - outTrailingBadChars;
                            range.Call("SetRange", rangeSet);
                        }
                        start = i;
                        break;
                    }
                }

                if (tHyperlinks != null)
                    tHyperlinks.Dispose();
            }
            if (i >= end)
                return null;
            return rangeSet;
        }

        /// <summary>
        /// Returns -1 when no field overlaps [start, end], 0 when a field starts inside it, or the
        /// field's end when start lies within that field. hint is the index to resume from; it
        /// moves past fields ending at or before start, and those fields are not looked at again.
        /// With a field 10–20: (5, 15) gives 0, (12, 30) gives 20, and (20, 25) skips the field.
        /// </summary>
        private static int GetFormFieldEnd(AvoidRangesT avoidRanges, ref int hint, int start, int end)
        {
            if (avoidRanges == null || start >= end)
                return -1;
            // sort the form fields by start position (only done once)
            avoidRanges.SortWithStart();
            while (hint < avoidRanges.Ranges.Count)
            {
                DispatcherObject ffRange = avoidRanges.Ranges[hint];
                int ffEnd = (int) ffRange.GetPropValue("End");
                if (ffEnd > start)
                {
                    int ffStart = (int) ffRange.GetPropValue("Start");
                    // ignore empty form fields
                    if (ffStart < ffEnd)
                    {
                        // a) the form field starts after the inspected range
                        if (ffStart >= end)
                            break;
                        // b) the form field starts inside the inspected range
                        if (ffStart > start)
                            return 0;
                        // c) the inspected range starts inside the form field
                        return ffEnd;
                    }
                }
                ++hint;
            }
            return -1;
        }

        /// <summary>
        /// Only bookmarks are restricted. The range fails when its Underline or its font Color
        /// comes back as the integer 9999999; any other value, including a non-integer one, passes.
        /// </summary>
        private static bool TextStyleIsSimple(CommandUri.ContentType contentType, DispatcherObject range)
        {
            if (contentType != CommandUri.ContentType.Bookmark)
                return true;
            object oUnderline = range.GetPropValue("Underline");
            if (oUnderline is int && (int)oUnderline == 9999999)
                return false;
            using (DispatcherObject font = range.GetProp("Font"))
                oUnderline = font.GetPropValue("Color");
            if (oUnderline is int && (int) oUnderline == 9999999)
                return false;
            return true;
        }

        /// <summary>
        /// True when the text holds a character other than space, U+3000, CR, LF or U+0007.
        /// outLeadingBadChars is the index of the first space if one comes before that character,
        /// else the index of the character itself. outTrailingBadChars counts the characters after
        /// the last one, spaces included, that is not CR, LF or U+0007. For example, "\r\nab\r"
        /// gives 2 and 1, and " ab" gives 0 and 0.
        /// </summary>
        private static bool TextContainsReliableChars (DispatcherObject range, out int outLeadingBadChars, out int outTrailingBadChars)
        {
            outLeadingBadChars = 0;
            outTrailingBadChars = 0;
            string text = (string) range.GetPropValue("Text");
            if (text != null)
            {
                int i = 0;
                try
                {
                    // text.Length (that is, range.Text.Length) can be larger than Characters.Count;
                    // the surplus at the start is skipped
                    using (DispatcherObject chars = range.GetProp("Characters"))
                        i = (int) chars.GetPropValue("Count");
                    // Example: text of length 7 with Characters.Count 5 starts the scan at index
                    // 2, and those 2 characters count towards outLeadingBadChars. If Count cannot
                    // be read, the scan starts at 0.
                    i = i >= text.Length ? 0 : text.Length - i;
                }
                catch
                {
                }
                bool lookForTrailingChar = false;
                for (; i < text.Length; ++i)
                {
                    char c = text[i];
                    if (c == ' ' || c == '\u3000')
                    {
                        if (!lookForTrailingChar)
                        {
                            lookForTrailingChar = true;
                            outLeadingBadChars = i;
                        }
                    }
                    else if (!(c == '\r' || c == '\n' || c == '\u0007'))
                    {
                        if (!lookForTrailingChar)
                            outLeadingBadChars = i;
                        outTrailingBadChars = text.Length - 1 - i;
                        int j = text.Length;
                        while (--j > i)
                        {
                            c = text[j];
                            if (c != '\r' && c != '\n' && c != 7)
                            {
                                outTrailingBadChars = text.Length - 1 - j;
                                break;
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Joins Address and a non-empty SubAddress with '#', so "a.htm" and "part" give
        /// "a.htm#part". A null Address, or any failure while reading the link, gives null.
        /// </summary>
        public static string GetFullAddress (DispatcherObject link)
        {
            try
            {
                string str = (string)link.GetPropValue("Address");
                if (str == null)
                    return null;
                string str2 = (string)link.GetPropValue("SubAddress");
                if (!string.IsNullOrEmpty(str2))
                    str += "#" + str2;
                return str;
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// GetFormFieldEnd needs these ranges ordered by Start. SortWithStart sorts them only once,
        /// so Ranges should be complete before the first lookup.
        /// </summary>
        public sealed class AvoidRangesT
        {
            public List<DispatcherObject> Ranges;
            bool _sorted;

            public AvoidRangesT()
            {
                Ranges = new List<DispatcherObject>();
            }

            public void SortWithStart()
            {
                if (_sorted)
                    return;
                _sorted = true;
                if (Ranges.Count <= 1)
                    return;
                Ranges.Sort (CompareStart);
            }

            private static int CompareStart (DispatcherObject v0, DispatcherObject v1)
            {
                if (v0 == null)
                {
                    if (v1 != null)
                        return -1;
                    return 0;
                }
                if (v1 == null)
                    return 1;
                int v0Value = (int) v0.GetPropValue ("Start");
                int v1Value = (int) v1.GetPropValue ("Start");
                if (v0Value < v1Value)
                    return -1;
                if (v0Value > v1Value)
                    return 1;
                return 0;
            }
        }
    }

    internal sealed class CommandUriCollection : List<CommandUri>
    {
        int _nextID;
        /// <summary>
        /// IDs start at 0 and rise by one per call. While entries are added only here, an ID equals
        /// the entry's list index, which the curis[id] lookups rely on.
        /// </summary>
        public CommandUri Add ()
        {
            CommandUri newCommandUri = new CommandUri(_nextID++);
            Add (newCommandUri);
            return newCommandUri;
        }
    }
}
