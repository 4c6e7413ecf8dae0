/*
 * Decodes a run of text within a line: managed info, a write-mode byte, then a 32-bit count and
 * that many doubles giving a size for each character.
 */
namespace WebAlvetor.ABCpdf10.Exporters
{
	internal sealed class PdfTextRun : Deserializable
	{
		public enum WriteModeType : byte
		{
			WriteModeHorizontal = 0,
			WriteModeVertical = 1,
		}

		public override void Dispose()
		{
			if (mManagedInfo != null) mManagedInfo.Dispose();
			base.Dispose();
		}
		public override void Deserialize(MessageReader reader)
		{
		    // Managed info is read first, into the object created together with the run.
		    mManagedInfo.Deserialize(reader);
			mWriteMode = (WriteModeType)reader.ReadByte();
			int charCount = reader.ReadInt32();
			mCharSizes = reader.ReadDirectDoubleArray(charCount);
		}

		public WriteModeType WriteMode
		{
            get
            {
                return mWriteMode;
            }
		}
		public double[] CharSizes
		{
			get
			{
				return mCharSizes;
			}
		}

		public PdfManagedInfo ManagedInfo
		{
			get { return mManagedInfo; }
		}

		private PdfManagedInfo mManagedInfo = new PdfManagedInfo();
		private WriteModeType mWriteMode;
		private double[] mCharSizes;
	}
}
