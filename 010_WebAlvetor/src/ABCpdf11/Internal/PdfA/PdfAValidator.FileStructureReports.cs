/*
 * Checks the raw byte layout of a PDF file as a parser reports it: the final end-of-file marker,
 * the startxref and xref keywords, cross-reference subsection headers, object and stream
 * delimiters, and trailer dictionaries. Each Report override is a callback that gets a native
 * pointer into the file bytes, reads them one at a time through SafeUtils.Marshal_ReadByte or
 * ReadMarshalByte, and adds errors. Checks tied to a Part 1 clause run only when IsPdfAPart1 is
 * set. The trailer and cross-reference stream callbacks store counts, IDs and Encrypt presence in
 * fields shared with the rest of the partial class. Several overrides hand on to the base class
 * after their own checks.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.ABCpdf11.Operations;
using WebAlvetor.ABCpdf11.Internal.PdfValidation;

namespace WebAlvetor.ABCpdf11.Internal.PdfA
{
	internal partial class PdfAValidator : PdfValidator
	{
		/// <summary>
		/// p points at the last %%EOF marker, and len is the number of bytes from there to the end
		/// of the file. The checks run in order, and each failure returns early so that later reads
		/// stay inside the len bytes.
		/// </summary>
		public override void ReportEOF(IntPtr p, ulong len)
		{
			if (p == IntPtr.Zero)
			{
				AddError(PdfAClause.None, "The last end-of-file marker is not obtainable.");
				return;
			}
			if (len < 5)
			{
				AddError(PdfAClause.None, "The last end-of-file marker is incomplete.");
				return;
			}
			if (SafeUtils.Marshal_ReadByte(p) != '%' || SafeUtils.Marshal_ReadByte(p, 1) != '%' || SafeUtils.Marshal_ReadByte(p, 2) != 'E' || SafeUtils.Marshal_ReadByte(p, 3) != 'O' || SafeUtils.Marshal_ReadByte(p, 4) != 'F')
			{
				AddError(PdfAClause.None, "The last end-of-file marker is corrupt.");
				return;
			}
			// Under Part 1, "%%EOF", "%%EOF\r", "%%EOF\n" and "%%EOF\r\n" pass. Eight or more
			// bytes always fail. A seven-byte tail that starts with CR passes only when its
			// seventh byte is LF, so "%%EOF\rX" fails.
			if (IsPdfAPart1 && (len > 7 || (len > 5 && (SafeUtils.Marshal_ReadByte(p, 5) != '\n' && (SafeUtils.Marshal_ReadByte(p, 5) != '\r' || (len > 6 && SafeUtils.Marshal_ReadByte(p, 6) != '\n'))))))
			{
				AddError(PdfAClause.Part1_1_3, "The last end-of-file marker is followed by data other than a single end-of-line marker.");
			}
		}

		/// <summary>
		/// The nine bytes of "startxref" must match, and the tenth byte must fail IsRegular, so the
		/// keyword has to end there and cannot run on into a longer token.
		/// </summary>
		public override void ReportStartXRef(IntPtr p)
		{
			if (SafeUtils.Marshal_ReadByte(p) != 's' || SafeUtils.Marshal_ReadByte(p, 1) != 't' || SafeUtils.Marshal_ReadByte(p, 2) != 'a' || SafeUtils.Marshal_ReadByte(p, 3) != 'r' || SafeUtils.Marshal_ReadByte(p, 4) != 't' || SafeUtils.Marshal_ReadByte(p, 5) != 'x' || SafeUtils.Marshal_ReadByte(p, 6) != 'r' || SafeUtils.Marshal_ReadByte(p, 7) != 'e' || SafeUtils.Marshal_ReadByte(p, 8) != 'f' || IsRegular(SafeUtils.Marshal_ReadByte(p, 9)))
			{
				AddError(PdfAClause.None, "The startxref keyword is corrupt.");
				return;
			}
		}

		/// <summary>
		/// _trailerDictCount goes up only while it is 2 or less, so it stops at 3. A null
		/// dictionary counts only when it is not the terminal one.
		/// </summary>
		public override void ReportFileTrailerDict(ulong offset, DictAtom dict, bool terminal)
		{
			if (_trailerDictCount <= 2 && (dict != null || !terminal))
			{
				_trailerDictCount++;
			}
			if (dict != null)
			{
				Atom atom = SanitizeNull(dict["ID"]);
				bool flag = !IsNull(dict["Encrypt"]);
				if (terminal)
				{
					// The terminal trailer's ID and Encrypt presence are kept apart from those of
					// the first trailer, so the partial class can compare the two.
					_lastTrailerId = atom;
					_lastTrailerHasEncrypt = flag;
				}
				// An offset of 0 means no first trailer has been recorded yet. After that, the
				// lowest offset wins. For example, trailers reported at 500 and then at 120 leave
				// 120 as the first. Here the terminal trailer can also become the first.
				if (_firstTrailerOffset <= 0 || offset < _firstTrailerOffset)
				{
					_firstTrailerOffset = offset;
					_firstTrailerId = atom;
					_firstTrailerHasEncrypt = flag;
				}
				base.ReportFileTrailerDict(offset, dict, terminal);
			}
		}

		/// <summary>
		/// Keeps the same counting and first/last bookkeeping as ReportFileTrailerDict, but for
		/// cross-reference streams. It differs in one way: a terminal stream is never taken as the
		/// first one.
		/// </summary>
		public override void ReportXRefStream(ulong offset, StreamObject stream, bool terminal)
		{
			if (_xrefStreamCount <= 2 && (stream != null || !terminal))
			{
				_xrefStreamCount++;
			}
			if (stream != null)
			{
				_hasXRefStream = true;
				// The cast expects the stream's atom to be a dictionary. Any other atom type
				// throws InvalidCastException.
				DictAtom dictAtom = (DictAtom)stream.Atom;
				Atom atom = SanitizeNull(dictAtom["ID"]);
				bool flag = !IsNull(dictAtom["Encrypt"]);
				if (terminal)
				{
					_lastXRefStreamId = atom;
					_lastXRefStreamHasEncrypt = flag;
				}
				else if (_firstXRefStreamOffset <= 0 || offset < _firstXRefStreamOffset)
				{
					_firstXRefStreamOffset = offset;
					_firstXRefStreamId = atom;
					_firstXRefStreamHasEncrypt = flag;
				}
				base.ReportXRefStream(offset, stream, terminal);
			}
		}

		/// <summary>
		/// p is where the xref keyword was actually found, and pOriginal is where the stated offset
		/// pointed. A mismatch is reported, and the keyword checks still go on at p.
		/// </summary>
		public override void ReportXRefSection(IntPtr p, IntPtr pOriginal)
		{
			if (p != pOriginal)
			{
				AddError(PdfAClause.None, "The cross-reference section offset is incorrect.");
			}
			// b gets its value inside the keyword condition below. It holds the byte right after
			// "xref" and is then reused for the end-of-line check.
			byte b;
			if (SafeUtils.Marshal_ReadByte(p) != 'x' || SafeUtils.Marshal_ReadByte(p, 1) != 'r' || SafeUtils.Marshal_ReadByte(p, 2) != 'e' || SafeUtils.Marshal_ReadByte(p, 3) != 'f' || IsRegular(b = SafeUtils.Marshal_ReadByte(p, 4)))
			{
				AddError(PdfAClause.None, "The xref keyword is corrupt.");
				return;
			}
			// Under Part 1, after "xref" a single LF must be followed by a regular byte. A CR may
			// be followed directly by a regular byte, or else by LF and then a regular byte. Any
			// other byte after the keyword, such as a space, is an error.
			if (IsPdfAPart1 && (((byte)10 == b) ? (!IsRegular(SafeUtils.Marshal_ReadByte(p, 5))) : ((byte)13 != b || !IsRegular(b = SafeUtils.Marshal_ReadByte(p, 5)) && ((byte)10 != b || !IsRegular(SafeUtils.Marshal_ReadByte(p, 6))))))
			{
				AddError(PdfAClause.Part1_1_4, "The xref keyword and the cross-reference subsection header is not separated by a single end-of-line marker.");
			}
		}

		/// <summary>
		/// headerLen is the length of the subsection header that starts at p. Only the separator
		/// between its two numbers is checked.
		/// </summary>
		public override void ReportXRefSubsection(IntPtr p, ulong headerLen, int id, int count)
		{
			long num = (long)headerLen;
			// A ulong above long.MaxValue would turn negative when cast, so the length is clamped
			// before it is used as a scan limit.
			if (headerLen > 9223372036854775807uL)
			{
				AddError(PdfAClause.None, "The cross-reference subsection header is too long.");
				num = long.MaxValue;
			}
			if (IsPdfAPart1)
			{
				long index = 0L;
				byte value = SkipToken(p, num, ref index);
				// The byte SkipToken returns after the first number must be a space (32). One byte
				// further on, the next byte must pass IsRegular, so exactly one space separates
				// the starting number from the count.
				if (32 != value || !SkipChar(num, ref index) || !IsRegular(ReadMarshalByte(p, index)))
				{
					AddError(PdfAClause.Part1_1_4, "The starting object number and the range of a cross-reference subsection header is not separated by a single space characer.");
				}
			}
		}

		/// <summary>
		/// p spans one indirect object from its object number to the end of its endobj keyword, and
		/// len is that span's length. The code checks the "N G obj" header first, then the trailing
		/// endobj.
		/// </summary>
		public override void ReportObjectBoundary(int objId, int objGen, IntPtr p, ulong len)
		{
			// A null pointer means the object has no bytes of its own in the file. It only sets
			// _hasObjectStream, and every check is skipped.
			if (p == IntPtr.Zero)
			{
				_hasObjectStream = true;
				return;
			}
			if (IsPdfAPart1)
			{
				// This reads the byte just before p, so p must never be the very first byte of the
				// file.
				byte b = SafeUtils.Marshal_ReadByte(p, -1);
				if (b != 10 && b != 13)
				{
					AddErrorFormat(PdfAClause.Part1_1_8, "The object number ({0} with generation number {1}) is not preceded by an end-of-line marker.", objId, objGen);
				}
			}
			long num = (long)len;
			if (len > 9223372036854775807uL)
			{
				AddErrorFormat(PdfAClause.None, "Object {0} {1} is too long.", objId, objGen);
				num = 9223372036854775807L;
			}
			long index = 0L;
			byte value = SkipToken(p, num, ref index);
			// Each separator must be one white-space byte followed by a regular byte. A failure is
			// reported only under Part 1.
			if (!IsWSpace(value) || !SkipChar(num, ref index) || !IsRegular(ReadMarshalByte(p, index)))
			{
				if (IsPdfAPart1)
				{
					AddErrorFormat(PdfAClause.Part1_1_8, "The object number ({0}) and the generation number ({1}) are not separated by a single white-space character.", objId, objGen);
				}
			}
			// SkipWSpace skips any extra white space, so the generation number and the keyword are
			// still found after a separator that was already reported.
			value = SkipWSpace(p, num, ref index);
			value = SkipToken(p, num, ref index);
			if (!IsWSpace(value) || !SkipChar(num, ref index) || !IsRegular(ReadMarshalByte(p, index)))
			{
				if (IsPdfAPart1)
				{
					AddErrorFormat(PdfAClause.Part1_1_8, "The generation number ({1}) and the obj keyword of object {0} are not separated by a single white-space character.", objId, objGen);
				}
			}
			value = SkipWSpace(p, num, ref index);
			// index + 3 > num keeps the three reads for 'o' (111), 'b' (98) and 'j' (106) inside
			// the object's bounds.
			if (index + 3 > num || value != 111 || ReadMarshalByte(p, ++index) != 98 || ReadMarshalByte(p, ++index) != 106)
			{
				AddErrorFormat(PdfAClause.None, "The obj keyword of object {0} {1} is corrupt.", objId, objGen);
			}
			else if (IsPdfAPart1)
			{
				// The byte right after the j of "obj" must be CR or LF. A single end-of-line byte
				// is enough here.
				if (!SkipChar(num, ref index) || ((value = ReadMarshalByte(p, index)) != 13 && value != 10))
				{
					AddErrorFormat(PdfAClause.Part1_1_8, "The obj keyword of object {0} {1} is not followed by an end-of-line marker.", objId, objGen);
				}
			}
			// For an oversized object num was clamped, so num - 1 is not the real last byte. The
			// endobj checks are skipped for that reason.
			if (len > 9223372036854775807uL)
			{
				return;
			}
			// When the last byte is regular, the object ends on the j of endobj. The index then
			// moves one past the end so that the backward scan below starts at the j. For example,
			// with len 20 ending in "endobj", index becomes 20, the scan reads bytes 19 down to
			// 14, and byte 13 must not be regular.
			index = num - 1;
			if (6 <= index && IsRegular(ReadMarshalByte(p, index)))
			{
				index++;
			}
			if (7 > index || ReadMarshalByte(p, --index) != 106 || ReadMarshalByte(p, --index) != 98 || ReadMarshalByte(p, --index) != 111 || ReadMarshalByte(p, --index) != 100 || ReadMarshalByte(p, --index) != 110 || ReadMarshalByte(p, --index) != 101 || IsRegular(value = ReadMarshalByte(p, --index)))
			{
				AddErrorFormat(PdfAClause.None, "The endobj keyword of object {0} {1} is corrupt.", objId, objGen);
				return;
			}
			// value now holds the byte before endobj. Under Part 1 it must be CR or LF.
			if (IsPdfAPart1 && 10 != value && 13 != value)
			{
				AddErrorFormat(PdfAClause.Part1_1_8, "The endobj keyword of object {0} {1} is not preceded by an end-of-line marker.", objId, objGen);
			}
			// The object's final byte must not be regular, so an object that ends right on the j
			// of endobj is reported as corrupt here. Under Part 1 that final byte must be CR or
			// LF.
			value = ReadMarshalByte(p, num - 1);
			if (IsRegular(value))
			{
				AddErrorFormat(PdfAClause.None, "The endobj keyword of object {0} {1} is corrupt.", objId, objGen);
			}
			else if (IsPdfAPart1 && 10 != value && 13 != value)
			{
				AddErrorFormat(PdfAClause.Part1_1_8, "The endobj keyword of object {0} {1} is not followed by an end-of-line marker.", objId, objGen);
			}
		}

		/// <summary>
		/// p points at the stream keyword, and len runs to the end of the endstream keyword. num
		/// becomes the length after the "stream" header line, and num2 is a cursor that moves
		/// backward from the end.
		/// </summary>
		public override void ReportStreamBoundary(int objId, int objGen, DictAtom dict, IntPtr p, ulong len)
		{
			long num = (long)len;
			long num2 = num;
			byte b = 0;
			if (len < 6 || SafeUtils.Marshal_ReadByte(p) != 115 || SafeUtils.Marshal_ReadByte(p, 1) != 116 || SafeUtils.Marshal_ReadByte(p, 2) != 114 || SafeUtils.Marshal_ReadByte(p, 3) != 101 || SafeUtils.Marshal_ReadByte(p, 4) != 97 || SafeUtils.Marshal_ReadByte(p, 5) != 109)
			{
				AddErrorFormat(PdfAClause.None, "The stream keyword of object {0} {1} is corrupt.", objId, objGen);
			}
			else
			{
				// "stream\n" is 7 bytes and "stream\r\n" is 8 bytes, so num then covers the data,
				// the end-of-line marker and "endstream".
				if (len >= 7 && ((b = SafeUtils.Marshal_ReadByte(p, 6)) == 10 || (b == 13 && len >= 8 && SafeUtils.Marshal_ReadByte(p, 7) == 10)))
				{
					num -= ((b == 10) ? 7 : 8);
				}
				else if (IsPdfAPart1)
				{
					AddErrorFormat(PdfAClause.Part1_1_7, "The stream keyword of object {0} {1} is not followed byLF or CR-LF.", objId, objGen);
				}
				else
				{
					// Outside Part 1 the header is still subtracted: 7 if the byte after "stream"
					// was LF, and 8 in every other case.
					num -= ((b == 10) ? 7 : 8);
				}
			}
			if (len > 9223372036854775807uL)
			{
				AddErrorFormat(PdfAClause.None, "Object {0} {1} is too long.", objId, objGen);
			}
			else if (num2 < 9 || ReadMarshalByte(p, --num2) != 109 || ReadMarshalByte(p, --num2) != 97 || ReadMarshalByte(p, --num2) != 101 || ReadMarshalByte(p, --num2) != 114 || ReadMarshalByte(p, --num2) != 116 || ReadMarshalByte(p, --num2) != 115 || ReadMarshalByte(p, --num2) != 100 || ReadMarshalByte(p, --num2) != 110 || ReadMarshalByte(p, --num2) != 101)
			{
				AddErrorFormat(PdfAClause.None, "The endstream keyword of object {0} {1} is corrupt.", objId, objGen);
			}
			else if (IsPdfAPart1)
			{
				// 10 is the nine bytes of "endstream" plus one end-of-line byte before it. It
				// drops to 9 when no end-of-line marker precedes the keyword.
				int num3 = 10;
				if (num2 <= 0 || ((b = ReadMarshalByte(p, --num2)) != 13 && b != 10))
				{
					AddErrorFormat(PdfAClause.Part1_1_7, "The endstream keyword of object {0} {1} is not preceded by an end-of-line marker.", objId, objGen);
					num3--;
				}
				// This is true only when a header was subtracted above, so the Length comparison
				// is skipped when the stream keyword was corrupt.
				if (num + 7 <= (long)len)
				{
					NumAtom numAtom = dict["Length"] as NumAtom;
					int num4 = 0;
					// Length must equal num - num3. It may also be one less than that when the
					// end-of-line marker is CR LF. For example, "stream\r\n", 10 data bytes and
					// "\nendstream" give len 28, num 20 and an expected Length of 10. With
					// "\r\nendstream" instead, len is 29, num - num3 is 11, and a Length of 10 is
					// accepted.
					if (numAtom == null || (num4 = numAtom.Num) != num - num3 && (b != 10 || num4 + 1 != num - num3 || ReadMarshalByte(p, --num2) != 13))
					{
						// A Length that is exactly one too large while an end-of-line marker is
						// present means that marker was counted as data. Using the first example
						// above, a Length of 11 gives this message.
						if (numAtom != null && num3 == 10 && num4 == num - num3 + 1)
						{
							AddErrorFormat(PdfAClause.Part1_1_7, "The end-of-line marker preceding the endstream keyword of object {0} {1} is part of the data.", objId, objGen);
						}
						else
						{
							AddErrorFormat(PdfAClause.Part1_1_7, "The Length of object {0} {1} does not match the length of the stream data.", objId, objGen);
						}
					}
				}
			}
			base.ReportStreamBoundary(objId, objGen, dict, p, len);
		}

		/// <summary>
		/// Returns the word that names the container in atom error messages. Any container not
		/// listed counts as an object.
		/// </summary>
		private static string GetContainerName(AtomContainer container)
		{
			switch (container)
			{
				case AtomContainer.InlineImage:
					return "inline image";
				case AtomContainer.ContentStreamDict:
					return "content stream";
				case AtomContainer.ContentStreamArray:
					return "content stream fragment";
				default:
					return "object";
			}
		}

		/// <summary>
		/// Under Part 1 this adds an error with the given clause. Otherwise it adds a warning with
		/// no clause, using the same format and arguments.
		/// </summary>
		private void AddErrorOrWarning(PdfAClause clause, string format, string container, int objId, int objGen, ulong streamOffset)
		{
			if (IsPdfAPart1)
			{
				AddErrorFormat(clause, format, container, objId, objGen, streamOffset);
			}
			else
			{
				AddWarningFormat(format, new object[]
				{
					container,
					objId,
					objGen,
					streamOffset
				});
			}
		}

		/// <summary>
		/// Same split between error and warning as the overload above, but for messages formatted
		/// from an object number, a position and an operator string.
		/// </summary>
		private void AddErrorOrWarning(PdfAClause clause, string format, int objId, long pos, string opStr)
		{
			if (IsPdfAPart1)
			{
				AddErrorFormat(clause, format, objId, pos, opStr);
			}
			else
			{
				AddWarningFormat(format, new object[]
				{
					objId,
					pos,
					opStr
				});
			}
		}

		/// <summary>
		/// In every message, {0} is the container name, {1} and {2} are the object and generation
		/// numbers, and {3} is the offset. Errors about size or precision limits go through
		/// AddErrorOrWarning. Integer overflow and underflow, and any error not listed here, add
		/// nothing.
		/// </summary>
		public override void ReportAtomError(AtomError error, int objId, int objGen, AtomContainer container, ulong streamOffset)
		{
			switch (error)
			{
				case AtomError.IntegerInvalidChar:
					AddErrorFormat(PdfAClause.None, "Integer at {3} contained in {0} {1} {2} contains an invalid character.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.IntegerOverflow:
				case AtomError.IntegerUnderflow:
					return;
				case AtomError.RealInvalidChar:
					AddErrorFormat(PdfAClause.None, "Real number at {3} contained in {0} {1} {2} contains an invalid character.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.RealOverflow:
					AddErrorOrWarning(PdfAClause.Part1_1_12, "Real number at {3} contained in {0} {1} {2} overflows.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.RealUnderflow:
					AddErrorOrWarning(PdfAClause.Part1_1_12, "Real number at {3} contained in {0} {1} {2} underflows.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.RealPrecisionTooHigh:
					AddErrorOrWarning(PdfAClause.Part1_1_12, "Real number at {3} contained in {0} {1} {2} has too high a precision.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.StringNotTerminated:
					AddErrorFormat(PdfAClause.None, "String at {3} contained in {0} {1} {2} is not terminated.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.StringTooLong:
					AddErrorOrWarning(PdfAClause.Part1_1_12, "String at {3} contained in {0} {1} {2} is too long.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.StringTooLongInContentStream:
					AddErrorOrWarning(PdfAClause.Part1_1_12, "String (in content stream) at {3} contained in {0} {1} {2} is too long.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.HexStringOddCharCount:
					// Hexadecimal string errors are reported only under Part 1. Otherwise there is
					// no warning either.
					if (IsPdfAPart1)
					{
						AddErrorFormat(PdfAClause.Part1_1_6, "Hexadecimal string at {3} contained in {0} {1} {2} contains an odd number of non-white-space characters.", GetContainerName(container), objId, objGen, streamOffset);
						return;
					}
					return;
				case AtomError.HexStringInvalidChar:
					if (IsPdfAPart1)
					{
						AddErrorFormat(PdfAClause.Part1_1_6, "Hexadecimal string at {3} contained in {0} {1} {2} contains an invalid non-white-space character.", GetContainerName(container), objId, objGen, streamOffset);
						return;
					}
					return;
				case AtomError.NameInvalidPrefix:
					AddErrorFormat(PdfAClause.None, "Name at {3} contained in {0} {1} {2} does not start with a slash.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.NameInvalidChar:
					AddErrorFormat(PdfAClause.None, "Name at {3} contained in {0} {1} {2} contains an invalid character.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.NameTooLong:
					AddErrorOrWarning(PdfAClause.Part1_1_12, "Name at {3} contained in {0} {1} {2} is too long.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.ArrayNotTerminated:
					AddErrorFormat(PdfAClause.None, "Array at {3} contained in {0} {1} {2} is not terminated.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.ArraySyntaxError:
					AddErrorFormat(PdfAClause.None, "Array at {3} contained in {0} {1} {2} contains a syntax error.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.ArrayTooBig:
					AddErrorOrWarning(PdfAClause.Part1_1_12, "Array at {3} contained in {0} {1} {2} contains too many elements.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.DictNotTerminated:
					AddErrorFormat(PdfAClause.None, "Dictionary at {3} contained in {0} {1} {2} is not terminated.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.DictSyntaxError:
					AddErrorFormat(PdfAClause.None, "Dictionary at {3} contained in {0} {1} {2} contains a syntax error.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.DictTooBig:
					AddErrorOrWarning(PdfAClause.Part1_1_12, "Dictionary at {3} contained in {0} {1} {2} contains too many entries.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.InlineImageNotTerminated:
					AddErrorFormat(PdfAClause.None, "Inline image at {3} contained in {0} {1} {2} is not terminated.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.InlineImageSyntaxError:
					AddErrorFormat(PdfAClause.None, "Inline image at {3} contained in {0} {1} {2} contains a syntax error.", GetContainerName(container), objId, objGen, streamOffset);
					return;
				case AtomError.InlineImagePrematurelyTerminated:
					// This is the only case that breaks out of the switch. Its message is added
					// after the switch.
					break;
				default:
					return;
			}
			AddErrorFormat(PdfAClause.None, "Inline image at {3} contained in {0} {1} {2} is terminated prematurely.", GetContainerName(container), objId, objGen, streamOffset);
		}

		/// <summary>
		/// The first object counts as a linearization dictionary when its Linearized number is at
		/// least 1 and below 2. So 1.0 counts, 2.0 does not, and a missing entry reads as 0.
		/// </summary>
		public override void ReportFirstObject(IndirectObject obj, ulong offset, ulong len)
		{
			DictAtom dictAtom = (obj == null) ? null : (obj.Atom as DictAtom);
			NumAtom numAtom = (dictAtom == null) ? null : (dictAtom["Linearized"] as NumAtom);
			double num = (numAtom == null) ? 0.0 : numAtom.Real;
			if (num >= 1.0 && num < 2.0)
			{
				_linearized = true;
				// The whole object, not just its start, must end within the first 1024 bytes. For
				// example, offset 900 with len 200 reaches 1100 and fails.
				if (offset + len > 1024uL)
				{
					AddError(PdfAClause.None, "The linearization parameter dictionary is not within the first 1024 bytes.");
				}
			}
			base.ReportFirstObject(obj, offset, len);
		}

		/// <summary>
		/// Looks for the first item definition whose key matches and returns its Required flag. It
		/// returns false when there is no definition, no item list or no matching key.
		/// </summary>
		private static bool DictItemIsRequired(DictDef def, string key)
		{
			if (def == null || def.ItemDefs == null)
			{
				return false;
			}
			for (int i = 0; i < def.ItemDefs.Length; i++)
			{
				if (def.ItemDefs[i].Key == key)
				{
					return (def.ItemDefs[i].Value.Flags & ItemFlags.Required) == ItemFlags.Required;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks that the entry under key exists and is valid for the object's type. A null obj is
		/// reported only for a missing Catalog.
		/// </summary>
		public override void ReportObjectFix(IndirectObject obj, PdfObjectType type, string key)
		{
			if (obj == null)
			{
				if (type == PdfObjectType.Catalog)
				{
					AddError(PdfAClause.None, "Catalog is missing.");
				}
			}
			else
			{
				ObjectDef def = PdfAObjectDefinitions.GetDef(type);
				DictDef dictDef = def as DictDef;
				DictAtom dictAtom = (DictAtom)obj.Atom;
				Atom value = dictAtom[key];
				// The entry is resolved first, so an indirect reference that points to a null
				// object counts as missing.
				Atom atom = obj.Resolve(value);
				if (IsNull(atom))
				{
					if (DictItemIsRequired(dictDef, key))
					{
						// The escaped braces turn the type name into a new format string,
						// "<TypeName> {0}{2}". Slot {0} gets the object ID and slot {2} gets the
						// suffix, giving for example "<TypeName> 5's required Key is missing." The
						// null argument fills slot {1}, which the format never uses.
						AddErrorFormat(PdfAClause.None, StringFormat("{0} {{0}}{{2}}", new object[]
						{
							def.CapTypeName
						}), new object[]
						{
							obj.ID,
							null,
							StringFormat("'s required {0} is missing.", new object[]
							{
								key
							})
						});
					}
				}
				else
				{
					KeyValuePair<string, ItemDef>[] itemDefs = (dictDef == null) ? null : dictDef.ItemDefs;
					if (itemDefs != null)
					{
						for (int i = 0; i < itemDefs.Length; i++)
						{
							if (itemDefs[i].Key == key)
							{
								// A present entry is checked against its item definition through
								// ValidateItem with the unresolved value, and Context.Complete
								// then ends that validation context.
								FormatObjectDef<ObjectDef> objectDef = new FormatObjectDef<ObjectDef>(dictDef, obj, new ValidationContext(dictDef, dictAtom));
								ValidationObject owner = null;
								ItemFlags itemFlags;
								ValidateItem(true, new FormatItemDef(ref objectDef, key), itemDefs[i].Value, value, null, null, ref owner, objectDef.Context, new DirectParent(dictAtom, key), out itemFlags);
								objectDef.Context.Complete();
							}
						}
					}
				}
			}
			base.ReportObjectFix(obj, type, key);
		}

		/// <summary>
		/// Expects the entry under key to resolve to a name whose text equals value. obj must not
		/// be null, because its atom is cast to DictAtom straight away.
		/// </summary>
		public override void ReportObjectFix(IndirectObject obj, PdfObjectType type, string key, string value)
		{
			DictAtom dictAtom = (DictAtom)obj.Atom;
			Atom atom = obj.Resolve(dictAtom[key]);
			if (IsNull(atom))
			{
				ObjectDef def = PdfAObjectDefinitions.GetDef(type);
				if (DictItemIsRequired(def as DictDef, key))
				{
					AddErrorFormat(PdfAClause.None, StringFormat("{0} {{0}}{{2}}", new object[]
					{
						def.CapTypeName
					}), new object[]
					{
						obj.ID,
						null,
						StringFormat("'s required {0} is missing ({1}).", new object[]
						{
							key,
							value
						})
					});
				}
			}
			else
			{
				NameAtom nameAtom = atom as NameAtom;
				if (nameAtom == null || nameAtom.Text != value)
				{
					AddErrorFormat(PdfAClause.None, StringFormat("{0} {{0}}{{2}}", new object[]
					{
						PdfAObjectDefinitions.GetDef(type).CapTypeName
					}), new object[]
					{
						obj.ID,
						null,
						StringFormat("'s {0} is not {1}.", new object[]
						{
							key,
							value
						})
					});
				}
			}
			base.ReportObjectFix(obj, type, key, value);
		}

		/// <summary>
		/// Like the name overload, but the resolved entry must be a number whose Num equals value.
		/// </summary>
		public override void ReportObjectFix(IndirectObject obj, PdfObjectType type, string key, int value)
		{
			DictAtom dictAtom = (DictAtom)obj.Atom;
			Atom atom = obj.Resolve(dictAtom[key]);
			if (IsNull(atom))
			{
				ObjectDef def = PdfAObjectDefinitions.GetDef(type);
				if (DictItemIsRequired(def as DictDef, key))
				{
					AddErrorFormat(PdfAClause.None, StringFormat("{0} {{0}}{{2}}", new object[]
					{
						def.CapTypeName
					}), new object[]
					{
						obj.ID,
						null,
						StringFormat("'s required {0} is missing ({1}).", new object[]
						{
							key,
							value
						})
					});
				}
			}
			else
			{
				NumAtom numAtom = atom as NumAtom;
				if (numAtom == null || numAtom.Num != value)
				{
					AddErrorFormat(PdfAClause.None, StringFormat("{0} {{0}}{{2}}", new object[]
					{
						PdfAObjectDefinitions.GetDef(type).CapTypeName
					}), new object[]
					{
						obj.ID,
						null,
						StringFormat("'s {0} is not {1}.", new object[]
						{
							key,
							value
						})
					});
				}
			}
			base.ReportObjectFix(obj, type, key, value);
		}

		/// <summary>
		/// The resolved entry's Real must equal value exactly. No tolerance is applied to the
		/// double comparison.
		/// </summary>
		public override void ReportObjectFix(IndirectObject obj, PdfObjectType type, string key, double value)
		{
			DictAtom dictAtom = (DictAtom)obj.Atom;
			Atom atom = obj.Resolve(dictAtom[key]);
			if (IsNull(atom))
			{
				ObjectDef def = PdfAObjectDefinitions.GetDef(type);
				if (DictItemIsRequired(def as DictDef, key))
				{
					AddErrorFormat(PdfAClause.None, StringFormat("{0} {{0}}{{2}}", new object[]
					{
						def.CapTypeName
					}), new object[]
					{
						obj.ID,
						null,
						StringFormat("'s required {0} is missing ({1}).", new object[]
						{
							key,
							value
						})
					});
				}
			}
			else
			{
				NumAtom numAtom = atom as NumAtom;
				if (numAtom == null || numAtom.Real != value)
				{
					AddErrorFormat(PdfAClause.None, StringFormat("{0} {{0}}{{2}}", new object[]
					{
						PdfAObjectDefinitions.GetDef(type).CapTypeName
					}), new object[]
					{
						obj.ID,
						null,
						StringFormat("'s {0} is not {1}.", new object[]
						{
							key,
							value
						})
					});
				}
			}
			base.ReportObjectFix(obj, type, key, value);
		}

		public override void ReportObjectFixRef(IndirectObject obj, PdfObjectType type, string key, int valueId, int valueGen)
		{
			DictAtom dictAtom = (DictAtom)obj.Atom;
			// The entry is not resolved, because the reference itself, its ID and generation, is
			// what gets compared.
			Atom atom = dictAtom[key];
			if (IsNull(atom))
			{
				ObjectDef def = PdfAObjectDefinitions.GetDef(type);
				if (DictItemIsRequired(def as DictDef, key))
				{
					AddErrorFormat(PdfAClause.None, StringFormat("{0} {{0}}{{2}}", new object[]
					{
						def.CapTypeName
					}), new object[]
					{
						obj.ID,
						null,
						StringFormat("'s required {0} is missing ({1}).", new object[]
						{
							key,
							StringFormat("\"{0} {1} R\"", new object[]
							{
								valueId,
								valueGen
							})
						})
					});
				}
			}
			else
			{
				RefAtom refAtom = atom as RefAtom;
				if (refAtom == null || refAtom.ID != valueId || refAtom.Gen != valueGen)
				{
					AddErrorFormat(PdfAClause.None, StringFormat("{0} {{0}}{{2}}", new object[]
					{
						PdfAObjectDefinitions.GetDef(type).CapTypeName
					}), new object[]
					{
						obj.ID,
						null,
						StringFormat("'s {0} is not {1}.", new object[]
						{
							key,
							StringFormat("\"{0} {1} R\"", new object[]
							{
								valueId,
								valueGen
							})
						})
					});
				}
			}
			base.ReportObjectFixRef(obj, type, key, valueId, valueGen);
		}

		/// <summary>
		/// True when either the Number flag or the RealRange1_5 flag is set in Flags.
		/// </summary>
		public override bool ValidatesRealNumber
		{
			get
			{
				return (Flags & (PdfValidationFlags.Number | PdfValidationFlags.RealRange1_5)) != 0;
			}
		}
	}
}
