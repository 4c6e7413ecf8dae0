/*
 * Decodes one paragraph: alignment and direction bytes, a column index, a fixed flag, and a
 * counted list of lines, each decoded by PdfLine.
 */
namespace WebAlvetor.ABCpdf10.Exporters
{
	internal sealed class PdfParagraph : Deserializable
	{
		public enum AlignmentType : byte
		{
			AlignmentNone = 0,
			AlignmentLeft = 1,
			AlignmentRight = 2,
			AlignmentJustified = 3,
			AlignmentCentered = 4,
		};
		public enum DirectionType : byte
		{
			DirectionHorizontal = 0,
			DirectionVertical = 1,
		};

		public override void Dispose()
		{
			DisposeOfArray(mTextLines);
			base.Dispose();
		}
		public override void Deserialize(MessageReader reader)
		{
			mAlignment = (AlignmentType)reader.ReadByte();
			mDirection = (DirectionType)reader.ReadByte();
			// Stored on the wire as a 16-bit value and widened to int.
			mColumn = reader.ReadInt16();
			mFixed = reader.ReadBoolean();
			int count = reader.ReadInt32();
			// Allocated even for a zero count, so TextLines is empty rather than null once
			// deserialized.
			mTextLines = new PdfLine[count];
			for (int i = 0; i < count; i++)
			{
				mTextLines[i] = new PdfLine();
				mTextLines[i].Deserialize(reader);
			}
		}
		public PdfLine[] TextLines { get { return mTextLines; } }
		public AlignmentType Alignment { get { return mAlignment; } }
		public DirectionType Direction { get { return mDirection; } }
		public bool Fixed { get { return mFixed; } }
		public int Column { get { return mColumn; } }


		private PdfLine[] mTextLines;
		private AlignmentType mAlignment;
		private DirectionType mDirection;
		private bool mFixed;
		private int mColumn;
	}
}
