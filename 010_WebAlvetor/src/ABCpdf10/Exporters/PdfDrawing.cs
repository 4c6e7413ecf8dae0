/*
 * Decodes a drawing placed within a line of text: managed info, then a transform matrix, then a
 * box.
 */
namespace WebAlvetor.ABCpdf10.Exporters
{
	internal sealed class PdfDrawing : Deserializable
	{
		public override void Dispose()
		{
			if (mTransform != null) mTransform.Dispose();
			if (mRect != null) mRect.Dispose();
			if (mManagedInfo != null) mManagedInfo.Dispose();
			base.Dispose();
		}
		public override void Deserialize(MessageReader reader)
		{
		    // The three parts are created with the object and filled in place in this fixed order,
		    // which must match the order they were written.
		    mManagedInfo.Deserialize(reader);
			mTransform.Deserialize(reader);
			mRect.Deserialize(reader);
		}
		public PdfMatrix Transform
		{
			get
			{
				return mTransform;
			}
		}
		public PdfBox Rect
		{
			get
			{
				return mRect;
			}
		}
		public PdfManagedInfo ManagedInfo
		{
			get { return mManagedInfo; }
		}

		private PdfMatrix mTransform = new PdfMatrix();
		private PdfBox mRect = new PdfBox();
		private PdfManagedInfo mManagedInfo = new PdfManagedInfo();
	}
}
