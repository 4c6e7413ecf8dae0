/*
 * Converts one laid-out PDF paragraph, with its lines, text runs and drawings, into
 * WordprocessingML paragraph markup appended to the exporter's body. Serialize drives a fixed
 * sequence: spacer paragraphs for space before, the w:p and w:pPr elements, vertical spacing,
 * indentation, tab stops, the paragraph-mark format, the text runs, then spacer paragraphs for
 * space after. Paragraphs are chained through Previous and Next, which decide first and last
 * status, the gaps before and after, and whether column breaks are written. PageContext is passed
 * by reference so the count of column breaks already written on a page carries across paragraphs.
 * The nested Line class derives each line's box and baseline from TextRun objects that map PDF
 * text geometry through the page transform, and Format supplies the font, color and size used in
 * run properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Internal.Office
{
	/// <summary>
	/// Owns its Line objects and disposes them; the XmlElements it creates are added to the
	/// exporter's document and body.
	/// </summary>
	internal sealed class WordParagraph : IDisposable
	{
		/// <summary>
		/// Gap between two runs that marks a tab stop when neither run's font reports a space
		/// width; otherwise the threshold is four space widths.
		/// </summary>
		private const double MinTabDistance = 18.0;
		private WordExporter mExporter;
		private XmlElement mPar;
		private XmlElement mParPr;
		/// <summary>
		/// Paragraph properties of the most recent spacer paragraph; cleared after the space-before
		/// spacers, so LastParPr returns it only when space-after spacers were written.
		/// </summary>
		private XmlElement mLastEmptyParPr;
		/// <summary>
		/// Null when built with the two-argument constructor, in which case Fixed reports false.
		/// </summary>
		private LayoutParagraph mPdfPar;
		private Format mFormat;
		private PageLayout mPdfPageLayout;
		private Line[] mLines;
		/// <summary>
		/// Neighbours in the paragraph chain; a null Previous makes this the first paragraph, and a
		/// null Next makes it the last.
		/// </summary>
		private WordParagraph mPrevious;
		private WordParagraph mNext;
		/// <summary>
		/// Space before already written as spacer paragraphs; AddVerticalPositioning subtracts it
		/// so the gap is not counted twice.
		/// </summary>
		private double mEmptyParSpaceTop;
		/// <summary>
		/// Space after too large for w:after; set by AddVerticalPositioning, written as spacer
		/// paragraphs by AddSpaceAfter and included in Bottom.
		/// </summary>
		private double mEmptyParSpaceBottom;
		/// <summary>
		/// Ensures the column breaks are written once, even though both the first spacer paragraph
		/// and AddTextRuns may request them.
		/// </summary>
		private bool mColumnBreakAdded;
		/// <summary>
		/// Tab positions in twips as absolute page x, mapped to how often each occurs; the sorted
		/// keys let w:tab elements and the tab walk in AddTextRuns proceed left to right.
		/// </summary>
		private SortedDictionary<ulong, int> mTabs = new SortedDictionary<ulong, int>();

		/// <summary>
		/// Shared by all paragraphs serialized on one page; ColumnBreakCount is the number of
		/// column breaks written so far.
		/// </summary>
		public struct PageContext {
			public int ColumnBreakCount;
		}

		/// <summary>
		/// Leaves mPdfPar, mLines and mFormat unset.
		/// </summary>
		public WordParagraph(WordExporter inExporter, PageLayout inPdfPageLayout) {
			mExporter = inExporter;
			mPdfPageLayout = inPdfPageLayout;
		}

		/// <summary>
		/// Builds one Line per layout text line. mFormat comes from the first run of the first
		/// line; with no such run, Format falls back to a new exporter style and reports a font
		/// size of 1.0.
		/// </summary>
		public WordParagraph(WordExporter inExporter, LayoutParagraph inPdfPar, PageLayout inPdfPageLayout) {
			mExporter = inExporter;
			mPdfPar = inPdfPar;
			mPdfPageLayout = inPdfPageLayout;
			mLines = new Line[inPdfPar.TextLines.Length];
			for (int i = 0; i < mLines.Length; ++i) {
				mLines[i] = new Line(inPdfPar.TextLines[i], this);
			}
			mFormat = new Format((mLines.Length > 0 && mLines[0].TextRuns != null && mLines[0].TextRuns.Length > 0) ? mLines[0].TextRuns[0] : null, mExporter);
		}

		#region IDisposable Pattern
		/// <summary>
		/// Each Line disposes its runs, which dispose their transforms and rectangles.
		/// </summary>
		public void Dispose() {
			DisposeHelper.DisposeOfArray<Line>(mLines);
		}
		#endregion

		/// <summary>
		/// The order matters. AddSpaceBefore sets mEmptyParSpaceTop before AddVerticalPositioning
		/// reads it, and AddVerticalPositioning sets heightChange and mEmptyParSpaceBottom for
		/// AddTextRuns and AddSpaceAfter. Spacer paragraphs are appended to the body before this
		/// paragraph's own w:p. The return value is true in every case.
		/// </summary>
		public bool Serialize(OpenXmlFactory factory, ref PageContext context) {
			AddSpaceBefore(factory, ref context);
			CreateParagraphElements(factory);
			double heightChange = 0.0;
			AddVerticalPositioning(factory, ref heightChange);
			AddHorizontalPositioning(factory, mParPr, Fixed);
			AddTabs(factory);
			AddFormat(factory);
			AddTextRuns(factory, ref context, heightChange);
			AddSpaceAfter(factory, ref context);
			return true;
		}

		/// <summary>
		/// A fixed paragraph also gets a page-anchored frame that matches its bounding box, so its
		/// position does not depend on the flow.
		/// </summary>
		public void CreateParagraphElements(OpenXmlFactory factory) {
			mPar = factory.NewElement(Document, Body, factory.NewParam("w:p"));
			mParPr = factory.NewElement(Document, mPar, factory.NewParam("w:pPr"));
			if (Fixed) {
				AddFramePr(factory, mParPr, Left, Top, Width, Height);
			}
		}

		/// <summary>
		/// Writes a spacer paragraph whose exact line height is inHeihgt. When this is the first
		/// paragraph of a non-zero column, the spacer carries the column breaks, so they come
		/// before the spacing.
		/// </summary>
		private void AddEmptyParagraph(OpenXmlFactory factory, ref PageContext context, double inHeihgt) {
			XmlElement par = factory.NewElement(Document, Body, factory.NewParam("w:p"));
			mLastEmptyParPr = factory.NewElement(Document, par, factory.NewParam("w:pPr"));
			AddParProperties(factory, ref context, par, mLastEmptyParPr, inHeihgt, Fixed, true);
		}

		/// <summary>
		/// Property set shared by spacer and drawing paragraphs. It turns off automatic spacing
		/// adjustments, sets zero before and after with an exact line height in twips, formats the
		/// paragraph mark with mFormat and adds alignment or indent. Drawing frames pass
		/// inBreakNeeded false, so they never carry column breaks.
		/// </summary>
		private void AddParProperties(OpenXmlFactory factory, ref PageContext context, XmlElement inPar, XmlElement inParPr, double inHeight, bool inFixed, bool inBreakNeeded) {
			factory.NewElementWithAttributes(Document, inParPr, factory.NewParam("w:autoSpaceDE"), new OpenXmlFactory.XmlParam[] {
				factory.NewParam("w:val", "0")});

			factory.NewElementWithAttributes(Document, inParPr, factory.NewParam("w:autoSpaceDN"), new OpenXmlFactory.XmlParam[] {
				factory.NewParam("w:val", "0")});

			factory.NewElementWithAttributes(Document, inParPr, factory.NewParam("w:adjustRightInd"), new OpenXmlFactory.XmlParam[] {
				factory.NewParam("w:val", "0")});

			XmlElement spacing = factory.NewElementWithAttributes(Document, inParPr, factory.NewParam("w:spacing"), new OpenXmlFactory.XmlParam[] {
				factory.NewParam("w:before", "0"),
				factory.NewParam("w:after", "0"),
				factory.NewParam("w:line", TextUtils.MakeString(WordCoords.ToTwipsU(inHeight))),
				factory.NewParam("w:lineRule", "exact")});

			AddFormatMarkup(factory, inParPr, mFormat);
			AddHorizontalPositioning(factory, inParPr, inFixed);
			if (inBreakNeeded && ColumnBreakNeeded) {
				AddColumnBreak(factory, ref context, inPar);
			}
		}

		/// <summary>
		/// Frame anchored to the page, with no text wrapping and an exact height. The width is
		/// increased by 10.0 before conversion to twips.
		/// </summary>
		private void AddFramePr(OpenXmlFactory factory, XmlElement inParPr, double left, double top, double width, double height) {
			factory.NewElementWithAttributes(Document, inParPr, factory.NewParam("w:framePr"), new OpenXmlFactory.XmlParam[] {
				factory.NewParam("w:w", TextUtils.MakeString(WordCoords.ToTwipsU(width + 10.0))),
				factory.NewParam("w:h", TextUtils.MakeString(WordCoords.ToTwipsU(height))),
				factory.NewParam("w:hRule", "exact"),
				factory.NewParam("w:wrap", "none"),
				factory.NewParam("w:vAnchor", "page"),
				factory.NewParam("w:hAnchor", "page"),
				factory.NewParam("w:x", TextUtils.MakeString(WordCoords.ToTwipsU(left))),
				factory.NewParam("w:y", TextUtils.MakeString(WordCoords.ToTwipsU(top)))});
		}

		/// <summary>
		/// Collects tab stops from wide gaps between neighbouring runs. Example: the previous run
		/// ends at 100, the next run starts at 130 and the space width is 5, so 30 &gt; 20 and a
		/// stop is recorded at 130, converted to twips. When the next run's space width is not
		/// positive, the previous run's space width is used. When both are zero, the gap must
		/// exceed 18.
		/// </summary>
		private void AddTabs(OpenXmlFactory factory) {
			for (int i = 0; i < mLines.Length; ++i) {
				Line l = mLines[i];
				if (l.TextRuns == null) {
					continue;
				}
				for (int j = 1; j < l.TextRuns.Length; ++j) {
					double distance = l.TextRuns[j].Left - l.TextRuns[j - 1].Right;
					double spaceWidth = (l.TextRuns[j].SpaceWidth > 0.0) ? l.TextRuns[j].SpaceWidth : l.TextRuns[j - 1].SpaceWidth;
					if (distance > ((spaceWidth == 0.0) ? MinTabDistance : 4.0 * spaceWidth)) {
						ulong tabAtTwipsU = WordCoords.ToTwipsU(l.TextRuns[j].Left);
						if (!mTabs.ContainsKey(tabAtTwipsU)) {
							mTabs.Add(tabAtTwipsU, 1);
						}
						else {
							mTabs[tabAtTwipsU]++;
						}
					}
				}
			}
			// No gap was wide enough, so no w:tabs element is written.
			if (mTabs.Count == 0) {
				return;
			}
			XmlElement tabsMarkup = factory.NewElement(Document, mParPr, factory.NewParam("w:tabs"));
			// Tab keys are absolute; subtracting the column's left edge gives the offset that
			// w:pos is written with.
			XRect column = mExporter.WordPage.Columns[mPdfPar.Column];
			foreach (ulong posTwipsU in mTabs.Keys) {
				factory.NewElementWithAttributes(Document, tabsMarkup, factory.NewParam("w:tab"), new OpenXmlFactory.XmlParam[] {
					factory.NewParam("w:val", "left"),
					factory.NewParam("w:pos", TextUtils.MakeString(posTwipsU - WordCoords.ToTwipsU(column.Left)))});
			}
		}

		/// <summary>
		/// Walks the lines: it emits each line's drawings, then turns its visible runs into Word
		/// runs, filling gaps with tabs, space runs or character spacing. Runs are written in order
		/// into the single w:p, with a w:br between lines.
		/// </summary>
		private void AddTextRuns(OpenXmlFactory factory, ref PageContext context, double heightChange) {
			// Runs only when no spacer paragraph has already taken the column breaks.
			if (ColumnBreakNeeded) {
				AddColumnBreak(factory, ref context, mPar);
			}
			double height = Height;
			double top = Top;
			StringBuilder sb = null;
			for (int i = 0; i < mLines.Length; ++i) {
				Line l = mLines[i];
				if (l.Drawings != null) {
					foreach (var d in l.Drawings) {
						AddDrawingRun(factory, ref context, d, mPar);
					}
				}
				if (l.TextRuns == null) {
					continue;
				}

				// heightChange is zero or negative, and it moves each baseline in proportion to
				// its depth in the paragraph. Example: heightChange -10, height 100, baseline 50
				// below the top gives a shift of -5.
				double baseLine = l.Base;
				if (heightChange != 0.0) {
					baseLine += heightChange * (baseLine - top) / height;
				}
				// Right edge of the content already placed on this line; the first gap is measured
				// from the line's left edge.
				double endLine = l.Left;

				for (int j = 0; j < l.TextRuns.Length; ++j) {
					Line.TextRun run = l.TextRuns[j];
					if (run.IsInvisible) {
						continue;
					}
					// A filled run is kept when its fill is not transparent or when it is also
					// outlined. A run that is not filled is dropped only when it is an outline
					// with a transparent stroke.
					if (run.IsFill ? run.IsOutline || run.Style.Fill.A != 0 : !(run.IsOutline && run.Style.Stroke.A == 0)) {
						Format runFormat = new Format(run, mExporter);
						ulong runLeftTabTwips = WordCoords.ToTwipsU(run.Left);
						bool tabAdded = false;
						// When the run starts on a recorded tab stop, a tab run is written for
						// every stop beyond endLine, up to and including this one. Example: stops
						// at 1440 and 2880, endLine at 1000 twips and a run at 2880 give two tabs.
						if (mTabs.ContainsKey(runLeftTabTwips)) {
							tabAdded = true;
							ulong endTwips = WordCoords.ToTwipsU(endLine);
							foreach (ulong tabTwips in mTabs.Keys) {
								double tabTwipsD = tabTwips;
								if (tabTwipsD > endTwips) {
									AddTextRun(factory, mPar, runFormat, null, 0.0, 0.0, true);
								}
								if (tabTwipsD == runLeftTabTwips) {
									break;
								}
							}
						}
						if (run.Text.Length > 0) {
							// Offset of this run's baseline from the line's baseline, written
							// later as w:position.
							double vertPos = baseLine - run.Base;
							// Width used to turn gaps into spaces. In order it uses the font's
							// space width, then the missing-glyph width, then half the default
							// glyph width when that is in (0, 0.5], and otherwise a quarter of the
							// font size, so 12 gives 3.
							double spaceWidth = (run.Font.SpaceWidth > 0) ? run.SpaceWidth : ((run.Font.MissingGlyphWidth > 0) ? run.MissingGlyphWidth : ((run.Font.DefaultGlyphWidth > 0 && run.Font.DefaultGlyphWidth <= 0.5) ? (run.DefaultGlyphWidth / 2) : (run.FontSize / 4)));
							double curLoc = run.Left;
							// After a tab the gap is measured from the run's own left edge, so the
							// tab is not followed by padding spaces.
							double x = tabAdded ? run.Left : endLine;
							double extraSpace = 0.0;
							if (sb != null) {
								sb.Clear();
							}
							double charAdvance = 0.0;
							int textStart = 0;
							for (int i2 = 0; i2 < run.Text.Length; ++i2) {
								// The gap between where the previous glyph ended (x) and where
								// glyph i2 starts, including its Advance offset, becomes spaces or
								// extra spacing.
								AddSpaces(factory, mPar, runFormat, ref sb, spaceWidth, vertPos, run.Text, ref textStart, i2, ref extraSpace, curLoc + run.Advance(i2) - x);
								charAdvance = run.Pitch(i2);
								// When sb is started or filled here, it takes the text before the
								// tab, and later characters are appended one at a time, so the tab
								// is not copied. Its width goes into charAdvance, and the
								// following gap is measured past it.
								if (run.Text[i2] == '\t') {
									charAdvance += run.CharSize(i2);
									if (sb == null) {
										sb = new StringBuilder(run.Text, textStart, i2 - textStart, run.Text.Length - textStart - 1);
									}
									else if (sb.Length <= 0) {
										sb.Append(run.Text, textStart, i2 - textStart);
									}
								}
								else {
									curLoc += run.CharSize(i2);
									if (sb != null && sb.Length > 0) {
										sb.Append(run.Text[i2]);
									}
								}
								// x marks the end of this glyph's ink. curLoc then moves on by the
								// glyph's pitch, which the next AddSpaces call or the final one
								// accounts for.
								x = curLoc;
								curLoc += charAdvance;
							}
							// When the next run starts left of this run's right edge, the overlap
							// is taken out of the last pitch, or else trailing spaces are removed
							// so the text does not run past the next run.
							if (run.Text.Length > 0 && j < l.TextRuns.Length - 1) {
								double distance = Math.Min(0.0, l.TextRuns[j + 1].Left - run.Right);
								if (distance < 0.0 && !WordCoords.TooSmall(distance)) {
									// The last pitch can absorb the whole overlap, so only the pen
									// position moves back.
									if (charAdvance + distance >= 0.0) {
										curLoc += distance;
									}
									else {
										curLoc -= charAdvance;
										if (!WordCoords.TooSmall(charAdvance + distance)) {
											// Removes trailing spaces only when the pending text
											// ends with a space.
											if (sb != null && sb.Length > 0 ? sb[sb.Length - 1] == ' ' : textStart < run.Text.Length && run.Text[run.Text.Length - 1] == ' ') {
												charAdvance += distance;
												int numChars = (sb != null && sb.Length > 0) ? sb.Length : run.Text.Length - textStart;
												double currCharAdvance = spaceWidth + extraSpace / numChars;
												// Example: distance -4 and charAdvance 1 give -3.
												// With spaceWidth 3, no extra space and 5
												// characters, neededChars is just under 1, so one
												// space is removed and charAdvance returns to 0.
												double neededChars = ((-charAdvance) - WordCoords.SmallEpsilon) / currCharAdvance;
												int toBeRemovedChars = (neededChars <= numChars) ? (int)Math.Ceiling(neededChars) : numChars;
												if (sb != null && sb.Length > 0) {
													// Counts back from the end of the text and stops at
													// the first non-space, so only trailing spaces are
													// removed.
													for (int i3 = numChars; i3 > numChars - toBeRemovedChars; i3--) {
														if (sb[i3 - 1] != ' ') {
															toBeRemovedChars = numChars - i3;
															break;
														}
													}
												}
												else {
													for (int i4 = numChars; i4 > numChars - toBeRemovedChars; i4--) {
														if (run.Text[i4 - 1] != ' ') {
															toBeRemovedChars = numChars - i4;
															break;
														}
													}
												}
												// Drops the whole pending text, builds sb from its
												// shortened form, or trims the tail of sb.
												if (toBeRemovedChars > 0) {
													if (toBeRemovedChars >= numChars) {
														if (sb != null) {
															sb.Clear();
														}
														textStart = run.Text.Length;
													}
													else if (sb == null) {
														sb = new StringBuilder(run.Text, textStart, numChars - toBeRemovedChars, numChars - toBeRemovedChars);
													}
													else if (sb.Length <= 0) {
														sb.Append(run.Text, textStart, numChars - toBeRemovedChars);
													}
													else {
														sb.Remove(numChars - toBeRemovedChars, toBeRemovedChars);
													}
													// Credits back the width of the removed spaces; any
													// positive remainder moves the pen forward again.
													charAdvance += toBeRemovedChars * currCharAdvance;
													if (charAdvance > 0.0) {
														curLoc += charAdvance;
													}
												}
											}
										}
									}
								}
							}
							// Handles the gap after the last glyph. Passing the full text length
							// lets any pending text be written before trailing spaces.
							AddSpaces(factory, mPar, runFormat, ref sb, spaceWidth, vertPos, run.Text, ref textStart, run.Text.Length, ref extraSpace, curLoc - x);
							string textToAdd = null;
							// Whatever was not flushed: the built text when there is some,
							// otherwise the unconsumed tail of the run. Its accumulated extra
							// space is spread evenly as per-character spacing.
							if (sb != null && sb.Length > 0) {
								textToAdd = sb.ToString();
							}
							else if (textStart < run.Text.Length) {
								textToAdd = run.Text.Substring(textStart, run.Text.Length - textStart);
							}
							if (textToAdd != null) {
								AddTextRun(factory, mPar, runFormat, textToAdd, extraSpace / textToAdd.Length, vertPos, false);
							}
						}

						// The next run's tab walk and its first gap are measured from this run's
						// right edge.
						endLine = run.Right;
						// Line break after the last run of every line except the paragraph's last
						// line. It sits inside the visibility test, so a line whose last run is
						// skipped gets no break.
						if (j == l.TextRuns.Length - 1 && i < mPdfPar.TextLines.Length - 1) {
							factory.NewElementWithValue(Document, mPar, factory.NewParam("w:br"), factory.NewParam("w:t"));
						}
					}
				}
			}
		}

		/// <summary>
		/// Turns a horizontal gap into space characters. A gap of half a space or less, including a
		/// negative one, only adds to extraSpace. Otherwise it is rounded to a count capped at
		/// 2048. Example: distance 10 and spaceWidth 3 give 3 spaces, a leftover of 1 and 0.333
		/// extra per space.
		/// </summary>
		private void AddSpaces(OpenXmlFactory factory, XmlElement inPar, Format inRunFormat, ref StringBuilder textStr, double spaceWidth, double vertPos, string text, ref int j, int len, ref double extraSpace, double distance) {
			int numSpaces = 0;
			if (spaceWidth > 0.0 && distance > spaceWidth / 2.0) {
				double charsD = distance / spaceWidth;
				numSpaces = (charsD <= 2048) ? (int)Math.Round(charsD, 0) : 2048;
			}
			if (numSpaces <= 0) {
				extraSpace += distance;
				return;
			}
			double leftoverDistance = distance - spaceWidth * numSpaces;
			double extraSpacePerSpace = leftoverDistance / numSpaces;
			// When the spacing each new space needs matches the spacing of the pending text, the
			// spaces are appended to that text so both share one run.
			if (((textStr != null && textStr.Length > 0) || j < len) && WordCoords.TooSmall(extraSpacePerSpace - extraSpace / ((textStr != null && textStr.Length > 0) ? textStr.Length : (len - j)))) {
				if (textStr == null) {
					textStr = new StringBuilder(text, j, len - j, text.Length - j + numSpaces);
				}
				else if (textStr.Length <= 0) {
					textStr.Append(text, j, len - j);
				}
				textStr.Append(' ', numSpaces);
				extraSpace += leftoverDistance;
				return;
			}
			// Otherwise the pending text is written as its own run with its own spacing, and j is
			// moved to len so that text is not written again. The spaces then go in a separate run
			// with their own spacing, and the accumulated spacing is reset.
			string textToAdd = null;
			if (textStr != null && textStr.Length > 0) {
				textToAdd = textStr.ToString();
			}
			else if (j < len) {
				textToAdd = text.Substring(j, len - j);
			}
			if (textToAdd != null) {
				AddTextRun(factory, mPar, inRunFormat, textToAdd, extraSpace / textToAdd.Length, vertPos, false);
				if (textStr != null) {
					textStr.Clear();
				}
				j = len;
			}
			string strToAdd = new string(' ', numSpaces);
			AddTextRun(factory, mPar, inRunFormat, strToAdd, extraSpacePerSpace, 0.0, false);
			extraSpace = 0.0;
		}

		/// <summary>
		/// A drawing that needs a fixed position gets its own framed paragraph at the drawing's
		/// box, with zero line height and no column break. Other drawings go inline as a run in the
		/// current paragraph.
		/// </summary>
		private void AddDrawingRun(OpenXmlFactory factory, ref PageContext context, Line.TextDrawing inDrawing, XmlElement inPar) {
			if (inDrawing.UseFixedPar) {
				inPar = factory.NewElement(Document, Body, factory.NewParam("w:p"));
				var parPr = factory.NewElement(Document, inPar, factory.NewParam("w:pPr"));
				AddFramePr(factory, parPr, inDrawing.Left, inDrawing.Top, inDrawing.Width, inDrawing.Height);
				AddParProperties(factory, ref context, inPar, parPr, 0, true, false);
			}
			var run = factory.NewElement(Document, inPar, factory.NewParam("w:r"));
			var runFormat = factory.NewElement(Document, run, factory.NewParam("w:rPr"));
			factory.NewElement(Document, runFormat, factory.NewParam("w:noProof"));
			inDrawing.Serialize(run);
		}

		/// <summary>
		/// Writes nothing and returns null for an empty string. With null text, it writes a run of
		/// properties only, plus w:tab when inAddTab is set; AddColumnBreak uses this form as the
		/// carrier for its breaks.
		/// </summary>
		private XmlElement AddTextRun(OpenXmlFactory factory, XmlElement inPar, Format inRunFormat, string inText, double inPitch, double inVertPos, bool inAddTab) {
			if (inText != null && inText.Length == 0) {
				return null;
			}
			XmlElement run = factory.NewElement(Document, inPar, factory.NewParam("w:r"));
			if (inRunFormat != null) {
				XmlElement rPr = AddRunFormat(factory, run, inRunFormat);
				// Extra spacing is converted to twips and is left out when it rounds to zero.
				if (inPitch != 0.0) {
					long pitch = WordCoords.ToTwips(inPitch);
					if (pitch != 0) {
						factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:spacing"), new OpenXmlFactory.XmlParam[] {
							factory.NewParam("w:val", TextUtils.MakeString(pitch))});
					}
				}
				// Horizontal scaling is written as a percentage, so 0.8 becomes 80.
				if (inRunFormat.TextRun != null && inRunFormat.TextRun.HorizScaling != 1.0) {
					factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:w"), new OpenXmlFactory.XmlParam[] {
						factory.NewParam("w:val", TextUtils.MakeString(inRunFormat.TextRun.HorizScaling * 100.0))});
				}
				// The vertical offset is written in half-points as w:position.
				if (inVertPos != 0.0) {
					factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:position"), new OpenXmlFactory.XmlParam[] {
						factory.NewParam("w:val", TextUtils.MakeString(WordCoords.ToHalfPts(inVertPos)))});
				}
				if (inRunFormat.TextRun != null && inRunFormat.TextRun.IsOutline && !inRunFormat.TextRun.IsFill) {
					factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:outline"), new OpenXmlFactory.XmlParam[] {
						factory.NewParam("w:val", "1")});
				}
				// Italic comes from a sheared text matrix (see ItalicTransform), not from the
				// font.
				if (inRunFormat.TextRun != null && inRunFormat.TextRun.ItalicTransform) {
					factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:i"), new OpenXmlFactory.XmlParam[] {
						factory.NewParam("w:val", "true")});
					factory.NewElementWithAttributes(Document, rPr, factory.NewParam("w:iCs"), new OpenXmlFactory.XmlParam[] {
						factory.NewParam("w:val", "true")});
				}
			}
			if (inText != null) {
				inText = VetText(inText, inRunFormat);
				var tElement = factory.NewElementWithValue(Document, run, factory.NewParam("w:t"), factory.NewParam("w:t", inText));
				// xml:space="preserve" keeps leading, trailing and repeated spaces, newlines and
				// tabs in w:t.
				if (inText.Length == 0 || inText.IndexOfAny(new char[] {' ', '\n', '\t'}) >= 0) {
					tElement.SetAttributeNode(factory.NewAttribute(Document, "space", "http://www.w3.org/XML/1998/namespace", "preserve"));
				}
			}
			else if (inAddTab) {
				factory.NewElement(Document, run, factory.NewParam("w:tab"));
			}
			return run;
		}

		/// <summary>
		/// For a font named Symbol, or one whose name contains "+Symbol", the bullet character is
		/// replaced with a middle dot. Other text is returned unchanged.
		/// </summary>
		private string VetText(string inText, Format inRunFormat) {
			if (inRunFormat.FontName == "Symbol" || inRunFormat.FontName.Contains("+Symbol")) {
				inText = inText.Replace('•', '·');
			}
			return inText;
		}

		/// <summary>
		/// Only the first paragraph has a non-zero SpaceBefore. It is split into spacer paragraphs
		/// of LineHeight, and the last spacer takes the remainder. Example: 25 with a LineHeight of
		/// 10 gives heights 10 and 15, while 6 gives one spacer of height 6.
		/// </summary>
		private void AddSpaceBefore(OpenXmlFactory factory, ref PageContext context) {
			if (Fixed) {
				return;
			}
			double spaceBefore = Math.Max(0.0, SpaceBefore);
			if (spaceBefore > 0.0) {
				int numberOfLines = (spaceBefore > LineHeight) ? (int)(spaceBefore / LineHeight) : 1;
				double lastLine = (spaceBefore > LineHeight) ? spaceBefore % LineHeight : spaceBefore - LineHeight;
				for (int i = 0; i < numberOfLines; ++i) {
					AddEmptyParagraph(factory, ref context, (i == numberOfLines - 1) ? (LineHeight + lastLine) : LineHeight);
				}
				// AddVerticalPositioning subtracts this amount. mLastEmptyParPr is cleared so
				// these leading spacers are not reported by LastParPr.
				mEmptyParSpaceTop = spaceBefore;
				mLastEmptyParPr = null;
			}
		}

		/// <summary>
		/// Writes the oversized space after, set by AddVerticalPositioning, as spacer paragraphs,
		/// using the same split as AddSpaceBefore. Fixed paragraphs and the last paragraph are
		/// skipped.
		/// </summary>
		private void AddSpaceAfter(OpenXmlFactory factory, ref PageContext context) {
			if (Fixed || IsLastParagraph) {
				return;
			}
			if (mEmptyParSpaceBottom > 0.0) {
				int numberOfLines = (mEmptyParSpaceBottom > LineHeight) ? (int)(mEmptyParSpaceBottom / LineHeight) : 1;
				double lastLine = (mEmptyParSpaceBottom > LineHeight) ? mEmptyParSpaceBottom % LineHeight : mEmptyParSpaceBottom - LineHeight;
				for (int i = 0; i < numberOfLines; ++i) {
					AddEmptyParagraph(factory, ref context, (i == numberOfLines - 1) ? (LineHeight + lastLine) : LineHeight);
				}
			}
		}

		/// <summary>
		/// Only the first non-fixed paragraph in a column after the first one emits breaks, and
		/// only once.
		/// </summary>
		private bool ColumnBreakNeeded {
			get {
				return !Fixed && IsFirstParagraph && mPdfPar.Column > 0 && !mColumnBreakAdded;
			}
		}

		/// <summary>
		/// Places column-type breaks in one empty run, adding enough to bring the page's count up
		/// to this paragraph's column. Example: a count of 0 and column 2 give two breaks. When the
		/// count is already high enough, the empty run is still written.
		/// </summary>
		private void AddColumnBreak(OpenXmlFactory factory, ref PageContext context, XmlElement inPar) {
			if (!mColumnBreakAdded) {
				var run = AddTextRun(factory, inPar, mFormat, null, 0.0, 0.0, false);
				while (context.ColumnBreakCount < mPdfPar.Column) {
					factory.NewElementWithAttributes(Document, run, factory.NewParam("w:br"), new OpenXmlFactory.XmlParam[] {
						factory.NewParam("w:type", "column")});
					++context.ColumnBreakCount;
				}
				mColumnBreakAdded = true;
			}
		}

		/// <summary>
		/// Sets the spacing of the main paragraph. For a non-fixed paragraph, space before is
		/// reduced by the spacers already written. A negative remainder is moved into the space
		/// after. A negative space after, meaning overlap with the next paragraph, shrinks the
		/// height and is reported through heightChange. Example: height 30 and space after -6 give
		/// heightChange -6, height 24 and an exact line of 8 for three lines. A space after larger
		/// than the height is left to spacer paragraphs instead.
		/// </summary>
		private void AddVerticalPositioning(OpenXmlFactory factory, ref double heightChange) {
			factory.NewElementWithAttributes(Document, mParPr, factory.NewParam("w:autoSpaceDE"), new OpenXmlFactory.XmlParam[] {
				factory.NewParam("w:val", "0")});

			factory.NewElementWithAttributes(Document, mParPr, factory.NewParam("w:autoSpaceDN"), new OpenXmlFactory.XmlParam[] {
				factory.NewParam("w:val", "0")});

			factory.NewElementWithAttributes(Document, mParPr, factory.NewParam("w:adjustRightInd"), new OpenXmlFactory.XmlParam[] {
				factory.NewParam("w:val", "0")});

			XmlElement spacing = factory.NewElement(Document, mParPr, factory.NewParam("w:spacing"));
			double height = Height;
			if (!Fixed) {
				double spaceAfter = IsLastParagraph ? 0.0 : SpaceAfter;
				double spaceBefore = SpaceBefore - mEmptyParSpaceTop;
				if (spaceBefore < 0.0) {
					spaceAfter += spaceBefore;
					spaceBefore = 0.0;
				}
				if (spaceAfter < 0.0) {
					heightChange += (height + spaceAfter >= 0.0) ? spaceAfter : (-height);
					height = Math.Max(0.0, height + spaceAfter);
					spaceAfter = 0.0;
				}
				if (spaceAfter > height) {
					mEmptyParSpaceBottom = spaceAfter;
					spaceAfter = 0.0;
				}
				spacing.SetAttributeNode(factory.NewAttribute(Document, "w:before", TextUtils.MakeString(WordCoords.ToTwipsU(spaceBefore))));
				spacing.SetAttributeNode(factory.NewAttribute(Document, "w:after", TextUtils.MakeString(WordCoords.ToTwipsU(spaceAfter))));
			}
			spacing.SetAttributeNode(factory.NewAttribute(Document, "w:line", TextUtils.MakeString(WordCoords.ToTwips((mLines.Length == 0) ? 0.0 : (height / mLines.Length)))));
			spacing.SetAttributeNode(factory.NewAttribute(Document, "w:lineRule", "exact"));
		}

		/// <summary>
		/// A fixed paragraph is placed by its frame and only gets left alignment. A flowing
		/// paragraph gets a left indent equal to its left edge minus its column's left edge,
		/// written as signed twips.
		/// </summary>
		private void AddHorizontalPositioning(OpenXmlFactory factory, XmlElement inParPr, bool inFixed) {
			if (inFixed) {
				AddAlignment(factory, inParPr, LayoutParagraph.AlignmentType.AlignmentLeft);
			}
			else {
				XRect column = mExporter.WordPage.Columns[mPdfPar.Column];
				double left = Left - column.Left;
				factory.NewElementWithAttributes(Document, inParPr, factory.NewParam("w:ind"), new OpenXmlFactory.XmlParam[] {
					factory.NewParam("w:left", TextUtils.MakeString(WordCoords.ToTwips(left)))});
				AddAlignment(factory, inParPr, LayoutParagraph.AlignmentType.AlignmentLeft);
			}
		}

		/// <summary>
		/// AlignmentUnknown writes no w:jc; each other value maps to its w:jc keyword.
		/// </summary>
		private void AddAlignment(OpenXmlFactory factory, XmlElement inParPr, LayoutParagraph.AlignmentType inAlignment) {
			if (inAlignment != LayoutParagraph.AlignmentType.AlignmentUnknown) {
				XmlElement align = factory.NewElement(Document, inParPr, factory.NewParam("w:jc"));
				switch (inAlignment) {
					case LayoutParagraph.AlignmentType.AlignmentLeft:
						align.SetAttributeNode(factory.NewAttribute(Document, "w:val", "left"));
						break;
					case LayoutParagraph.AlignmentType.AlignmentRight:
						align.SetAttributeNode(factory.NewAttribute(Document, "w:val", "right"));
						break;
					case LayoutParagraph.AlignmentType.AlignmentCentered:
						align.SetAttributeNode(factory.NewAttribute(Document, "w:val", "center"));
						break;
					case LayoutParagraph.AlignmentType.AlignmentJustified:
						align.SetAttributeNode(factory.NewAttribute(Document, "w:val", "both"));
						break;
				}
			}
		}

		/// <summary>
		/// Writes paragraph-mark formatting only when the first line has runs, that is when mFormat
		/// came from a real run.
		/// </summary>
		private void AddFormat(OpenXmlFactory factory) {
			if (mLines.Length == 0 || mLines[0].TextRuns == null || mLines[0].TextRuns.Length == 0) {
				return;
			}
			AddFormatMarkup(factory, mParPr, mFormat);
		}

		private XmlElement AddRunFormat(OpenXmlFactory factory, XmlElement inRun, Format inRunFormat) {
			return AddFormatMarkup(factory, inRun, inRunFormat);
		}

		/// <summary>
		/// Always adds a w:rPr, which stays empty for a null format. The font size is written in
		/// half-points, so 11 becomes 22. Bold and italic are written only when the run's font is a
		/// substituted one.
		/// </summary>
		private XmlElement AddFormatMarkup(OpenXmlFactory factory, XmlElement inParent, Format inFormat) {
			XmlElement format = factory.NewElement(Document, inParent, factory.NewParam("w:rPr"));
			if (inFormat == null) {
				return format;
			}
			factory.NewElementWithAttributes(Document, format, factory.NewParam("w:rFonts"), new OpenXmlFactory.XmlParam[] {
				factory.NewParam("w:ascii", inFormat.FontName),
				factory.NewParam("w:hAnsi", inFormat.FontName),
				factory.NewParam("w:cs", inFormat.FontName)});
			factory.NewElementWithAttributes(Document, format, factory.NewParam("w:color"), new OpenXmlFactory.XmlParam[] {
				factory.NewParam("w:val", inFormat.Color)});
			long fontSizeHalfPts = WordCoords.ToHalfPts(inFormat.FontSize);
			factory.NewElementWithAttributes(Document, format, factory.NewParam("w:sz"), new OpenXmlFactory.XmlParam[] {
				factory.NewParam("w:val", TextUtils.MakeString(fontSizeHalfPts))});
			factory.NewElementWithAttributes(Document, format, factory.NewParam("w:szCs"), new OpenXmlFactory.XmlParam[] {
				factory.NewParam("w:val", TextUtils.MakeString(fontSizeHalfPts))});
			if (inFormat.TextRun != null && inFormat.TextRun.Font.Bold && inFormat.TextRun.Font.IsSubstituted) {
				factory.NewElementWithAttributes(Document, format, factory.NewParam("w:b"), new OpenXmlFactory.XmlParam[] {
					factory.NewParam("w:val", "true")});
				factory.NewElementWithAttributes(Document, format, factory.NewParam("w:bCs"), new OpenXmlFactory.XmlParam[] {
					factory.NewParam("w:val", "true")});
			}
			if (inFormat.TextRun != null && inFormat.TextRun.Font.Italic && inFormat.TextRun.Font.IsSubstituted) {
				factory.NewElementWithAttributes(Document, format, factory.NewParam("w:i"), new OpenXmlFactory.XmlParam[] {
					factory.NewParam("w:val", "true")});
				factory.NewElementWithAttributes(Document, format, factory.NewParam("w:iCs"), new OpenXmlFactory.XmlParam[] {
					factory.NewParam("w:val", "true")});
			}
			return format;
		}

		public XmlElement ParPr {
			get {
				return mParPr;
			}
		}

		private bool IsLastParagraph {
			get {
				return Next == null;
			}
		}

		private bool IsFirstParagraph {
			get {
				return Previous == null;
			}
		}

		/// <summary>
		/// The first line's top, or 0 when the paragraph has no lines.
		/// </summary>
		public double Top {
			get {
				Line line = (mLines.Length > 0) ? mLines[0] : null;
				return (line != null) ? line.Top : 0.0;
			}
		}

		/// <summary>
		/// Includes the spacer height below the paragraph, so the next paragraph starts after it.
		/// </summary>
		public double Bottom {
			get {
				Line line = (mLines.Length > 0) ? mLines[mLines.Length - 1] : null;
				return (line != null) ? (line.Bottom + mEmptyParSpaceBottom) : mEmptyParSpaceBottom;
			}
		}

		/// <summary>
		/// Smallest line left edge. The search starts from the page width, which is returned when
		/// there are no lines.
		/// </summary>
		public double Left {
			get {
				double l = mExporter.WordPage.Width;
				foreach (Line line in mLines) {
					if (l > line.Left) {
						l = line.Left;
					}
				}
				return l;
			}
		}

		/// <summary>
		/// Largest line right edge, or 0 when there are no lines.
		/// </summary>
		public double Right {
			get {
				double r = 0.0;
				foreach (Line line in mLines) {
					if (r < line.Right) {
						r = line.Right;
					}
				}
				return r;
			}
		}

		public double Width {
			get {
				return Right - Left;
			}
		}

		/// <summary>
		/// Distance from the first line's top to the last line's bottom.
		/// </summary>
		public double Height {
			get {
				if (mLines.Length == 0) {
					return 0;
				}
				return mLines[mLines.Length - 1].Bottom - mLines[0].Top;
			}
		}

		public int Column {
			get {
				return mPdfPar.Column;
			}
		}

		/// <summary>
		/// Gap from the top margin to the first paragraph's top, and zero for every later
		/// paragraph. It can be negative, which AddSpaceBefore clamps and AddVerticalPositioning
		/// moves into the space after.
		/// </summary>
		private double SpaceBefore {
			get {
				if (Previous != null) {
					return 0.0;
				}
				return Top - mExporter.WordPage.MarginTop;
			}
		}

		/// <summary>
		/// Gap to the next paragraph's top, or for the last paragraph the gap down to the bottom
		/// margin. It is negative when the next paragraph overlaps.
		/// </summary>
		private double SpaceAfter {
			get {
				Line line = (mLines.Length > 0) ? mLines[mLines.Length - 1] : null;
				double paraBottom = (line != null) ? line.Bottom : 0.0;
				if (Next != null) {
					return Next.Top - paraBottom;
				}
				return Page.Height - paraBottom - mExporter.WordPage.MarginBottom;
			}
		}

		/// <summary>
		/// Average line height, which sets the size of each spacer paragraph.
		/// </summary>
		public double LineHeight {
			get {
				return (mLines.Length > 0) ? (Height / mLines.Length) : 0.0;
			}
		}

		public bool Fixed {
			get {
				return mPdfPar != null && mPdfPar.Fixed;
			}
		}

		/// <summary>
		/// Lets callers attach properties to the last paragraph written for this one: a trailing
		/// spacer when there is one, otherwise the paragraph itself.
		/// </summary>
		public XmlElement LastParPr {
			get {
				return (mLastEmptyParPr != null) ? mLastEmptyParPr : ParPr;
			}
		}

		public WordParagraph Previous {
			get {
				return mPrevious;
			}
			set {
				mPrevious = value;
			}
		}

		public WordParagraph Next {
			get {
				return mNext;
			}
			set {
				mNext = value;
			}
		}

		private XmlDocument Document {
			get {
				return mExporter.Document;
			}
		}

		private WordPage Page {
			get {
				return mExporter.WordPage;
			}
		}

		private WordExporter Exporter {
			get {
				return mExporter;
			}
		}

		private XmlElement Body {
			get {
				return mExporter.Body;
			}
		}

		/// <summary>
		/// Geometry of one text line. Each run is resolved from the exporter by its LayoutID, and a
		/// PDFException is thrown when the ID does not resolve to a text object. A line without
		/// runs keeps null TextRuns and zero metrics.
		/// </summary>
		private sealed class Line : IDisposable
		{
			private TextRun[] mRuns;
			private TextDrawing[] mDrawings;
			private LayoutLine mPdfLine;
			private WordParagraph mParagraph;

			private double mLeft, mRight, mBase;
			private double mBottom, mTop;

			public Line(LayoutLine inLine, WordParagraph inParagraph) {
				mPdfLine = inLine;
				mParagraph = inParagraph;
				if (inLine.TextRuns != null && inLine.TextRuns.Length > 0) {
					mRuns = new TextRun[inLine.TextRuns.Length];
					for (int i = 0; i < mRuns.Length; ++i) {
						HashableTextObject textObject = inParagraph.Exporter.GetHashableObject(inLine.TextRuns[i].LayoutID) as HashableTextObject;
						if (textObject != null) {
							mRuns[i] = new TextRun(textObject, inLine.TextRuns[i], inParagraph.Exporter.GetStyle(inLine.TextRuns[i].LayoutID), inParagraph.Page.Transform, inParagraph.Page.Height);
						}
						else {
							throw PDFException.Create("Failed to create text run for line.");
						}
					}
					CalculateLineMetrics();
				}
				if (inLine.Drawings != null && inLine.Drawings.Length > 0) {
					mDrawings = new TextDrawing[inLine.Drawings.Length];
					for (int i = 0; i < mDrawings.Length; ++i) {
						mDrawings[i] = new TextDrawing(inLine.Drawings[i].LayoutID, inParagraph.Exporter);
					}
				}
			}

			#region IDisposable Pattern
			public void Dispose() {
				DisposeHelper.DisposeOfArray<TextRun>(mRuns);
			}
			#endregion

			/// <summary>
			/// The union of the line's run boxes. The seeds of page width and height let the first
			/// run set left and top. Top is Base minus Ascent, bottom is Base minus Descent, and
			/// Base is the largest run baseline.
			/// </summary>
			private void CalculateLineMetrics() {
				mLeft = mParagraph.Page.Width;
				mRight = 0.0;
				mTop = mParagraph.Page.Height;
				mBottom = 0.0;
				mBase = 0.0;
				for (int r = 0; r < mRuns.Length; ++r) {
					if (mLeft > mRuns[r].Left) {
						mLeft = mRuns[r].Left;
					}
					if (mRight < mRuns[r].Right) {
						mRight = mRuns[r].Right;
					}
					double aTop = mRuns[r].Base - mRuns[r].Ascent;
					double dBottom = mRuns[r].Base - mRuns[r].Descent;
					if (mTop > aTop) {
						mTop = aTop;
					}
					if (mBottom < dBottom) {
						mBottom = dBottom;
					}
					if (mBase < mRuns[r].Base) {
						mBase = mRuns[r].Base;
					}
				}
			}

			public double Left {
				get {
					return mLeft;
				}
			}

			public double Right {
				get {
					return mRight;
				}
			}

			public double Base {
				get {
					return mBase;
				}
			}

			public double Top {
				get {
					return mTop;
				}
			}

			public double Bottom {
				get {
					return mBottom;
				}
			}

			public TextRun[] TextRuns {
				get {
					return mRuns;
				}
			}

			public TextDrawing[] Drawings {
				get {
					return mDrawings;
				}
			}

			/// <summary>
			/// Resolves the hash to a Drawing and throws when it is not one. Fixed-position
			/// drawings decode their info at construction so their box is known before any
			/// paragraph is written; Serialize decodes again before writing into the run.
			/// </summary>
			public sealed class TextDrawing
			{
				private Drawing mDrawing;
				private Style mStyle;
				private string mObjectInfo;

				public TextDrawing(string inHash, WordExporter inExporter) {
					mDrawing = inExporter.GetHashableObject(inHash) as Drawing;
					if (mDrawing != null) {
						mObjectInfo = inExporter.GetObjectInfo(inHash);
						mStyle = inExporter.GetStyle(inHash);
						if (mDrawing.UseFixedPar) {
							mDrawing.DecodeInfo(mObjectInfo);
						}
					}
					else {
						throw PDFException.Create("Failed to create drawing for line.");
					}
				}

				public void Serialize(XmlElement inRun) {
					mDrawing.DecodeInfo(mObjectInfo);
					mDrawing.Serialize(inRun, mStyle);
				}

				public double Left {
					get {
						return mDrawing.Left;
					}
				}

				public double Top {
					get {
						return mDrawing.Top;
					}
				}

				public double Width {
					get {
						return mDrawing.Width;
					}
				}

				public double Height {
					get {
						return mDrawing.Height;
					}
				}

				public bool UseFixedPar {
					get {
						return mDrawing.UseFixedPar;
					}
				}

				public Drawing Drawing {
					get {
						return mDrawing;
					}
				}

				public Style Style {
					get {
						return mStyle;
					}
				}
			}

			/// <summary>
			/// One PDF text object in page space. Its matrix is the text matrix multiplied by the
			/// page transform, and its rectangle maps a box as wide as the summed glyph widths and
			/// as tall as the font's ascender plus descender magnitudes.
			/// </summary>
			public sealed class TextRun : IDisposable
			{
				private HashableTextObject mTextObject;
				private Style mStyle;
				private TextLayoutInfo mPdfRun;
				private XRect mRect;
				private XTransform mMatrix;
				private double mTotalWidth;
				private double mFlipHeight;
				private double mFontSize;

				public TextRun(HashableTextObject inText, TextLayoutInfo inRun, Style inStyle, XTransform inPageTransform, double inFlipHeight) {
					mFlipHeight = inFlipHeight;
					mTextObject = inText;
					mPdfRun = inRun;
					mStyle = inStyle;
					mMatrix = new XTransform(mTextObject.Text.Matrix.Elements);
					mMatrix.Multiply(inPageTransform);
					CreateRect();
				}

				#region IDisposable Pattern
				public void Dispose() {
					if (mMatrix != null) {
						mMatrix.Dispose();
					}
					if (mRect != null) {
						mRect.Dispose();
					}
				}
				#endregion

				/// <summary>
				/// Sums the glyph widths minus the per-character Advances, then divides by 100.
				/// Example: widths 500 and 500 with advances 0 and -100 give 11.
				/// </summary>
				private void CalculateCharWidths() {
					double[] aCharAdvances = mTextObject.Text.Advances;
					mTotalWidth = 0;
					for (int c = 0; c < NumChars; c++) {
						if (aCharAdvances != null && c < aCharAdvances.Length) {
							mTotalWidth -= aCharAdvances[c];
						}
						mTotalWidth += mTextObject.Text.Widths[c];
					}
					mTotalWidth /= 100.0;
				}

				/// <summary>
				/// In vertical writing mode the width and height are swapped before mapping.
				/// </summary>
				private void CreateRect() {
					CalculateCharWidths();
					double w = mTotalWidth;
					double h = Math.Abs(Font.Ascender) + Math.Abs(Font.Descender);
					mRect = new XRect();
					if (IsHorizontal) {
						mMatrix.Map(0, 0, w, h, mRect);
					}
					else {
						mMatrix.Map(0, 0, h, w, mRect);
					}
				}

				public string Text {
					get {
						return mTextObject.Text.Text;
					}
				}

				public int NumChars {
					get {
						return mTextObject.Text.Widths.Length;
					}
				}

				public double HorizScaling {
					get {
						return mTextObject.Text.HorizScaling;
					}
				}

				internal bool IsFill {
					get {
						return mTextObject.Text.IsFill;
					}
				}

				internal bool IsOutline {
					get {
						return mTextObject.Text.IsOutline;
					}
				}

				internal bool IsInvisible {
					get {
						return mTextObject.Text.IsInvisible;
					}
				}

				public double Left {
					get {
						return mRect.Left;
					}
				}

				public double Right {
					get {
						return mRect.Right;
					}
				}

				/// <summary>
				/// With a flip height, converts a bottom-up coordinate into a top-down one, so 792
				/// - 700 gives 92. Vertical text uses the left edge instead of the bottom.
				/// </summary>
				public double Base {
					get {
						if (mFlipHeight > 0.0) {
							return mFlipHeight - ((IsHorizontal) ? mRect.Bottom : mRect.Left);
						}
						else {
							return (IsHorizontal) ? mRect.Bottom : mRect.Left;
						}
					}
				}

				public bool IsHorizontal {
					get {
						return mPdfRun.WriteMode == TextLayoutInfo.WriteModeType.WriteModeHorizontal;
					}
				}

				public double Descender {
					get {
						return Font.Descender * FontSize;
					}
				}

				public double Ascender {
					get {
						return Font.Ascender * FontSize;
					}
				}

				public double Descent {
					get {
						return Font.Descent * FontSize;
					}
				}

				public double Ascent {
					get {
						return Font.Ascent * FontSize;
					}
				}

				public double BaselineDistance {
					get {
						return Font.BaselineDistance * FontSize;
					}
				}

				public double LineGap {
					get {
						return Font.LineGap * FontSize;
					}
				}

				/// <summary>
				/// Layout size of one character, scaled by the font size.
				/// </summary>
				public double CharSize(int index) {
					return mPdfRun.CharSizes[index] * FontSize;
				}

				/// <summary>
				/// Treats a positive x scale with a shear ratio above 0.2 as italic; elements 10,
				/// 0, 3, 10 give 0.3.
				/// </summary>
				public bool ItalicTransform {
					get {
						double[] e = mMatrix.Elements;
						return e[0] > 0 && e[2] / e[0] > 0.2;
					}
				}

				/// <summary>
				/// Space after a glyph: its width divided by 100, minus its layout size, then
				/// scaled by the font size. Out-of-range indexes throw.
				/// </summary>
				public double Pitch(int index) {
					if (index < 0 || index >= NumChars) {
						throw new ArgumentOutOfRangeException("index");
					}
					double pitch = mTextObject.Text.Widths[index] / 100.0 - mPdfRun.CharSizes[index];
					return pitch * FontSize;
				}

				/// <summary>
				/// Negated per-character advance divided by 100, then scaled; 0 when the character
				/// has no advance.
				/// </summary>
				public double Advance(int index) {
					double[] aCharAdvances = mTextObject.Text.Advances;
					if (aCharAdvances != null && index < aCharAdvances.Length) {
						return -aCharAdvances[index] / 100.0 * FontSize;
					}
					return 0.0;
				}

				/// <summary>
				/// Length of a unit vertical vector through the text matrix. It is cached only when
				/// positive, so a zero result is computed again on each access.
				/// </summary>
				public double FontSize {
					get {
						if (mFontSize <= 0) {
							mFontSize = MappedDistance(1D, true);
						}
						return mFontSize;
					}
				}

				public double DefaultGlyphWidth {
					get {
						return Font.DefaultGlyphWidth * FontSize;
					}
				}

				public double MissingGlyphWidth {
					get {
						return Font.MissingGlyphWidth * FontSize;
					}
				}

				public double SpaceWidth {
					get {
						return Font.SpaceWidth * FontSize;
					}
				}

				public Style Style {
					get {
						return mStyle;
					}
				}

				public Font Font {
					get {
						return mStyle.Font;
					}
				}

				private double MappedDistance(double inVal, bool vertical) {
					if (vertical) {
						return mMatrix.MappedDistance(0, inVal);
					}
					else {
						return mMatrix.MappedDistance(inVal, 0);
					}
				}
			}
		}

		/// <summary>
		/// Font, color and size for run properties, taken from a run's style, or from a new
		/// exporter style when there is no run. Equality compares style hashes.
		/// </summary>
		private sealed class Format
		{
			private readonly WordExporter mExporter;
			private Line.TextRun mTextRun;
			private Style mStyle;

			public Format(Line.TextRun inTextRun, WordExporter inExporter) {
				mExporter = inExporter;
				if (inTextRun != null) {
					mTextRun = inTextRun;
					mStyle = mTextRun.Style;
				}
				else {
					mStyle = inExporter.AddStyle();
				}
			}

			#region Object override
			public override bool Equals(object obj) {
				Format f = (Format)obj;
				return (mStyle.Hash == f.mStyle.Hash);
			}

			public override int GetHashCode() {
				return mStyle.GetHashCode();
			}
			#endregion

			/// <summary>
			/// Uses the fill color for filled runs and when there is no run, otherwise the stroke
			/// color.
			/// </summary>
			public string Color {
				get {
					return TextUtils.MakeString((mTextRun == null || mTextRun.IsFill) ? mStyle.Fill : mStyle.Stroke);
				}
			}

			public string FontName {
				get {
					return mExporter.FontTable.FontNameInUse(mStyle.Font);
				}
			}

			/// <summary>
			/// 1.0 when there is no run, which is written as two half-points.
			/// </summary>
			public double FontSize {
				get {
					if (mTextRun == null) {
						return 1.0;
					}
					return mTextRun.FontSize;
				}
			}

			public Line.TextRun TextRun {
				get {
					return mTextRun;
				}
			}
		}
	}
}
