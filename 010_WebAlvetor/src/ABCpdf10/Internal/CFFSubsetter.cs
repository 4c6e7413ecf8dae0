/*
 * Reads a Compact Font Format (Type 1C) font program from a stream and produces a copy in which
 * unwanted glyph charstrings are overwritten with the .notdef glyph. The constructor parses the
 * header and the next four INDEX structures in file order, then Load parses one font's Top DICT,
 * CharStrings INDEX, charset and, for name-keyed fonts, encoding into shared fields. The
 * glyph-name helpers turn character codes or text into sets of glyph names, which Subset matches
 * against the charset to choose which GIDs to blank. Subset leaves the byte length and every INDEX
 * offset unchanged, so its result can stand in for the original bytes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Linq;

namespace WebAlvetor.ABCpdf10.Internal
{
	/// <summary>
	/// The Compact Font Subsetter reads and subsets Type 1C fonts
	/// embedded within a PDF document.
	/// </summary>
	internal sealed class CFFSubsetter
	{
        /// <summary>
        /// Source of the whole CFF data. Every offset read from the font is used as an absolute
        /// position in this stream, and most methods reposition it freely, so its Position means
        /// nothing between calls.
        /// </summary>
        private Stream Stream;
        private CFFHeader Header;
		/// <summary>
		/// The four INDEX structures that follow the header, read back to back by the constructor;
		/// NameIndex supplies font names and StringIndex the custom strings that GetSID resolves
		/// beyond the standard string table.
		/// </summary>
		private INDEXData NameIndex;
		private INDEXData TopDICTIndex;
		private INDEXData StringIndex;
        private INDEXData GlobalSubrIndex;

		/// <summary>
		/// Per-font state set by Load: the parsed Top DICT, the CharStrings INDEX with one chunk
		/// per GID (GID 0 being .notdef), the two-way GID/name maps from the charset, and the
		/// code-to-name and code-to-GID maps from the encoding.
		/// </summary>
		private TopDICT TopDict;
        private INDEXData CharStringsIndex;
        private Dictionary<uint, string> Charset;
        private Dictionary<string, uint> CharsetInverse;
        /// <summary>
        /// EncodingSID and EncodingGID are not filled for CID-keyed fonts, and while they are null
        /// EncodingToGlyphNames returns an empty set.
        /// </summary>
        private Dictionary<uint, string> EncodingSID;
        private Dictionary<uint, uint> EncodingGID;

        /// <summary>
        /// One name per Top DICT entry, so a position in this array is a valid index for Load.
        /// </summary>
        private string[] Fonts;
		/// <summary>
		/// Unicode values of glyphs whose names appear in the glyph-to-Unicode table; Load only
		/// adds to it and nothing clears it.
		/// </summary>
		private HashSet<ulong> UnicodeCharacterSet;

        /// <summary>
        /// The public constructor chains here first so the set exists before Load adds to it.
        /// </summary>
        private CFFSubsetter()
		{
            UnicodeCharacterSet = new HashSet<ulong>();
        }

        /// <summary>
        /// The order of reads is fixed: each INDEXData(stream) starts at the current position and
        /// leaves the stream just past its data, so the header and the four indexes must be read in
        /// exactly this sequence. The first font is loaded at once if there is one; with an empty
        /// Top DICT INDEX there are no font names and the per-font fields stay null.
        /// </summary>
        public CFFSubsetter(Stream stream)
            : this()
        {
            Stream = stream;
            Header = new CFFHeader(stream);
            NameIndex = new INDEXData(stream);
            TopDICTIndex = new INDEXData(stream);
            StringIndex = new INDEXData(stream);
            GlobalSubrIndex = new INDEXData(stream);

            // Sized by the Top DICT count rather than the Name INDEX count, so each name pairs
            // with the Top DICT at the same index.
            Fonts = new string[TopDICTIndex.Chunks.Length];
            for (uint i = 0; i < Fonts.Length; i++)
            {
                Fonts[i] = NameIndex.GetString(stream, i);
            }

            if (Fonts.Length > 0)
            {
                Load(0);
            }
        }

        /// <summary>
        /// Returns the internal array itself, so changes a caller makes to it show through here.
        /// </summary>
        public string[] FontNames
        {
            get
            {
                return Fonts;
            }
        }

        /// <summary>
        /// Load a font
        /// </summary>
        /// <param name="index">The index of the font to load.</param>
        public void Load(int index)
        {
            // The chunk offset is already absolute because INDEXData adjusted it, so the Top DICT
            // bytes can be read directly from that position.
            List<DICTData> TopDICT = ReadDICTs(Stream, TopDICTIndex.Chunks[index].Offset, TopDICTIndex.Chunks[index].Length);
            this.TopDict = new TopDICT();
            this.TopDict.Read(TopDICT);
            // Must come before ReadCharset, which takes the number of charset entries to read from
            // this index's glyph count. This constructor seeks to the CharStrings offset and
            // restores the stream position afterwards.
            this.CharStringsIndex = new INDEXData(Stream, this.TopDict.CharStrings);
            ReadCharset(out this.Charset, out this.CharsetInverse);
            // Only name-keyed fonts read an encoding; for a CID-keyed font the encoding fields are
            // left as they were.
            if (this.TopDict.IsCIDFont == false)
            {
                ReadEncoding(out this.EncodingSID, out this.EncodingGID);
            }

            // Walks every GID including 0 and records the Unicode value of each glyph whose
            // charset name is in the glyph-to-Unicode table; glyphs without a charset entry or
            // with an unlisted name add nothing.
            for (uint i = 0; i < this.CharStringsIndex.Chunks.Length; i++)
            {
                string name = null;
                ulong glyph = 0;

                if (this.Charset.TryGetValue(i, out name) && CFFConstants.AdobeGlyphToUnicode.TryGetValue(name, out glyph))
                {
                    this.UnicodeCharacterSet.Add(glyph);
                }
            }
        }

        /// <summary>
        /// If the font program has an Encoding, it can create a string of
        /// glyph names for a font subset to satisfy character codes that must not
        /// be removed.
        /// </summary>
        /// <param name="encodings">The character codes to keep, </param>
        public HashSet<string> EncodingToGlyphNames(string encodings, string[] differences)
        {
            // Each char of encodings is used as a character code and resolved in this order: a
            // non-empty name in differences at that code, then the name in the encoding's SID map,
            // then the glyph reached through the code-to-GID map and the charset. For example,
            // with differences null and the predefined Standard encoding, code 65 yields whatever
            // name StandardEncoding holds at 65. Codes that resolve to nothing add nothing.
            HashSet<string> glyphNames = new HashSet<string>();
            if (this.EncodingSID != null && this.EncodingGID != null)
            {
                for (int i = 0; i < encodings.Length; i++)
                {
                    char item = encodings[i];
                    // A code past the end of differences falls through to the font's own encoding.
                    string glyphName = (differences != null && item < differences.Length) ? differences[item] : null;
                    // An empty string in differences counts as no override.
                    if (string.IsNullOrEmpty(glyphName))
                    {
                        glyphName = null;
                    }

                    if (glyphName != null)
                    {
                        glyphNames.Add(glyphName);
                    }
                    else
                    {
                        this.EncodingSID.TryGetValue(item, out glyphName); 
                        if (glyphName != null)
                        {
                            glyphNames.Add(glyphName);
                        }
                        else
                        {
                            uint gid = 0;
                            this.EncodingGID.TryGetValue(item, out gid);
                            // A GID of 0 means either the code was absent, since TryGetValue
                            // leaves 0, or it maps to .notdef; both are skipped.
                            if (gid != 0)
                            {
                                this.Charset.TryGetValue(gid, out glyphName); 
                                if (glyphName != null)
                                {
                                    glyphNames.Add(glyphName);
                                }
                            }
                        }
                    }
                }
            }
            return glyphNames;
        }

        /// <summary>
        /// Convert a Unicode string in glyph names that can be used to
        /// create a font subset that includes those characters.
        /// </summary>
        /// <param name="unicode">The Unicode characters to map into a font subset.</param>
        public HashSet<string> UnicodeToGlyphNames(string unicode)
        {
            // Does not depend on the loaded font: each UTF-16 code unit is looked up in the
            // Unicode-to-glyph-name table and every name listed for it is added. Characters not in
            // the table are ignored, and repeated names collapse in the set.
            HashSet<string> glyphNames = new HashSet<string>();
            for (int i = 0; i < unicode.Length; i++)
            {
                List<string> glyphList = null;
                CFFConstants.AdobeUnicodeToGlyph.TryGetValue(unicode[i], out glyphList);
                if (glyphList != null)
                {
                    foreach (string glyph in glyphList)
                    {
                        glyphNames.Add(glyph);
                    }
                }
            }
            return glyphNames;
        }

        /// <summary>
        /// Return the Unicode characters supported by the font program.
        /// </summary>
        /// <returns>A string of Unicode characters.</returns>
        public string UnicodeCharacterString
        {
            get
            {
                // Each stored value is cast to char, keeping its low 16 bits, and the characters
                // come out in the HashSet's enumeration order.
                StringBuilder sb = new StringBuilder();
                foreach (ulong character in this.UnicodeCharacterSet)
                {
                    sb.Append((char)character);
                }
                return sb.ToString();
            }
        }
        public string RegistryOrderingSupplement
        {
            get
            {
                // Only CID-keyed fonts, those whose Top DICT held the ROS operator, carry
                // registry, ordering and supplement.
                if (this.TopDict.IsCIDFont == false)
                {
                    return null;
                }

                // Registry and ordering are SIDs, resolved through the standard strings and then
                // the String INDEX, while the supplement is a plain integer; the three are joined
                // with single spaces.
                string registry = this.GetSID(this.TopDict.ROSRegistry);
                string ordering = this.GetSID(this.TopDict.ROSOrdering);
                string supplement = this.TopDict.ROSSupplement.ToString();
                return registry + " " + ordering + " " + supplement;
            }
        }

        /// <summary>
        /// Returns the subsetted Type1C font.
        /// </summary>
        /// <param name="glyphNames">A set of the glyph names to be in the method.</param>
        /// <returns>A byte array of the font program.</returns>
        public byte[] Subset(HashSet<string> glyphNames, HashSet<uint> glyphCIDs)
		{
            // Works on a full in-memory copy so the source stream is not modified. Chunk offsets
            // are absolute positions in the stream and therefore direct indexes into this buffer.
            byte[] Buffer = new byte[Stream.Length];

            Stream.Position = 0;
            Stream.Read(Buffer, 0, (int)Stream.Length);

            // A CID font is returned unchanged whenever glyphCIDs is null; a name-keyed font only
            // when both sets are null.
            if (this.TopDict.IsCIDFont)
            {
                if (glyphCIDs == null)
                {
                    return Buffer;
                }
            }
            else
            {
                if (glyphNames == null && glyphCIDs == null)
                {
                    return Buffer;
                }
            }

            List<uint> keepList = new List<uint>();
            List<uint> removeList = new List<uint>();

            // Starting at 1 means GID 0 (.notdef) is never classified, so it is never overwritten
            // and stays available as the filler for removed glyphs. In name mode a GID with no
            // charset entry lands in neither list and is left as it is.
            for (uint i = 1; i < this.CharStringsIndex.Chunks.Length; i++)
            {
                // Name mode takes precedence when both sets are given.
                if (glyphNames != null)
                {
                    string name = null;
                    if (this.Charset.TryGetValue(i, out name))
                    {
                        // If the mapping from gid to name contains a unicode glyph,
                        // only keep it if it is needed. Otherwise, always keep it.
                        bool keep = true;
                        if (CFFConstants.AdobeGlyphToUnicode.ContainsKey(name))
                        {
                            keep = glyphNames.Contains(name);
                        }
                        if (keep)
                        {
                            keepList.Add(i);
                        }
                        else
                        {
                            removeList.Add(i);
                        }
                    }
                }
                else if (glyphCIDs != null)
                {
                    // For a CID font the charset stores each glyph's CID as decimal text (see
                    // ReadCharset), so parsing it yields the CID; an entry of "1234" is kept only
                    // if glyphCIDs contains 1234. A name that does not parse as a number, such as
                    // a glyph name in a name-keyed font, is kept.
                    string sid = null;
                    bool success = false;
                    uint result = 0;
                    if (this.Charset.TryGetValue(i, out sid))
                    {
                        success = uint.TryParse(sid, out result);
                    }
                    if (success == false || glyphCIDs.Contains(result))
                    {
                        keepList.Add(i);
                    }
                    else
                    {
                        removeList.Add(i);
                    }
                }
            }

            // Collects the StandardEncoding codes of the base and accent glyphs named by kept
            // composite glyphs, so those component glyphs survive even when they were not asked
            // for.
            HashSet<int> subroutineLookup = new HashSet<int>();

            // Parse each character string.
            foreach (uint chunkIndex in keepList)
            {
                // Only Type 2 charstrings are parsed; with any other CharstringType no component
                // glyphs are rescued.
                if (this.TopDict.CharstringType == 2)
                {
                    Type2Glyph glyph = new Type2Glyph();

                    Chunk chunk = this.CharStringsIndex.Chunks[chunkIndex];
                    // A chunk that would run past the buffer is skipped rather than read, which
                    // keeps the MemoryStream constructor from throwing.
                    if (!IsChunkInBuffer(chunk, Buffer))
                    {
                        continue;
                    }
                    // The MemoryStream is a window over this glyph's bytes only, so the parser
                    // reaches end of stream at the glyph's end.
                    MemoryStream charstring = new MemoryStream(Buffer, (int)chunk.Offset, (int)chunk.Length);
                    glyph.Read(charstring);

                    if (glyph.IsCompositeCharacter)
                    {
                        subroutineLookup.Add(glyph.CompositeCharacterPartA);
                        subroutineLookup.Add(glyph.CompositeCharacterPartB);
                    }
                }
            }

            // Turns each component code into a glyph name through StandardEncoding and then into a
            // GID through the charset, and takes that GID off the remove list. Codes outside the
            // table, and names absent from this font's charset, are ignored.
            foreach (int compositeCharacterCode in subroutineLookup)
            {
                uint gid = 0;
                if (compositeCharacterCode < 0 || compositeCharacterCode >= CFFConstants.StandardEncoding.Length)
                {
                    continue;
                }
                string glyphName = CFFConstants.StandardEncoding[compositeCharacterCode];
                if (glyphName != null && this.CharsetInverse.TryGetValue(glyphName, out gid))
                {
                    removeList.Remove(gid);
                }
            }

            // Overwrite each removed glyph with the .notdef glyph, padded with zeros,
            // so that the glyphs after it keep their offsets.
            Chunk notdef = this.CharStringsIndex.Chunks[0];
            // Glyphs shorter than .notdef are left untouched because the .notdef bytes would not
            // fit in their slot. For example, with a 5-byte .notdef, a 12-byte glyph becomes the 5
            // .notdef bytes followed by 7 zero bytes, while a 3-byte glyph is unchanged.
            foreach (uint i in removeList)
            {
                Chunk chunk = this.CharStringsIndex.Chunks[i];
                if (chunk.Length >= notdef.Length && IsChunkInBuffer(chunk, Buffer) && IsChunkInBuffer(notdef, Buffer))
                {
                    for (uint j = 0; j < chunk.Length; j++)
                    {
                        Buffer[chunk.Offset + j] = j < notdef.Length ? Buffer[notdef.Offset + j] : (byte)0;
                    }
                }
            }

            // Same length and INDEX offsets as the input; only bytes inside removed charstrings
            // differ.
            return Buffer;
		}

        private static bool IsChunkInBuffer(Chunk chunk, byte[] buffer)
        {
            // Widening to ulong keeps Offset + Length from wrapping around when both are large
            // uint values, which would make an out-of-range chunk appear to fit.
            return (ulong)chunk.Offset + (ulong)chunk.Length <= (ulong)buffer.Length;
        }

        #region Read

        /// <summary>
        /// Reads an unsigned 32-bit number from the stream.
        /// </summary>
        /// <param name="stream">The stream piont to the last byte read.</param>
        public static uint ReadNumber(Stream stream, uint size)
        {
            // Reads size bytes big-endian, each byte shifting the result left by eight bits; bytes
            // 0x01 0x02 with size 2 give 258. A size of 0 returns 0 without reading, and a stream
            // that ends early throws EndOfStreamException.
            uint result = 0;
            for (uint i = 0; i < size; i++)
            {
                int value = stream.ReadByte();
                if (value < 0)
                {
                    throw new EndOfStreamException("Unable to read number from Compact Font Format (CFF) stream.");
                }
                result *= 256;
                result += (uint)value;
            }

            return result;
        }


        /// <summary>
        /// Each DICTData.Read consumes operands up to and including one operator, so the loop
        /// yields one entry per operator until the position reaches pos + size; the stream is left
        /// where the last entry ended.
        /// </summary>
        private List<DICTData> ReadDICTs(Stream stream, long pos, long size)
        {
            // Read the DICT data.
            List<DICTData> dict = new List<DICTData>();
            stream.Position = pos;
            while (stream.Position < pos + size)
            {
                DICTData data = new DICTData();
                data.Read(stream);
                dict.Add(data);
            }

            return dict;
        }

        /// <summary>
        /// Needs TopDict and CharStringsIndex already set, because the charset has one entry for
        /// every glyph except GID 0. A Charset value of 0, which is also the default when the Top
        /// DICT has no charset operator, selects ISOAdobe.
        /// </summary>
        public void ReadCharset(out Dictionary<uint, string> GIDToName, out Dictionary<string, uint> NameToGID)
        {
            GIDToName = new Dictionary<uint, string>();
            NameToGID = new Dictionary<string, uint>();

            int nCharsetID = (int)this.TopDict.Charset;
            int charStringsLength = this.CharStringsIndex.Chunks.Length;
            // Small values select built-in tables instead of an offset: 0 is ISOAdobe, 1 is
            // Expert, and the remaining values up to 3 use ExpertSubset.
            if (nCharsetID >= 0 && nCharsetID <= 3)
            {
                string[] charSet = null;
                if (nCharsetID == 0) // ISOAdobe
                {
                    charSet = CFFConstants.CharsetISOAdobe;
                }
                else if (nCharsetID == 1) // Expert
                {
                    charSet = CFFConstants.CharsetExpert;
                }
                else
                {
                    charSet = CFFConstants.CharsetExpertSubset;
                }

                // Built-in tables start at GID 1, and the count is capped by both the glyph count
                // minus one and the table length. With 50 charstrings, table entries 0 to 48 name
                // GIDs 1 to 49.
                for (uint i = 0; i < Math.Min(charStringsLength - 1, charSet.Length); i++)
                {
                    GIDToName[i+1] = charSet[i];
                    NameToGID[charSet[i]] = i + 1;
                }
            }
            else
            {
                // Any other value is an absolute offset to a charset structure whose first byte
                // gives its format.
                this.Stream.Position = nCharsetID;
                int nFormat = (int)CFFSubsetter.ReadNumber(Stream, 1);
                // Format 0 lists one 2-byte SID per glyph, in GID order starting at GID 1.
                if (nFormat == 0)
                {
                    for (uint i = 1; i < charStringsLength; i++)
                    {
                        int SID = (int)CFFSubsetter.ReadNumber(Stream, 2);
                        String glyphName = GetSID(SID);
                        // If two GIDs share a name, NameToGID keeps the later one.
                        GIDToName[i] = glyphName;
                        NameToGID[glyphName] = i;
                    }
                }
                else if (nFormat == 1 || nFormat == 2)
                {
                    // Formats 1 and 2 are ranges: a 2-byte first SID plus a count of further
                    // glyphs, whose byte size equals the format number. A range (first 100, left
                    // 2) starting at GID 5 gives GIDs 5, 6, 7 the SIDs 100, 101, 102. In a CID
                    // font the numbers are CIDs and are stored as decimal strings instead of being
                    // resolved to names.
                    uint nGID = 1;
                    do
                    {
                        int nFirstSID = (int)CFFSubsetter.ReadNumber(Stream, 2);
                        int nNumLeft = (int)CFFSubsetter.ReadNumber(Stream, (uint)nFormat);
                        for (uint i = 0; i <= nNumLeft; i++)
                        {
                            string glyphName;
                            if (this.TopDict.IsCIDFont == false)
                            {
                                glyphName = GetSID(nFirstSID++);
                            }
                            else
                            {
                                glyphName = (nFirstSID++).ToString();
                            }
                            GIDToName[nGID] = glyphName; 
                            NameToGID[glyphName] = nGID++;

                            // Stops as soon as every GID has a name, even in the middle of a
                            // range, so no further range data is read.
                            if (nGID >= charStringsLength)
                            {
                                break;
                            }
                        }
                    }
                    while (nGID < charStringsLength);
                }
            }
            // Set last so GID 0 maps to .notdef whatever the charset data said; with an
            // unrecognised format this is the only entry in either map.
            GIDToName[0] = ".notdef";
            NameToGID[".notdef"] = 0;
        }

        /// <summary>
        /// Both maps start with code 0 mapped to .notdef and GID 0. A predefined encoding fills
        /// only the name map, while a custom encoding fills the GID map and, through supplements,
        /// the name map. An Encoding value of 0, the default when the Top DICT has no encoding
        /// operator, selects StandardEncoding.
        /// </summary>
        public void ReadEncoding(out Dictionary<uint, string> encodingToSID, out Dictionary<uint, uint> encodingToGID)
        {
            int nEncodingID = (int)this.TopDict.Encoding;

            encodingToSID = new Dictionary<uint, string>();
            encodingToGID = new Dictionary<uint, uint>();

            encodingToSID[0] = ".notdef";
            encodingToGID[0] = 0;

            if (nEncodingID >= 0 && nEncodingID <= 1) // offsets 0/1 are special.
            {
                // Every table slot is copied, including any null ones, which EncodingToGlyphNames
                // treats as having no name.
                string[] encoding = (nEncodingID == 0) ? CFFConstants.StandardEncoding : CFFConstants.ExpertEncoding;
                for (uint i = 0; i < encoding.Length; i++)
                {
                    encodingToSID[i] = encoding[i];
                }
            }
            else
            {
                this.Stream.Position = nEncodingID; 
                int encodingFormat = (int)CFFSubsetter.ReadNumber(Stream, 1);
                // The high bit of the format byte flags a supplement list after the main data; it
                // is masked off before the format is compared.
                bool supplements = ((encodingFormat & 0x80) != 0);
                encodingFormat &= 0x7F;
                // Format 0 is a code count followed by one code per glyph, so the i-th code
                // belongs to GID i + 1.
                if (encodingFormat == 0)
                {
                    uint nCodes = CFFSubsetter.ReadNumber(Stream, 1);
                    for (uint i = 0; i < nCodes; i++)
                    {
                        uint code = CFFSubsetter.ReadNumber(Stream, 1);
                        encodingToGID[code] = i + 1;
                    }
                }
                else if (encodingFormat == 1)
                {
                    // Format 1 is a list of ranges, each a first code and a count of further
                    // codes, assigned to consecutive GIDs from 1. Ranges (65, 2) and (97, 0) map
                    // 65, 66, 67 to GIDs 1, 2, 3 and 97 to GID 4.
                    uint gid = 1;
                    uint nRanges = CFFSubsetter.ReadNumber(Stream, 1);
                    for (uint i = 0; i < nRanges; i++)
                    {
                        uint code = CFFSubsetter.ReadNumber(Stream, 1);
                        uint nLeft = CFFSubsetter.ReadNumber(Stream, 1);
                        for (uint j = 0; j <= nLeft; j++)
                        {
                            encodingToGID[code + j] = gid++;
                        }
                    }
                }

                // Supplements follow the format data in the stream, so they can only be read after
                // it; each adds a code-to-name pair without touching the GID map.
                if (supplements)
                {
                    uint nSups = CFFSubsetter.ReadNumber(Stream, 1);
                    for (uint i = 0; i < nSups; i++)
                    {
                        uint code = CFFSubsetter.ReadNumber(Stream, 1);
                        int sid = (int)CFFSubsetter.ReadNumber(Stream, 2);
                        encodingToSID[code] = GetSID(sid);
                    }
                }
            }
        }

        /// <summary>
        /// SIDs below the standard string count index the standard table; higher SIDs index the
        /// String INDEX after subtracting that count, so a SID equal to the count is String INDEX
        /// entry 0. SIDs past both tables return an empty string.
        /// </summary>
        public string GetSID(int sid)
        {
            if (sid < CFFConstants.StdStrings.Length)
            {
                return CFFConstants.StdStrings[sid];
            }
            sid -= CFFConstants.StdStrings.Length;
            if ((sid) < this.StringIndex.Chunks.Length)
            {
                return this.StringIndex.GetString(Stream, (uint)sid);
            }

            return "";
        }


        #endregion

        /// <summary>
        /// Reads the four header bytes in order, leaving the stream four bytes further on, where
        /// the constructor then reads the Name INDEX.
        /// </summary>
        public sealed class CFFHeader
        {
            public byte major, minor, hdrSize, offSize;

            public CFFHeader(Stream stream)
            {
                this.Read(stream);
            }

            public void Read(Stream stream)
            {
                major = (byte)CFFSubsetter.ReadNumber(stream, 1);
                minor = (byte)CFFSubsetter.ReadNumber(stream, 1);
                hdrSize = (byte)CFFSubsetter.ReadNumber(stream, 1);
                offSize = (byte)CFFSubsetter.ReadNumber(stream, 1);
            }
        }

        /// <summary>
        /// One item of an INDEX. After INDEXData.Read, Offset is an absolute position in the CFF
        /// stream and Length the item's byte count.
        /// </summary>
        [DebuggerDisplay("\\{ Offset = {Offset} Length = {Length} \\}")]
        public sealed class Chunk : IComparable<Chunk>
        {
            public uint Length, Offset;

            public Chunk()
            {
            }

            public Chunk(uint offset, uint length)
            {
                this.Offset = offset;
                this.Length = length;
            }

            /// <summary>
            /// Ordering uses Offset alone while equality compares Offset and Length, so two chunks
            /// can compare as 0 without being equal.
            /// </summary>
            public int CompareTo(Chunk other)
            {
                return this.Offset.CompareTo(other.Offset);
            }

            public bool Equals(Chunk other)
            {
                if (ReferenceEquals(null, other))
                {
                    return false;
                }
                if (ReferenceEquals(this, other))
                {
                    return true;
                }
                return other.Offset.Equals(this.Offset) && other.Length.Equals(this.Length);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                if (obj.GetType() != typeof (Chunk))
                {
                    return false;
                }
                return this.Equals((Chunk) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Mixes both fields so chunks that are equal under Equals hash alike.
                    return (this.Offset.GetHashCode()*397) ^ this.Length.GetHashCode();
                }
            }

            /// <summary>
            /// object.Equals deals with null on either side before calling the overridden Equals.
            /// </summary>
            public static bool operator ==(Chunk left, Chunk right)
            {
                return object.Equals(left, right);
            }

            public static bool operator !=(Chunk left, Chunk right)
            {
                return object.Equals(left, right) == false;
            }
        }

        /// <summary>
        /// Holds an INDEX as chunks with absolute offsets. Reading leaves the stream just past the
        /// INDEX data, which is what lets consecutive INDEX structures be read back to back.
        /// </summary>
        public sealed class INDEXData
        {
            public CFFSubsetter.Chunk[] Chunks;

            public INDEXData(Stream stream)
            {
                Read(stream);
            }

            /// <summary>
            /// Reads an INDEX at an absolute offset and restores the caller's position, so it can
            /// be used in the middle of other parsing.
            /// </summary>
            public INDEXData(Stream stream, long offset)
            {
                long savePos = stream.Position;
                stream.Position = offset;
                Read(stream);
                stream.Position = savePos;
            }

            public void Read(Stream stream)
            {
                // An empty INDEX is only these two count bytes, with no offSize or offsets, so the
                // stream stops right after them.
                uint count = CFFSubsetter.ReadNumber(stream, 2);
                if (count == 0)
                {
                    Chunks = new CFFSubsetter.Chunk[0];
                    return;
                }
                uint offSize = CFFSubsetter.ReadNumber(stream, 1);

                // Rejects counts whose offset array alone could not fit in the stream, before the
                // chunk array is allocated.
                if ((count * offSize) > stream.Length)
                {
                    throw new Exception("Compact Font Format (CFF) INDEXData count and size are too large.");
                }

                Chunks = new CFFSubsetter.Chunk[count];
                for (int i = 0; i < count; i++)
                {
                    CFFSubsetter.Chunk chunk = new CFFSubsetter.Chunk();
                    chunk.Offset = CFFSubsetter.ReadNumber(stream, offSize);
                    Chunks[i] = chunk;
                }
                // An INDEX stores count + 1 offsets; the extra one marks the end of the last item.
                uint end = CFFSubsetter.ReadNumber(stream, offSize);
                // Stored offsets are 1-based and relative to the byte before the item data, and
                // after the offset array the stream sits at the data's start, so adding Position -
                // 1 makes them absolute; lengths are taken from the raw offsets first. An INDEX at
                // 10 with count 2, offSize 1 and offsets 1, 4, 6 ends its header at 16, giving
                // chunks (16, 3) and (19, 2), and the stream moves to 21.
                for (int i = 0; i < count; i++)
                {
                    uint next = (i + 1) < Chunks.Length ? Chunks[i + 1].Offset : end;
                    Chunks[i].Length = next - Chunks[i].Offset;
                    Chunks[i].Offset += (uint)stream.Position - 1;
                }

                // Reset stream to end of index data
                if (Chunks.Length > 0)
                {
                    stream.Position = Chunks[Chunks.Length - 1].Offset + Chunks[Chunks.Length - 1].Length;
                }
            }

            /// <summary>
            /// Decodes the item's bytes as ASCII; GetData keeps the stream position unchanged.
            /// </summary>
            public string GetString(Stream stream, uint index)
            {
                return System.Text.Encoding.ASCII.GetString(this.GetData(stream, index));
            }

            /// <summary>
            /// Restores the position afterwards so a lookup can happen while another structure is
            /// being parsed; an index past the chunk array throws.
            /// </summary>
            public byte[] GetData(Stream stream, uint index)
            {
                long savePos = stream.Position;
                stream.Position = Chunks[index].Offset;
                byte[] buffer = new byte[Chunks[index].Length];
                stream.Read(buffer, 0, buffer.Length);
                stream.Position = savePos;
                return buffer;
            }
        }

        /// <summary>
        /// One DICT entry: the operands that came before an operator, and that operator with an
        /// escape's second byte held in the high byte.
        /// </summary>
        private sealed class DICTData
        {
            public int Operator;
            public List<Op> Operands;

            /// <summary>
            /// Leaves value untouched when the operand is missing or not an integer, so TopDICT
            /// fields keep their defaults.
            /// </summary>
            public bool GetNumber(int i, ref int value)
            {
                if (i >= Operands.Count)
                {
                    return false;
                }

                if (Operands[i].OpType != OpType.Integer)
                {
                    return false;
                }

                value = Operands[i].Integer;

                return true;
            }

            /// <summary>
            /// Assigns the operand only when it is a non-negative integer; a missing or negative
            /// operand leaves the target, and so its default, unchanged.
            /// </summary>
            public bool GetOffset(int i, ref uint value)
            {
                int offset = 0;
                if (GetNumber(i, ref offset))
                {
                    if (offset < 0)
                    {
                        return false;
                    }

                    value = (uint)offset;
                }
                return false;
            }

            /// <summary>
            /// Replaces the target with a new array sized to the operand count, so an entry with
            /// fewer or more numbers changes the array's length; non-numeric operands stay 0 and
            /// make the result false.
            /// </summary>
            public bool GetDoubleArray(ref double[] value)
            {
                bool success = true;
                value = new double[Operands.Count];
                for (int i = 0; i < Operands.Count; i++)
                {
                    if (Operands[i].OpType == OpType.Integer)
                    {
                        value[i] = Operands[i].Integer;
                    }
                    else if (Operands[i].OpType == OpType.Real)
                    {
                        value[i] = Operands[i].Real;
                    }
                    else
                    {
                        success = false;
                    }
                }

                return success;
            }

            /// <summary>
            /// Collects operands until the first operator, which ends the entry; if the stream ends
            /// first, the entry keeps the operands read and Operator stays 0.
            /// </summary>
            public void Read(Stream stream)
            {
                this.Operands = new List<Op>();

                while (true)
                {
                    Op op = ReadOp(stream);
                    if (op == null)
                    {
                        break;
                    }

                    if (op.OpType == OpType.Operator)
                    {
                        this.Operator = op.Integer;
                        break;
                    }
                    else
                    {
                        this.Operands.Add(op);
                    }
                }
            }

            public enum OpType
            {
                /// <summary>
                /// None marks an Op built from a byte that no branch of ReadOp decoded.
                /// </summary>
                None,
                Integer,
                Real,
                Operator
            }

            [DebuggerDisplay("\\{ OpType = {OpType} Integer = {Integer} Real = {Real} \\}")]
            public sealed class Op
            {
                public int Integer;
                public double Real;
                public OpType OpType;

                public Op()
                {
                }

                public Op SetInt(int value)
                {
                    this.Integer = value;
                    this.OpType = OpType.Integer;
                    return this;
                }

                public Op SetReal(double value)
                {
                    this.Real = value;
                    this.OpType = OpType.Real;
                    return this;
                }

                public Op SetOperator(int value)
                {
                    this.Integer = value;
                    this.OpType = OpType.Operator;
                    return this;
                }
            }

            /// <summary>
            /// Reads a DICT operand or operator from the stream.
            /// </summary>
            private static DICTData.Op ReadOp(Stream stream)
            {
                // Bytes 0 to 21 are operators. Byte 12 is an escape whose next byte goes into the
                // high byte, so 12 followed by 30 becomes (30 << 8) | 12 = 7692, which
                // TopDICT.Read splits back into 12 and 30.
                int value = stream.ReadByte();
                if (value < 0)
                {
                    return null;
                }
                DICTData.Op op = new DICTData.Op();

                if (value <= 21)
                {
                    int command = value == 12 ? stream.ReadByte() : 0;
                    return op.SetOperator((command << 8) | value);
                }
                else if (value == 30)
                {
                    // Byte 30 starts a real number written as 4-bit codes, two per byte, high half
                    // first: digits, '.', 'E', 'E-', '-' and the end code 0xF; bytes E2 A2 5F give
                    // "-2.25". At end of stream ReadByte returns -1, whose low four bits are 0xF,
                    // so the loop stops there too, and text that does not parse becomes 0.
                    StringBuilder b = new StringBuilder();
                    int nibble;
                    do
                    {
                        nibble = stream.ReadByte();
                    }
                    while (AddNibble(nibble >> 4, b) && AddNibble(nibble & 15, b));

                    double real;
                    double.TryParse(b.ToString(), out real);
                    return op.SetReal(real);
                }
                else if (32 <= value && value <= 246)
                {
                    return op.SetInt(value - 139);
                }

                int x64 = value;
                int x128 = stream.ReadByte();

                // Two-byte integers: leading bytes 247 to 250 give 108 to 1131 and 251 to 254 give
                // -108 to -1131; 247, 0 is 108 and 251, 0 is -108.
                if (247 <= value && value <= 250)
                {
                    return op.SetInt((((x64 - 247) * 256) + x128 + 108));
                }
                else if (251 <= value && value <= 254)
                {
                    return op.SetInt((-((x64 - 251) * 256) + -(x128) - 108));
                }

                // Byte 28 is a 16-bit and 29 a 32-bit big-endian integer; the sbyte cast
                // sign-extends the first byte, so 28, FF, FF gives -1.
                int x192 = stream.ReadByte();

                if (value == 28)
                {
                    return op.SetInt((sbyte)x128 << 8 | x192);
                }
                int x256 = stream.ReadByte();
                int x320 = stream.ReadByte();
                if (value == 29)
                {
                    return op.SetInt((sbyte)x128 << 24 | x192 << 16 | x256 << 8 | x320);
                }
                // Any other byte (22 to 27, 31 or 255) still consumes four following bytes and
                // yields an Op of type None, which GetNumber and GetDoubleArray do not accept.
                return op;
            }

            /// <summary>
            /// Returns false only for the end code 0xF; the unassigned code 0xD appends nothing and
            /// reading goes on.
            /// </summary>
            private static bool AddNibble(int nibble, StringBuilder sb)
            {
                if (0 <= nibble && nibble <= 9)
                {
                    sb.Append((char)('0' + nibble));
                }
                else if (nibble == 0xA)
                {
                    sb.Append('.');
                }
                else if (nibble == 0xB)
                {
                    sb.Append('E');
                }
                else if (nibble == 0xC)
                {
                    sb.Append("E-");
                }
                else if (nibble == 0xE)
                {
                    sb.Append('-');
                }
                return nibble != 0xF;
            }
        }

        /// <summary>
        /// Each field starts at the value used when its operator is absent, with -1 marking an
        /// absent SID or number, and Read overwrites only the fields whose operators appear.
        /// </summary>
        private sealed class TopDICT
        {
            public int Version = -1;
            public int Notice = -1;
            public int Copyright = -1;
            public int FullName = -1;
            public int FamilyName = -1;
            public int Weight = -1;
            public int IsFixedPitch;
            public int ItalicAngle;
            public int UnderlinePosition = -100;
            public int UnderlineThickness = 50;
            public int PaintType;
            public int CharstringType = 2;
            public double[] FontMatrix = new[] { 0.001, 0.0, 0.0, 0.001, 0.0, 0.0 };
            public int UniqueID = -1;
            public double[] FontBBox = new double[4];
            public int StrokeWidth;
            public List<DICTData.Op> XUID;
            public uint[] Private = new uint[2];
            public uint Charset;
            public uint Encoding;
            public uint CharStrings;
            public int SyntheticBase = -1;
            public int PostScript = -1;
            public int BaseFontName = -1;
            public List<DICTData.Op> BaseFontBlend;
            public int ROSRegistry = -1;
            public int ROSOrdering = -1;
            public int ROSSupplement = -1;
            public bool IsCIDFont;

            /// <summary>
            /// Splits each operator into its first byte and, for escaped operators, the second
            /// byte. ROS (12 30) is what marks the font as CID-keyed; XUID and BaseFontBlend keep
            /// their raw operand lists, and the CID-specific operators after ROS are recognised but
            /// ignored.
            /// </summary>
            public void Read(List<DICTData> topDICT)
            {
                foreach (DICTData data in topDICT)
                {
                    int op = data.Operator & 0xFF;
                    int byteOp = (data.Operator >> 8) & 0xFF;
                    switch (op)
                    {
                        case 0:
                            data.GetNumber(0, ref Version);
                            break;
                        case 1:
                            data.GetNumber(0, ref Notice);
                            break;
                        case 2:
                            data.GetNumber(0, ref FullName);
                            break;
                        case 3:
                            data.GetNumber(0, ref FamilyName);
                            break;
                        case 4:
                            data.GetNumber(0, ref Weight);
                            break;
                        case 5:
                            data.GetDoubleArray(ref FontBBox);
                            break;
                        case 12:
                            switch (byteOp)
                            {
                                case 0:
                                    data.GetNumber(0, ref Copyright);
                                    break;
                                case 1:
                                    data.GetNumber(0, ref IsFixedPitch);
                                    break;
                                case 2:
                                    data.GetNumber(0, ref ItalicAngle);
                                    break;
                                case 3:
                                    data.GetNumber(0, ref UnderlinePosition);
                                    break;
                                case 4:
                                    data.GetNumber(0, ref UnderlineThickness);
                                    break;
                                case 5:
                                    data.GetNumber(0, ref PaintType);
                                    break;
                                case 6:
                                    data.GetNumber(0, ref CharstringType);
                                    break;
                                case 7:
                                    data.GetDoubleArray(ref FontMatrix);
                                    break;
                                case 8:
                                    data.GetNumber(0, ref StrokeWidth);
                                    break;
                                case 20:
                                    data.GetNumber(0, ref SyntheticBase);
                                    break;
                                case 21:
                                    data.GetNumber(0, ref PostScript);
                                    break;
                                case 22:
                                    data.GetNumber(0, ref BaseFontName);
                                    break;
                                case 23:
                                    BaseFontBlend = data.Operands;
                                    break;
                                case 30:
                                    IsCIDFont = true;
                                    data.GetNumber(0, ref ROSRegistry);
                                    data.GetNumber(1, ref ROSOrdering);
                                    data.GetNumber(2, ref ROSSupplement);
                                    break;
                                case 31: // CIDFontVersion
                                case 32: // CIDFontRevision
                                case 33: // CIDFontType
                                case 34: // CIDCount
                                case 35: // UIDBase
                                case 36: // FDArray
                                case 37: // FDSelect
                                case 38: // FontName
                                    break;
                            }
                            break;
                        case 13:
                            data.GetNumber(0, ref UniqueID);
                            break;
                        case 14:
                            XUID = data.Operands;
                            break;
                        case 15:
                            data.GetOffset(0, ref Charset);
                            break;
                        case 16:
                            data.GetOffset(0, ref Encoding);
                            break;
                        case 17:
                            data.GetOffset(0, ref CharStrings);
                            break;
                        // Private takes two operands, its size and then its offset.
                        case 18:
                            data.GetOffset(0, ref Private[0]);
                            data.GetOffset(1, ref Private[1]);
                            break;
                    }
                }
            }
        }
	}
}
