/*
 * Decodes the layout of a finished page: a has-layout flag and, when it is set, four margins, a
 * counted list of paragraphs and a counted list of column boxes.
 */
namespace WebAlvetor.ABCpdf10.Exporters
{
	internal sealed class PdfPageLayout : Deserializable
	{
		public override void Dispose()
		{
			DisposeOfArray(mParagraphs);
			DisposeOfArray(mColumns);
			base.Dispose();
		}
		public override void Deserialize(MessageReader reader)
		{
			mHasLayout = reader.ReadBoolean();
			// Without layout nothing more is read, so the margins stay zero and both arrays stay
			// null.
			if (!mHasLayout) return;
			mMarginTop = reader.ReadDouble();
			mMarginBottom = reader.ReadDouble();
			mMarginLeft = reader.ReadDouble();
			mMarginRight = reader.ReadDouble();
			int paraCount = reader.ReadInt32();
			// The array is made even for a count of zero, which gives an empty array; a negative
			// count throws OverflowException.
			mParagraphs = new PdfParagraph[paraCount];
			for (int i = 0; i < paraCount; i++)
			{
				mParagraphs[i] = new PdfParagraph();
				mParagraphs[i].Deserialize(reader);
			}
			int colCount = reader.ReadInt32();
			mColumns = new PdfBox[colCount];
			for (int i = 0; i < colCount; i++)
			{
				mColumns[i] = new PdfBox();
				mColumns[i].Deserialize(reader);
			}
		}

		public bool HasLayout
		{
			get
			{
				return mHasLayout;
			}
		}
		public double MarginTop
		{
			get
			{
				return mMarginTop;
			}
		}
		public double MarginBottom
		{
			get
			{
				return mMarginBottom;
			}
		}
		public double MarginLeft
		{
			get
			{
				return mMarginLeft;
			}
		}
		public double MarginRight
		{
			get
			{
				return mMarginRight;
			}
		}
		public PdfParagraph[] Paragraphs
		{
			get
			{
				return mParagraphs;
			}
		}
		public PdfBox[] Columns
		{
			get
			{
				return mColumns;
			}
		}
		public PdfBox[] ReleaseColumns()
		{
			var columns = mColumns;
			// After release the columns belong to the caller, and this layout's Dispose no longer
			// reaches them.
			mColumns = null;
			return columns;
		}


		private bool mHasLayout;
		private double mMarginTop;
		private double mMarginBottom;
		private double mMarginLeft;
		private double mMarginRight;
		private PdfParagraph[] mParagraphs;
		private PdfBox[] mColumns;
	}
}
