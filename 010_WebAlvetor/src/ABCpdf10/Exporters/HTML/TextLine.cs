/*
 * Turns one line of positioned text runs into an HTML fragment held in mXmlText. The constructor
 * works out the line's dominant style, baseline and extent. Write then opens an outer span,
 * collates each run's characters into one string, and writes that string as absolutely placed
 * divs. Small gaps become spaces or letter spacing, while a gap wider than DistanceTooFar allows
 * ends the current div and starts another. Style or baseline changes inside a div are kept as
 * TextModification entries keyed by character position, and they become nested spans when the div
 * is written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using WebAlvetor.ABCpdf10.Internal;

namespace WebAlvetor.ABCpdf10.Exporters.HTML {

	internal sealed class TextLine : IDisposable
	{
		private const double MinRunDistance = 4;
		#region Constructor and dispose

		/// <summary>
		/// Requires at least one run, because CalculateLineMetrics reads element 0. The writer
		/// keeps the exporter's settings but writes an unindented fragment with no XML declaration
		/// into mXmlText.
		/// </summary>
		public TextLine(HTMLExporter inExporter, TextRun[]  inTextRuns)
		{
			mExporter = inExporter;
			mTextRuns = inTextRuns;
			CalculateLineMetrics();
			System.Xml.XmlWriterSettings xmlSettings =
				inExporter.Writer.Settings != null ? inExporter.Writer.Settings.Clone() : new System.Xml.XmlWriterSettings();
			xmlSettings.Indent = false;
			xmlSettings.NewLineOnAttributes = false;
			xmlSettings.ConformanceLevel = ConformanceLevel.Fragment;
			xmlSettings.OmitXmlDeclaration = true;
			mWriter = XmlWriter.Create(mXmlText, xmlSettings);
		}

		public void Dispose()
		{
			if (mWriter != null)
				mWriter.Close();
		}
		#endregion

		/// <summary>
		/// The outer span gets no class when the line's style matches the page default.
		/// white-space:pre keeps the runs of spaces that AddSpaces inserts.
		/// </summary>
		public void Write()
		{
			OpenSpan(mStyle.Hash == mExporter.DefaultPageStyle.Hash ? null : mStyle,null);
			mWriter.WriteAttributeString("style","white-space:pre;");
			
			for (int i=0;i<mTextRuns.Length;i++)
			{
				AddTextForRun(i);
			}
			WriteDiv();
			CloseSpan();
		}

		/// <summary>
		/// A run's baseline offset from the line is rounded to whole units: a base of 103.6 on a
		/// line at 100 gives top:4pt, and an offset under 0.5 writes no style.
		/// </summary>
		public void OpenSpan(CssStyle inStyle,TextRun inRun)
		{
			mWriter.WriteStartElement("span");
			if (inStyle != null) mWriter.WriteAttributeString("class",inStyle.ClassName);
			if (inRun != null) 
			{
				double baseOffset = Math.Round(inRun.Base - mBase,0);
				if (baseOffset != 0) 
				{
					mWriter.WriteAttributeString("style",string.Format("position:relative;left:0pt;top:{0}pt;", TextUtils.MakeString(baseOffset)));
				}
			}
			
		}

		public void CloseSpan()
		{
			mWriter.WriteFullEndElement();
		}

		#region TextModification

		/// <summary>
		/// One span edge at a character position in mCollatedText; WriteDiv replays these entries
		/// in order.
		/// </summary>
		private sealed class TextModification
		{
			[Flags]
			public enum What 
			{
				None = 0,
				OpenSpan = 1,
				CloseSpan = 2
			}

			private What mMods;
			private int mPos;
			private TextRun mRun;
			private TextLine mLine;
			

			public TextModification(TextLine inLine,TextRun inRun,int inPos) 
			{
				mMods = What.None;
				mLine = inLine;
				mRun = inRun;
				mPos = inPos;
			}

			public TextModification(What inMods,TextLine inLine,TextRun inRun,int inPos) 
			{
				mMods = inMods;
				mLine = inLine;
				mRun = inRun;
				mPos = inPos;
			}

			/// <summary>
			/// Gives a CloseSpan for an opening entry, and otherwise an entry that writes nothing.
			/// </summary>
			public TextModification CreateCloseMod(int inPos)
			{
				TextModification mod = new TextModification(mLine,mRun,inPos);
				mod.mMods |= CloseMod;
				return mod;
			}
			
			public What CloseMod
			{
				get 
				{
					return (Mods & What.OpenSpan) == What.OpenSpan ? What.CloseSpan : What.None;
				}
			}

			public void Write() 
			{
				if ((Mods & What.OpenSpan) == What.OpenSpan) 
					mLine.OpenSpan(mRun.Style.Hash == mLine.Style.Hash ? null : mRun.Style,mRun);
				else if ((Mods & What.CloseSpan) == What.CloseSpan) 
					mLine.CloseSpan();
			}

			public What Mods { get { return mMods; } }
			public int Pos { get { return mPos; } set { mPos = value; } }
			public TextRun Run { get { return mRun; } }
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Sets mId to the highest run Id. The line style is the one shared by the most runs,
		/// counting runs rather than characters; on a tie, the group enumerated first is kept.
		/// </summary>
		private void CalculateLineMetrics()
		{
			mStartPos = mTextRuns[0].Left;
			mEndPos = mTextRuns[0].Right;
			mSpaceWidth = mTextRuns[0].SpaceWidth;
			mTop = mTextRuns[0].Top;
			mBase = mTextRuns[0].Base;
			Dictionary<CssStyle,List<TextRun>> styleGroups = new Dictionary<CssStyle,List<TextRun>>();
			List<TextRun> runs;
			foreach (TextRun run in mTextRuns) 
			{
				if (!styleGroups.TryGetValue(run.Style,out runs)) 
				{
					styleGroups.Add(run.Style,runs = new List<TextRun>());
				}
				runs.Add(run);
				if (run.Id > mId) mId = run.Id;
			}
			int maxChars = 0;
			foreach (CssStyle style in styleGroups.Keys) 
			{
				if ((runs = styleGroups[style]).Count > maxChars) 
				{
					mStyle = style;
					mFont = runs[0].Font;
					maxChars = runs.Count;
				}
			}

		}

		/// <summary>
		/// Does nothing if no text is collated. When the only modifications are an open at 0 and
		/// its close at the end, the whole div is one run, so that run's top and class go on the
		/// div itself instead of a nested span. Leftover width is spread as letter spacing in em: 6
		/// units over 10 characters at font size 12 gives 0.05em. Collation state is reset
		/// afterwards.
		/// </summary>
		private void WriteDiv()
		{
			if (mCollatedText.Length == 0) return;

			TextRun runOK = mMods.Count == 2 && mMods[0].Pos == 0 && mMods[1].Pos == mCollatedText.Length && mMods[0].CloseMod == mMods[1].Mods ?
				mMods[0].Run : null;

			mWriter.WriteStartElement("div");
				
			StringBuilder styleStr = new StringBuilder();
			styleStr.AppendFormat("position:absolute;top:{0}pt;left:{1}pt;z-index:{2};",
				TextUtils.MakeString(runOK == null ? mTop : runOK.Top),
				TextUtils.MakeString(mStartPos),
				TextUtils.MakeString(mId));
			double spacing = mCollatedText.Length == 0 ? 0 :
				Math.Round((1/mStyle.FontSize)*(mCollatedExtraSpace/mCollatedText.Length),3);
			if (spacing != 0)
				styleStr.AppendFormat("letter-spacing:{0}em;",TextUtils.MakeString(spacing));
			mWriter.WriteAttributeString("style",styleStr.ToString());
			if (runOK != null &&  runOK.Style.Hash != mStyle.Hash)
				mWriter.WriteAttributeString("class",runOK.Style.ClassName);
			if (mMods.Count == 0 || runOK != null) 
				WriteBidiString(mWriter,mCollatedText.ToString());
			else 
			{
				int nextMod = 0;
				int nextChar = 0;
				// The text since the previous modification is written first, so each span opens
				// and closes at its recorded position.
				for (int i=0;i<mCollatedText.Length;i++) 
				{
					while (nextMod<mMods.Count && mMods[nextMod].Pos == i) 
					{
						if (i > nextChar) 
						{
							WriteBidiString(mWriter,mCollatedText.ToString().Substring(nextChar,i-nextChar));
							nextChar=i;
						}
						mMods[nextMod++].Write();
					}
				}
				WriteBidiString(mWriter,mCollatedText.ToString().Substring(nextChar));
				if (nextMod<mMods.Count && mMods[nextMod].Pos == mCollatedText.Length) 
					mMods[nextMod++].Write();
			}
			mWriter.WriteFullEndElement();
			mCollatedText = new StringBuilder();
			mCollatedExtraSpace = 0;
			mMods.Clear();
		}

		/// <summary>
		/// Writes each stretch of right-to-left characters (bidi class R or AL) reversed into
		/// visual order. Such characters are collected in sb until the direction flips back, and a
		/// flip is forced at the end so the last stretch is flushed. Logical 'ab' R1 R2 'c' is
		/// written as 'ab' R2 R1 'c'.
		/// </summary>
		static private void WriteBidiString(XmlWriter inWriter, string inText)
		{
			if (inText.Length <= 0)
				return;
			bool lastWasDirectionFlip = false;
			int reverseBeginIndex = 0;
			StringBuilder sb = null;
			for (int i = 0; ; )
			{
				bool isRightToRight;
				if (i < inText.Length)
				{
					UnicodeBidiClass bc = NDoc.GetUnicodeBidiClass((uint)char.ConvertToUtf32(inText, i));
					isRightToRight = bc == UnicodeBidiClass.RightToLeft || bc == UnicodeBidiClass.ArabicLetter;
				}
				else
					isRightToRight = !lastWasDirectionFlip;
				if (lastWasDirectionFlip != isRightToRight)
				{
					if (isRightToRight)
					{
						if (i > reverseBeginIndex)
							inWriter.WriteString(inText.Substring(reverseBeginIndex, i - reverseBeginIndex));
						if (i >= inText.Length)
							break;
						if (sb == null)
							sb = new StringBuilder();
						else
							sb.Clear();
						// The low surrogate is appended first, so reversing the buffer restores
						// the pair's order.
						if (char.IsSurrogatePair(inText, i))
							sb.Append(inText[i + 1]);
						sb.Append(inText[i]);
					}
					else
					{
						for (int j = sb.Length - 1, k = 0; k < j - k; k++)
						{
							char tmp = sb[k];
							sb[k] = sb[j - k];
							sb[j - k] = tmp;
						}
						inWriter.WriteString(sb.ToString());
						if (i >= inText.Length)
							break;
						reverseBeginIndex = i;
					}
				}
				else if (isRightToRight)
				{
					if (char.IsSurrogatePair(inText, i))
						sb.Append(inText[i + 1]);
					sb.Append(inText[i]);
				}
				lastWasDirectionFlip = isRightToRight;
				i += (char.IsSurrogatePair(inText, i) ? 2 : 1);
			}
		}

		private bool DistanceTooFar(TextRun inRun) 
		{
			double distance = inRun.Left - mEndPos;
			return DistanceTooFar(distance);
		}

		private bool DistanceTooFar(double distance)
		{
			// A space width of 2.5 gives a limit of 10; without a space width the limit is 4
			// units.
			return mSpaceWidth > 0 ? distance > MinRunDistance * mSpaceWidth : distance > MinRunDistance; 
		}

		/// <summary>
		/// A gap within the limit becomes whole spaces, and the remainder is kept for letter
		/// spacing: a gap of 7 at space width 2.5 gives round(2.8) = 3 spaces and -0.5 extra. A
		/// wider gap starts a new div at its far side.
		/// </summary>
		private void AddSpaces(double inCurrentPos,double inTotalDist,TextModification inMod) 
		{
			if (inTotalDist<=0) return;

			if (DistanceTooFar(inTotalDist)) 
			{
				// The run's open span must carry over to the next div. If it covers no text yet it
				// is dropped here; otherwise it is closed at this div's end. In both cases it is
				// reopened at 0 after WriteDiv clears the list.
				if (inMod != null) 
				{
					if (inMod.Pos == mCollatedText.Length) mMods.Remove(inMod);
					else mMods.Add(inMod.CreateCloseMod(mCollatedText.Length));
				}
				
				WriteDiv();
				if (inMod != null) 
				{
					inMod.Pos = 0;
					mMods.Add(inMod);
				}
				mStartPos = inCurrentPos + inTotalDist;
			}
			else 
			{
				if (mSpaceWidth == 0) return;
				int spaces = (int)Math.Round(inTotalDist/mSpaceWidth,0);
				mCollatedExtraSpace += inTotalDist - mSpaceWidth*spaces;
				while (spaces-- > 0) mCollatedText.Append(' ');
			}
		}

		/// <summary>
		/// Starts from the run's leading pitch plus, after the first run, the gap from the previous
		/// run's end. A span is opened when the run's style or baseline (to 4 decimals) differs
		/// from the line's.
		/// </summary>
		private void AddTextForRun(int inIdx)
		{
			TextRun run = mTextRuns[inIdx];
			double pitch= run.Pitch(-1);
			if (inIdx>0) 
			{
				mSpaceWidth = run.SpaceWidth;
				pitch += run.Left - mEndPos;
			}
			
			if (pitch>0) AddSpaces((inIdx>0) ? mEndPos : run.Left,pitch,null);

			bool needsMod = run.Style.Hash != mStyle.Hash;
			if (!needsMod && Math.Round(run.Base - mBase,4) != 0)
				needsMod = true;
			TextModification mod = null;
			
			if (needsMod) 
			{
				mod = new TextModification(TextModification.What.OpenSpan,this,run,mCollatedText.Length);
				mMods.Add(mod);
			}
			for (int i=0;i<run.Chars.Length;i++) 
			{
				mCollatedText.Append(run.Chars[i]);
				
				pitch = run.Pitch(i);
				// A next run that starts before this run ends would count the overlap twice, so
				// the overlap is taken off the last pitch.
				if (i==run.Chars.Length-1 && inIdx<mTextRuns.Length-1)
				{
					double overlap = mTextRuns[inIdx+1].Left-run.Right;
					if (overlap < 0)
						pitch+=overlap;
				}
				// Pitches above half a space, or above MinRunDistance when there is no space
				// width, become spaces or a div split. Smaller pitches only feed letter spacing.
				if ((mSpaceWidth>0 && pitch > mSpaceWidth/2) ||
					(mSpaceWidth==0 && pitch>MinRunDistance)) 
					AddSpaces(run.Left+run.WidthUpTo(i),pitch,mod);
				else 
					mCollatedExtraSpace += pitch;
			}
			mEndPos = run.Right;
			if (mod != null) 
			{
				mMods.Add(mod.CreateCloseMod(mCollatedText.Length));
			}
		}
		#endregion

		#region Fields
		private uint mId;
		#endregion

		#region Properties
		public uint Id { get { return this.mId; } }
		public XmlWriter Writer { get { return mWriter; } }
		/// <summary>
		/// Flushes first so that output still buffered in the writer is included.
		/// </summary>
		public StringBuilder XmlText { get { mWriter.Flush(); return mXmlText; } }
		public CssStyle Style { get { return mStyle; } }
		#endregion

	
		private HTMLExporter mExporter;
		private TextRun[] mTextRuns;
		private StringBuilder mCollatedText = new StringBuilder();
		private double mCollatedExtraSpace = 0;
		private List<TextModification> mMods = new List<TextModification>();
		private double mSpaceWidth;

		private StringBuilder mXmlText = new StringBuilder();
		private XmlWriter mWriter;
		private double mStartPos;
		private double mEndPos;
		private double mTop;
		private double mBase;
		private PdfFont mFont;
		private CssStyle mStyle;
	}
}
