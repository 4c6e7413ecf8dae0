/*
 * Presents the content streams of an array of indirect objects as one continuous stream, using a
 * single inner unmanaged reader that is reset onto each object's raw data in turn. Object lengths
 * are fetched lazily into a table, and the logical layout puts two bytes between consecutive
 * objects, which Length and Position count. ReadOperator collects operands across object
 * boundaries. The typed operand readers read an operand directly when it lies in the current
 * object; otherwise they move the reader back to earlier objects and then restore its saved data
 * state.
 */
using System;
using System.Collections.Generic;

using System.Security;

using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.ABCpdf11.Atoms;

namespace WebAlvetor.ABCpdf11.Internal.Render
{
	internal class UnmanagedConcatenatedStream : ContentStream
	{
		private IndirectObject[] _objList;
		/// <summary>
		/// Raw data length of each object; only the first _lengthListSize entries have been
		/// fetched.
		/// </summary>
		private uint[] _lengthList;
		private int _lengthListSize;
		/// <summary>
		/// One past the index of the object loaded into _stream, so the current object is _objIndex
		/// - 1; it is zero before any object is entered.
		/// </summary>
		private int _objIndex;
		/// <summary>
		/// Offset where the current object begins in the separator-free concatenation, that is the
		/// sum of the lengths of all earlier objects; operand start offsets are compared against
		/// it.
		/// </summary>
		private long _streamStart;
		/// <summary>
		/// The single inner reader, reset onto whichever object's raw data is being read.
		/// </summary>
		private UnmanagedContentStream _stream;

		/// <summary>
		/// No object is loaded here; objects are entered later by SeekToNextObject or
		/// SetDataStateForward.
		/// </summary>
		public UnmanagedConcatenatedStream(IndirectObject[] objList)
		{
			_objList = objList;
			_lengthList = new uint[objList.Length];
			_stream = new UnmanagedContentStream();
		}
		/// <summary>
		/// Fetches object i's raw pointer and stores its length in _lengthList[i]. A failure is
		/// reported to the validator only when i &gt;= _objIndex. An object is reported when it is
		/// first entered, so fetching it again after it has been passed does not report it twice.
		/// </summary>
		private IntPtr GetStreamRawData(int i)
		{
			IndirectObject io = _objList[i];
			IntPtr p = IntPtr.Zero;
			if (!io.GetStreamRawData(out p, out _lengthList[i]))
			{
				if (_validator != null && i >= _objIndex)
					_validator.ReportStreamRawDataFailure(io);
			}
			return p;
		}
		public override PdfValidator Validator
		{
			get
			{
				return base.Validator;
			}
			set
			{
				// Keeps the inner reader's validator the same as this stream's.
				_stream.Validator = value;
				base.Validator = value;
			}
		}
		/// <summary>
		/// Fetches every length not yet known, then adds two bytes for each boundary: lengths 100,
		/// 50 and 80 give 100 + 52 + 82 = 234.
		/// </summary>
		public override long Length
		{
			get 
			{
				if (_objList.Length == 0)
					return 0;

				for (; _lengthListSize < _objList.Length; ++_lengthListSize)
					GetStreamRawData(_lengthListSize);

				long r = _lengthList[0];
				for (int i = 1; i < _lengthList.Length; ++i)
					r += 2 + _lengthList[i];
				return r;
			}
		}
		public override long Position
		{
			get
			{
				// Offset in the current object plus the lengths of earlier objects plus two for
				// each boundary passed: in object 1 with lengths 100 and 50, at offset 5,
				// _streamStart is 100 and _objIndex is 2, which gives 107.
				return _streamStart + _stream.Position + 2 * Math.Max(0, _objIndex - 1);
			}
		}
		public override int OperandCount
		{
			get
			{
				return _stream.OperandCount;
			}
		}
		protected int CurrentObjectIndex
		{
			get
			{
				// Clamped to 0 before the first object is entered.
				return (_objIndex > 1 ? _objIndex - 1 : 0);
			}
		}
		/// <summary>
		/// Within the first object only the inner reader is rewound. After later objects, the
		/// reader is emptied and the counters are cleared, so reading starts again from object 0.
		/// </summary>
		public override void SeekToBegin()
		{
			if (_objIndex <= 1)
				_stream.SeekToBegin();
			else
			{
				_stream.Reset(IntPtr.Zero, 0, 0);
				_objIndex = 0;
				_streamStart = 0;
			}
		}
		public override void ClearStreamRawData()
		{
			for (int i = 0; i < _objList.Length; ++i)
				_objList[i].ClearStreamRawData();
		}
		/// <summary>
		/// outPos is the offset within the current object, not in the concatenation. Lengths are
		/// fetched up to the current index so that outLength is known; before any object is
		/// entered, object 0 is reported.
		/// </summary>
		public override IndirectObject GetCurrentObject(out long outPos, out long outLength)
		{
			outPos = _stream.Position;

			if (_objList.Length == 0)
			{
				outLength = 0;
				return null;
			}

			int i = Math.Max(1, _objIndex) - 1;
			while (_lengthListSize <= i)
			{
				GetStreamRawData(_lengthListSize);
				++_lengthListSize;
			}

			outLength = _lengthList[i];
			return _objList[i];
		}

		/// <summary>
		/// Starts the page's dictionary parse two bytes before the logical position, which must fit
		/// a uint. On success the page reports the object index and the in-object offset where
		/// parsing ended, and reading moves there.
		/// </summary>
		private string ReadDictAtomOnOpenDict(Page page, out DictAtom outDict)
		{
			long pos = this.Position - 2;
			if (pos > uint.MaxValue || pos < 0)
			{
				outDict = null;
				return "Position out of uint range for ReadDictAtom.";
			}
			int objIndex;
			uint position = (uint)pos;
			string sError = page.ReadDictAtom(_validator, _objList, ref position, out outDict, out objIndex);
			if (sError == null)
				SetDataStateForward(objIndex, position);
			return null;
		}

		/// <summary>
		/// Passes the logical position, separators included, to the page. The page may read image
		/// data across several objects and reports where it stopped.
		/// </summary>
		public override string ReadPixMapOnBI(Page page, bool skipOnly, out PixMap outPixMap)
		{
			long pos = this.Position;
			if (pos > uint.MaxValue || pos < 0)
			{
				outPixMap = null;
				return "Position out of uint range for ReadPixMapOnBI.";
			}
			int objIndex;
			uint position = (uint)pos;
			string sError = page.ReadPixMapOnProcessBI(_validator, false, skipOnly, _objList, ref position, out outPixMap, out objIndex);
			if (sError == null)
				SetDataStateForward(objIndex, position);

			// Looks for the EI marker, entering following objects until it is found or none
			// remain.
			while (!_stream.SeekToEI() && _objIndex < _objList.Length)
				SeekToNextObject();
			return null;
		}
		/// <summary>
		/// Same flow as ReadPixMapOnBI, but only the inline image dictionary is parsed.
		/// </summary>
		public override string ReadDictOnBI(Page page, out DictAtom outDict)
		{
			long pos = this.Position;
			if (pos > uint.MaxValue || pos < 0)
			{
				outDict = null;
				return "Position out of uint range for ReadDictOnBI.";
			}
			int objIndex;
			uint position = (uint)pos;
			string sError = page.ReadDictOnProcessBI(_validator, false, _objList, ref position, out outDict, out objIndex);
			if (sError == null)
				SetDataStateForward(objIndex, position);

			while (!_stream.SeekToEI() && _objIndex < _objList.Length)
				SeekToNextObject();
			return null;
		}

		/// <summary>
		/// Moves reading to an in-object offset in object objIndex. Targets past the list, or
		/// earlier than the current object, are ignored.
		/// </summary>
		private void SetDataStateForward(int objIndex, uint position)
		{
			if (objIndex >= _objList.Length || objIndex + 1 < _objIndex)
				return;

			if (objIndex < _objIndex)
			{
				// already passed this part of the stream - only allowed if position is still within _stream
				if ((ulong)position <= (ulong)_stream.Length)
					_stream.ResetPosition(position);
			}
			else
			{
				// move on to target object
				while (_lengthListSize < objIndex)
				{
					GetStreamRawData(_lengthListSize);
					++_lengthListSize;
				}

				// Steps back to the current object's index, then adds its length and the length of
				// each skipped object to _streamStart. With lengths 100, 50 and 80, current object
				// 0 and target 2, _streamStart goes from 0 to 150 and _objIndex ends at 3.
				--_objIndex;
				while (_objIndex < objIndex)
				{
					_streamStart += _lengthList[_objIndex];
					++_objIndex;
				}

				IntPtr stream = GetStreamRawData(_objIndex);
				_stream.Reset(stream, _lengthList[_objIndex], position);
				++_objIndex;
				// Keeps the count of fetched lengths at least equal to the number of entered
				// objects.
				if (_lengthListSize < _objIndex)
					_lengthListSize = _objIndex;
			}
		}
		/// <summary>
		/// Operand 1 is the last operand before the operator. If it started in the current object
		/// it is read directly. Otherwise the reader is moved back to the object that holds it,
		/// reads it there, and the saved data state is restored so the operator scan is
		/// undisturbed.
		/// </summary>
		public override bool ReadOperandDouble(out double outV)
		{
			OperandInStream operand;
			if (!_stream.GetOperandInStream(1, out operand) || operand.TokenType != TokenType.Number)
			{
				outV = 0;
				return false;
			}
			if (operand.Start >= _streamStart)
				return _stream.ReadDouble(_streamStart, ref operand, out outV);
			else
			{
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				SetStreamBackward(ref streamStart, ref operand);
				bool r = _stream.ReadDouble(streamStart, ref operand, out outV);
				_stream.DataState = o;
				return r;
			}
		}
		/// <summary>
		/// Operands are indexed back from the operator, so index 2 is the first of two; each read
		/// fetches the next operand and checks that it is a number.
		/// </summary>
		public override bool ReadOperandDouble(out double outV0, out double outV1)
		{
			outV1 = 0;
			OperandInStream operand;
			if (!_stream.GetOperandInStream(2, out operand) || operand.TokenType != TokenType.Number)
			{
				outV0 = 0;
				return false;
			}
			// Testing only the first operand is enough, because later operands start after it.
			if (operand.Start >= _streamStart)
				return (ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV0, TokenType.Number, 1)
					&& _stream.ReadDouble(_streamStart, ref operand, out outV1));
			else
			{
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				// iObj tracks the object now loaded; SetStreamForward advances it whenever the
				// next operand starts in a later object.
				int iObj = SetStreamBackward(ref streamStart, ref operand);
				bool r = (ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV0, TokenType.Number, 1, ref iObj)
					&& _stream.ReadDouble(streamStart, ref operand, out outV1));
				_stream.DataState = o;
				return r;
			}
		}
		public override bool ReadOperandDouble(out double outV0, out double outV1, out double outV2)
		{
			outV1 = outV2 = 0;
			OperandInStream operand;
			if (!_stream.GetOperandInStream(3, out operand) || operand.TokenType != TokenType.Number)
			{
				outV0 = 0;
				return false;
			}
			if (operand.Start >= _streamStart)
				return (ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV0, TokenType.Number, 2)
					&& ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV1, TokenType.Number, 1)
					&& _stream.ReadDouble(_streamStart, ref operand, out outV2));
			else
			{
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				int iObj = SetStreamBackward(ref streamStart, ref operand);
				bool r = (ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV0, TokenType.Number, 2, ref iObj)
					&& ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV1, TokenType.Number, 1, ref iObj)
					&& _stream.ReadDouble(streamStart, ref operand, out outV2));
				_stream.DataState = o;
				return r;
			}
		}
		public override bool ReadOperandDouble(out double outV0, out double outV1, out double outV2, out double outV3)
		{
			outV1 = outV2 = outV3 = 0;
			OperandInStream operand;
			if (!_stream.GetOperandInStream(4, out operand) || operand.TokenType != TokenType.Number)
			{
				outV0 = 0;
				return false;
			}
			if (operand.Start >= _streamStart)
				return (ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV0, TokenType.Number, 3)
					&& ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV1, TokenType.Number, 2)
					&& ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV2, TokenType.Number, 1)
					&& _stream.ReadDouble(_streamStart, ref operand, out outV3));
			else
			{
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				int iObj = SetStreamBackward(ref streamStart, ref operand);
				bool r = (ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV0, TokenType.Number, 3, ref iObj)
					&& ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV1, TokenType.Number, 2, ref iObj)
					&& ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV2, TokenType.Number, 1, ref iObj)
					&& _stream.ReadDouble(streamStart, ref operand, out outV3));
				_stream.DataState = o;
				return r;
			}
		}
		/// <summary>
		/// Six numbers are read in order, from index 6 down to 1, using the same two paths.
		/// </summary>
		public override bool ReadOperandDouble(out double outV0, out double outV1, out double outV2, out double outV3, out double outV4, out double outV5)
		{
			outV1 = outV2 = outV3 = outV4 = outV5 = 0;
			OperandInStream operand;
			if (!_stream.GetOperandInStream(6, out operand) || operand.TokenType != TokenType.Number)
			{
				outV0 = 0;
				return false;
			}
			if (operand.Start >= _streamStart)
				return (ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV0, TokenType.Number, 5)
					&& ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV1, TokenType.Number, 4)
					&& ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV2, TokenType.Number, 3)
					&& ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV3, TokenType.Number, 2)
					&& ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV4, TokenType.Number, 1)
					&& _stream.ReadDouble(_streamStart, ref operand, out outV5));
			else
			{
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				int iObj = SetStreamBackward(ref streamStart, ref operand);
				bool r = (ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV0, TokenType.Number, 5, ref iObj)
					&& ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV1, TokenType.Number, 4, ref iObj)
					&& ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV2, TokenType.Number, 3, ref iObj)
					&& ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV3, TokenType.Number, 2, ref iObj)
					&& ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV4, TokenType.Number, 1, ref iObj)
					&& _stream.ReadDouble(streamStart, ref operand, out outV5));
				_stream.DataState = o;
				return r;
			}
		}
		/// <summary>
		/// Reads every collected operand as a number. The caller's array is reused only when its
		/// length equals the operand count, and a failed read can leave it partly filled.
		/// </summary>
		public override bool ReadOperandDouble(ref double[] outV)
		{
			int operandCount = _stream.OperandCount;
			OperandInStream operand;
			if (!_stream.GetOperandInStream(operandCount, out operand) || operand.TokenType != TokenType.Number)
				return false;
			if (outV == null || outV.Length != operandCount)
				outV = new double[operandCount];
			if (operand.Start >= _streamStart)
			{
				for (int i = 0; i < operandCount - 1; ++i)
				{
					if (!ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV[i], TokenType.Number, operandCount - 1 - i))
						return false;
				}
				return _stream.ReadDouble(_streamStart, ref operand, out outV[operandCount - 1]);
			}
			else
			{
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				int iObj = SetStreamBackward(ref streamStart, ref operand);
				for (int i = 0; i < operandCount - 1; ++i)
				{
					if (!ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV[i], TokenType.Number, operandCount - 1 - i, ref iObj))
					{
						_stream.DataState = o;
						return false;
					}
				}
				bool r = _stream.ReadDouble(streamStart, ref operand, out outV[operandCount - 1]);
				_stream.DataState = o;
				return r;
			}
		}
		/// <summary>
		/// Expects an array followed by a number as the last operand. The fast path needs the array
		/// to start in the current object; otherwise reading begins at the array's object.
		/// </summary>
		public override bool ReadOperandDoubleArray(out double[] outV0, out double outV1)
		{
			outV0 = null;
			outV1 = 0;
			OperandInStream operand, operand2;
			if (!_stream.GetOperandInStream(1, out operand) || operand.TokenType != TokenType.Number
				|| !_stream.GetOperandInStream(2, out operand2) || operand2.TokenType != TokenType.Array)
				return false;
			List<double> list = null;
			bool incomplete = false;
			if (operand2.Start >= _streamStart)
			{
				if (!_stream.ReadDouble(_streamStart, ref operand, out outV1)
					|| !_stream.ReadDoubleArray(_streamStart, ref incomplete, ref operand2, ref list)
					|| incomplete)
					return false;
				if (list != null)
					outV0 = list.ToArray();
				return true;
			}
			UnmanagedDataState o = _stream.DataState;
			long streamStart = _streamStart;
			int iObj = SetStreamBackward(ref streamStart, ref operand2);
			// ReadDoubleArray sets incomplete when the array runs past the end of the loaded
			// object. The next object is then loaded, and reading continues with the list built so
			// far.
			for (; ; )
			{
				if (!_stream.ReadDoubleArray(streamStart, ref incomplete, ref operand2, ref list))
				{
					_stream.DataState = o;
					return false;
				}
				if (!incomplete)
					break;
				streamStart += _lengthList[iObj];
				++iObj;
				IntPtr stream = IntPtr.Zero;
				uint length = 0;
				_objList[iObj].GetStreamRawData(out stream, out length);
				_stream.Reset(stream, length, (uint)(operand2.Start - streamStart));
			}
			// The trailing number may lie in a later object than the one where the array ended.
			SetStreamForward(ref streamStart, ref operand, ref iObj);
			bool r = _stream.ReadDouble(streamStart, ref operand, out outV1);
			_stream.DataState = o;
			return r;
		}
		public override bool ReadOperandName(out string outV)
		{
			OperandInStream operand;
			if (!_stream.GetOperandInStream(1, out operand) || operand.TokenType != TokenType.Name)
			{
				outV = null;
				return false;
			}
			if (operand.Start >= _streamStart)
				return _stream.ReadName(_streamStart, ref operand, out outV);
			else
			{
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				SetStreamBackward(ref streamStart, ref operand);
				bool r = _stream.ReadName(streamStart, ref operand, out outV);
				_stream.DataState = o;
				return r;
			}
		}
		/// <summary>
		/// A name followed by a number; the number is reached by fetching operand 1 after the name
		/// is read.
		/// </summary>
		public override bool ReadOperandNameDouble(out string outV0, out double outV1)
		{
			outV1 = 0;
			OperandInStream operand;
			if (!_stream.GetOperandInStream(2, out operand) || operand.TokenType != TokenType.Name)
			{
				outV0 = null;
				return false;
			}
			if (operand.Start >= _streamStart)
				return (_stream.ReadName(_streamStart, ref operand, out outV0)
					&& _stream.GetOperandInStream(1, out operand) && operand.TokenType == TokenType.Number
					&& _stream.ReadDouble(_streamStart, ref operand, out outV1));
			else
			{
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				int iObj = SetStreamBackward(ref streamStart, ref operand);
				bool r = false;
				if (_stream.ReadName(streamStart, ref operand, out outV0)
					&& _stream.GetOperandInStream(1, out operand) && operand.TokenType == TokenType.Number)
				{
					SetStreamForward(ref streamStart, ref operand, ref iObj);
					r = _stream.ReadDouble(streamStart, ref operand, out outV1);
				}
				_stream.DataState = o;
				return r;
			}
		}
		/// <summary>
		/// Numbers optionally followed by a name as the last operand; with no operands it yields an
		/// empty array and succeeds.
		/// </summary>
		public override bool ReadOperandDoubleOptionalName(ref double[] outV0, out string outV1)
		{
			outV1 = null;
			int operandCount = _stream.OperandCount;
			if (operandCount <= 0)
			{
				if (outV0 == null || outV0.Length != 0)
					outV0 = new double[0];
				return true;
			}
			OperandInStream operand, operand0;
			if (!_stream.GetOperandInStream(1, out operand0) || !_stream.GetOperandInStream(operandCount, out operand))
				return false;
			// If operand 1 is a name, the numbers are the operands before it: three operands
			// ending in a name give two numbers.
			int numberCount = (operand0.TokenType == TokenType.Name ? operandCount - 1 : operandCount);
			// operand is the first operand here, so this tests whether all operands lie in the
			// current object.
			if (operand.Start >= _streamStart)
			{
				if (operand0.TokenType == TokenType.Name && !_stream.ReadName(_streamStart, ref operand0, out outV1))
					return false;
				if (outV0 == null || outV0.Length != numberCount)
					outV0 = new double[numberCount];
				if (numberCount <= 0)
					return true;
				if (operand.TokenType != TokenType.Number)
					return false;
				for (int i = 0; i < numberCount - 1; ++i)
				{
					if (!ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV0[i], TokenType.Number, operandCount - 1 - i))
						return false;
				}
				return _stream.ReadDouble(_streamStart, ref operand, out outV0[numberCount - 1]);
			}
			else
			{
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				int iObj = SetStreamBackward(ref streamStart, ref operand);
				if (outV0 == null || outV0.Length != numberCount)
					outV0 = new double[numberCount];
				if (numberCount > 0)
				{
					for (int i = 0; i < numberCount - 1; ++i)
					{
						if (!ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV0[i], TokenType.Number, operandCount - 1 - i, ref iObj))
						{
							_stream.DataState = o;
							return false;
						}
					}
					if (!_stream.ReadDouble(streamStart, ref operand, out outV0[numberCount - 1]))
					{
						_stream.DataState = o;
						return false;
					}
				}
				// The name is read last in this path and may sit in a later object, so the reader
				// moves forward to it.
				bool r = true;
				if (operand0.TokenType == TokenType.Name)
				{
					SetStreamForward(ref streamStart, ref operand0, ref iObj);
					r = _stream.ReadName(streamStart, ref operand0, out outV1);
				}
				_stream.DataState = o;
				return r;
			}
		}
		/// <summary>
		/// A name followed by either a name or a dictionary operand, whose parsed value is taken
		/// from the operand's Dict.
		/// </summary>
		public override bool ReadOperandNameNameOrDict(out string outV0, out string outV1, out DictAtom outV1Dict)
		{
			outV1 = null;
			outV1Dict = null;
			OperandInStream operand;
			if (!_stream.GetOperandInStream(2, out operand) || operand.TokenType != TokenType.Name)
			{
				outV0 = null;
				return false;
			}
			if (operand.Start >= _streamStart)
			{
				return (_stream.ReadName(_streamStart, ref operand, out outV0)
					&& _stream.GetOperandInStream(1, out operand)
					&& (operand.TokenType == TokenType.Name
						? _stream.ReadName(_streamStart, ref operand, out outV1)
						: operand.TokenType == TokenType.Dictionary && (outV1Dict = operand.Dict) != null));
			}
			else
			{
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				int iObj = SetStreamBackward(ref streamStart, ref operand);
				bool r = false;
				if (_stream.ReadName(streamStart, ref operand, out outV0)
					&& _stream.GetOperandInStream(1, out operand))
				{
					if (operand.TokenType == TokenType.Name)
					{
						SetStreamForward(ref streamStart, ref operand, ref iObj);
						r = _stream.ReadName(streamStart, ref operand, out outV1);
					}
					else
						r = (outV1Dict = operand.Dict) != null;
				}
				_stream.DataState = o;
				return r;
			}
		}
		/// <summary>
		/// Accepts a literal or hex string as the single operand; an operand shorter than two is
		/// rejected before its type is checked.
		/// </summary>
		public override bool ReadOperandString(out string outV)
		{
			OperandInStream operand;
			if (!_stream.GetOperandInStream(1, out operand) || operand.Length < 2)
			{
				outV = null;
				return false;
			}
			if (operand.Start >= _streamStart)
			{
				if (operand.TokenType == TokenType.LiteralString)
					return _stream.ReadLiteralString(_streamStart, ref operand, out outV);
				else if (operand.TokenType == TokenType.HexString)
					return _stream.ReadHexString(_streamStart, ref operand, out outV);
				outV = null;
				return false;
			}
			else
			{
				if (operand.TokenType != TokenType.LiteralString && operand.TokenType != TokenType.HexString)
				{
					outV = null;
					return false;
				}
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				SetStreamBackward(ref streamStart, ref operand);
				bool r = (operand.TokenType == TokenType.LiteralString
					? _stream.ReadLiteralString(streamStart, ref operand, out outV)
					: _stream.ReadHexString(streamStart, ref operand, out outV));
				_stream.DataState = o;
				return r;
			}
		}
		/// <summary>
		/// Two numbers and then a string. The second number's follower is fetched without a type
		/// check, because either kind of string is accepted.
		/// </summary>
		public override bool ReadOperandDoubleString(out double outV0, out double outV1, out string outV2)
		{
			outV1 = 0;
			outV2 = null;
			OperandInStream operand;
			if (!_stream.GetOperandInStream(3, out operand) || operand.TokenType != TokenType.Number)
			{
				outV0 = 0;
				return false;
			}
			if (operand.Start >= _streamStart)
			{
				if (ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV0, TokenType.Number, 2) &&
					ReadDoubleAndGetNextOperand(_streamStart, ref operand, out outV1, 1))
				{
					if (operand.TokenType == TokenType.LiteralString)
						return _stream.ReadLiteralString(_streamStart, ref operand, out outV2);
					else
						return (operand.TokenType == TokenType.HexString && _stream.ReadHexString(_streamStart, ref operand, out outV2));
				}
				return false;
			}
			else
			{
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				int iObj = SetStreamBackward(ref streamStart, ref operand);
				bool r = (ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV0, TokenType.Number, 2, ref iObj)
					&& ReadDoubleAndForwardNextOperand(ref streamStart, ref operand, out outV1, 1, ref iObj)
					&& (operand.TokenType == TokenType.LiteralString
						? _stream.ReadLiteralString(streamStart, ref operand, out outV2)
						: operand.TokenType == TokenType.HexString
							&& _stream.ReadHexString(streamStart, ref operand, out outV2)));
				_stream.DataState = o;
				return r;
			}
		}
		/// <summary>
		/// A single array of numbers and strings, using the same continuation loop as
		/// ReadOperandDoubleArray when the array spans objects.
		/// </summary>
		public override bool ReadOperandDoubleStringArray(out List<double> outList, out List<string> outStringList)
		{
			outList = null;
			outStringList = null;

			OperandInStream operand;
			if (!_stream.GetOperandInStream(1, out operand) || operand.TokenType != TokenType.Array)
				return false;
			bool incomplete = false;
			if (operand.Start >= _streamStart)
			{
				return (_stream.ReadDoubleStringArray(_streamStart, ref incomplete, ref operand, ref outList, ref outStringList)
					&& !incomplete);
			}
			else
			{
				UnmanagedDataState o = _stream.DataState;
				long streamStart = _streamStart;
				int iObj = SetStreamBackward(ref streamStart, ref operand);
				for (; ; )
				{
					if (!_stream.ReadDoubleStringArray(streamStart, ref incomplete, ref operand, ref outList, ref outStringList))
					{
						_stream.DataState = o;
						return false;
					}
					if (!incomplete)
						break;
					streamStart += _lengthList[iObj];
					++iObj;
					IntPtr stream = IntPtr.Zero;
					uint length = 0;
					_objList[iObj].GetStreamRawData(out stream, out length);
					_stream.Reset(stream, length, (uint)(operand.Start - streamStart));
				}
				_stream.DataState = o;
				return true;
			}
		}

		/// <summary>
		/// Collects tokens as operands until an operator is found. An End token while objects
		/// remain is not final: the next object is entered and scanning continues with the same
		/// state, so operands can span object boundaries. At the last object, End goes to
		/// ToContentOperator like any other token.
		/// </summary>
		public override ContentOperator ReadOperator(Page page, out string outOp)
		{
			_stream.ClearOperands();
			OperatorReadState state = new OperatorReadState();
			for (; ; )
			{
				// The read state is given the start offset of each newly entered object.
				state.StreamStart = _streamStart;
				for (; ; )
				{
					uint tokenPos;
					TokenType tokenType = _stream.ReadOperatorToken(page, out outOp, ref state, out tokenPos);
					if (tokenType == TokenType.End && _objIndex < _objList.Length)
						break;
					else if (tokenType == TokenType.Error)
					{
						CheckError(ContentOperator.Error, outOp);
						return ContentOperator.Error;
					}
					ContentOperator rv = UnmanagedContentStream.ToContentOperator(outOp, tokenType);
					CheckError(rv, outOp);
					// NotAnOperator and Unknown tokens are kept as operands rather than ending the
					// scan.
					if (rv != ContentOperator.NotAnOperator && rv != ContentOperator.Unknown)
						return rv;
					_stream.AddOperand(tokenType, ref state, tokenPos);
				}
				SeekToNextObject();
			}
		}

		/// <summary>
		/// iNext selects the next operand by its index counted back from the operator.
		/// </summary>
		private bool ReadDoubleAndGetNextOperand(long streamStart, ref OperandInStream operand, out double outV, int iNext)
		{
			return (_stream.ReadDouble(streamStart, ref operand, out outV)
				&& _stream.GetOperandInStream(iNext, out operand));
		}
		private bool ReadDoubleAndGetNextOperand(long streamStart, ref OperandInStream operand, out double outV, TokenType nextTokenType, int iNext)
		{
			return (ReadDoubleAndGetNextOperand(streamStart, ref operand, out outV, iNext)
				&& operand.TokenType == nextTokenType);
		}
		/// <summary>
		/// Also moves the reader forward when the next operand begins in a later object;
		/// streamStart and iObj follow the loaded object.
		/// </summary>
		private bool ReadDoubleAndForwardNextOperand(ref long streamStart, ref OperandInStream operand, out double outV, int iNext, ref int iObj)
		{
			if (!ReadDoubleAndGetNextOperand(streamStart, ref operand, out outV, iNext))
				return false;
			SetStreamForward(ref streamStart, ref operand, ref iObj);
			return true;
		}
		private bool ReadDoubleAndForwardNextOperand(ref long streamStart, ref OperandInStream operand, out double outV, TokenType nextTokenType, int iNext, ref int iObj)
		{
			if (!ReadDoubleAndGetNextOperand(streamStart, ref operand, out outV, nextTokenType, iNext))
				return false;
			SetStreamForward(ref streamStart, ref operand, ref iObj);
			return true;
		}
		/// <summary>
		/// Steps back from the current object, subtracting each earlier length, until it reaches
		/// the object where operand starts or object 0. It then loads that object at the operand's
		/// offset and returns its index: with lengths 100, 50 and 80, current object 2 and start
		/// 120, it stops at object 1 with offset 20.
		/// </summary>
		private int SetStreamBackward(ref long streamStart, ref OperandInStream operand)
		{
			int i = _objIndex - 1;
			do
			{
				streamStart -= _lengthList[--i];
			} while (operand.Start < streamStart && i > 0);

			IntPtr stream = IntPtr.Zero;
			uint length = 0;
			_objList[i].GetStreamRawData(out stream, out length);
			_stream.Reset(stream, length, (uint)(operand.Start - streamStart));
			return i;
		}
		/// <summary>
		/// Leaves the reader alone when operand starts in object iObj. Otherwise it advances iObj,
		/// adding lengths, to the object containing the operand and loads it at the in-object
		/// offset.
		/// </summary>
		private void SetStreamForward(ref long streamStart, ref OperandInStream operand, ref int iObj)
		{
			if (operand.Start < streamStart + _lengthList[iObj])
				return;
			do
			{
				streamStart += _lengthList[iObj];
				iObj = iObj + 1;
			} while (operand.Start >= streamStart + _lengthList[iObj]);

			IntPtr stream = IntPtr.Zero;
			uint length = 0;
			_objList[iObj].GetStreamRawData(out stream, out length);
			_stream.Reset(stream, length, (uint)(operand.Start - streamStart));
		}

		/// <summary>
		/// Adds the finished object's length to _streamStart and loads object _objIndex from its
		/// start; callers check that an object remains.
		/// </summary>
		private void SeekToNextObject()
		{
			_streamStart += _stream.Length;
			IntPtr stream = GetStreamRawData(_objIndex);
			_stream.Reset(stream, _lengthList[_objIndex], 0);
			++_objIndex;
			if (_lengthListSize < _objIndex)
				_lengthListSize = _objIndex;
		}
	}
}
