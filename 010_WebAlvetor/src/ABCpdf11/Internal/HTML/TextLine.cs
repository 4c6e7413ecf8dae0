/*
 * Turns one line of positioned text runs into an HTML fragment. The fragment is an outer span in
 * the line's most common style, holding absolutely positioned divs of text. The constructor reads
 * the line's metrics from the runs and sets up a fragment XmlWriter that writes into a
 * StringBuilder. Write walks the runs in order and appends their characters. Gaps become space
 * characters or leftover letter-spacing, and span open and close markers are recorded at text
 * offsets. A gap wider than the threshold flushes the current div and starts a new one at the
 * gap's end.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;
namespace WebAlvetor.ABCpdf11.Internal.HTML
{
	internal sealed class TextLine : IDisposable
	{
		private HTMLExporter mExporter;

		private TextRun[] mTextRuns;

		/// <summary>
		/// Horizontal distance in the current div that is not written as space characters; WriteDiv
		/// spreads it over the characters as letter-spacing.
		/// </summary>
		private double mCollatedExtraSpace;
		private StringBuilder mCollatedText = new StringBuilder();
		/// <summary>
		/// Open and close markers, each holding an offset into mCollatedText, kept in the order
		/// they were added; WriteDiv uses them and then clears the list.
		/// </summary>
		private List<TextModification> mMods = new List<TextModification>();

		private double mSpaceWidth;
		private StringBuilder mXmlText = new StringBuilder();
		private XmlWriter mWriter;

		private double mStartPos;
		private double mEndPos;
		private double mTop;
		private double mBase;
		private Exporters.Font mFont;
		private CssStyle mStyle;
		private uint mId;

		/// <summary>
		/// Gap threshold in points; when the space width is positive it is scaled by that width
		/// instead.
		/// </summary>
		private const double MinRunDistance = 4; // in points

		public TextLine(HTMLExporter inExporter, TextRun[] inTextRuns)
		{
			mExporter = inExporter;
			mTextRuns = inTextRuns;
			CalculateLineMetrics();
			// The exporter's settings are cloned so the changes below do not reach the exporter's
			// own writer.
			XmlWriterSettings lSettings = inExporter.Writer.Settings;
			if (lSettings != null)
				lSettings = lSettings.Clone();
			else
				lSettings = new XmlWriterSettings();
			lSettings.Indent = false;
			lSettings.NewLineOnAttributes = false;
			lSettings.ConformanceLevel = ConformanceLevel.Fragment;
			lSettings.OmitXmlDeclaration = true;
			mWriter = XmlWriter.Create(mXmlText, lSettings);
		}

		public void Dispose()
		{
			if (mWriter != null) mWriter.Close();
		}

		public void Write()
		{
			// The outer span gets no class when the line style matches the default page style;
			// white-space:pre keeps runs of spaces visible.
			OpenSpan((mStyle.Hash == mExporter.DefaultPageStyle.Hash) ? null : mStyle, null);
			{
				mWriter.WriteAttributeString("style", "white-space:pre;");
				for (int i = 0; i < mTextRuns.Length; ++i) AddTextForRun(i);
				// Divs may already have been written inside AddTextForRun when gaps were too wide;
				// this call writes whatever text is left.
				WriteDiv();
				CloseSpan();
			}
		}

		public uint Id { get { return mId; } }

		public XmlWriter Writer { get { return mWriter; } }

		public StringBuilder XmlText
		{
			get
			{
				// The writer buffers its output, so it must be flushed before the builder holds
				// the complete text.
				mWriter.Flush();
				return mXmlText;
			}
		}

		public CssStyle Style { get { return mStyle; } }

		/// <summary>
		/// A marker at a character offset that opens a span for a run's style or baseline, or
		/// closes such a span.
		/// </summary>
		sealed class TextModification
		{
			[Flags]
			public enum What
			{
				None = 0,
				OpenSpan = 1 << 0,
				CloseSpan = 1 << 1
			}

			What mMods;
			int mPos;
			TextRun mRun;
			TextLine mLine;

			public TextModification(TextLine inLine, TextRun inRun, int inPos)
			{
				mMods = What.None;
				mLine = inLine;
				mRun = inRun;
				mPos = inPos;
			}

			public TextModification(What inMods, TextLine inLine, TextRun inRun, int inPos)
			{
				mMods = inMods;
				mLine = inLine;
				mRun = inRun;
				mPos = inPos;
			}

			public TextModification CreateCloseMod(int inPos)
			{
				TextModification lMod = new TextModification(mLine, mRun, inPos);
				lMod.mMods |= CloseMod;
				return lMod;
			}

			/// <summary>
			/// Only an open marker has a matching close; for any other marker this returns None.
			/// </summary>
			public What CloseMod { get { return ((Mods & What.OpenSpan) == What.OpenSpan) ? What.CloseSpan : What.None; } }

			public void Write()
			{
				if ((Mods & What.OpenSpan) == What.OpenSpan)
					mLine.OpenSpan((mRun.Style.Hash == mLine.Style.Hash) ? null : mRun.Style, mRun);
				else if ((Mods & What.CloseSpan) == What.CloseSpan)
					mLine.CloseSpan();
			}
			public What Mods { get { return mMods; } }
			public int Pos
			{
				get { return mPos; }
				set { mPos = value; }
			}
			public TextRun Run { get { return mRun; } }
		}

		public void OpenSpan(CssStyle inStyle, TextRun inRun)
		{
			mWriter.WriteStartElement("span");
			if (inStyle != null) mWriter.WriteAttributeString("class", inStyle.ClassName);
			if (inRun != null)
			{
				// The baseline offset is rounded to whole points and applied as a relative top
				// shift; for example, a run base of 102.4 on a line base of 100 gives top:2pt.
				double lDist = Math.Round(inRun.Base - mBase, 0);
				if (lDist != 0.0) mWriter.WriteAttributeString("style", string.Format("position:relative;left:0pt;top:{0}pt;", TextUtils.MakeString(lDist)));
			}
		}
		public void CloseSpan()
		{
			mWriter.WriteFullEndElement();
		}

		/// <summary>
		/// Needs at least one run. The chosen style is the one used by the most runs; on a tie, the
		/// first style to reach that count wins. mId becomes the largest run id.
		/// </summary>
		private void CalculateLineMetrics()
		{
			mStartPos = mTextRuns[0].Left;
			mEndPos = mTextRuns[0].Right;
			mSpaceWidth = mTextRuns[0].SpaceWidth;

			mTop = mTextRuns[0].Top;
			mBase = mTextRuns[0].Base;

			Dictionary<CssStyle, List<TextRun>> lStyles = new Dictionary<CssStyle, List<TextRun>>();
			foreach (TextRun lRun in mTextRuns)
			{
				List<TextRun> lStyleRuns;
				if (!lStyles.TryGetValue(lRun.Style, out lStyleRuns)) lStyles.Add(lRun.Style, lStyleRuns = new List<TextRun>());
				lStyleRuns.Add(lRun);
				if (lRun.Id > mId) mId = lRun.Id;
			}
			int lStyleCount = 0;
			foreach (CssStyle lStyle in lStyles.Keys)
			{
				List<TextRun> lRuns = lStyles[lStyle];
				if (lRuns.Count > lStyleCount)
				{
					mStyle = lStyle;
					mFont = lRuns[0].Font;
					lStyleCount = lRuns.Count;
				}
			}
		}

		private void WriteDiv()
		{
			if (mCollatedText.Length == 0) return;

			// When exactly two markers wrap the whole text (open at 0, its close at the end), the
			// span is folded into the div: the div takes that run's top and class, and the text is
			// written with no inner span.
			TextRun lProperties = (mMods.Count == 2 && mMods[0].Pos == 0 && mMods[1].Pos == mCollatedText.Length && mMods[0].CloseMod == mMods[1].Mods) ? mMods[0].Run : null;

			mWriter.WriteStartElement("div");
			StringBuilder lStyle = new StringBuilder();
			lStyle.AppendFormat("position:absolute;top:{0}pt;left:{1}pt;z-index:{2};", TextUtils.MakeString((lProperties == null) ? mTop: lProperties.Top), TextUtils.MakeString(mStartPos), TextUtils.MakeString((double)mId));
			// Extra space per character, divided by the font size, gives the spacing in em. For
			// example, 6pt spread over 20 characters at a 12pt font gives 0.3 / 12 = 0.025em.
			double lLetterSpace = (mCollatedText.Length <= 0) ? 0.0 : Math.Round(1 / mStyle.FontSize * (mCollatedExtraSpace / mCollatedText.Length), 3);
			if (lLetterSpace != 0.0) lStyle.AppendFormat("letter-spacing:{0}em;", TextUtils.MakeString(lLetterSpace));
			mWriter.WriteAttributeString("style", lStyle.ToString());
			if (lProperties != null && lProperties.Style.Hash != mStyle.Hash) mWriter.WriteAttributeString("class", lProperties.Style.ClassName);
			if (mMods.Count == 0 || lProperties != null)
				WriteBidiString(mWriter, mCollatedText.ToString());
			else
			{
				// Before each marker at offset i, the text not yet written is output, then the
				// marker itself. Markers sitting at the very end are handled after the loop.
				int lModIdx = 0;
				int lLastIdx = 0;
				for (int i = 0; i < mCollatedText.Length; ++i)
					while (lModIdx < mMods.Count && mMods[lModIdx].Pos == i)
					{
						if (i > lLastIdx)
						{
							WriteBidiString(mWriter, mCollatedText.ToString().Substring(lLastIdx, i - lLastIdx));
							lLastIdx = i;
						}
						mMods[lModIdx++].Write();
					}
				WriteBidiString(mWriter, mCollatedText.ToString().Substring(lLastIdx));
				if (lModIdx < mMods.Count && mMods[lModIdx].Pos == mCollatedText.Length) mMods[lModIdx++].Write();
			}
			mWriter.WriteFullEndElement();
			// Reset the per-div state so the next div starts empty at offset 0.
			mCollatedText = new StringBuilder();
			mCollatedExtraSpace = 0;
			mMods.Clear();
		}

		private void WriteBidiString(XmlWriter inWriter, string inText)
		{
			mExporter.BidiConverter.CurrentDirection = Bidi.Direction.LeftToRight;
			inWriter.WriteString(mExporter.BidiConverter.Convert(inText));
		}

		private bool DistanceTooFar(TextRun inRun)
		{
			double lDist = inRun.Left - mEndPos;
			return DistanceTooFar(lDist);
		}
		private bool DistanceTooFar(double distance)
		{
			// With a space width of 3, the threshold is 12pt; with a zero or negative width, it is
			// 4pt.
			return (mSpaceWidth > 0) ? distance > MinRunDistance * mSpaceWidth : distance > MinRunDistance;
		}

		private void AddSpaces(double inCurrentPos, double inTotalDist, TextModification inMod)
		{
			if (inTotalDist <= 0) return;
			if (DistanceTooFar(inTotalDist))
			{
				// An open span cannot cross divs. If nothing follows the open marker, the marker
				// is dropped; otherwise a close marker is added. The open marker is then re-added
				// at offset 0 of the new div.
				if (inMod != null)
				{
					if (inMod.Pos == mCollatedText.Length) // no chars added since open
						mMods.Remove(inMod);
					else // add close mod to end of current runs
						mMods.Add(inMod.CreateCloseMod(mCollatedText.Length));
				}
				WriteDiv();
				if (inMod != null) // restart mods
				{
					inMod.Pos = 0;
					mMods.Add(inMod);
				}
				mStartPos = inCurrentPos + inTotalDist;
			}
			else if (mSpaceWidth != 0)
			{
				// For example, a 7pt gap with a 3pt space gives 2 spaces and adds 1pt to the extra
				// space.
				int lCount = (int)Math.Round(inTotalDist / mSpaceWidth, 0);
				mCollatedExtraSpace += inTotalDist - mSpaceWidth * lCount;
				while (lCount-- > 0) mCollatedText.Append(' ');
			}
		}

		private void AddTextForRun(int inIdx)
		{
			TextRun lRun = mTextRuns[inIdx];

			// Pitch(-1) counts toward the gap before the first character. For later runs, the
			// distance from the previous run's right edge is added as well.
			double lDist = lRun.Pitch(-1);
			if (inIdx > 0) // we have a previous run
			{
				mSpaceWidth = lRun.SpaceWidth;
				lDist += lRun.Left - mEndPos;
			}

			if (lDist > 0) AddSpaces((inIdx > 0) ? mEndPos : lRun.Left, lDist, null);

			// A span is needed when the run's style differs from the line style, or when its
			// baseline differs after rounding to 4 places.
			bool lNeedsTag = lRun.Style.Hash != mStyle.Hash;
			if (!lNeedsTag)
			{
				double lBaseDist = Math.Round(lRun.Base - mBase, 4);				
				if (lBaseDist != 0.0) lNeedsTag = true;
			}

			TextModification lStartMod = null;
			if (lNeedsTag)
			{
				lStartMod = new TextModification(TextModification.What.OpenSpan, this, lRun, mCollatedText.Length);
				mMods.Add(lStartMod);
			}

			for (int i = 0; i < lRun.Chars.Length; ++i)
			{
				mCollatedText.Append(lRun.Chars[i]);

				double lPitch = lRun.Pitch(i);
				if (i == lRun.Chars.Length - 1 && inIdx < mTextRuns.Length - 1) // last char before a chunk boundary, increase the pitch if the resulting string would overlap the next chunk (aligned at the right edge)
				{
					double lNextOverlap = mTextRuns[inIdx + 1].Left - lRun.Right; // the amount by which the left edge of the next chunk is before the right edge of this one
					if (lNextOverlap < 0) lPitch += lNextOverlap;
				}

				// A pitch above half a space width becomes spaces or a div split; a smaller pitch
				// goes into letter-spacing. With a zero space width, the cut-off is 4pt; with a
				// negative width, every pitch goes into letter-spacing.
				if (mSpaceWidth > 0 ? lPitch > (mSpaceWidth / 2) : (mSpaceWidth == 0 && lPitch > MinRunDistance))
					AddSpaces(lRun.Left + lRun.WidthUpTo(i), lPitch, lStartMod);
				else
					mCollatedExtraSpace += lPitch;
			}
			// The next run's gap is measured from this run's right edge.
			mEndPos = lRun.Right;
			if (lStartMod != null)
				mMods.Add(lStartMod.CreateCloseMod(mCollatedText.Length));
		}
	}
}
