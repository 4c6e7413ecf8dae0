/*
 * Positions one text run for HTML output. The constructor resolves the run's text object and style
 * through the exporter and throws if either is missing. It then combines the text matrix with the
 * page transform and computes the run's total width and bounding box by mapping a box from descent
 * to ascent through that transform. Pitch and WidthUpTo derive per-character spacing from the same
 * glyph widths and advances, scaled by FontSize. Dispose releases the combined transform.
 */
using System;
using WebAlvetor.ABCpdf10;
using System.Windows.Media;

namespace WebAlvetor.ABCpdf10.Exporters.HTML
{
	internal sealed class TextRun : IDisposable
	{
		#region Fields

		private PdfTextRun mPdfRun;
		private HTMLExporter mExporter;
		private TextObject mTextObject;
		private CssStyle mStyle;
		private XTransform mTransform;

		private double mLeft;
		private double mRight;
		private double mTop;
		private double mBottom;
		private double mBase;
		private double mTotalWidth;
		private double mFontSize;

		#endregion

		#region Constructor

		public TextRun(PdfTextRun inPdfRun, HTMLExporter inExporter, XTransform inPageTransform)
		{
			mPdfRun = inPdfRun;
			mExporter = inExporter;
			mTextObject = mExporter.GetHashableObject(mPdfRun.ManagedInfo.Info) as TextObject;
			if (mTextObject == null)
			{
				throw new InvalidOperationException("Could not retrieve object in text run.");
			}
			mStyle = mExporter.GetStyle(mPdfRun.ManagedInfo.Info);
			if (mStyle == null)
			{
				throw new InvalidOperationException("Could not retrieve style in text run.");
			}
			// The text matrix is applied first and then the page transform, so text space maps
			// into page space.
			mTransform = mTextObject.Text.Matrix.NewTransform();
			mTransform.Multiply(inPageTransform);

			CalculatePos();
		}

		#endregion

		#region IDisposable Methods

		public void Dispose()
		{
			if (mTransform != null)
			{
				mTransform.Dispose();
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Sums the glyph widths minus the advances and divides by 100; advances may be null or
		/// shorter than the text. For example, widths 50 and 60 with advances 0 and 10 give (50 - 0
		/// + 60 - 10) / 100 = 1.0.
		/// </summary>
		private void CalculateCharWidths()
		{
			double[] advances = mTextObject.Text.Advances;

			mTotalWidth = 0;
			for (int i = 0; i < NumChars; i++)
			{
				if (advances != null && i < advances.Length)
				{
					mTotalWidth -= advances[i];
				}
				mTotalWidth += mTextObject.Text.Widths[i];
			}
			mTotalWidth /= 100.0;
		}

		/// <summary>
		/// The width must be computed first, because the mapped box spans 0 to mTotalWidth
		/// horizontally and Descent to Ascent vertically.
		/// </summary>
		private void CalculatePos()
		{
			CalculateCharWidths();

			mBase = mTransform.OffsetY;
			mTransform.Map(
				0, Font.Descent,
				mTotalWidth, Font.Ascent,
				out mLeft, out mTop, out mRight, out mBottom);
		}

		#endregion

		#region Public Properties + Methods

		public int NumChars
		{
			get { return mTextObject.Text.Widths.Length; }
		}

		public string Chars
		{
			get { return mTextObject.Text.Text; }
		}

		/// <summary>
		/// Distance from character index to the next one, minus that character's CharSizes entry.
		/// Index -1 is allowed and gives only the adjustment before the first character; for
		/// example, with advances[0] of 20 it returns -0.2 * FontSize. Any other out-of-range index
		/// throws.
		/// </summary>
		public double Pitch(int index)
		{
			double w = 0;
			if (index >= 0 && index < NumChars)
			{
				w = mTextObject.Text.Widths[index];
			}
			else if (index != -1)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			double[] advances = mTextObject.Text.Advances;
			if(advances != null && index + 1 < advances.Length)
			{
				w -= advances[index + 1];
			}

			// Pitch doesn't include size of char when index >= 0
			double fontScale = (w / 100.0);
			if (index >= 0)
			{
				fontScale -= mPdfRun.CharSizes[index];
			}
			return fontScale * FontSize;
		}

		/// <summary>
		/// Offset of character index from the run start: the widths of all earlier characters less
		/// the advance after each, divided by 100, plus CharSizes[index], all times FontSize.
		/// </summary>
		public double WidthUpTo(int index)
		{
			if (index < 0 || index >= NumChars)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			double w = 0;
			double[] advances = mTextObject.Text.Advances;
			for (int i = 0; i < index; i++)
			{
				w += mTextObject.Text.Widths[i];
				if (advances != null && i + 1 < advances.Length)
				{
					w -= advances[i + 1];
				}
			}

			return ((w / 100.0) + mPdfRun.CharSizes[index]) * FontSize;
		}

		/// <summary>
		/// Cached after the first read. A stated size of 1 or less is replaced by the vertical
		/// length of a unit distance under the transform, so a size carried by the matrix is still
		/// found.
		/// </summary>
		public double FontSize
		{
			get
			{
				if(mFontSize > 0)
				{
					return mFontSize;
				}

				mFontSize = mTextObject.Text.FontSize <= 1 ? MappedDistance(1, true) : mTextObject.Text.FontSize;
				return mFontSize;
			}
		}

		private double MappedDistance(double inVal, bool vertical)
		{
			if (!vertical)
				return mTransform.MappedDistance(inVal, 0);
			else
				return mTransform.MappedDistance(0, inVal);
		}

		public PdfText.RenderingModeInfo RenderingMode
		{
			get { return mTextObject.Text.RenderingMode; }
		}

		public double SpaceWidth
		{
			get { return Font.SpaceWidth * FontSize; }
		}

		public double Left
		{
			get { return mLeft; }
		}
		public double Right
		{
			get { return mRight; }
		}
		public double Top
		{
			get { return mTop; }
		}
		public double Bottom
		{
			get { return mBottom; }
		}
		public double Base
		{
			get { return mBase; }
		}

		public PdfFont Font
		{
			get { return mStyle.Font; }
		}

		public uint Id
		{
			get { return mTextObject.Id; }
		}

		public CssStyle Style
		{
			get { return mStyle; }
		}

		public PdfTextRun PdfRun
		{
			get { return mPdfRun; }
		}

		public PdfText Text 
		{
			get { return mTextObject.Text; }
		}

		public XTransform Transform
		{
			get { return mTransform; }
		}
		#endregion
	}
}
