/*
 * Parses a Compact Font Format (CFF) font from a seekable stream and produces a subset copy in
 * which unwanted glyph programs are overwritten in place. The constructor reads the header and the
 * four leading INDEX structures in sequence. Load then decodes one font's Top DICT, CharStrings
 * INDEX, charset and, for non-CID fonts, encoding into lookup tables that the other members share.
 * Callers turn text or character codes into glyph names with UnicodeToGlyphNames or
 * EncodingToGlyphNames, then pass those names, or a set of CIDs, to Subset. Subset keeps every
 * offset intact by copying the .notdef program over removed glyphs, and it uses Type2Glyph so that
 * the parts of accented composites are kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Linq;

namespace WebAlvetor.ABCpdf11.Internal
{
	internal sealed class CFFSubsetter
	{
		/// <summary>
		/// Shared by all members, many of which set Position, so the stream must be seekable.
		/// </summary>
		Stream Stream;
		CFFHeader Header;
		INDEXData NameIndex;
		INDEXData TopDICTIndex;
		INDEXData StringIndex;
		INDEXData GlobalSubrIndex;
		TopDICT TopDict;
		INDEXData CharStringsIndex;
		/// <summary>
		/// GID to glyph name. For CID fonts read through a range-format charset, the name is the
		/// CID written in decimal, which Subset parses back.
		/// </summary>
		Dictionary<uint, string> Charset;
		/// <summary>
		/// Reverse of Charset, mapping a name to its GID. Subset uses it to find composite parts by
		/// name. A repeated name keeps the last GID written.
		/// </summary>
		Dictionary<string, uint> CharsetInverse;
		/// <summary>
		/// Character code to glyph name, from a predefined encoding or from supplements. It stays
		/// null when only CID fonts have been loaded, because ReadEncoding is then skipped.
		/// </summary>
		Dictionary<uint, string> EncodingSID;
		/// <summary>
		/// Character code to GID from a custom encoding. It holds only code 0 for the predefined
		/// encodings.
		/// </summary>
		Dictionary<uint, uint> EncodingGID;
		string[] Fonts;
		/// <summary>
		/// Code points of every glyph whose name has an Adobe glyph-list entry. Load adds to it
		/// without clearing, so loading a second font merges its characters in.
		/// </summary>
		HashSet<ulong> UnicodeCharacterSet;

		private CFFSubsetter()
		{
		}

		/// <summary>
		/// Reads the header and then the Name, Top DICT, String and Global Subr INDEXes back to
		/// back from the current position, relying on INDEXData.Read leaving the stream just past
		/// each INDEX. The header's hdrSize is not used to skip ahead, so the header is read as
		/// exactly four bytes.
		/// </summary>
		public CFFSubsetter(Stream stream)
		{
			UnicodeCharacterSet = new HashSet<ulong>();

			Stream = stream;
			Header = new CFFHeader(stream);
			NameIndex = new INDEXData(stream);
			TopDICTIndex = new INDEXData(stream);
			StringIndex = new INDEXData(stream);
			GlobalSubrIndex = new INDEXData(stream);

			// There is one name per Top DICT entry, so the font count follows the Top DICT INDEX,
			// and each name is read from the Name INDEX at the same position.
			Fonts = new String[TopDICTIndex.Chunks.Length];
			for (uint i = 0; i < Fonts.Length; i++)
				Fonts[i] = NameIndex.GetString(stream, i);

			// An empty Top DICT INDEX leaves TopDict and the lookup tables null, so the other
			// members need a font to have been loaded.
			if (Fonts.Length > 0)
				Load(0);
		}

		public String[] FontNames
		{
			get
			{
				return Fonts;
			}
		}

        /// <summary>
        /// The Top DICT must be read first because it supplies the CharStrings offset, which gives
        /// ReadCharset its glyph count, as well as the charset and encoding offsets.
        /// </summary>
        public void Load(int index)
        {
            var topDictData = ReadDICTs(Stream, TopDICTIndex.Chunks[index].Offset, TopDICTIndex.Chunks[index].Length);
            TopDict = new TopDICT();
            TopDict.Read(topDictData);
            CharStringsIndex = new INDEXData(Stream, TopDict.CharStrings);
            ReadCharset(out Charset, out CharsetInverse);
            if (!TopDict.IsCIDFont)
                ReadEncoding(out EncodingSID, out EncodingGID);

            // A glyph contributes a code point only when it has a charset name and that name is in
            // the Adobe glyph list, so glyphs with names outside that list add nothing.
            for (uint i = 0; i < CharStringsIndex.Chunks.Length; i++)
            {
                string glyphName = null;
                ulong codepoint = 0;
                if (Charset.TryGetValue(i, out glyphName) && CFFConstants.AdobeGlyphToUnicode.TryGetValue(glyphName, out codepoint))
                    UnicodeCharacterSet.Add(codepoint);
            }
        }

        /// <summary>
        /// Each code point is cast straight to one UTF-16 char, in the set's enumeration order.
        /// </summary>
        public string UnicodeCharacterString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (ulong ch in UnicodeCharacterSet)
                    sb.Append((char)ch);

                return sb.ToString();
            }
        }

        /// <summary>
        /// Joins the registry and ordering strings, resolved through GetSID, and the supplement
        /// number with single spaces, so Registry, Ordering and 0 give "Registry Ordering 0".
        /// Returns null for non-CID fonts.
        /// </summary>
        public string RegistryOrderingSupplement
        {
            get
            {
                if (!TopDict.IsCIDFont)
                    return null;

                string registry = GetSID(TopDict.ROSRegistry);
                string ordering = GetSID(TopDict.ROSOrdering);
                string supplement = TopDict.ROSSupplement.ToString();

                return registry + " " + ordering + " " + supplement;
            }
        }

        /// <summary>
        /// Maps each UTF-16 char through the Unicode-to-glyph table, which may list several names
        /// per char, and unions the results. Chars with no entry are skipped, and duplicate names
        /// collapse in the set.
        /// </summary>
        public HashSet<string> UnicodeToGlyphNames(string unicode)
        {
            HashSet<string> glyphNames = new HashSet<string>();
            for (int i = 0; i < unicode.Length; i++)
            {
                List<string> glyphNameList = null;
                CFFConstants.AdobeUnicodeToGlyph.TryGetValue(unicode[i], out glyphNameList);

                if (glyphNameList != null)
                    foreach (string n in glyphNameList)
                        glyphNames.Add(n);
            }

            return glyphNames;
        }

        /// <summary>
        /// For each char code, the first source that yields a name wins: a non-empty differences
        /// entry at that code, then the code's name in EncodingSID, then the charset name of the
        /// GID in EncodingGID. With differences null and the Standard encoding loaded, code 65
        /// resolves through EncodingSID alone. Returns an empty set when no encoding was read.
        /// </summary>
        public HashSet<string> EncodingToGlyphNames(string encodings, string[] differences)
        {
            HashSet<string> glyphNames = new HashSet<string>();
            if (EncodingSID != null && EncodingGID != null)
            {
                for (int i = 0; i < encodings.Length; i++)
                {
                    Char c = encodings[i];
                    
                    // Codes at or beyond the end of the differences array fall through to the
                    // font's own encoding.
                    string n = differences != null && c < differences.Length ? differences[c] : null;
                    if (String.IsNullOrEmpty(n))
                        n = null;

                    if (n != null)
                    {
                        glyphNames.Add(n);
                    }
                    else
                    {
                        EncodingSID.TryGetValue(c, out n);
                        if (n != null)
                        {
                            glyphNames.Add(n);
                        }
                        else
                        {
                            uint gid = 0;
                            EncodingGID.TryGetValue(c, out gid);
                            // GID 0 is both .notdef and the default that TryGetValue leaves, so it
                            // is treated as no mapping.
                            if (gid != 0)
                            {
                                Charset.TryGetValue(gid, out n);
                                if (n != null)
                                    glyphNames.Add(n);
                            }
                        }
                    }
                }
            }

            return glyphNames;
        }

        /// <summary>
        /// Returns a full copy of the font bytes with the charstrings of unwanted glyphs
        /// overwritten, leaving every INDEX offset and the total length unchanged. glyphNames
        /// selects by name and glyphCIDs by CID. When both are given, names take precedence.
        /// </summary>
        public byte[] Subset(HashSet<string> glyphNames, HashSet<uint> glyphCIDs)
        {
            // Rewinds the shared stream and reads the whole font. The position is not restored
            // afterwards.
            byte[] data = new byte[Stream.Length];
            Stream.Position = 0;
            Stream.Read(data, 0, (int)Stream.Length);

            // With nothing to select by, or with a CID font and no CIDs, the copy is returned
            // untouched.
            if (TopDict.IsCIDFont && glyphCIDs == null)
                return data;

            if (glyphNames == null && glyphCIDs == null)
                return data;

            List<uint> glyphsToKeep = new List<uint>();
            List<uint> glyphsToRemove = new List<uint>();

			// Starts at GID 1, so .notdef is always kept. A GID with no charset entry lands in
			// neither list and is left as it is.
			for (uint i = 1; i < CharStringsIndex.Chunks.Length; i++)
            {
                if (glyphNames != null)
                {
                    string glyphName = null;
                    if (Charset.TryGetValue(i, out glyphName))
                    {
                        bool shouldKeep = true;
                        // Only names the Adobe glyph list knows can be dropped. A glyph with any
                        // other name is kept whatever glyphNames holds.
                        if (CFFConstants.AdobeGlyphToUnicode.ContainsKey(glyphName))
                            shouldKeep = glyphNames.Contains(glyphName);

                        if (shouldKeep)
                            glyphsToKeep.Add(i);
                        else
                            glyphsToRemove.Add(i);
                    }
                }
                else if (glyphCIDs != null)
                {
                    string cidString = null;
                    bool success = false;
                    uint cid = 0;
                    if (Charset.TryGetValue(i, out cidString))
                        success = UInt32.TryParse(cidString, out cid);

                    // A charset name that doesn't parse as a number keeps the glyph, so only
                    // glyphs with a known CID outside glyphCIDs are removed.
                    if (!success || glyphCIDs.Contains(cid))
                        glyphsToKeep.Add(i);
                    else
                        glyphsToRemove.Add(i);
                }
			}

            // which composite pieces do we want to keep
            HashSet<int> extraKeepSIDs = new HashSet<int>();
            // Composite detection runs only for Type 2 charstrings. A glyph whose chunk runs past
            // the data is skipped rather than parsed.
            foreach (uint glyph in glyphsToKeep)
            {
                if (TopDict.CharstringType == 2)
                {
                    Type2Glyph cff_glyph = new Type2Glyph();
                    Chunk chunk = CharStringsIndex.Chunks[glyph];
                    if ((long)chunk.Offset + chunk.Length > data.Length)
                        continue;
                    // The MemoryStream is a view over data bounded to this chunk, so
                    // Type2Glyph.Read stops at the chunk's end.
                    MemoryStream glyph_stream = new MemoryStream(data, (int)chunk.Offset, (int)chunk.Length);
                    cff_glyph.Read(glyph_stream);
                    if (cff_glyph.IsCompositeCharacter)
                    {
                        extraKeepSIDs.Add(cff_glyph.CompositeCharacterPartA);
                        extraKeepSIDs.Add(cff_glyph.CompositeCharacterPartB);
                    }
                }
            }

            // remove SIDs from remove
            foreach (int sid in extraKeepSIDs)
            {
                uint gid = 0;
                // The composite parts are Standard-encoding character codes, and an out-of-range
                // code is ignored. Otherwise the code's name is looked up in CharsetInverse, and
                // that GID is taken off the removal list even if the caller didn't ask for it.
                if (sid < 0 || sid >= CFFConstants.StandardEncoding.Length)
                    continue;
                string compBaseLabel = CFFConstants.StandardEncoding[sid];
                if (CharsetInverse.TryGetValue(compBaseLabel, out gid))
                    glyphsToRemove.Remove(gid);
            }

            // pad CharStrings index with first glyph j - keep offsets the same 
            Chunk firstChunk = CharStringsIndex.Chunks[0];
            // Each removed glyph is overwritten with the .notdef program followed by zeros. For
            // example, if .notdef is 5 bytes and a removed glyph is 12, bytes 0 to 4 get the
            // .notdef bytes and bytes 5 to 11 become 0. Glyphs shorter than .notdef are left
            // intact, since the copy wouldn't fit.
            foreach (uint gid in glyphsToRemove)
            {
                // remove
                Chunk chunk = CharStringsIndex.Chunks[gid];
                if (chunk.Length < firstChunk.Length)
                    continue;
                // Both ranges are checked in long arithmetic so that offset plus length can't wrap
                // around uint before the comparison.
                if ((long)chunk.Offset + chunk.Length > data.Length || (long)firstChunk.Offset + firstChunk.Length > data.Length)
                    continue;

                for (uint j = 0; j < chunk.Length; j++)
                    data[chunk.Offset + j] = j < firstChunk.Length ? data[firstChunk.Offset + j] : (byte)0;
            }

			return data;
        }

		/// <summary>
		/// Reads size bytes as a big-endian unsigned value, so 0x01 0x2C with size 2 gives 300.
		/// Throws EndOfStreamException if the stream ends partway through.
		/// </summary>
		public static uint ReadNumber(Stream stream, uint size)
		{
			uint value = 0;
			for (uint i = 0; i < size; i++)
			{
				int b = stream.ReadByte();
				if (b < 0)
				{
					throw new EndOfStreamException("Unable to read number from Compact Font Format (CFF) stream.");
				}
				value *= 256;
				value += (uint)b;
			}
			return value;
		}

		/// <summary>
		/// Decodes DICT entries from the byte range [pos, pos + size), each an operand list ended
		/// by an operator. Leaves the stream wherever the last entry ended.
		/// </summary>
		private List<DICTData> ReadDICTs(Stream stream, long pos, long size)
		{
			var ret = new List<DICTData>();
			stream.Position = pos;
			while (stream.Position < pos + size)
			{
				DICTData di = new DICTData();
				di.Read(stream);
				ret.Add(di);
			}
			return ret;
		}

        /// <summary>
        /// Builds the GID-to-name map and its inverse. Charset values 0 to 3 select a predefined
        /// charset: 0 is ISOAdobe, 1 is Expert, and 2 and 3 are Expert Subset. A predefined charset
        /// starts at GID 1 and is cut to the glyph count. Any other value is an absolute offset to
        /// a format 0, 1 or 2 charset. GID 0 is set to .notdef last, overriding any earlier entry.
        /// </summary>
        public void ReadCharset(out Dictionary<uint, string> GIDToName, out Dictionary<string, uint> NameToGID)
        {
            GIDToName = new Dictionary<uint, string>();
            NameToGID = new Dictionary<string, uint>();

            uint charset = TopDict.Charset;
            int i = (int)charset;
            // The glyph count comes from the CharStrings INDEX, which therefore must be loaded
            // before this call.
            int numGlyphs = CharStringsIndex.Chunks.Length;

            if (i >= 0 && i <= 3)
            {
                var builtInCharset = i == 0 ? CFFConstants.CharsetISOAdobe : (i == 1 ? CFFConstants.CharsetExpert : CFFConstants.CharsetExpertSubset);
                for (uint j = 0; j < Math.Min(numGlyphs - 1, builtInCharset.Length); j++)
                {
                    GIDToName[j + 1] = builtInCharset[j];
                    NameToGID[builtInCharset[j]] = j + 1;
                }
            }
            else
            {
                Stream.Position = i;
                // Format 0 lists one 2-byte SID per glyph, from GID 1 on.
                int format = (int)ReadNumber(Stream, 1);
                if (format == 0)
                {
                    for (uint j = 1; j < numGlyphs; j++)
                    {
                        int sid = (int)ReadNumber(Stream, 2);
                        string glyphName = GetSID(sid);
                        GIDToName[j] = glyphName;
                        NameToGID[glyphName] = j;
                    }
                }
                else if (format == 1 || format == 2)
                {
                    // Formats 1 and 2 are ranges made of a 2-byte first SID or CID and a count of
                    // further glyphs. The count is 1 byte in format 1 and 2 bytes in format 2, so
                    // format itself is passed as the byte size. For example, first 100 with nLeft
                    // 2 gives GIDs 1, 2 and 3 the values 100, 101 and 102.
                    uint nRGlyphs = 1;
                    do
                    {
                        int first = (int)ReadNumber(Stream, 2);
                        int nLeft = (int)ReadNumber(Stream, (uint)format);
                        for (uint j = 0; j <= nLeft; j++)
                        {
                            string glyphName = TopDict.IsCIDFont ? (first++).ToString() : GetSID(first++);
                            GIDToName[nRGlyphs] = glyphName;
                            NameToGID[glyphName] = nRGlyphs;
                            nRGlyphs++;
                            // Stops mid-range once every GID has a name, so no further range
                            // entries are read.
                            if (nRGlyphs >= numGlyphs)
                                break;
                        }
                    } while (nRGlyphs < numGlyphs);
                }
            }

            GIDToName[0] = ".notdef";
            NameToGID[".notdef"] = 0;
        }

        /// <summary>
        /// Builds code-to-name and code-to-GID maps, with code 0 mapped to .notdef in both.
        /// Encoding values 0 and 1 select Standard and Expert, which fill only encodingToSID. Any
        /// other value is an absolute offset to a custom encoding, which fills encodingToGID and
        /// may add named supplements.
        /// </summary>
        public void ReadEncoding(out Dictionary<uint, string> encodingToSID, out Dictionary<uint, uint> encodingToGID)
        {
            int encoding = (int)TopDict.Encoding;

            encodingToSID = new Dictionary<uint, string>();
            encodingToGID = new Dictionary<uint, uint>();
            encodingToSID[0] = ".notdef";
            encodingToGID[0] = 0;

            if (encoding >= 0 && encoding <= 1)
            {
                var builtInEncoding = encoding == 0 ? CFFConstants.StandardEncoding : CFFConstants.ExpertEncoding;
                for (uint i = 0; i < builtInEncoding.Length; i++)
                    encodingToSID[i] = builtInEncoding[i];
                return;
            }

            Stream.Position = encoding;
            int format = (int)ReadNumber(Stream, 1);

            // The high bit of the format byte flags a supplement list after the main table, and
            // the low seven bits give the format.
            bool hasSupplement = (format & 0x80) != 0;
            format = format & 0x7f;

            if (format == 0)
            {
                // Format 0 lists one code per glyph, assigning GIDs in order from 1.
                uint nCodes = ReadNumber(Stream, 1);
                for (uint i = 0; i < nCodes; i++)
                {
                    uint code = ReadNumber(Stream, 1);
                    encodingToGID[code] = i + 1;
                }
            }
            else if (format == 1)
            {
                // Format 1 lists ranges of a first code and an extra count, with GIDs running on
                // across ranges. For example, ranges (65, 2) and (97, 0) map codes 65, 66 and 67
                // to GIDs 1, 2 and 3, and code 97 to GID 4.
                uint gid = 1;
                uint nRanges = ReadNumber(Stream, 1);
                for (uint i = 0; i < nRanges; i++)
                {
                    uint first = ReadNumber(Stream, 1);
                    uint nLeft = ReadNumber(Stream, 1);
                    for (uint j = 0; j <= nLeft; j++)
                        encodingToGID[first + j] = gid++;
                }
            }

            // Each supplement maps one more code to a glyph name by SID, and EncodingToGlyphNames
            // tries that name before the GID map.
            if (hasSupplement)
            {
                uint nSups = ReadNumber(Stream, 1);
                for (uint i = 0; i < nSups; i++)
                {
                    uint code = ReadNumber(Stream, 1);
                    int sid = (int)ReadNumber(Stream, 2);
                    encodingToSID[code] = GetSID(sid);
                }
            }
        }

        /// <summary>
        /// SIDs below the standard-string count index the built-in strings. The rest index the
        /// String INDEX after subtracting that count, so a SID equal to the count is the first
        /// String INDEX entry. A SID beyond both yields an empty string.
        /// </summary>
        public string GetSID(int sid)
        {
            if (sid < CFFConstants.StdStrings.Length)
                return CFFConstants.StdStrings[sid];

            sid -= CFFConstants.StdStrings.Length;
            if (sid < StringIndex.Chunks.Length)
                return StringIndex.GetString(Stream, (uint)sid);

            return "";
        }

        /// <summary>
        /// Holds the absolute byte offset and length of one INDEX item. Ordering compares offsets
        /// only, while equality and hashing use both fields.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("\\{ Offset = {Offset} Length = {Length} \\}")]
		public sealed class Chunk: IComparable<Chunk>
		{
			public uint Offset;
			public uint Length;

            public Chunk() { }

			public Chunk(uint offset, uint length)
			{
				this.Offset = offset;
				this.Length = length;
			}

			public int CompareTo(Chunk other)
			{
				return Offset.CompareTo(other.Offset);
			}

			public bool Equals(Chunk other)
			{
				if (other == null)
					return false;
				if (ReferenceEquals(this, other))
					return true;
				return Object.Equals(other.Offset, this.Offset) && Object.Equals(other.Length, this.Length);
			}

			public override bool Equals(object obj)
			{
				if (obj == null)
					return false;
				if (ReferenceEquals(this, obj))
					return true;
				return obj.GetType() == typeof(Chunk) && Equals((Chunk)obj);
			}

			public override int GetHashCode()
			{
				unchecked
				{
					return (Offset.GetHashCode()*397) ^ Length.GetHashCode();
				}
			}

			public static bool operator ==(Chunk left, Chunk right)
			{
				return Object.Equals(left, right);
			}

			public static bool operator !=(Chunk left, Chunk right)
			{
				return !Object.Equals(left, right);
			}
		}

		/// <summary>
		/// Reads the four single-byte header fields in order: major version, minor version, header
		/// size and offset size.
		/// </summary>
		public sealed class CFFHeader
		{
			public byte major;
			public byte minor;
			public byte hdrSize;
			public byte offSize;

			public CFFHeader(Stream stream)
			{
				Read(stream);
			}

			public void Read(Stream stream)
			{
				major = (byte)ReadNumber(stream, 1);
				minor = (byte)ReadNumber(stream, 1);
				hdrSize = (byte)ReadNumber(stream, 1);
				offSize = (byte)ReadNumber(stream, 1);
			}
		}

		/// <summary>
		/// Parses a CFF INDEX into chunks whose offsets are absolute positions in the stream.
		/// </summary>
		public sealed class INDEXData
		{
            public Chunk[] Chunks;

            public INDEXData(Stream stream)
            {
                Read(stream);
            }

            /// <summary>
            /// Reads an INDEX at an absolute offset and puts the stream back where it was, so
            /// sequential parsing elsewhere isn't disturbed.
            /// </summary>
            public INDEXData(Stream stream, long offset)
            {
				long lastPos = stream.Position;
                stream.Position = offset;
                Read(stream);
                stream.Position = lastPos;
            }

			/// <summary>
			/// Reads the count, offSize and count + 1 offsets. The stored offsets are 1-based from
			/// the byte before the data, so adding the position minus 1 after the last offset makes
			/// them absolute. For example, count 2, offSize 1 and offsets 1, 4, 9 with data
			/// starting at 100 give chunks (100, 3) and (103, 5), and leave the stream at 108. An
			/// empty INDEX is only its 2-byte count.
			/// </summary>
			public void Read(Stream stream)
			{
				uint count = ReadNumber(stream, 2);
				if (count == 0)
				{
					Chunks = new Chunk[0];
					return;
				}
				uint offSize = ReadNumber(stream, 1);

				// Rejects counts whose offset array alone could not fit in the stream, before the
				// array is allocated.
				if (count * offSize > stream.Length)
					throw new Exception("Compact Font Format (CFF) INDEXData count and size are too large.");

				Chunks = new Chunk[count];

				for (int i = 0; i < count; i++)
				{
					Chunk c = new Chunk();
					c.Offset = ReadNumber(stream, offSize);
					Chunks[i] = c;
				}

				uint dataLength = ReadNumber(stream, offSize);

				for (int i = 0; i < count; i++)
				{
					// Lengths are taken from the next offset, or from the final offset for the
					// last chunk, before either is made absolute.
					uint nextOffset = i + 1 < Chunks.Length ? Chunks[i + 1].Offset : dataLength;
					Chunks[i].Length = nextOffset - Chunks[i].Offset;
					Chunks[i].Offset += (uint)stream.Position - 1;
				}

				// Leaves the stream just past the INDEX data so the next structure can be read in
				// sequence.
				if (Chunks.Length > 0)
					stream.Position = Chunks[Chunks.Length - 1].Offset + Chunks[Chunks.Length - 1].Length;
			}

			/// <summary>
			/// Decodes the chunk's bytes as ASCII.
			/// </summary>
			public string GetString(Stream stream, uint index)
			{
				return Encoding.ASCII.GetString(GetData(stream, index));
			}

			/// <summary>
			/// Copies one chunk's bytes and restores the stream position.
			/// </summary>
			public byte[] GetData(Stream stream, uint index)
			{
				long lastPos = stream.Position;
				stream.Position = Chunks[index].Offset;
				byte[] ret = new byte[Chunks[index].Length];
				stream.Read(ret, 0, ret.Length);
				stream.Position = lastPos;
				return ret;
			}
		}

		/// <summary>
		/// One Top DICT entry: its operands and the operator that ends it.
		/// </summary>
		sealed class DICTData
		{
            public enum OpType
            {
                None,
                Integer,
                Real,
                Operator
            };

            [System.Diagnostics.DebuggerDisplay("\\{ OpType = {OpType} Integer = {Integer} Real = {Real} \\}")]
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
            /// A two-byte operator 12 x is stored as (x &lt;&lt; 8) | 12, so 12 7 becomes 1804.
            /// </summary>
            public int Operator;
            public System.Collections.Generic.List<Op> Operands;

            /// <summary>
            /// Succeeds only for an integer operand at index i. Reals and missing operands leave
            /// value unchanged, so defaults survive.
            /// </summary>
            public bool GetNumber(int i, ref int value)
			{
				if (i >= Operands.Count)
					return false;

                if (Operands[i].OpType != OpType.Integer)
                    return false;

                value = Operands[i].Integer;
				return true;
			}

			/// <summary>
			/// Writes value only when the operand is a non-negative integer. TopDICT.Read doesn't
			/// use the returned flag.
			/// </summary>
			public bool GetOffset(int i, ref uint value)
			{
				int val = 0;
				if (GetNumber(i, ref val))
				{
					if (val < 0)
						return false;
					value = (uint)val;
				}
				return false;
			}

			/// <summary>
			/// Replaces value with an array sized to the operand count. A non-numeric operand
			/// leaves 0 in its slot and makes the result false.
			/// </summary>
			public bool GetDoubleArray(ref double[] value)
			{
				bool ret = true;
                value = new double[Operands.Count];
                for (int i = 0; i < Operands.Count; ++i)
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
                        ret = false;
                    }
                }
				return ret;
			}

			/// <summary>
			/// Collects operands until an operator ends the entry. At end of stream it stops and
			/// leaves Operator unchanged.
			/// </summary>
			public void Read(Stream stream)
			{
				Operands = new System.Collections.Generic.List<Op>();

				for (; ; )
				{
					Op operand = ReadOp(stream);
					if (operand == null)
                        break;

                    if (operand.OpType == OpType.Operator)
                    {
                        Operator = operand.Integer;
                        return;
                    }

                    Operands.Add(operand);
				}
			}

			/// <summary>
			/// Decodes one DICT token by its first byte. 0 to 21 are operators, with 12 taking an
			/// escape byte. 30 starts a real, and 32 to 246 are one-byte integers b0 - 139, so 139
			/// gives 0. 247 to 254 start two-byte integers, 28 a signed 16-bit integer and 29 a
			/// 32-bit integer. Other lead bytes consume four more bytes and return an Op of type
			/// None, which Read keeps as an operand that GetNumber rejects.
			/// </summary>
			private static Op ReadOp(Stream stream)
			{
				int b0 = stream.ReadByte();
				if (b0 < 0)
					return null;

				Op op = new Op();
				int b1, b2, b3, b4;

				if (b0 >= 0 && b0 <= 21)
				{
					int i = b0 == 12 ? stream.ReadByte() : 0;
					return op.SetOperator((i << 8) | b0);
				}
				if (b0 == 30)
				{
					StringBuilder sb = new StringBuilder();
					// Real nibbles are read high then low, and parsing stops at nibble 15. At end
					// of stream ReadByte gives -1, whose low nibble is 15, so the loop ends there
					// too. For example, bytes 0x2A 0x5F give "2.5".
					int b;
					do 
					{
						b = stream.ReadByte();
					} while (AddNibble(b >> 4, sb) && AddNibble(b & 0b1111, sb));
					double doubleValue = 0;
					// A string that doesn't parse leaves the value at 0.
					double.TryParse(sb.ToString(), System.Globalization.NumberStyles.Float, NumberFormatInfo.InvariantInfo, out doubleValue);
					return op.SetReal(doubleValue);
				}
				else if (b0 >= 32 && b0 <= 246)
					return op.SetInt(b0 - 139);

				b1 = stream.ReadByte();
				// For example, 247 followed by 0 gives 108, and 251 followed by 0 gives -108.
				if (b0 >= 247 && b0 <= 250)
					return op.SetInt(((b0 - 247) * 256 + b1 + 108));
				else if (b0 >= 251 && b0 <= 254)
					return op.SetInt(-((b0 - 251) * 256) - b1 - 108);

				b2 = stream.ReadByte();
				if (b0 == 28)
					return op.SetInt(((sbyte)b1 << 8) | b2);

				b3 = stream.ReadByte();
				b4 = stream.ReadByte();
				if (b0 == 29)
					return op.SetInt((b1 << 24) | (b2 << 16) | (b3 << 8) | b4);

				return op;
			}

			/// <summary>
			/// Nibble 10 is the decimal point, 11 and 12 are the positive and negative exponent
			/// markers, and 14 is a minus sign. Nibble 13 appends nothing. Returns false only for
			/// the end nibble 15.
			/// </summary>
			private static bool AddNibble(int nibble, StringBuilder sb)
			{
				if (nibble >= 0 && nibble <= 9)
					sb.Append((char)('0' + nibble));
				else if (nibble == 10)
					sb.Append('.');
				else if (nibble == 11)
					sb.Append('E');
				else if (nibble == 12)
                    sb.Append("E-");
				else if (nibble == 14)
					sb.Append('-');

				return nibble != 15;
			}
		}

		/// <summary>
		/// Holds Top DICT values, with the CFF default where one applies and -1 where a SID
		/// operator was absent. Charset and Encoding default to 0, which selects the ISOAdobe
		/// charset and the Standard encoding.
		/// </summary>
		private sealed class TopDICT
		{
			public int Version = -1;
			public int Notice = -1;
			public int Copyright = -1;
			public int FullName = -1;
			public int FamilyName = -1;
			public int Weight = -1;
			public int UnderlinePosition = -100;
			public int UnderlineThickness = 50;
			public int IsFixedPitch;
			public int ItalicAngle;
			public int PaintType;
			public int CharstringType = 2;
            public double[] FontMatrix = new double[] { 0.001, 0, 0, 0.001, 0, 0 };
			public int StrokeWidth;
			public List<DICTData.Op> XUID;
			public int UniqueID = -1;
            public double[] FontBBox = new double[4];
			public uint Charset;
			public uint Encoding;
			public uint CharStrings;
			public uint[] Private = new uint[2];
			public int SyntheticBase = -1;
			public int PostScript = -1;
			public int BaseFontName = -1;
			public List<DICTData.Op> BaseFontBlend;
			public bool IsCIDFont;
			public int ROSRegistry = -1;
			public int ROSOrdering = -1;
			public int ROSSupplement = -1;

			/// <summary>
			/// Dispatches on the low byte of each operator and, for 12, on the escape byte. Unknown
			/// operators are ignored, and a later entry overwrites an earlier one.
			/// </summary>
			public void Read(List<DICTData> topDICT)
			{
                foreach (DICTData op in topDICT)
				{
					int code = op.Operator & 0xff;
					int esc = op.Operator >> 8 & 0xff;

					switch (code)
					{
						case 0:
							op.GetNumber(0, ref Version);
							break;
						case 1:
							op.GetNumber(0, ref Notice);
							break;
						case 2:
							op.GetNumber(0, ref FullName);
							break;
						case 3:
							op.GetNumber(0, ref FamilyName);
							break;
						case 4:
							op.GetNumber(0, ref Weight);
							break;
                        case 5:
                            op.GetDoubleArray(ref FontBBox);
                            break;
						case 12:
							switch (esc)
							{
								case 0:
                                    op.GetNumber(0, ref Copyright);
                                    break;
                                case 1:
                                    op.GetNumber(0, ref IsFixedPitch);
                                    break;
                                case 2:
                                    op.GetNumber(0, ref ItalicAngle);
                                    break;
                                case 3:
                                    op.GetNumber(0, ref UnderlinePosition);
                                    break;
                                case 4:
                                    op.GetNumber(0, ref UnderlineThickness);
                                    break;
                                case 5:
                                    op.GetNumber(0, ref PaintType);
                                    break;
                                case 6:
                                    op.GetNumber(0, ref CharstringType);
                                    break;
                                case 7:
                                    op.GetDoubleArray(ref FontMatrix);
                                    break;
                                case 8:
                                    op.GetNumber(0, ref StrokeWidth);
                                    break;
                                case 20:
                                    op.GetNumber(0, ref SyntheticBase);
                                    break;
                                case 21:
                                    op.GetNumber(0, ref PostScript);
                                    break;
                                case 22:
                                    op.GetNumber(0, ref BaseFontName);
                                    break;
                                case 23:
                                    BaseFontBlend = op.Operands;
                                    break;
                                case 30:
                                    // The ROS operator marks a CID font. Registry and ordering are
                                    // SIDs that GetSID resolves later.
                                    IsCIDFont = true;
                                    op.GetNumber(0, ref ROSRegistry);
                                    op.GetNumber(1, ref ROSOrdering);
                                    op.GetNumber(2, ref ROSSupplement);
                                    break;
							}
							break;
						case 13:
                            op.GetNumber(0, ref UniqueID);
                            break;
						case 14:
                            XUID = op.Operands;
                            break;
						case 15:
                            op.GetOffset(0, ref Charset);
                            break;
						case 16:
                            op.GetOffset(0, ref Encoding);
                            break;
						case 17:
                            op.GetOffset(0, ref CharStrings);
                            break;
						case 18:
                            // Private takes the size and then the offset as its two operands.
                            op.GetOffset(0, ref Private[0]);
                            op.GetOffset(1, ref Private[1]);
                            break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Scans a Type 2 charstring only far enough to learn whether its endchar carries the extra
	/// operands of an accented composite.
	/// </summary>
	sealed class Type2Glyph
	{
        public enum OpType
        {
            None,
            Integer,
            Operator
        };

        public enum OpCommand
        {
            hstem   = 1,
            vstem   = 3,
            hstemhm = 12,
            endchar = 14,
            vstemhm = 17,
            hintmask = 19,
            cntrmask = 20
        };

        [System.Diagnostics.DebuggerDisplay("\\{ OpType = {OpType} Integer = {Integer} Command = {Command} \\}")]
        public sealed class Op
        {
            public int Integer;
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

            public Op SetOperator(int value)
            {
                this.Integer = value;
                this.OpType = OpType.Operator;
                return this;
            }

            public OpCommand Command { get { return (OpCommand)Integer; } }
        }

        public bool IsCompositeCharacter;
        public int CompositeCharacterPartA;
        public int CompositeCharacterPartB;

        /// <summary>
        /// Operands accumulate on a stack that is cleared at each operator. Stem counts are kept so
        /// that hintmask and cntrmask can skip their mask bytes rather than decode them as tokens.
        /// Parsing stops at endchar or at end of stream, and IsCompositeCharacter stays false
        /// unless endchar has at least four entries below it.
        /// </summary>
        public void Read(Stream stream)
        {
            int stems = 0;
            int vstems = 0;

            System.Collections.Generic.Stack<Op> ops = new System.Collections.Generic.Stack<Op>();

            for (; ; )
            {
                Op op = ReadOp(stream);
                if (op == null)
                    break;

                if (op.OpType == OpType.Operator)
                {
                    // Every two stack entries before a stem operator count as one stem. The
                    // operator pushed after the previous Clear adds at most one entry, which the
                    // division by two absorbs.
                    if (op.Command == OpCommand.hstem || op.Command == OpCommand.hstemhm)
                        stems = ops.Count / 2;

                    if ((op.Command == OpCommand.vstem || op.Command == OpCommand.vstemhm))
                        vstems = ops.Count / 2;

                    if (op.Command == OpCommand.hintmask || op.Command == OpCommand.cntrmask)
                    {
                        // Stem pairs before a mask operator count as implicit vstems. For example,
                        // 3 hstems and 6 vstems give (9 + 7) / 8 = 2 mask bytes.
                        vstems += ops.Count / 2;
                        int maskLength = (stems + vstems + 7) / 8;
                        for (int i = 0; i < maskLength; i++)
                            stream.ReadByte();
                    }

                    if (op.Command == OpCommand.endchar)
                    {
                        if (ops.Count < 4)
                            break;

                        // The top of the stack becomes part A and the next entry part B. Subset
                        // treats both as character codes and resolves them through the Standard
                        // encoding.
                        CompositeCharacterPartA = ops.Pop().Integer;
                        CompositeCharacterPartB = ops.Pop().Integer;
                        IsCompositeCharacter = true;
                        return;
                    }

                    ops.Clear();
                }

                ops.Push(op);
            }
        }

        /// <summary>
        /// Uses the same one-byte and two-byte integer forms as the DICT decoder, but every byte
        /// from 0 to 31 other than 28 is an operator. A lead byte of 255 gives its four following
        /// bytes as a raw 32-bit integer.
        /// </summary>
        private static Op ReadOp(Stream stream)
        {
            int b0 = stream.ReadByte();
            if (b0 < 0)
                return null;

            Op op = new Op();

            if ((b0 >= 0 && b0 <= 11) || (b0 >= 13 && b0 <= 27) || (b0 >= 29 && b0 <= 31))
                return op.SetOperator(b0);

            if (b0 == 12)
                return op.SetOperator((stream.ReadByte() << 8) | b0);
            
            if (b0 >= 32 && b0 <= 246) 
                return op.SetInt(b0 - 139);

            int b1 = stream.ReadByte();
            if (b0 >= 247 && b0 <= 250)
            {
                op.SetInt((b0 - 247) * 256 + b1 + 108);
                return op;
            }

            if (b0 >= 251 && b0 <= 254)
            {
                op.SetInt(-((b0 - 251) * 256) - b1 - 108);
                return op;
            }

            int b2 = stream.ReadByte();
            if (b0 == 28)
            {
                op.SetInt((sbyte)b1 << 8 | b2);
                return op;
            }

            int b3 = stream.ReadByte();
            int b4 = stream.ReadByte();
            if (b0 == 255)
            {
                op.SetInt(b1 << 24 | b2 << 16 | b3 << 8 | b4);
                return op;
            }

            return op;
        }
    }
}
