/*
 * Converts one PDF text paragraph into WordprocessingML paragraph markup appended to the
 * exporter's body. The constructor wraps each PdfLine in a Line, which resolves its text runs and
 * drawings through the exporter. Those runs carry page-space rectangles, baselines and font
 * metrics that drive all later placement. Serialize then writes, in a fixed order: spacer
 * paragraphs before, the w:p with its spacing, indent, tab stops and format, runs that recreate
 * the PDF glyph positions with spaces, tabs and letter spacing, and spacer paragraphs after.
 * Paragraphs on a page are chained through Previous and Next, which set the space before and
 * after. A PageContext passed by reference counts the column breaks already written on the page.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using WebAlvetor.ABCpdf10.Atoms;
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.ABCpdf10.Internal.BLL;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Operations;


namespace WebAlvetor.ABCpdf10.Exporters.Office
{
	internal sealed class WordParagraph : IDisposable
	{
		/// <summary>
		/// Per-page state passed by reference through Serialize of every paragraph on the page.
		/// ColumnBreakCount is the number of column breaks already written, so AddColumnBreak only
		/// adds the ones still missing to reach a paragraph's column.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		public struct PageContext
		{
			public int ColumnBreakCount;
		}

		/// <summary>
		/// One PDF text line: its text runs and inline drawings, plus bounding metrics in page
		/// coordinates that are flipped so y grows downward.
		/// </summary>
		private sealed class Line : IDisposable
		{
			/// <summary>
			/// Inline drawing on a text line, resolved from the exporter by its hash together with
			/// its info string and style.
			/// </summary>
			public sealed class TextDrawing
			{
				private Drawing mDrawing;
				private Style mStyle;
				private string mObjectInfo;

				public double Left {
					get { return mDrawing.Left; }
				}

				public double Top {
					get { return mDrawing.Top; }
				}

				public double Width {
					get { return mDrawing.Width; }
				}

				public double Height {
					get { return mDrawing.Height; }
				}

				public bool UseFixedPar {
					get { return mDrawing.UseFixedPar; }
				}

				public Drawing Drawing {
					get { return mDrawing; }
				}

				public Style Style {
					get { return mStyle; }
				}

				/// <summary>
				/// Looks the drawing up by hash, and anything that is not a Drawing makes
				/// construction fail with a PDFException. Info is decoded here only for drawings
				/// that use a fixed paragraph, whose Left, Top, Width and Height AddDrawingRun
				/// reads to place a frame.
				/// </summary>
				public TextDrawing(string inHash, WordExporter inExporter)
				{
					mDrawing = inExporter.GetHashableObject(inHash) as Drawing;

					if (mDrawing != null)
					{
						mObjectInfo = inExporter.GetObjectInfo(inHash);
						mStyle = inExporter.GetStyle(inHash);
						if (mDrawing.UseFixedPar)
						{
							mDrawing.DecodeInfo(mObjectInfo);
						}
					}
					else
					{
						throw PDFException.Create("Failed to create drawing for line.");
					}
				}

				/// <summary>
				/// Decodes the stored info again before writing, so serialization starts from the
				/// same info string whether or not the constructor decoded it.
				/// </summary>
				public void Serialize(XmlElement inRun)
				{
					mDrawing.DecodeInfo(mObjectInfo);
					mDrawing.Serialize(inRun, mStyle);
				}
			}

			/// <summary>
			/// One PDF text run, with its rectangle mapped into page space through the text matrix
			/// multiplied by the page transform. Font metrics are scaled by FontSize, which comes
			/// from that same combined matrix.
			/// </summary>
			public sealed class TextRun : IDisposable
			{
				private TextObject mTextObject;

				private Style mStyle;

				private PdfTextRun mPdfRun;

				private XRect mRect;

				private XTransform mMatrix;
                
                private double mTotalWidth;

                private double mFlipHeight;

                private double mFontSize;

                /// <summary>
                /// inFlipHeight is the page height; when it is positive, Base is measured downward
                /// from the top of the page. CreateRect must run after mMatrix is built, since it
                /// maps through it.
                /// </summary>
                public TextRun(TextObject inText, PdfTextRun inRun, Style inStyle, XTransform inPageTransform, double inFlipHeight)
				{
					mFlipHeight = inFlipHeight;
                    mTextObject = inText;
					mPdfRun = inRun;
					mStyle = inStyle;
					mMatrix = mTextObject.Text.Matrix.NewTransform();
					mMatrix.Multiply(inPageTransform);
					CreateRect();
				}

				/// <summary>
				/// Releases the combined matrix and the rectangle, both created by this run.
				/// </summary>
				public void Dispose()
				{
					if (mMatrix != null)
						mMatrix.Dispose();
					if (mRect != null)
						mRect.Dispose();
				}

				/// <summary>
				/// Sums each glyph width less its advance adjustment, then divides by 100. Example:
				/// widths 50 and 60 with Advances {10} give (50 - 10 + 60) / 100 = 1.0. Advances
				/// may be null or shorter than the glyph count, and missing entries count as zero.
				/// </summary>
				private void CalculateCharWidths()
				{
					double[] array = mTextObject.Text.Advances;
					mTotalWidth = 0.0;
					for (int i = 0; i < NumChars; i++)
					{
						if (array != null && i < array.Length)
						{
							mTotalWidth -= array[i];
						}
						mTotalWidth += mTextObject.Text.Widths[i];
					}
					mTotalWidth /= 100.0;
				}

				/// <summary>
				/// Builds a box of the run's unscaled width and of the font's ascender plus
				/// descender height, then maps it through the matrix. For vertical writing the two
				/// extents swap, so the width runs along the vertical axis.
				/// </summary>
				private void CreateRect()
				{
					CalculateCharWidths();
					double width = mTotalWidth;
					double height = Math.Abs(Font.Ascender) + Math.Abs(Font.Descender);
					mRect = new XRect();
					if (IsHorizontal)
					{
						mMatrix.Map(0.0, 0.0, width, height, mRect);
					}
					else
					{
						mMatrix.Map(0.0, 0.0, height, width, mRect);
					}
				}

				public string Text
				{
					get { return mTextObject.Text.Text; }
				}

				public int NumChars
				{
					get { return mTextObject.Text.Widths.Length; }
				}

				public double HorizScaling
				{
					get { return mTextObject.Text.HorizScaling; }
				}

				public PdfText.RenderingModeInfo RenderingMode
				{
					get { return mTextObject.Text.RenderingMode; }
				}

				public double Left
				{
					get
					{
						return mRect.Left;
					}
				}

				public double Right
				{
					get {
						return mRect.Right;
					}
				}

                /// <summary>
                /// Baseline in flipped page coordinates: the rectangle bottom for horizontal runs,
                /// or its left for vertical ones, subtracted from the flip height when that is
                /// positive. Example: page height 792 and rectangle bottom 700 give a base of 92.
                /// </summary>
                public double Base
                {
                    get
                    {
                        return mFlipHeight > 0 ? mFlipHeight - ((IsHorizontal) ? mRect.Bottom : mRect.Left) : ((IsHorizontal) ? mRect.Bottom : mRect.Left);
                    }
                }

				public bool IsHorizontal
				{
					get { return (mPdfRun.WriteMode == PdfTextRun.WriteModeType.WriteModeHorizontal); }
				}

				public double Descender
				{
					get { return Font.Descender * FontSize; }
				}

				public double Ascender
				{
					get { return Font.Ascender * FontSize; }
				}

				public double Descent
				{
					get { return Font.Descent * FontSize; }
				}

				public double Ascent
				{
					get { return Font.Ascent * FontSize; }
				}
				public double BaselineDistance
				{
					get { return Font.BaselineDistance * FontSize; }
				}

				public double LineGap
				{
					get { return Font.LineGap * FontSize; }
				}

                public double CharSize(int index)
                {
                    return mPdfRun.CharSizes[index] * FontSize;
                }

                /// <summary>
                /// Treats the run as slanted when the matrix shear term exceeds a fifth of the
                /// horizontal scale. Example: elements 10 and 3 give 0.3, so italics are written. A
                /// non-positive horizontal scale never counts as slanted.
                /// </summary>
                public bool ItalicTransform
                {
                   get
                    {
                        double[] e = mMatrix.Elements;
                        return (e[0] > 0.0 && (e[2] / e[0]) > 0.2);
                    }
                }

                /// <summary>
                /// Extra space after a glyph beyond its own size: the width divided by 100, minus
                /// the char size, scaled by FontSize. Throws for an index outside the glyph widths.
                /// </summary>
                public double Pitch(int index)
                {
                    if (index < 0 || index >= NumChars) throw new ArgumentOutOfRangeException("index");
                    double d = mTextObject.Text.Widths[index] / 100.0 - mPdfRun.CharSizes[index];
                    return d * FontSize;
                }

                /// <summary>
                /// Advance adjustment for a glyph in page units. The stored value is negated, so a
                /// negative entry moves the glyph right. Indices without an entry yield 0.
                /// </summary>
                public double Advance(int index)
                {
                    double[] advances = mTextObject.Text.Advances;
                    return (advances != null && index < advances.Length) ? -advances[index] / 100.0 * FontSize : 0.0;               
                }

				/// <summary>
				/// Cached vertical length of a unit vector mapped through the combined matrix. A
				/// result of 0 or less is not cached and is recomputed on the next read.
				/// </summary>
				public double FontSize
				{
                    get
                    {
                        if (mFontSize > 0.0) return mFontSize;
                        mFontSize = MappedDistance(1.0, true);
                        return mFontSize;
                    }
				}

				public double DefaultGlyphWidth
				{
					get { return Font.DefaultGlyphWidth * FontSize; }
				}

				public double MissingGlyphWidth
				{
					get { return Font.MissingGlyphWidth * FontSize; }
				}

				public double SpaceWidth
				{
					get { return Font.SpaceWidth * FontSize; }
				}
			
				public Style Style
				{
					get { return mStyle; }
				}

				public PdfFont Font
				{
					get { return mStyle.Font; }
				}

				private double MappedDistance(double inVal, bool vertical)
				{
					return !vertical ? mMatrix.MappedDistance(inVal, 0.0) : mMatrix.MappedDistance(0.0, inVal);
				}
			}

			/// <summary>
			/// Null when the PDF line has no text runs, and mDrawings is likewise null when it has
			/// no drawings. Callers check both for null.
			/// </summary>
			private TextRun[] mRuns;

			private TextDrawing[] mDrawings;

			private PdfLine mPdfLine;

			private WordParagraph mParagraph;

			private double mLeft;
			private double mRight;
			private double mBase;

			private double mBottom;
			private double mTop;

			public double Left { get { return mLeft; } }
			public double Right { get { return mRight; } }
			public double Base { get { return mBase; } }

			public double Top { get { return mTop; } }
			public double Bottom { get { return mBottom; } }

			public TextRun[] TextRuns { get { return mRuns; } }
			public TextDrawing[] Drawings {get {return mDrawings; } }

			/// <summary>
			/// Each run is resolved from the exporter by its info hash, and a hash that does not
			/// give a TextObject throws. Metrics are computed only when there are runs, so a
			/// drawing-only line keeps Left, Right, Top, Bottom and Base at 0.
			/// </summary>
			public Line(PdfLine inLine, WordParagraph inParagraph)
			{
				mPdfLine = inLine;
				mParagraph = inParagraph;
				if (inLine.TextRuns != null && inLine.TextRuns.Length > 0)
				{
					mRuns = new TextRun[inLine.TextRuns.Length];
					for (int i = 0; i < mRuns.Length; i++)
					{
						TextObject textObject = inParagraph.Exporter.GetHashableObject(inLine.TextRuns[i].ManagedInfo.Info) as TextObject;
						if (textObject != null)
						{
							mRuns[i] = new TextRun(textObject, inLine.TextRuns[i], inParagraph.Exporter.GetStyle(inLine.TextRuns[i].ManagedInfo.Info), inParagraph.Page.Transform, inParagraph.Page.Height);
						}
						else
						{
							throw PDFException.Create("Failed to create text run for line.");
						}
					}
					CalculateLineMetrics();
				}
				if (inLine.Drawings != null && inLine.Drawings.Length > 0)
				{
					mDrawings = new TextDrawing[inLine.Drawings.Length];
					for (int j = 0; j < mDrawings.Length; j++)
					{
						mDrawings[j] = new TextDrawing(inLine.Drawings[j].ManagedInfo.Info, inParagraph.Exporter);
					}
				}
			}

			/// <summary>
			/// Only the text runs are disposed; drawings hold no disposable state in this class.
			/// </summary>
			public void Dispose()
			{
				Deserializable.DisposeOfArray(mRuns);
			}

			/// <summary>
			/// Starts from inverted extremes (left at page width, top at page height, right and
			/// bottom at 0) and widens them over all runs. Top is the smallest base minus ascent,
			/// Bottom the largest base minus descent, and Base the largest run baseline.
			/// </summary>
			private void CalculateLineMetrics()
			{
				mLeft = mParagraph.Page.Width;
				mRight = 0.0;
				mTop = mParagraph.Page.Height;
				mBottom = 0.0;
				mBase = 0.0;
				for (int i = 0; i < mRuns.Length; i++)
				{
					if (mLeft > mRuns[i].Left)
					{
						mLeft = mRuns[i].Left;
					}
					if (mRight < mRuns[i].Right)
					{
						mRight = mRuns[i].Right;
					}
					double num = mRuns[i].Base - mRuns[i].Ascent;
					double num2 = mRuns[i].Base - mRuns[i].Descent;
					if (mTop > num)
					{
						mTop = num;
					}
					if (mBottom < num2)
					{
						mBottom = num2;
					}
					if (mBase < mRuns[i].Base)
					{
						mBase = mRuns[i].Base;
					}
				}
			}
		}

		/// <summary>
		/// Character formatting taken from a text run's style, or from a new exporter style when
		/// there is no run. Color, font and size are read from it when the markup is written.
		/// </summary>
		private sealed class Format
		{         
			private readonly WordExporter mExporter;

			private Line.TextRun mTextRun;

			private Style mStyle;

			public string Color
			{
				// Filled text takes the fill color and stroke-only text takes the stroke color.
				// Without a run, the fill color is used.
				get { return TextUtils.MakeString((mTextRun == null || mTextRun.RenderingMode.IsFill) ? mStyle.Fill : mStyle.Stroke); }
			}

			/// <summary>
			/// Resolved through the exporter's font table, so VetText and the w:rFonts markup see
			/// the name actually in use rather than the PDF font's own.
			/// </summary>
			public string FontName
			{
				get { return mExporter.FontTable.FontNameInUse(mStyle.Font); }
			}

			public double FontSize
			{
				// Without a text run the size falls back to 1.0, which AddFormatMarkup then
				// converts to half-points.
				get { return (mTextRun == null) ? 1.0 : mTextRun.FontSize; }
			}

			public Line.TextRun TextRun
			{
				get { return mTextRun; }
			}

			/// <summary>
			/// A null run makes the exporter add a new style, so Color and FontName still have a
			/// style to read.
			/// </summary>
			public Format(Line.TextRun inTextRun, WordExporter inExporter)
			{
				mExporter = inExporter;
				if (inTextRun != null)
				{
					mTextRun = inTextRun;
					mStyle = mTextRun.Style;
				}
				else
				{
					mStyle = inExporter.AddStyle();
				}
			}

			/// <summary>
			/// Two formats count as equal when their styles have the same Hash.
			/// </summary>
			public override bool Equals(object obj)
			{
				Format format = (Format)obj;
				return mStyle.Hash == format.mStyle.Hash;
			}

			public override int GetHashCode()
			{
				return mStyle.GetHashCode();
			}
		}

		private WordExporter mExporter;

		/// <summary>
		/// mPar and mParPr are created by CreateParagraphElements and must exist before any
		/// positioning, tab, format or run markup is added.
		/// </summary>
		private XmlElement mPar;

		private XmlElement mParPr;

		/// <summary>
		/// Paragraph properties of the most recently written spacer paragraph, or null.
		/// AddSpaceBefore clears it, so after Serialize it can only refer to a trailing spacer.
		/// </summary>
		private XmlElement mLastEmptyParPr;

		private PdfParagraph mPdfPar;

		private Format mFormat;

		private PdfPageLayout mPdfPageLayout;

		/// <summary>
		/// Gap between runs, in page units, that makes a tab stop when the fonts give no space
		/// width.
		/// </summary>
		private const double MinTabDistance = 18.0;

		private Line[] mLines;

		private WordParagraph mPrevious;

		private WordParagraph mNext;

		/// <summary>
		/// Tab stop positions, in the units of WordCoords.ToTwipsU, each mapped to how many run
		/// gaps landed on it. Keys are sorted, so stops are written and scanned from left to right.
		/// </summary>
		private SortedDictionary<ulong, int> mTabs = new SortedDictionary<ulong, int>();

        /// <summary>
        /// Space before the paragraph that has already been written as spacer paragraphs.
        /// AddVerticalPositioning subtracts it so that it is not counted twice.
        /// </summary>
        private double mEmptyParSpaceTop;

        /// <summary>
        /// Space after that exceeded the paragraph height. AddVerticalPositioning sets it,
        /// AddSpaceAfter writes it as spacer paragraphs, and Bottom includes it.
        /// </summary>
        private double mEmptyParSpaceBottom;

        /// <summary>
        /// Set once AddColumnBreak has run for this paragraph, so the break goes into whichever of
        /// the spacer or main paragraph is written first.
        /// </summary>
        private bool mColumnBreakAdded;

		public XmlElement ParPr
		{
			get { return mParPr; }
		}

		private bool IsLastParagraph
		{
			get { return (Next == null); }
		}

		private bool IsFirstParagraph
		{
			get { return (Previous == null); }
		}
		
		/// <summary>
		/// With no lines, Top is 0 and Bottom is just the trailing spacer height.
		/// </summary>
		public double Top
		{
			get { Line line = (mLines.Length > 0) ? mLines[0] : null; return (line != null) ? line.Top : 0.0; }
		}

		public double Bottom
		{
            get { Line line = (mLines.Length > 0) ? mLines[mLines.Length - 1] : null; return (line != null) ? line.Bottom + mEmptyParSpaceBottom : mEmptyParSpaceBottom; }
		}
		
		/// <summary>
		/// Smallest line left, starting from the page width, so a paragraph without lines reports
		/// the page width. Right starts from 0 in the same way.
		/// </summary>
		public double Left
		{
			get
			{
				double inLeft = mExporter.WordPage.Width;
				foreach (Line line in mLines)
				{
					if (inLeft > line.Left) inLeft = line.Left;
				}
				return inLeft;
			}
		}

        public double Right
        {
            get
            {
                double inRight = 0.0;
                foreach (Line line in mLines)
                {
                    if (inRight < line.Right) inRight = line.Right;
                }
                return inRight;
            }
        }
		
		public double Width
		{
			get
			{
				double inLeft = mExporter.WordPage.Width;
				double inRight = 0.0;
                
				foreach (Line line in mLines)
				{
					if (inLeft > line.Left) inLeft = line.Left; 
					if (inRight < line.Right) inRight = line.Right;
				}
				
				return inRight - inLeft;
			}
		}
		
		/// <summary>
		/// Distance from the first line's top to the last line's bottom, not counting spacer space;
		/// 0 when there are no lines.
		/// </summary>
		public double Height
		{
			get { return (mLines.Length > 0) ? mLines[mLines.Length - 1].Bottom - mLines[0].Top : 0.0; }
        }

		public int Column
		{
			get { return mPdfPar.Column; }
		}

		/// <summary>
		/// Only the first paragraph on the page has space before: the gap from the top margin to
		/// its first line. Later paragraphs get that gap as the previous paragraph's space after.
		/// </summary>
		private double SpaceBefore
		{
			get { return Previous != null ? 0.0 : (Top - mExporter.WordPage.MarginTop); }
		}

		/// <summary>
		/// Gap from the last line's bottom to the next paragraph's top, or, for the last paragraph,
		/// to the bottom margin. Negative when paragraphs overlap.
		/// </summary>
		private double SpaceAfter
		{
			get
			{
				Line line = (mLines.Length > 0) ? mLines[mLines.Length - 1] : null;
				double lastBottom = (line != null) ? line.Bottom : 0.0;
				return (Next != null) ? Next.Top - lastBottom : Page.Height - lastBottom - mExporter.WordPage.MarginBottom;
			}
		}

		/// <summary>
		/// Average line pitch, used as the height of each spacer paragraph.
		/// </summary>
		public double LineHeight
		{
			get { return mLines.Length > 0 ? Height / mLines.Length : 0.0; }
		}

		public bool Fixed
		{
			get { return mPdfPar != null && mPdfPar.Fixed; }
        }

		public XmlElement LastParPr
		{
			get { return mLastEmptyParPr != null ? mLastEmptyParPr : ParPr; }
		}

		public WordParagraph Previous
		{
			get { return mPrevious; }
			set { mPrevious = value; }
		}

		public WordParagraph Next
		{
			get { return mNext; }
			set { mNext = value; }
		}

		private XmlDocument Document
		{
			get { return mExporter.Document; }
		}

		private WordPage Page
		{
			get { return mExporter.WordPage; }
		}

		private WordExporter Exporter
		{
			get { return mExporter; }
		}

		private XmlElement Body
		{
			get { return mExporter.Body; }
        }

		/// <summary>
		/// Builds a paragraph from only the exporter and layout. It sets no lines or PDF paragraph,
		/// so members that read mLines or mPdfPar need the other constructor.
		/// </summary>
		public WordParagraph(WordExporter inExporter, PdfPageLayout inPdfPageLayout)
		{
			mExporter = inExporter;
			mPdfPageLayout = inPdfPageLayout;
		}

		/// <summary>
		/// Wraps every PDF text line, then takes the paragraph format from the first run of the
		/// first line, or from a fresh exporter style when that line has no runs.
		/// </summary>
		public WordParagraph(WordExporter inExporter, PdfParagraph inPdfPar, PdfPageLayout inPdfPageLayout)
		{
			mExporter = inExporter;
			mPdfPar = inPdfPar;
			mPdfPageLayout = inPdfPageLayout;

			mLines = new Line[inPdfPar.TextLines.Length];

			for (int i = 0; i < mLines.Length; ++i)
			{
				mLines[i] = new Line(inPdfPar.TextLines[i], this);
			}

			mFormat = new Format((mLines.Length > 0 && mLines[0].TextRuns != null && mLines[0].TextRuns.Length > 0) ? mLines[0].TextRuns[0] : null, mExporter);
		}

		public void Dispose()
		{
			Deserializable.DisposeOfArray(mLines);
		}

		/// <summary>
		/// The steps run in this order because each feeds the next. AddSpaceBefore sets
		/// mEmptyParSpaceTop, which AddVerticalPositioning subtracts. AddVerticalPositioning sets
		/// heightChange for the baselines in AddTextRuns and mEmptyParSpaceBottom for
		/// AddSpaceAfter. AddTabs fills mTabs, which AddTextRuns reads. The result is always true.
		/// </summary>
		public bool Serialize(OpenXmlFactory factory, ref PageContext context)
		{
			AddSpaceBefore(factory, ref context);

			CreateParagraphElements(factory);
			
			double heightChange = 0.0;

			// vertical positioning must come after elements created, but
			// before text... as we're using the exact line height, the distance to the
			// baseline will be wrong. To compensate we move by the difference
			// in height. This modifies where tabs should be for this paragraph

			AddVerticalPositioning(factory, ref heightChange);

			AddHorizontalPositioning(factory, mParPr, Fixed);
			
			// paragraph properties - tabbing
			AddTabs(factory);

			// paragraph properties - format
			AddFormat(factory);

			AddTextRuns(factory, ref context, heightChange);

			AddSpaceAfter(factory, ref context);

			return true;
		}

		/// <summary>
		/// Appends the w:p and its w:pPr to the body. A fixed paragraph also gets a frame at its
		/// own page position and size.
		/// </summary>
		public void CreateParagraphElements(OpenXmlFactory factory)
		{
			mPar = factory.NewElement(Document, Body, factory.NewParam("w:p"));
			mParPr = factory.NewElement(Document, mPar, factory.NewParam("w:pPr"));

			if (Fixed)
			{
				AddFramePr(factory, mParPr, Left, Top, Width, Height);
			}
        }

        /// <summary>
        /// Writes a text-less paragraph of exact height to make vertical space, and records its
        /// properties in mLastEmptyParPr. It may also carry the column break if this paragraph
        /// needs one.
        /// </summary>
        private void AddEmptyParagraph(OpenXmlFactory factory, ref PageContext context, double inHeihgt)
        {
            XmlElement par = factory.NewElement(Document, Body, factory.NewParam("w:p"));
            mLastEmptyParPr = factory.NewElement(Document, par, factory.NewParam("w:pPr"));
            AddParProperties(factory, ref context, par, mLastEmptyParPr, inHeihgt, Fixed, true);
        }

        /// <summary>
        /// Shared properties of spacer and framed drawing paragraphs: no automatic spacing, zero
        /// space before and after, an exact line height, the paragraph's format, and the usual
        /// indent and alignment. inBreakNeeded lets spacer paragraphs take the pending column
        /// break, while drawing frames never do.
        /// </summary>
        private void AddParProperties(OpenXmlFactory factory, ref PageContext context, XmlElement inPar, XmlElement inParPr, double inHeight, bool inFixed, bool inBreakNeeded)
        {
            factory.NewElementWithAttributes(Document, inParPr, factory.NewParam("w:autoSpaceDE"), factory.NewParam("w:val", "0"));
            factory.NewElementWithAttributes(Document, inParPr, factory.NewParam("w:autoSpaceDN"), factory.NewParam("w:val", "0"));
            factory.NewElementWithAttributes(Document, inParPr, factory.NewParam("w:adjustRightInd"), factory.NewParam("w:val", "0"));

            factory.NewElementWithAttributes(Document, inParPr, factory.NewParam("w:spacing"),
                                                factory.NewParam("w:before", "0"),
                                                factory.NewParam("w:after", "0"),
                                                factory.NewParam("w:line", TextUtils.MakeString(WordCoords.ToTwipsU(inHeight))),
                                                factory.NewParam("w:lineRule", "exact"));
            AddFormatMarkup(factory, inParPr, mFormat);

            AddHorizontalPositioning(factory, inParPr, inFixed);

            if (inBreakNeeded && ColumnBreakNeeded)
            {
                AddColumnBreak(factory, ref context, inPar);
            }
        }

        /// <summary>
        /// Frame anchored to the page at the given position, with 10 page units added to the width,
        /// an exact height and no wrapping. Every value passes through WordCoords.ToTwipsU.
        /// </summary>
        private void AddFramePr(OpenXmlFactory factory, XmlElement inParPr, double left, double top, double width, double height)
        {
            factory.NewElementWithAttributes(Document, inParPr, factory.NewParam("w:framePr"),
                                          factory.NewParam("w:w", TextUtils.MakeString(WordCoords.ToTwipsU(width + 10.0))),
                                          factory.NewParam("w:h", TextUtils.MakeString(WordCoords.ToTwipsU(height))),
                                          factory.NewParam("w:hRule", "exact"),
                                          factory.NewParam("w:wrap", "none"),
                                          factory.NewParam("w:vAnchor", "page"),
                                          factory.NewParam("w:hAnchor", "page"),
                                          factory.NewParam("w:x", TextUtils.MakeString(WordCoords.ToTwipsU(left))),
                                          factory.NewParam("w:y", TextUtils.MakeString(WordCoords.ToTwipsU(top))));
        }

		/// <summary>
		/// A tab stop is recorded wherever a run starts more than four space widths after the
		/// previous run ends, or more than MinTabDistance when neither run has a space width.
		/// Example: a space width of 3 and a gap of 15 exceed 12, so the later run's left becomes a
		/// stop. Stops are written relative to the left of the paragraph's column.
		/// </summary>
		private void AddTabs(OpenXmlFactory factory)
		{

			// calculate tabbing positions
			for (int lineIndex = 0; lineIndex < mLines.Length; lineIndex++)
			{
				Line curLine = mLines[lineIndex];

                if (curLine.TextRuns != null)
                {
                    for (int runIndex = 1; runIndex < curLine.TextRuns.Length; ++runIndex)
                    {
                        double d = curLine.TextRuns[runIndex].Left - curLine.TextRuns[runIndex - 1].Right;
                        // Uses the later run's space width, falling back to the earlier run's when
                        // it is 0.
                        double spaceWidth = curLine.TextRuns[runIndex].SpaceWidth > 0.0 ? curLine.TextRuns[runIndex].SpaceWidth : curLine.TextRuns[runIndex - 1].SpaceWidth;
                        if (d > (spaceWidth == 0.0 ? MinTabDistance : 4.0 * spaceWidth))
                        {
                            ulong twips = WordCoords.ToTwipsU(curLine.TextRuns[runIndex].Left);
                            if (!mTabs.ContainsKey(twips))
                            {
                                mTabs.Add(twips, 1);
                            }
                            else
                            {
                                ++mTabs[twips];
                            }
                        }
                    }
                }
			}

			// Without any qualifying gaps, no w:tabs element is written.
			if (mTabs.Count == 0)
			{
				return;
			}

			XmlElement tabsElem = factory.NewElement(Document, mParPr, factory.NewParam("w:tabs"));
			PdfBox column = mExporter.WordPage.Columns[mPdfPar.Column];
			foreach (ulong tabVal in mTabs.Keys)
			{
				factory.NewElementWithAttributes(Document, tabsElem, factory.NewParam("w:tab"), factory.NewParam("w:val", "left"), factory.NewParam("w:pos", TextUtils.MakeString(tabVal - WordCoords.ToTwipsU(column.Left))));
			}
		}

		/// <summary>
		/// Walks each line's drawings, then its visible runs, turning gaps between glyphs into
		/// spaces, tabs or letter spacing, and ends every line but the last with a break. textLeft
		/// tracks where the previous run ended, while left and curLeft track the pen inside a run.
		/// </summary>
		private void AddTextRuns(OpenXmlFactory factory, ref PageContext context, double heightChange)
		{
			if (ColumnBreakNeeded)
			{
				AddColumnBreak(factory, ref context, mPar);
			}

			// first para height, adjusting for possible heightChange
			double firstParHeight = Height;
			double firstParTop = Top;
            StringBuilder textStr = null; // avoid frequent memory allocations

			for (int lineIndex = 0; lineIndex < mLines.Length; ++lineIndex)
			{
				Line curLine = mLines[lineIndex];

				// drawings

                if (curLine.Drawings != null)
                {
                    foreach (Line.TextDrawing drawing in curLine.Drawings)
                    {
                        AddDrawingRun(factory, ref context, drawing, mPar);
                    }
                }
				
				// text

				if (curLine.TextRuns != null)
				{
					// line baseline, adjusting for possible heightChange
					double baseline = curLine.Base;
					// Spreads heightChange over the paragraph in proportion to the baseline's
					// depth. Example: top 100, height 40, change -10 and baseline 130 give 130 -
					// 10 * 30 / 40 = 122.5.
					if (heightChange != 0.0)
					{
						baseline += heightChange * (baseline - firstParTop) / firstParHeight;
					}

					double textLeft = curLine.Left;
					
					for (int runIndex = 0; runIndex < curLine.TextRuns.Length; ++runIndex)
					{
						Line.TextRun textRun = curLine.TextRuns[runIndex];

                        // Runs that draw nothing are skipped. These are runs in invisible mode,
                        // filled non-outline text with a transparent fill, and outline text
                        // without fill whose stroke is transparent.
                        if (textRun.RenderingMode.IsInvisible)
                            continue;

                        bool invisible;
                        if (textRun.RenderingMode.IsFill)
                            invisible = !textRun.RenderingMode.IsOutline && textRun.Style.Fill.A == 0;
                        else
                            invisible = textRun.RenderingMode.IsOutline && textRun.Style.Stroke.A == 0;
                                
						if (invisible)
							continue;

						Format format = new Format(textRun, mExporter);
						ulong firstRunLeft = WordCoords.ToTwipsU(textRun.Left);
						bool atTab = false;
                        // When the run starts on a tab stop, one tab is written for each stop to
                        // the right of the previous run's end, up to and including the run's own
                        // stop. Example: stops at 1440 and 2880, text left at 500 and the run at
                        // 2880 give two tabs.
                        if (mTabs.ContainsKey(firstRunLeft))
                        {
                            atTab = true;
                            ulong textTwipsLeft = WordCoords.ToTwipsU(textLeft);
                            foreach (ulong firstTab in mTabs.Keys)
                            {
                                double firstTabVal = firstTab;
                                if (firstTabVal > textTwipsLeft)
                                {
                                    AddTextRun(factory, mPar, format, null, 0.0, 0.0, true);
                                }
                                if (firstTabVal == firstRunLeft)
                                {
                                    break;
                                }
                            }
                        }
						if (textRun.Text.Length > 0)
						{
							// Vertical offset of this run from the line baseline, written as
							// w:position.
							double vertPos = baseline - textRun.Base;
							// Space width fallback chain: the font's space width; else its
							// missing-glyph width; else half the default glyph width when that is
							// at most 0.5; else a quarter of the font size.
							double spaceWidth = textRun.Font.SpaceWidth > 0 ? textRun.SpaceWidth : textRun.Font.MissingGlyphWidth > 0 ? textRun.MissingGlyphWidth : textRun.Font.DefaultGlyphWidth > 0 && textRun.Font.DefaultGlyphWidth <= 0.5 ? textRun.DefaultGlyphWidth / 2.0 : textRun.FontSize * 0.25;
							double left = textRun.Left;
                            // After tabs the gap is already covered, so measuring starts at the
                            // run's own left; otherwise it starts at the previous run's right.
                            double curLeft = atTab ? textRun.Left : textLeft;
							double extraSpace = 0.0;
                            // textStr holds the pending text only when it is non-empty. When it is
                            // empty, the pending text is Text from j to the current index, and
                            // every branch below keeps that rule.
                            if (textStr != null) textStr.Clear();
                            int j = 0;
                            
                            double charWidth = 0.0;
							for (int charIndex = 0; charIndex < textRun.Text.Length; ++charIndex)
							{
                                // The gap passed is from the end of the previous glyph to where
                                // this glyph starts, including its advance adjustment. AddSpaces
                                // turns it into spaces or into accumulated letter spacing.
                                AddSpaces(factory, mPar, format, ref textStr, spaceWidth, vertPos, textRun.Text, ref j, charIndex, ref extraSpace, left + textRun.Advance(charIndex) - curLeft);
                                charWidth = textRun.Pitch(charIndex);
                                // A tab glyph is not copied. Its whole width joins the gap, so the
                                // next AddSpaces writes it as spaces, and the text before it moves
                                // into textStr so the tab drops out.
                                if (textRun.Text[charIndex] == '\t')
                                {
                                    charWidth += textRun.CharSize(charIndex);
                                    if(textStr == null)
                                        textStr = new StringBuilder(textRun.Text, j, charIndex - j, textRun.Text.Length - j - 1);
                                    else if (textStr.Length <= 0)
                                        textStr.Append(textRun.Text, j, charIndex - j);
                                }
                                else
                                {
								    // The pen moves by the glyph size. curLeft then marks the
								    // glyph's end, and the pitch is added as space before the next
								    // glyph.
								    left += textRun.CharSize(charIndex);
                                    if (textStr != null && textStr.Length > 0)
                                        textStr.Append(textRun.Text[charIndex]);
                                }
                                curLeft = left;
								left += charWidth;
							}

                            // spot any space left at the end of the run
                            if (textRun.Text.Length > 0 && runIndex < curLine.TextRuns.Length - 1)
                            {
                                // Handles overlap with the next run. A small or non-negative gap
                                // needs nothing. An overlap the last pitch can absorb pulls the
                                // pen back, and a larger one drops trailing spaces.
                                double spaceLeft = curLine.TextRuns[runIndex + 1].Left - textRun.Right;
                                
                                if (spaceLeft >= 0.0 || WordCoords.TooSmall(spaceLeft))
                                    ;
                                else if (charWidth + spaceLeft >= 0.0)
                                {
                                    left += spaceLeft;
                                }
                                else // oh no! we need to fiddle.. shrinking the last number of characters to get into place
                                {
                                    // Example of the larger case: a last pitch of 1 and an overlap
                                    // of -7 give -6. With a pitch of 3 per space, two trailing
                                    // spaces are dropped and the result is 0, so the pen does not
                                    // move.
                                    left -= charWidth;
                                    if (!WordCoords.TooSmall(charWidth + spaceLeft))
                                    {
                                        // check spaces
                                        if( (textStr != null && textStr.Length > 0) ? textStr[textStr.Length - 1] == ' ' : (j < textRun.Text.Length && textRun.Text[textRun.Text.Length - 1] == ' '))
                                        {
                                            charWidth += spaceLeft;
                                            int len = textStr != null && textStr.Length > 0 ? textStr.Length : textRun.Text.Length - j;
                                            double pitch = spaceWidth + extraSpace / len;
                                            double diffChar = (-charWidth - WordCoords.SmallEpsilon) / pitch; // avoid exceeding the distance because of rounding
                                            // Capped at the pending length, then cut to the number
                                            // of trailing spaces actually present, since only
                                            // spaces are removed.
                                            int numDiff = diffChar <= len ? (int)Math.Ceiling(diffChar) : len;
                                            
                                            // check spaces
                                            if (textStr != null && textStr.Length > 0)
                                            {
                                                for (int i = len; i > len - numDiff; )
                                                    if (textStr[--i] != ' ')
                                                    {
                                                        numDiff = (len - (i + 1));
                                                        break;
                                                    }
                                            }
                                            else
                                            {
                                                for (int i = len; i > len - numDiff; )
                                                    if (textRun.Text[--i] != ' ')
                                                    {
                                                        numDiff = (len - (i + 1));
                                                        break;
                                                    }
                                            }
     
                                            if (numDiff > 0)
                                            {
                                                // shrink them up
                                                if (numDiff >= len)
                                                {
                                                    if (textStr != null) textStr.Clear();
                                                    j = textRun.Text.Length;
                                                }
                                                else if (textStr == null)
                                                    textStr = new StringBuilder(textRun.Text, j, len - numDiff, len - numDiff);
                                                else if (textStr.Length <= 0)
                                                    textStr.Append(textRun.Text,j,len - numDiff);
                                                else
                                                    textStr.Remove(len - numDiff, numDiff);
                                                
                                                charWidth += numDiff * pitch;

                                                if(charWidth > 0)
                                                    left += charWidth;
                                            }
                                        }
                                    }
                                }
                            }

                            // Writes the final gap, from the last glyph's end to the pen position.
                            AddSpaces(factory, mPar, format, ref textStr, spaceWidth, vertPos, textRun.Text, ref j, textRun.Text.Length, ref extraSpace, left - curLeft);

                            string strToAdd = null;
                            if (textStr != null && textStr.Length > 0)
                                strToAdd = textStr.ToString();
                            else if (j < textRun.Text.Length)
                                strToAdd = textRun.Text.Substring(j, textRun.Text.Length - j);

                            // Leftover spacing is spread evenly over the flushed characters as
                            // letter spacing.
                            if (strToAdd != null)
                                AddTextRun(factory, mPar, format, strToAdd, extraSpace / strToAdd.Length, vertPos, false);
						}
                        textLeft = textRun.Right;
						// Line breaks follow the last run of every line except the paragraph's
						// last line.
						if (runIndex == curLine.TextRuns.Length - 1 && lineIndex < mPdfPar.TextLines.Length - 1)
						{
							factory.NewElementWithValue(Document, mPar, factory.NewParam("w:br"), factory.NewParam("w:t"));
						}	
					}					
				}
			}
		}

        /// <summary>
        /// Converts a gap into whole spaces by rounding distance / spaceWidth, capped at 2048. Gaps
        /// up to half a space go into extraSpace as letter spacing instead. Example: a space width
        /// of 3 and a distance of 10 give 3 spaces with 1 / 3 extra per space. If that per-space
        /// extra is close to the pending text's per-character spacing, the spaces join the pending
        /// text; otherwise the pending text is flushed with its spacing and the spaces go out as
        /// their own run.
        /// </summary>
        private void AddSpaces(OpenXmlFactory factory, XmlElement inPar, Format inRunFormat, ref StringBuilder textStr, double spaceWidth, double vertPos, string text, ref int j, int len, ref double extraSpace, double distance)
        {
            int numSpaces = 0;
            if (spaceWidth > 0 && distance > spaceWidth / 2)
            {
                double dRes = distance / spaceWidth;
                numSpaces = dRes <= 2048 ? (int)Math.Round(dRes, 0) : 2048;
            }
            if (numSpaces <= 0)
            {
                extraSpace = extraSpace + distance;
                return;
            }

            double tmpPitch = distance - spaceWidth * numSpaces;
            double ws = tmpPitch / numSpaces;

            if ((textStr != null && textStr.Length > 0) || j < len)
            {
                if (WordCoords.TooSmall(ws - extraSpace / ((textStr != null && textStr.Length > 0) ? textStr.Length : (len - j))))
                {
                    // j stays unchanged here, because textStr is now non-empty and holds the
                    // pending text.
                    if (textStr == null)
                        textStr = new StringBuilder(text, j, len - j, text.Length - j + numSpaces);
                    else if (textStr.Length <= 0)
                        textStr.Append(text, j, len - j);
                    textStr.Append(' ', numSpaces);
                    extraSpace = extraSpace + tmpPitch;
                    return;
                }
            }

            string strToAdd = null;
            if (textStr != null && textStr.Length > 0)
                strToAdd = textStr.ToString();
            else if (j < len)
                strToAdd = text.Substring(j, len - j);

            if (strToAdd != null)
            {
                AddTextRun(factory, mPar, inRunFormat, strToAdd, extraSpace / strToAdd.Length, vertPos, false);
                if (textStr != null) textStr.Clear();
                // After a flush everything up to len has been written, so the pending text
                // restarts there.
                j = len;
            }

            string strWithSpaces = new string(' ', numSpaces);
            AddTextRun(factory, mPar, inRunFormat, strWithSpaces, ws, 0.0, false);
            extraSpace = 0.0;
        }

        /// <summary>
        /// A drawing that uses a fixed paragraph gets its own framed paragraph at the drawing's
        /// page position, and the run goes there. Other drawings become runs in the current
        /// paragraph. Proofing is switched off for the run.
        /// </summary>
        private void AddDrawingRun(OpenXmlFactory factory, ref PageContext context, Line.TextDrawing inDrawing, XmlElement inPar)
        {
            if (inDrawing.UseFixedPar)
            {
                inPar = factory.NewElement(Document, Body, factory.NewParam("w:p"));
                XmlElement parPr = factory.NewElement(Document, inPar, factory.NewParam("w:pPr"));
                AddFramePr(factory, parPr, inDrawing.Left, inDrawing.Top, inDrawing.Width, inDrawing.Height);
                AddParProperties(factory, ref context, inPar, parPr, 0, true, false);
            }

            XmlElement elem = factory.NewElement(Document, inPar, factory.NewParam("w:r"));

            XmlElement rPr = factory.NewElement(Document, elem, factory.NewParam("w:rPr"));
            factory.NewElement(Document, rPr, factory.NewParam("w:noProof"));

            inDrawing.Serialize(elem);
        }
		
		/// <summary>
		/// Writes one w:r with optional formatting and text. A null text with inAddTab gives a tab
		/// run, and a null text without it gives an empty run that AddColumnBreak fills with
		/// breaks. An empty string writes nothing and returns null.
		/// </summary>
		private XmlElement AddTextRun(OpenXmlFactory factory, XmlElement inPar, Format inRunFormat, string inText, double inPitch, double inVertPos, bool inAddTab)
		{
			if (inText != null && inText.Length == 0) return null;
			XmlElement elem = factory.NewElement(Document, inPar, factory.NewParam("w:r"));
			
			if (inRunFormat != null)
			{
				XmlElement runProps = AddRunFormat(factory, elem, inRunFormat);

				// The pitch is converted through WordCoords.ToTwips and is written only when it
				// does not round to 0.
				if(inPitch != 0.0)
				{
                    long twips = WordCoords.ToTwips(inPitch);
                    if (twips != 0)
                        factory.NewElementWithAttributes(Document, runProps, factory.NewParam("w:spacing"), factory.NewParam("w:val", TextUtils.MakeString(twips)));
				}

                // Horizontal scaling is written as a percentage. Example: 0.8 becomes 80.
                if(inRunFormat.TextRun != null && inRunFormat.TextRun.HorizScaling != 1.0)
                    factory.NewElementWithAttributes(Document, runProps, factory.NewParam("w:w"), factory.NewParam("w:val", TextUtils.MakeString(inRunFormat.TextRun.HorizScaling * 100.0)));
				
				if (inVertPos != 0.0)
				{
                    factory.NewElementWithAttributes(Document, runProps, factory.NewParam("w:position"), factory.NewParam("w:val", TextUtils.MakeString(WordCoords.ToHalfPts(inVertPos))));
				}

                // Outline markup is written only for stroke-only text; filled outline text is
                // written as plain text.
                if (inRunFormat.TextRun != null && inRunFormat.TextRun.RenderingMode.IsOutline && !inRunFormat.TextRun.RenderingMode.IsFill)
                {
                    factory.NewElementWithAttributes(Document, runProps, factory.NewParam("w:outline"), factory.NewParam("w:val", "1"));
                }
                
                if(inRunFormat.TextRun != null && inRunFormat.TextRun.ItalicTransform)
                {
                    factory.NewElementWithAttributes(Document, runProps, factory.NewParam("w:i"), factory.NewParam("w:val", "true"));
                    factory.NewElementWithAttributes(Document, runProps, factory.NewParam("w:iCs"), factory.NewParam("w:val", "true"));
                }
			}
			if (inText != null)
			{
				// FIX 16252 bullets become invalid characters
				inText = VetText(inText, inRunFormat);

				XmlElement t = factory.NewElementWithValue(Document, elem, factory.NewParam("w:t"), factory.NewParam("w:t", inText));
				
				// Spaces, newlines and tabs need xml:space="preserve", or XML consumers may
				// collapse them.
				if (inText.Length == 0 || inText.IndexOfAny(new char[] { ' ', '\n', '\t' }) >= 0)
					t.SetAttributeNode(factory.NewAttribute(Document, "space", "http://www.w3.org/XML/1998/namespace", "preserve"));
			}
			else if (inAddTab)
			{
				factory.NewElement(Document, elem, factory.NewParam("w:tab"));
			}

            return elem;
		}

		/// <summary>
		/// In Symbol fonts, including subset names that contain "+Symbol", the bullet character is
		/// replaced with a middle dot.
		/// </summary>
		private string VetText(string inText, Format inRunFormat)
		{
			// FIX 16252 bullets become invalid characters
            if (inRunFormat.FontName == "Symbol" || inRunFormat.FontName.Contains("+Symbol"))
            {
                inText = inText.Replace('•', '·'); // FIX 21695 Invalid characters in Word DOCX export - bullet needs changing
            }
			return inText;
		}

		/// <summary>
		/// Fixed paragraphs are framed and need no spacer. Otherwise the space before becomes
		/// spacer paragraphs of LineHeight each, with the last one absorbing the remainder.
		/// Example: 50 with a line height of 12 gives heights 12, 12, 12 and 14, while 5 gives one
		/// spacer of 12 - 7 = 5.
		/// </summary>
		private void AddSpaceBefore(OpenXmlFactory factory, ref PageContext context)
		{
			if (Fixed)
                return;

            double spaceBefore = Math.Max(0.0, SpaceBefore);
			if (spaceBefore > 0.0)
			{
                int numSpaces = (spaceBefore > LineHeight) ? (int)(spaceBefore / LineHeight) : 1;
                double remainingSpace = (spaceBefore > LineHeight) ? spaceBefore % LineHeight : (spaceBefore - LineHeight);

                for (int i = 0; i < numSpaces; ++i)
                {
                    AddEmptyParagraph(factory, ref context, i == numSpaces - 1 ? LineHeight + remainingSpace : LineHeight);
                }

                mEmptyParSpaceTop = spaceBefore;
                // Clearing it keeps LastParPr pointing at this paragraph's own properties until a
                // trailing spacer is written.
                mLastEmptyParPr = null;
			}
		}

        /// <summary>
        /// Uses the same splitting as AddSpaceBefore, for the space after that
        /// AddVerticalPositioning moved into mEmptyParSpaceBottom. The last paragraph on the page
        /// gets none.
        /// </summary>
        private void AddSpaceAfter(OpenXmlFactory factory, ref PageContext context)
        {
            if (Fixed || IsLastParagraph)
                return;
            
            if (mEmptyParSpaceBottom > 0.0)
            {
                int numSpaces = (mEmptyParSpaceBottom > LineHeight) ? (int)(mEmptyParSpaceBottom / LineHeight) : 1;
                double remainingSpace = (mEmptyParSpaceBottom > LineHeight) ? mEmptyParSpaceBottom % LineHeight : (mEmptyParSpaceBottom - LineHeight);

                for (int i = 0; i < numSpaces; ++i)
                {
                    AddEmptyParagraph(factory, ref context, i == numSpaces - 1 ? LineHeight + remainingSpace : LineHeight);
                }
            }
        }

		/// <summary>
		/// Breaks are needed only for the first non-fixed paragraph on a page that sits in a column
		/// past the first, and only once.
		/// </summary>
		private bool ColumnBreakNeeded
		{
            get { return !Fixed && IsFirstParagraph && mPdfPar.Column > 0 && !mColumnBreakAdded; }
		}

		/// <summary>
		/// Adds column breaks to one empty run until the page count reaches this paragraph's
		/// column. Example: column 2 with no breaks yet adds two, and a later paragraph in column 2
		/// adds none.
		/// </summary>
		private void AddColumnBreak(OpenXmlFactory factory, ref PageContext context, XmlElement inPar)
		{
			if (mColumnBreakAdded)
                return;

			XmlElement runElement = AddTextRun(factory, inPar, mFormat, null, 0.0, 0.0, false);

			while (context.ColumnBreakCount < mPdfPar.Column)
			{				
				factory.NewElementWithAttributes(Document, runElement, factory.NewParam("w:br"), factory.NewParam("w:type", "column"));
				++context.ColumnBreakCount;
			}

			mColumnBreakAdded = true;
		}

		/// <summary>
		/// Sets exact spacing. Space before that is already written as spacers is removed, and a
		/// negative remainder reduces the space after. A negative space after shrinks the height
		/// and reports the shrink in heightChange. Example: height 40 and space after -10 give
		/// height 30 and heightChange -10.
		/// </summary>
		private void AddVerticalPositioning(OpenXmlFactory factory, ref double heightChange)
		{
			// FIX 15564 - vertical spacing issues
			factory.NewElementWithAttributes(Document, mParPr, factory.NewParam("w:autoSpaceDE"), factory.NewParam("w:val", "0"));
			factory.NewElementWithAttributes(Document, mParPr, factory.NewParam("w:autoSpaceDN"), factory.NewParam("w:val", "0"));
			factory.NewElementWithAttributes(Document, mParPr, factory.NewParam("w:adjustRightInd"), factory.NewParam("w:val", "0"));

			XmlElement spanElement = factory.NewElement(Document, mParPr, factory.NewParam("w:spacing"));

			double height = Height;

			if (!Fixed)
			{
				double spaceAfter = IsLastParagraph ? 0.0 : SpaceAfter;
				double spaceBefore = SpaceBefore - mEmptyParSpaceTop;

                if (spaceBefore < 0)
                {
                    spaceAfter += spaceBefore;
                    spaceBefore = 0.0;
                }
                if (spaceAfter < 0)
                {
					// When the overlap is larger than the height, the change is limited to -height
					// and the height becomes 0.
					heightChange += height + spaceAfter >= 0.0 ? spaceAfter : -height;
					height = Math.Max(0.0, height + spaceAfter);
					spaceAfter = 0.0;
				}
                // A space after larger than the paragraph height moves to mEmptyParSpaceBottom, so
                // AddSpaceAfter writes it as spacers and w:after becomes 0.
                if (spaceAfter > height)
                {
                    mEmptyParSpaceBottom = spaceAfter;
                    spaceAfter = 0.0;
                }

                spanElement.SetAttributeNode(factory.NewAttribute(Document, "w:before", TextUtils.MakeString(WordCoords.ToTwipsU(spaceBefore))));
                spanElement.SetAttributeNode(factory.NewAttribute(Document, "w:after", TextUtils.MakeString(WordCoords.ToTwipsU(spaceAfter))));
            }
            
            // The line height is the possibly reduced height divided by the line count, written
            // with an exact rule; it is 0 when there are no lines.
            spanElement.SetAttributeNode(factory.NewAttribute(Document, "w:line", TextUtils.MakeString(WordCoords.ToTwips(mLines.Length > 0 ? height / mLines.Length : 0.0))));
            spanElement.SetAttributeNode(factory.NewAttribute(Document, "w:lineRule", "exact"));		
		}

		/// <summary>
		/// Fixed paragraphs are placed by their frame and only get left alignment. Flowing ones are
		/// indented by their left edge minus the column's left.
		/// </summary>
		private void AddHorizontalPositioning(OpenXmlFactory factory, XmlElement inParPr, bool inFixed)
		{
            if (inFixed)
            {			
				AddAlignment(factory, inParPr, PdfParagraph.AlignmentType.AlignmentLeft);
            }
            else
            {
                PdfBox column = mExporter.WordPage.Columns[mPdfPar.Column];
                double lindent = Left - column.Left;
                factory.NewElementWithAttributes(Document, inParPr, factory.NewParam("w:ind"), factory.NewParam("w:left", TextUtils.MakeString(WordCoords.ToTwips(lindent))));
                AddAlignment(factory, inParPr, PdfParagraph.AlignmentType.AlignmentLeft);		
            }
		}
	
		/// <summary>
		/// AlignmentUndefined writes no w:jc. Any other value writes one, with w:val set for the
		/// four cases handled.
		/// </summary>
		private void AddAlignment(OpenXmlFactory factory, XmlElement inParPr, PdfParagraph.AlignmentType inAlignment)
		{
			if (inAlignment != PdfParagraph.AlignmentType.AlignmentUndefined)
			{
				XmlElement jc = factory.NewElement(Document, inParPr, factory.NewParam("w:jc"));
			
				switch (inAlignment)
				{
					case PdfParagraph.AlignmentType.AlignmentLeft:
						jc.SetAttributeNode(factory.NewAttribute(Document, "w:val", "left"));
						break;
					case PdfParagraph.AlignmentType.AlignmentRight:
						jc.SetAttributeNode(factory.NewAttribute(Document, "w:val", "right"));
						break;
					case PdfParagraph.AlignmentType.AlignmentCentered:
						jc.SetAttributeNode(factory.NewAttribute(Document, "w:val", "center"));
						break;
					case PdfParagraph.AlignmentType.AlignmentJustified:
						jc.SetAttributeNode(factory.NewAttribute(Document, "w:val", "both"));
						break;
				}
			}
		}
		
		/// <summary>
		/// Puts the first run's formatting on the paragraph's properties. Paragraphs whose first
		/// line has no runs get none.
		/// </summary>
		private void AddFormat(OpenXmlFactory factory)
		{
			// apply style to paragraph
			if (mLines.Length == 0 || mLines[0].TextRuns == null || mLines[0].TextRuns.Length == 0)
				return;

			AddFormatMarkup(factory, mParPr, mFormat);
		}

		private XmlElement AddRunFormat(OpenXmlFactory factory, XmlElement inRun, Format inRunFormat)
		{
			return AddFormatMarkup(factory, inRun, inRunFormat);
		}

		/// <summary>
		/// Writes w:rPr under inParent with font names, color, and size in half-points for both
		/// w:sz and w:szCs. A null format gives an empty w:rPr.
		/// </summary>
		private XmlElement AddFormatMarkup(OpenXmlFactory factory, XmlElement inParent, Format inFormat)
		{
            XmlElement rPr = factory.NewElement(Document, inParent, factory.NewParam("w:rPr"));

            if (inFormat == null) return rPr;

			factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:rFonts")
				, factory.NewParam("w:ascii", inFormat.FontName)
				, factory.NewParam("w:hAnsi", inFormat.FontName)
				, factory.NewParam("w:cs", inFormat.FontName));
			
			factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:color"), factory.NewParam("w:val", inFormat.Color));
			
			long fontSize = WordCoords.ToHalfPts(inFormat.FontSize);
			factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:sz"), factory.NewParam("w:val", TextUtils.MakeString(fontSize)));
			factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:szCs"), factory.NewParam("w:val", TextUtils.MakeString(fontSize)));

            // Bold and italic are written only for substituted fonts, where the replacement face
            // may not carry the weight or slant itself. Neither is written without a text run.
            if (inFormat.TextRun != null && inFormat.TextRun.Font.Bold && inFormat.TextRun.Font.IsSubstituted)
            {
                factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:b"), factory.NewParam("w:val", "true"));
                factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:bCs"), factory.NewParam("w:val", "true"));
            }

            if (inFormat.TextRun != null && inFormat.TextRun.Font.Italic && inFormat.TextRun.Font.IsSubstituted)
            { 
                factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:i"), factory.NewParam("w:val", "true"));
                factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:iCs"), factory.NewParam("w:val", "true"));
            }

            return rPr;
		}

	}

}
