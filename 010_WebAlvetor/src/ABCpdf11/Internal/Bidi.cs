/*
 * Reorders text between logical and visual order by splitting it into runs of one direction and
 * reversing each right-to-left run. Append looks up each character's Unicode bidi class, resolves
 * weak classes with a reduced set of the W1–W7 rules, and starts a new run whenever the resolved
 * direction changes. Flush writes the pending run to Text, then pops any runs held back on the
 * stack. A run at the end of a fragment whose direction differs from the base is held back, so it
 * is written after whatever the next Flush emits. Text must be set before Append or Flush; Convert
 * does this for a single string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WebAlvetor.ABCpdf11.Internal
{
	internal sealed class Bidi
	{
		public enum ConversionType
		{
			CharsToGlyphs,
			GlyphsToChars
		}
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
		}
		/// <summary>
		/// With GlyphsToChars the classes are resolved over the fragment in reverse order, so the
		/// backward-looking rules see the characters that follow in the input.
		/// </summary>
		public ConversionType Conversion { get; set; }
		public Direction BaseDirection { get; set; }
		public Direction CurrentDirection { get; set; }
		public StringBuilder Text { get; set; }
		private List<UnicodeBidiClass> _bidis = new List<UnicodeBidiClass>();
		private List<char> _chars = new List<char>();
		private StringBuilder _span = new StringBuilder();
		/// <summary>
		/// Null by default, which turns position tracking off. When set, Append adds a -1
		/// placeholder for each fragment, and Flush replaces it with a Text index.
		/// </summary>
		public List<int> StartPositions;
		/// <summary>
		/// Holds runs that ended a fragment against the base direction, each paired with its
		/// fragment's StartPositions index (-1 when not tracking). The next Flush empties it,
		/// newest first.
		/// </summary>
		private Stack<Tuple<StringBuilder, int>> _stack = new Stack<Tuple<StringBuilder, int>>();

		private Bidi()
		{
		}
		public Bidi(ConversionType conversion, Direction baseDirection)
		{
			Conversion = conversion;
			BaseDirection = baseDirection;
			CurrentDirection = baseDirection;
		}
		/// <summary>
		/// Replaces any earlier Text; the final Flush writes the last run and any held-back runs.
		/// </summary>
		public string Convert(string inText)
		{
			Text = new StringBuilder();
			Append(inText);
			Flush();
			return Text.ToString();
		}
		public void Append(string fragment)
		{
			if (StartPositions != null)
			{
				StartPositions.Add(-1);
			}
			LoadBidiTypes(fragment);
			ResolveBidiTypes();
			for (int n = 0; n < _chars.Count; n++)
			{
				Direction dir = CurrentDirection;
				// The index is offset by one because slot 0 of _bidis holds the context class.
				// Classes not listed here, including the first-strong and pop isolates, keep the
				// current direction, so they join the run around them.
				switch (_bidis[n + 1])
				{
					case UnicodeBidiClass.LeftToRight: dir = Direction.LeftToRight; break;
					case UnicodeBidiClass.RightToLeft: dir = Direction.RightToLeft; break;
					case UnicodeBidiClass.ArabicLetter: dir = Direction.RightToLeft; break;
					case UnicodeBidiClass.ArabicNumber: dir = Direction.LeftToRight; break;
					case UnicodeBidiClass.EuropeanNumber: dir = Direction.LeftToRight; break;
					case UnicodeBidiClass.EuropeanSeparator: dir = Direction.LeftToRight; break;
					case UnicodeBidiClass.EuropeanTerminator: dir = Direction.LeftToRight; break;
					case UnicodeBidiClass.CommonSeparator: dir = Direction.LeftToRight; break;
					case UnicodeBidiClass.ParagraphSeparator: dir = BaseDirection; break;
					case UnicodeBidiClass.SegmentSeparator: dir = BaseDirection; break;
					case UnicodeBidiClass.WhiteSpace: dir = BaseDirection; break;
					case UnicodeBidiClass.OtherNeutral: dir = BaseDirection; break;
					case UnicodeBidiClass.LeftToRightEmbedding: dir = Direction.LeftToRight; break;
					case UnicodeBidiClass.RightToLeftEmbedding: dir = Direction.RightToLeft; break;
					case UnicodeBidiClass.LeftToRightOverride: dir = Direction.LeftToRight; break;
					case UnicodeBidiClass.RightToLeftOverride: dir = Direction.RightToLeft; break;
					case UnicodeBidiClass.LeftToRightIsolate: dir = Direction.LeftToRight; break;
					case UnicodeBidiClass.RightToLeftIsolate: dir = Direction.RightToLeft; break;
					case UnicodeBidiClass.FirstStrongIsolate: break;
					case UnicodeBidiClass.PopDirectionalIsolate: break;
					case UnicodeBidiClass.NonspacingMark: dir = Direction.LeftToRight; break;
					case UnicodeBidiClass.BoundaryNeutral: dir = Direction.LeftToRight; break;
				}
				// A change of direction closes the run so far before this char starts the new one.
				if (dir != CurrentDirection)
				{
					Flush();
					CurrentDirection = dir;
				}
				_span.Append(_chars[n]);
			}
			if (_span.Length > 0)
			{
				if (CurrentDirection == BaseDirection)
				{
					Flush();
				}
				else
				{
					// Stores which StartPositions entry belongs to this run, so Flush can fill it
					// in later even after further fragments have added entries.
					int stack = StartPositions == null ? -1 : StartPositions.Count - 1;
					_stack.Push(new Tuple<StringBuilder, int>(_span, stack));
					_span = new StringBuilder();
				}
			}
		}
		private void LoadBidiTypes(string fragment)
		{
			// Slot 0 carries the last class of the previous fragment, or the base direction on the
			// first call, so that the backward-looking rules below can see across fragment
			// boundaries. _bidis therefore always holds one more entry than there are UTF-16 chars.
			UnicodeBidiClass dir = (_bidis.Count > 0 ? _bidis[_bidis.Count - 1] : (BaseDirection == Direction.LeftToRight ? UnicodeBidiClass.LeftToRight : UnicodeBidiClass.RightToLeft));
			_bidis.Clear();
			_bidis.Add(dir);
			_chars.Clear();
			for (int n = 0; n < fragment.Length; n++)
			{
				// Both halves of a pair get the class of the combined code point and stay
				// adjacent, so they never fall into different runs. Char.ConvertToUtf32 throws on
				// a lone surrogate.
				bool isSurrogatePair = Char.IsSurrogatePair(fragment, n);
				UnicodeBidiClass b = NDoc.GetUnicodeBidiClass((uint)Char.ConvertToUtf32(fragment, n));
				_bidis.Add(b);
				_chars.Add(fragment[n]);
				if (isSurrogatePair)
				{
					_bidis.Add(b);
					_chars.Add(fragment[n + 1]);
					n++;
				}
			}
		}
		private void ResolveBidiTypes()
		{
			// flip
			if (Conversion == ConversionType.GlyphsToChars)
			{
				// Moving the context slot to the end and reversing puts it back at index 0, ahead
				// of the reversed chars: [c,a,b,d] becomes [c,a,b,d,c], then [a,b,d,c], then
				// [c,d,b,a]. The same three steps at the end restore [c,a,b,d].
				_bidis.Add(_bidis[0]);
				_bidis.RemoveAt(0);
				_bidis.Reverse();
			}
			// W1 - non spacing marks
			for (int n = 1; n < _bidis.Count; n++)
			{
				if (_bidis[n] == UnicodeBidiClass.NonspacingMark)
				{
					// A mark at the end takes the previous class, because the default OtherNeutral
					// is not an isolate.
					UnicodeBidiClass next = n + 1 < _bidis.Count ? _bidis[n + 1] : UnicodeBidiClass.OtherNeutral;
					if (next == UnicodeBidiClass.LeftToRightIsolate || next == UnicodeBidiClass.RightToLeftIsolate || next == UnicodeBidiClass.FirstStrongIsolate || next == UnicodeBidiClass.PopDirectionalIsolate)
					{
						_bidis[n] = UnicodeBidiClass.OtherNeutral;
					}
					else
					{
						_bidis[n] = _bidis[n - 1];
					}
				}
			}
			// W2 - numbers after arabic letters
			for (int n = 1; n < _bidis.Count; n++)
			{
				if (_bidis[n] == UnicodeBidiClass.EuropeanNumber)
				{
					// Setting search to -1 ends the loop. The scan can reach slot 0, so context
					// from the previous fragment counts.
					for (int search = n - 1; search >= 0; search--)
					{
						UnicodeBidiClass when = _bidis[search];
						if (when == UnicodeBidiClass.LeftToRight || when == UnicodeBidiClass.RightToLeft)
						{
							search = -1;
						}
						else if (when == UnicodeBidiClass.ArabicLetter)
						{
							_bidis[n] = UnicodeBidiClass.ArabicNumber;
							search = -1;
						}
					}
				}
			}
			// W3 - arabic letters become RTL
			for (int n = 1; n < _bidis.Count; n++)
			{
				if (_bidis[n] == UnicodeBidiClass.ArabicLetter)
				{
					_bidis[n] = UnicodeBidiClass.RightToLeft;
				}
			}
			// W4 - punctuation
			for (int n = 1; n < _bidis.Count - 1; n++)
			{
				if (_bidis[n] == UnicodeBidiClass.EuropeanSeparator && (_bidis[n - 1] == UnicodeBidiClass.EuropeanNumber && _bidis[n + 1] == UnicodeBidiClass.EuropeanNumber))
				{
					_bidis[n] = UnicodeBidiClass.EuropeanNumber;
				}
				if (_bidis[n] == UnicodeBidiClass.CommonSeparator)
				{
					if ((_bidis[n - 1] == UnicodeBidiClass.EuropeanNumber && _bidis[n + 1] == UnicodeBidiClass.EuropeanNumber))
					{
						_bidis[n] = UnicodeBidiClass.EuropeanNumber;
					}
					else if ((_bidis[n - 1] == UnicodeBidiClass.ArabicNumber && _bidis[n + 1] == UnicodeBidiClass.ArabicNumber))
					{
						_bidis[n] = UnicodeBidiClass.ArabicNumber;
					}
				}
			}
			// W5 - european terminator becomes european number
			for (int n = 1; n < (_bidis.Count); n++)
			{
				if (_bidis[n] == UnicodeBidiClass.EuropeanTerminator)
				{
					if (_bidis[n - 1] == UnicodeBidiClass.EuropeanNumber)
					{
						_bidis[n] = UnicodeBidiClass.EuropeanNumber;
						continue;
					}
					if (n + 1 < _bidis.Count && _bidis[n + 1] == UnicodeBidiClass.EuropeanNumber)
					{
						_bidis[n] = UnicodeBidiClass.EuropeanNumber;
					}
				}
			}
			// W6 - remaining separators and terminators become other neutral
			for (int n = 1; n < _bidis.Count; n++)
			{
				switch (_bidis[n])
				{
					case UnicodeBidiClass.EuropeanSeparator:
					case UnicodeBidiClass.EuropeanTerminator:
					case UnicodeBidiClass.CommonSeparator:
					case UnicodeBidiClass.ParagraphSeparator:
					case UnicodeBidiClass.SegmentSeparator:
						_bidis[n] = UnicodeBidiClass.OtherNeutral;
						break;
				}
			}
			// W7 - european numbers take the preceding strong direction
			for (int n = 1; n < (_bidis.Count); n++)
			{
				// A number with no L or R before it, not even in slot 0, stays EuropeanNumber,
				// which Append maps to left-to-right.
				if (_bidis[n] == UnicodeBidiClass.EuropeanNumber)
				{
					for (int search = n - 1; search >= 0; search--)
					{
						switch (_bidis[search])
						{
							case UnicodeBidiClass.LeftToRight:
								_bidis[n] = UnicodeBidiClass.LeftToRight; search = -1;
								break;
							case UnicodeBidiClass.RightToLeft:
								_bidis[n] = UnicodeBidiClass.RightToLeft; search = -1;
								break;
						}
					}
				}
			}
			// flip
			if (Conversion == ConversionType.GlyphsToChars)
			{
				_bidis.Add(_bidis[0]);
				_bidis.RemoveAt(0);
				_bidis.Reverse();
			}
		}
		public void Flush()
		{
			// For a right-to-left run, the recorded position is that of its last appended char,
			// which is its first logical char after reversal. For example, Text length 10 and span
			// "abc" give "cba" at 10–12, so the position is 12.
			int pos = Text.Length;
			if (CurrentDirection == Direction.RightToLeft)
			{
				Reverse(_span);
				pos += (_span.Length - 1);
			}
			Text.Append(_span);
			_span.Clear();
			if (StartPositions != null)
			{
				// Each Flush overwrites the newest entry, including flushes caused by direction
				// changes within a fragment.
				StartPositions[StartPositions.Count - 1] = pos;
			}
			while (_stack.Count > 0)
			{
				Tuple<StringBuilder, int> fragment = _stack.Pop();
				int pos2 = Text.Length;
				// Whether a held-back run is reversed depends on CurrentDirection at this Flush.
				if (CurrentDirection == Direction.RightToLeft)
				{
					Reverse(fragment.Item1);
					pos2 += (fragment.Item1.Length - 1);
				}
				Text.Append(fragment.Item1);
				if (StartPositions != null)
				{
					StartPositions[fragment.Item2] = pos2;
				}
			}
		}
		private static void Reverse(StringBuilder builder)
		{
			int to = builder.Length - 1;
			// Swaps pairs from both ends and stops at the middle. For length 5, to is 4, so 0↔4
			// and 1↔3 are swapped and index 2 stays.
			for (int from = 0; from < (to - from); from++)
			{
				char tmp = builder[from];
				builder[from] = builder[to - from];
				builder[to - from] = tmp;
			}
		}
	}
}
