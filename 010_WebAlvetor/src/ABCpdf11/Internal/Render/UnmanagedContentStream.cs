/*
 * Tokenizes a PDF content stream held in unmanaged memory and hands back operators with their
 * operands. ReadOperator clears the previous operands. ReadOperatorToken and ReadToken then walk
 * the bytes from _position, pushing each top-level token into a 33-slot ring of OperandInStream
 * records until a short keyword at depth zero, an error or the end arrives. The typed ReadOperand*
 * methods decode those recorded spans back out of the buffer, counting from the newest operand, so
 * they only make sense after ReadOperator and before its next call. Page parses inline
 * dictionaries and inline images, with this class supplying pointer, length and cursor and
 * resyncing to EI afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using WebAlvetor.ABCpdf11.Atoms;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf11.Internal.Render
{
    /// <summary>
    /// Operand Start values are absolute positions (StreamStart plus a local offset). The private
    /// readers use them directly as offsets into the current buffer, while the internal overloads
    /// take a streamStart to subtract.
    /// </summary>
    class UnmanagedContentStream : ContentStream
    {
        /// <summary>
        /// Owning object, null when built with the parameterless constructor; only
        /// ClearStreamRawData and GetCurrentObject use it.
        /// </summary>
        IndirectObject _obj;
        IntPtr _data;
        uint _length;
        uint _position;
        /// <summary>
        /// Ring of recent operands: once more than 33 are pushed in one operator, the oldest slots
        /// are overwritten, so at most the last 33 are readable.
        /// </summary>
        OperandInStream[] _operandList;
        /// <summary>
        /// Counts up to the slot count, then stays between that count and twice it minus one; its
        /// excess over the slot count is the next slot to overwrite (see AddOperand).
        /// </summary>
        int _operandCount;

        /// <summary>
        /// Leaves pointer and length unset; Reset or the DataState setter must supply data before
        /// any reading.
        /// </summary>
        public UnmanagedContentStream()
        {
            _operandList = new OperandInStream[33];
        }

        public UnmanagedContentStream(IndirectObject obj, IntPtr data, uint length)
        {
            _obj = obj;
            _data = data;
            _length = length;
            _operandList = new OperandInStream[33];
        }

        public override long Length
        {
            get { return _length; }
        }

        public override long Position
        {
            get { return _position; }
        }

        public override int OperandCount
        {
            // Clamped because _operandCount can run past the slot count once the ring has wrapped.
            get { return Math.Min(_operandList.Length, _operandCount); }
        }

        /// <summary>
        /// Snapshot of pointer, length and cursor that can be assigned back later to resume at the
        /// same spot; _obj and the operands are not part of it.
        /// </summary>
        public UnmanagedDataState DataState
        {
            get { return new UnmanagedDataState(_data, _length, _position); }
            set
            {
                _data = value.Data;
                _length = value.Length;
                _position = value.Position;
            }
        }

        public IntPtr Current
        {
            get { return GetPtrAt(_position); }
        }

        public char CurrentChar
        {
            get { return GetCharAt(_position); }
        }

        public IntPtr GetPtrAt(uint position)
        {
            return StaticMath.Offset(_data, position);
        }

        public char GetCharAt(uint position)
        {
            // Each byte becomes the char with the same code, so no text decoding happens here.
            return (char)SafeUtils.Marshal_ReadByte(GetPtrAt(position));
        }

        public void ResetPosition(uint v)
        {
            _position = v;
        }

        /// <summary>
        /// Repoints the stream at new data without touching _obj or the recorded operands.
        /// </summary>
        public void Reset(IntPtr data, uint length, uint position)
        {
            _data = data;
            _length = length;
            _position = position;
        }

        public override void SeekToBegin()
        {
            _position = 0;
        }

        public override void ClearStreamRawData()
        {
            if (_obj != null) _obj.ClearStreamRawData();
        }

        public override IndirectObject GetCurrentObject(out long outPos, out long outLength)
        {
            outPos = _position;
            outLength = _length;
            return _obj;
        }

        string ReadDictAtomOnOpenDict(Page page, out DictAtom outDict)
        {
            // Step back over the two '<<' bytes ReadToken already consumed so Page parses the
            // whole dictionary; the cursor moves only on success, clamped to the buffer end.
            uint pos = _position - 2;
            string error = page.ReadDictAtom(_validator, _data, _length, ref pos, out outDict);
            if (error == null) _position = Math.Min(pos, _length);
            return error;
        }

        public override string ReadPixMapOnBI(Page page, bool skipOnly, out PixMap outPixMap)
        {
            uint pos = _position;
            string error = page.ReadPixMapOnProcessBI(_validator, false, skipOnly, _data, _length, ref pos, out outPixMap);
            // The cursor moves past the image only on success, but SeekToEI runs either way,
            // leaving the stream on the next EI, or at the end if none is found.
            if (error == null) _position = Math.Min(pos, _length);
            SeekToEI();
            return error;
        }

        public override string ReadDictOnBI(Page page, out DictAtom outDict)
        {
            uint pos = _position;
            string error = page.ReadDictOnProcessBI(_validator, false, _data, _length, ref pos, out outDict);
            if (error == null) _position = Math.Min(pos, _length);
            SeekToEI();
            return error;
        }

        /// <summary>
        /// Operands are numbered from the newest: 1 is the one just before the operator.
        /// </summary>
        public override bool ReadOperandDouble(out double outV)
        {
            return ReadDouble(1, out outV);
        }

        /// <summary>
        /// Oldest first: for '10 20 m', outV0 is 10 (operand 2) and outV1 is 20 (operand 1).
        /// </summary>
        public override bool ReadOperandDouble(out double outV0, out double outV1)
        {
            if (ReadDouble(2, out outV0) == false) { outV1 = 0; return false; }
            return ReadDouble(1, out outV1);
        }

        /// <summary>
        /// Reads operand 3 and hands the last two to the two-value overload; the larger overloads
        /// chain the same way.
        /// </summary>
        public override bool ReadOperandDouble(out double outV0, out double outV1, out double outV2)
        {
            if (ReadDouble(3, out outV0) == false) { outV1 = 0; outV2 = 0; return false; }
            return ReadOperandDouble(out outV1, out outV2);
        }

        public override bool ReadOperandDouble(out double outV0, out double outV1, out double outV2, out double outV3)
        {
            if (ReadDouble(4, out outV0) == false) { outV1 = 0; outV2 = 0; outV3 = 0; return false; }
            return ReadOperandDouble(out outV1, out outV2, out outV3);
        }

        /// <summary>
        /// For '1 0 0 1 50 50 cm', operands 6 and 5 fill outV0 and outV1, and the four-value
        /// overload fills the rest from operands 4 to 1.
        /// </summary>
        public override bool ReadOperandDouble(out double outV0, out double outV1, out double outV2, out double outV3, out double outV4, out double outV5)
        {
            // Set up front because the short-circuit || may skip the call that would set it, and
            // an out parameter must be assigned on every return path.
            outV1 = 0;
            if (ReadDouble(6, out outV0) == false || ReadDouble(5, out outV1) == false) { outV2 = 0; outV3 = 0; outV4 = 0; outV5 = 0; return false; }
            return ReadOperandDouble(out outV2, out outV3, out outV4, out outV5);
        }

        /// <summary>
        /// Reads every available operand, oldest first, reusing the caller's array when its length
        /// already matches. With no operands outV becomes null and the call still succeeds; a
        /// non-number stops it with the array partly filled.
        /// </summary>
        public override bool ReadOperandDouble(ref double[] outV)
        {
            int rem = Math.Min(_operandList.Length, _operandCount);
            if (rem <= 0) { outV = null; return true; }
            if (outV == null || outV.Length != rem) outV = new double[rem];
            for (int i = 0; i < rem; i++) if (ReadDouble(rem - i, out outV[i]) == false) return false;
            return true;
        }

        /// <summary>
        /// Expects an array then a number, as in '[3 2] 0 d': the number is operand 1 and the array
        /// operand 2. An empty array leaves outV0 null, and an array whose ']' is not found within
        /// its recorded span fails.
        /// </summary>
        public override bool ReadOperandDoubleArray(out double[] outV0, out double outV1)
        {
            outV0 = null;
            if (ReadDouble(1, out outV1) == false) return false;
            List<double> list = null; bool continued = false;
            if (ReadDoubleArray(ref continued, 2, ref list) == false) return false;
            if (continued) return false;
            if (list != null) outV0 = list.ToArray();
            return true;
        }

        public override bool ReadOperandName(out string outV)
        {
            return ReadName(1, out outV);
        }

        public override bool ReadOperandNameDouble(out string outV0, out double outV1)
        {
            if (ReadName(2, out outV0) == false) { outV1 = 0; return false; }
            return ReadDouble(1, out outV1);
        }

        /// <summary>
        /// For '0.1 0.2 /P1 scn' there are three operands; the last is a name, so doubleCount is 2
        /// and operands 3 and 2 are read. Without a trailing name, outV1 is null and every operand
        /// must be a number; with none, an empty array comes back with true.
        /// </summary>
        public override bool ReadOperandDoubleOptionalName(ref double[] outV0, out string outV1)
        {
            int operandCount = Math.Min(_operandList.Length, _operandCount);
            int doubleCount = ReadName(1, out outV1) ? operandCount - 1 : operandCount;
            if (outV0 == null || outV0.Length != doubleCount) outV0 = new double[doubleCount];
            for (int i = 0; i < doubleCount; i++) if (ReadDouble(operandCount - i, out outV0[i]) == false) return false;
            return true;
        }

        /// <summary>
        /// Operand 2 must be a name and operand 1 a name or an inline dictionary. The dictionary
        /// stays owned by the operand list and ClearOperands disposes it at the next ReadOperator,
        /// so it must be used before then.
        /// </summary>
        public override bool ReadOperandNameNameOrDict(out string outV0, out string outV1, out DictAtom outV1Dict)
        {
            outV1 = null; outV1Dict = null;
            if (ReadName(2, out outV0) == false) return false;
            int operandIndex;
            if (GetOperandIndex(1, out operandIndex) == false) return false;
            switch (_operandList[operandIndex].TokenType)
            {
                case TokenType.Name:
                    // A bare '/' has no name text to decode.
                    if (_operandList[operandIndex].Length <= 1) return false;
                    outV1 = DecodeName(SafeUtils.Marshal_PtrToStringAnsi(GetPtrAt((uint)(_operandList[operandIndex].Start + 1)), _operandList[operandIndex].Length - 1));
                    break;
                case TokenType.Dictionary:
                    outV1Dict = _operandList[operandIndex].Dict;
                    if (outV1Dict == null) return false;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override bool ReadOperandString(out string outV)
        {
            return ReadString(1, out outV);
        }

        /// <summary>
        /// Operands 3 and 2 must be numbers and operand 1 a string.
        /// </summary>
        public override bool ReadOperandDoubleString(out double outV0, out double outV1, out string outV2)
        {
            outV1 = 0;
            if (ReadDouble(3, out outV0) == false || ReadDouble(2, out outV1) == false) { outV2 = null; return false; }
            return ReadString(1, out outV2);
        }

        /// <summary>
        /// Only operand 1 is read; an array that does not close within its recorded span yields
        /// false.
        /// </summary>
        public override bool ReadOperandDoubleStringArray(out List<double> outList, out List<string> outStringList)
        {
            outList = null; outStringList = null;
            bool continued = false;
            if (ReadDoubleStringArray(ref continued, 1, ref outList, ref outStringList) == false || continued) return false;
            return true;
        }

        /// <summary>
        /// Disposes the inline dictionaries still held by live slots; the other slot data stays and
        /// is simply overwritten by later pushes.
        /// </summary>
        public void ClearOperands()
        {
            for (int i = 0; i < Math.Min(_operandList.Length, _operandCount); i++)
            {
                if (_operandList[i].Dict != null)
                {
                    _operandList[i].Dict.Dispose();
                    _operandList[i].Dict = null;
                }
            }
            _operandCount = 0;
        }

        public bool SeekToEI()
        {
            while (_position < _length)
            {
                char c = GetCharAt(_position);
                // Skip the rest of this regular run plus the non-regular byte that ends it, so the
                // next check lands just after a delimiter.
                if (c != 'E')
                {
                    while (++_position < _length && IsRegular(c)) c = GetCharAt(_position);
                    continue;
                }
                if (_position + 1 >= _length) break;
                c = GetCharAt(_position + 1);
                // E not followed by I: skip the remainder of this token and its ending delimiter.
                if (c != 'I')
                {
                    _position += 2;
                    while (_position < _length && IsRegular(c)) c = GetCharAt(_position++);
                    continue;
                }
                // EI at the very end of the buffer counts as found.
                if (_position + 2 >= _length) return true;
                c = GetCharAt(_position + 2);
                if (IsRegular(c) == false) return true;
                // Something like 'EIx' is a longer token: skip it and its trailing delimiter and
                // keep scanning.
                _position += 3;
                for (; ; ) { if (_position >= _length) return false; c = GetCharAt(_position); if (++_position >= _length || IsRegular(c) == false) break; }
            }
            return false;
        }

        /// <summary>
        /// Short keywords that ToContentOperator does not recognise are kept as operands and
        /// reading goes on; End and Error are returned like operators so callers stop on them.
        /// </summary>
        public override ContentOperator ReadOperator(Page page, out string outOp)
        {
            // Disposes dictionaries left from the previous operator before its slots are reused.
            ClearOperands();
            OperatorReadState state = new OperatorReadState();
            for (; ; )
            {
                uint start;
                TokenType tokenType = ReadOperatorToken(page, out outOp, ref state, out start);
                ContentOperator op = ToContentOperator(outOp, tokenType);
                CheckError(op, outOp);
                if (op != ContentOperator.NotAnOperator && op != ContentOperator.Unknown) return op;
                AddOperand(tokenType, ref state, start, null);
            }
        }

        /// <summary>
        /// Tokens inside an array (Depth above zero) are consumed but not recorded. The whole array
        /// is pushed as one operand when its closing ']' brings Depth back to zero.
        /// </summary>
        public TokenType ReadOperatorToken(Page page, out string outOp, ref OperatorReadState state, out uint outStart)
        {
            while (_position < _length)
            {
                DictAtom dict = null;
                TokenType tokenType = ReadToken(ref state, true, _length, ref _position, out outStart);
                switch (tokenType)
                {
                    case TokenType.WhiteSpace:
                    case TokenType.Comment:
                        break;
                    case TokenType.Keyword:
                        // Only top-level keywords of at most three bytes can be operators; longer
                        // keywords fall through and are stored as operands.
                        if (state.Depth <= 0 && (_position - outStart) <= 3)
                        {
                            outOp = SafeUtils.Marshal_PtrToStringAnsi(GetPtrAt(outStart), (int)(_position - outStart));
                            return tokenType;
                        }
                        break;
                    case TokenType.Dictionary:
                        // ReadToken stopped just after '<<'; Page parses the full dictionary and
                        // the cursor moves to where Page stopped.
                        outOp = ReadDictAtomOnOpenDict(page, out dict);
                        // A non-null string from Page is its error message, passed back as outOp.
                        if (outOp != null) return TokenType.Error;
                        if (dict == null) { outOp = "<<"; return TokenType.Error; }
                        // Inside an array the dictionary is only skipped over, so it is disposed
                        // here rather than stored.
                        if (state.Depth > 0) dict.Dispose();
                        break;
                    case TokenType.Error:
                        // ReadToken does not advance on an error, so this captures up to 32 bytes
                        // of the offending text for the message.
                        outOp = SafeUtils.Marshal_PtrToStringAnsi(Current, (int)(_length - _position > 32 ? 32 : _length - _position));
                        return tokenType;
                    case TokenType.PrematureEnd:
                    case TokenType.End:
                        outOp = null;
                        return tokenType;
                }
                if (state.Depth <= 0) AddOperand(tokenType, ref state, outStart, dict);
            }
            // Running out of data between tokens counts as a normal end.
            outStart = _length; outOp = null;
            return TokenType.End;
        }

        /// <summary>
        /// Ring insert with 33 slots: the 34th operand finds count 33, goes to slot 0 and count
        /// becomes 34. The 66th goes to slot 32 and count drops from 66 back to 33, so the 67th
        /// reuses slot 0.
        /// </summary>
        public void AddOperand(TokenType tokenType, ref OperatorReadState state, uint start, DictAtom dict)
        {
            int pos;
            if (_operandCount < _operandList.Length)
            {
                pos = _operandCount++;
            }
            else
            {
                pos = _operandCount - _operandList.Length;
                if (++_operandCount >= _operandList.Length * 2) _operandCount -= _operandList.Length;
            }

            long absStart;
            switch (tokenType)
            {
                // A ']' that brought Depth to zero stores the whole array, from the '[' recorded
                // in state.Start up to the current cursor.
                case TokenType.ArrayEnd:
                    absStart = state.Start;
                    tokenType = TokenType.Array;
                    break;
                // state.Start was set when '<<' was read and Page has since moved the cursor past
                // the body, so the span covers the whole dictionary.
                case TokenType.Dictionary:
                    absStart = state.Start;
                    break;
                default:
                    absStart = state.StreamStart + start;
                    break;
            }
            _operandList[pos].TokenType = tokenType;
            _operandList[pos].Start = absStart;
            // The length runs up to the current cursor, which ReadOperatorToken advances through
            // ref _position.
            _operandList[pos].Length = (int)(state.StreamStart + _position - absStart);
            _operandList[pos].Dict = dict;
        }

        /// <summary>
        /// Skips whitespace and '%' comments, classifies the token by its first byte and moves
        /// position just past it. It returns End when only whitespace or comments remain and
        /// PrematureEnd when a string runs off the end. With forOperator at top level, a byte that
        /// cannot start a token, or an unmatched ']', gives Error without moving position.
        /// </summary>
        TokenType ReadToken(ref OperatorReadState state, bool forOperator, uint length, ref uint position, out uint outStart)
        {
            char c;
            for (; ; )
            {
                c = GetCharAt(position);
                if (ContentStream.IsWhiteSpace(c) == false)
                {
                    // A comment runs to the next CR or LF; that byte is then stepped over below.
                    if (c != '%') break;
                    do
                    {
                        if (++position >= length) { outStart = position; return TokenType.End; }
                        c = GetCharAt(position);
                    } while (c != '\r' && c != '\n');
                }
                if (++position >= length) { outStart = position; return TokenType.End; }
            }
            outStart = position;
            TokenType tokenType;
            bool isOperatorStart = GetTokenTypeForOperator(c, out tokenType);
            if (forOperator && (isOperatorStart == false || tokenType == TokenType.ArrayEnd) && state.Depth <= 0) return TokenType.Error;
            switch (tokenType)
            {
                case TokenType.LiteralString:
                    // Unescaped parentheses nest and a backslash skips the next byte, so
                    // '(a(b)\))' ends only at its final ')'.
                    int depth = 1;
                    for (; ; )
                    {
                        if (++position >= length) return TokenType.PrematureEnd;
                        c = GetCharAt(position);
                        if (c == ')' && --depth <= 0) break;
                        if (c == '\\') { if (++position >= length) return TokenType.PrematureEnd; }
                        else if (c == '(') ++depth;
                    }
                    ++position;
                    break;
                // '<' starts a hex string unless the next byte is also '<', which opens a
                // dictionary. In that case position stops just past '<<' and the body is left to
                // the caller.
                case TokenType.HexString:
                    if (++position >= length) return TokenType.PrematureEnd;
                    c = GetCharAt(position);
                    if (c != '<')
                    {
                        // Any byte up to the first '>' is accepted here; ReadHexString later
                        // ignores non-hex bytes.
                        while (c != '>') { if (++position >= length) return TokenType.PrematureEnd; c = GetCharAt(position); }
                        ++position;
                    }
                    else
                    {
                        ++position;
                        if (state.Depth <= 0) state.Start = state.StreamStart + outStart;
                        return TokenType.Dictionary;
                    }
                    break;
                case TokenType.Array:
                    ++position;
                    // Only the outermost '[' records its start; nested ones just raise Depth.
                    if (state.Depth <= 0) state.Start = state.StreamStart + outStart;
                    ++state.Depth;
                    break;
                case TokenType.ArrayEnd:
                    ++position;
                    --state.Depth;
                    break;
                default:
                    // Numbers, names and keywords: consume the run of regular bytes.
                    while (++position < length && ContentStream.IsRegular(GetCharAt(position))) { }
                    break;
            }
            return tokenType;
        }

        internal bool GetOperandInStream(int i, out OperandInStream outV)
        {
            int di;
            if (!GetOperandIndex(i, out di)) { outV = new OperandInStream(); return false; }
            outV = _operandList[di];
            return true;
        }

        /// <summary>
        /// Maps i, counted back from the newest operand (1 is newest), to a ring slot. After 34
        /// pushes count is 34: i = 1 gives 33, which wraps to slot 0 where the 34th landed, and i =
        /// 2 gives slot 32.
        /// </summary>
        internal bool GetOperandIndex(int i, out int outV)
        {
            if (_operandCount < i) { outV = 0; return false; }
            int di = _operandCount - i;
            outV = (di < _operandList.Length) ? di : di - _operandList.Length;
            return true;
        }

        /// <summary>
        /// Parses with the invariant culture, allowing only a sign, a decimal point and an
        /// exponent, so '-.5' parses while '1,5' fails.
        /// </summary>
        bool ReadDouble(int i, out double outV)
        {
            int di;
            if (GetOperandIndex(i, out di) == false || _operandList[di].TokenType != TokenType.Number) { outV = 0; return false; }
            string s = SafeUtils.Marshal_PtrToStringAnsi(GetPtrAt((uint)_operandList[di].Start), _operandList[di].Length);
            return Double.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out outV);
        }

        /// <summary>
        /// Requires a Name of more than one byte and passes the text after the leading '/' to
        /// DecodeName.
        /// </summary>
        bool ReadName(int i, out string outV)
        {
            int di;
            if (GetOperandIndex(i, out di) == false || _operandList[di].TokenType != TokenType.Name || _operandList[di].Length <= 1) { outV = null; return false; }
            outV = DecodeName(SafeUtils.Marshal_PtrToStringAnsi(GetPtrAt((uint)(_operandList[di].Start + 1)), _operandList[di].Length - 1));
            return true;
        }

        /// <summary>
        /// Drops the first and last delimiter bytes, '(' and ')' or '&lt;' and '&gt;'; any other
        /// token type fails.
        /// </summary>
        bool ReadString(int i, out string outV)
        {
            int di;
            if (GetOperandIndex(i, out di) == false || _operandList[di].Length < 2) { outV = null; return false; }
            OperandInStream operand = _operandList[di];
            switch (operand.TokenType)
            {
                case TokenType.LiteralString:
                    return ReadLiteralString((uint)(operand.Start + 1), operand.Length - 2, out outV);
                case TokenType.HexString:
                    return ReadHexString((uint)(operand.Start + 1), operand.Length - 2, out outV);
            }
            outV = null;
            return false;
        }

        /// <summary>
        /// Scratch buffer shared by both string decoders and grown only when too small; each result
        /// is copied into a new string before returning.
        /// </summary>
        char[] _stringBuffer;

        /// <summary>
        /// Decodes escapes from the text between the parentheses. The output never exceeds the
        /// input length, so a buffer of that size suffices.
        /// </summary>
        bool ReadLiteralString(uint start, int length, out string outV)
        {
            if (length <= 0) { outV = ""; return true; }
            if (_stringBuffer == null || _stringBuffer.Length < length) _stringBuffer = new char[length];
            int j = 0;
            unchecked
            {
                for (uint i = start, e = i + (uint)length; i < e; i++)
                {
                    char c = GetCharAt(i);
                    // A bare CR or a CR LF pair becomes a single LF.
                    if (c == '\r')
                    {
                        if (i + 1 < e && GetCharAt(i + 1) == '\n') i++;
                        c = '\n';

                    }
                    else if (c == '\\')
                    {
                        // A lone backslash at the end ends decoding.
                        if (++i >= e) break;
                        c = GetCharAt(i);
                        switch (c)
                        {
                            // Backslash followed by LF, CR or CR LF is a line continuation and
                            // produces nothing.
                            case '\n': continue;
                            case 'n': c = '\n'; break;
                            case 'r': c = '\r'; break;
                            case 't': c = '\t'; break;
                            case 'b': c = '\b'; break;
                            case 'f': c = '\f'; break;
                            case '(': c = '('; break;
                            case ')': c = ')'; break;
                            case '\\': c = '\\'; break;
                            case '\r': if (i + 1 >= e || GetCharAt(i + 1) != '\n') continue; ++i; continue;
                            // Up to three octal digits: '\101' gives 1, then 1*8+0 = 8, then 8*8+1
                            // = 65, which is 'A'. A non-octal byte ends the sequence early and is
                            // read on the next pass.
                            case '0': case '1': case '2': case '3': case '4': case '5': case '6': case '7':
                                int a = c - 48;
                                if (i + 1 < e)
                                {
                                    c = GetCharAt(i + 1);
                                    if (c >= '0' && c <= '7')
                                    {
                                        a = (c - 48) + 8 * a;
                                        ++i;
                                        if (i + 1 < e)
                                        {
                                            c = GetCharAt(i + 1);
                                            if (c >= '0' && c <= '7')
                                            {
                                                a = c - 48 + 8 * a;
                                                ++i;
                                            }
                                        }
                                    }
                                }
                                c = (char)a;
                                break;
                            // Any other escaped byte is dropped along with its backslash.
                            default: continue;
                        }
                    }
                    _stringBuffer[j++] = c;
                }
            }
            outV = new string(_stringBuffer, 0, j);
            return true;
        }

        /// <summary>
        /// Non-hex bytes such as whitespace are skipped and each pair of digits forms one char,
        /// high digit first. An odd last digit is padded as if followed by 0, so '4E6' gives 0x4E
        /// then 0x60.
        /// </summary>
        bool ReadHexString(uint start, int length, out string outV)
        {
            if (length <= 0) { outV = ""; return true; }
            // Two digits per char, rounded up for an odd last digit.
            int neededLength = (length + 1) / 2;
            if (_stringBuffer == null || _stringBuffer.Length < neededLength) _stringBuffer = new char[neededLength];
            int j = 0;
            bool finishPair = false;
            int pairValue = 0;
            unchecked
            {
                for (uint i = start, e = i + (uint)length; i < e; i++)
                {
                    char c = GetCharAt(i);
                    int cv;
                    if (c >= '0' && c <= '9') cv = c - '0';
                    else if (c >= 'A' && c <= 'F') cv = c - 'A' + 10;
                    else if (c >= 'a' && c <= 'f') cv = c - 'a' + 10;
                    else continue;
                    // finishPair is true after a high digit, while its low digit is still awaited.
                    finishPair = !finishPair;
                    if (finishPair)
                    {
                        pairValue = 16 * cv;
                    }
                    else
                    {
                        _stringBuffer[j++] = (char)(cv + pairValue);
                    }
                }
            }
            if (finishPair) _stringBuffer[j++] = (char)pairValue;
            outV = new string(_stringBuffer, 0, j);
            return true;
        }

        /// <summary>
        /// Same parsing as the private ReadDouble, but on a given operand: streamStart is
        /// subtracted from its absolute Start to get a buffer offset, and its token type is not
        /// checked.
        /// </summary>
        internal bool ReadDouble(long streamStart, ref OperandInStream operand, out double outV)
        {
            string s = SafeUtils.Marshal_PtrToStringAnsi(GetPtrAt((uint)(operand.Start - streamStart)), operand.Length);
            return Double.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out outV);
        }

        /// <summary>
        /// Checks neither token type nor length, so the caller must pass a Name operand.
        /// </summary>
        internal bool ReadName(long streamStart, ref OperandInStream operand, out string outV)
        {
            outV = DecodeName(SafeUtils.Marshal_PtrToStringAnsi(GetPtrAt((uint)(operand.Start - streamStart + 1)), operand.Length - 1));
            return true;
        }

        internal bool ReadLiteralString(long streamStart, ref OperandInStream operand, out string outV)
        {
            // The operand must span both delimiters, since two bytes come off its length.
            return ReadLiteralString((uint)(operand.Start - streamStart + 1), operand.Length - 2, out outV);
        }

        internal bool ReadHexString(long streamStart, ref OperandInStream operand, out string outV)
        {
            return ReadHexString((uint)(operand.Start - streamStart + 1), operand.Length - 2, out outV);
        }

        bool ReadDoubleArray(ref bool continued, int i, ref List<double> outV)
        {
            int operandIndex;
            // Operand i must be an array; its Start is used as a buffer offset directly
            // (streamStart 0).
            if (GetOperandIndex(i, out operandIndex) == false || _operandList[operandIndex].TokenType != TokenType.Array) return false;
            return ReadDoubleArray(0, ref continued, ref _operandList[operandIndex], ref outV);
        }

        /// <summary>
        /// Re-tokenizes the array from just after '[' up to its recorded end, clamped to the
        /// buffer; with continued set on entry it starts at offset 0 instead. It sets continued to
        /// false when ']' is found and true when the data runs out first; any other token,
        /// including a nested array, fails.
        /// </summary>
        internal bool ReadDoubleArray(long streamStart, ref bool continued, ref OperandInStream operand, ref List<double> outV)
        {
            unchecked
            {
                uint pos;
                if (continued) pos = 0;
                else pos = (uint)(operand.Start - streamStart + 1);
                long streamEndPos = operand.Start + operand.Length - streamStart;
                uint streamEnd = streamEndPos <= _length ? (uint)streamEndPos : _length;
                OperatorReadState state = new OperatorReadState();
                // Depth starts at 1 to account for the '[' already passed.
                state.Depth = 1;
                while (pos < streamEnd)
                {
                    uint start;
                    TokenType tokenType = ReadToken(ref state, false, streamEnd, ref pos, out start);
                    switch (tokenType)
                    {
                        case TokenType.Number:
                            {
                                string s = SafeUtils.Marshal_PtrToStringAnsi(GetPtrAt(start), (int)(pos - start));
                                double n;
                                // One number that fails to parse fails the whole read; values
                                // parsed before it stay in outV.
                                if (Double.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out n) == false) return false;
                                if (outV == null) outV = new List<double>();
                                outV.Add(n);
                            } break;
                        case TokenType.ArrayEnd:
                            continued = false;
                            return true;
                        case TokenType.End:
                            continued = true;
                            return true;
                        default:
                            return false;
                    }
                }
            }
            continued = true;
            return true;
        }

        bool ReadDoubleStringArray(ref bool continued, int i, ref List<double> outList, ref List<string> outStringList)
        {
            int operandIndex;
            if (GetOperandIndex(i, out operandIndex) == false || _operandList[operandIndex].TokenType != TokenType.Array) return false;
            return ReadDoubleStringArray(0, ref continued, ref _operandList[operandIndex], ref outList, ref outStringList);
        }

        /// <summary>
        /// Like ReadDoubleArray but also takes strings. outList gets one entry per element, with
        /// NaN standing for each string, and the strings go to outStringList in order: '[(Hi) -120
        /// (there)]' gives NaN, -120, NaN and 'Hi', 'there'.
        /// </summary>
        internal bool ReadDoubleStringArray(long streamStart, ref bool continued, ref OperandInStream operand, ref List<double> outList, ref List<string> outStringList)
        {
            unchecked
            {
                uint pos;
                if (continued) pos = 0;
                else pos = (uint)(operand.Start - streamStart + 1);
                long streamEndPos = operand.Start + operand.Length - streamStart;
                uint streamEnd = streamEndPos <= _length ? (uint)streamEndPos : _length;
                OperatorReadState state = new OperatorReadState();
                state.Depth = 1;
                while (pos < streamEnd)
                {
                    uint start; string s; double n;
                    TokenType tokenType = ReadToken(ref state, false, streamEnd, ref pos, out start);
                    switch (tokenType)
                    {
                        case TokenType.Number:
                            s = SafeUtils.Marshal_PtrToStringAnsi(GetPtrAt(start), (int)(pos - start));
                            if (Double.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out n) == false) return false;
                            break;
                        case TokenType.LiteralString:
                            // pos < start + 2 rejects a token too short to hold both delimiters.
                            if (pos < start + 2 || ReadLiteralString((uint)(start + 1), (int)(pos - start) - 2, out s) == false) return false;
                            if (outStringList == null) outStringList = new List<string>();
                            outStringList.Add(s);
                            n = Double.NaN;
                            break;
                        case TokenType.HexString:
                            if (pos < start + 2 || ReadHexString((uint)(start + 1), (int)(pos - start) - 2, out s) == false) return false;
                            if (outStringList == null) outStringList = new List<string>();
                            outStringList.Add(s);
                            n = Double.NaN;
                            break;
                        case TokenType.ArrayEnd:
                            continued = false;
                            return true;
                        case TokenType.End:
                            continued = true;
                            return true;
                        default:
                            return false;
                    }
                    if (outList == null) outList = new List<double>();
                    outList.Add(n);
                }
            }
            continued = true;
            return true;
        }

        /// <summary>
        /// Only keywords are looked up by text; both kinds of end map to End, errors to Error, and
        /// every other token to NotAnOperator.
        /// </summary>
        internal static ContentOperator ToContentOperator(string opStr, TokenType tokenType)
        {
            switch (tokenType)
            {
                case TokenType.Keyword: return ToContentOperator(opStr);
                case TokenType.PrematureEnd:
                case TokenType.End: return ContentOperator.End;
                case TokenType.Error: return ContentOperator.Error;
            }
            return ContentOperator.NotAnOperator;
        }
    }
}
