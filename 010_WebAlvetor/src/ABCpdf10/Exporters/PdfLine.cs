/*
 * Decodes one line of laid-out text as two counted lists, text runs then drawings, with each item
 * read in sequence from the same reader.
 */
namespace WebAlvetor.ABCpdf10.Exporters
{
	internal sealed class PdfLine : Deserializable
	{
		public override void Dispose()
		{
			DisposeOfArray(mTextRuns);
			DisposeOfArray(mDrawings);
			base.Dispose();
		}
		public override void Deserialize(MessageReader reader)
		{
			int nTextRunCount = reader.ReadInt32();
			// A count of zero or less leaves the array null, not empty, unlike the arrays in
			// PdfParagraph and PdfPageLayout.
			if (nTextRunCount > 0)
			{
				mTextRuns = new PdfTextRun[nTextRunCount];
				for (int i = 0; i < nTextRunCount; i++)
				{
					mTextRuns[i] = new PdfTextRun();
					mTextRuns[i].Deserialize(reader);
				}
			}

			nTextRunCount = reader.ReadInt32();
			if (nTextRunCount > 0)
			{
				mDrawings = new PdfDrawing[nTextRunCount];
				for (int i = 0; i < nTextRunCount; i++)
				{
					mDrawings[i] = new PdfDrawing();
					mDrawings[i].Deserialize(reader);
				}
			}
		}
		public PdfTextRun[] TextRuns { get { return mTextRuns; } }
		public PdfDrawing[] Drawings { get { return mDrawings; } }


		private PdfTextRun[] mTextRuns;
		private PdfDrawing[] mDrawings;
	}
}
