/*
 * Wraps a page being exported: a matrix and a Page built on a native pointer, both read from the
 * message, plus a box and margins that Update writes back to native code. ReleaseDocPage hands the
 * Page to the caller; otherwise Dispose disposes it.
 */
using System;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.ABCpdf10.Internal;

namespace WebAlvetor.ABCpdf10.Exporters
{
	internal sealed class PdfPage : DeserializableCallback
	{
		private enum RequestId
		{
			Update = 1
		}
		public static void DisposeOfDocPage(Page docPage)
		{
			if (docPage != null)
			{
				// The indirect object is swapped for a fresh one first, so Dispose runs against
				// that rather than the one wrapping the native pointer from Deserialize.
				docPage.mIndirectObject = new NIndirectObject();
				docPage.Dispose();
			}
		}
		public override void Dispose()
		{
			if (mMatrix != null) mMatrix.Dispose();
			if (mBox != null) mBox.Dispose();
			if (mMargins != null) mMargins.Dispose();
			DisposeOfDocPage(mDocPage);
			base.Dispose();
		}
		public override void Deserialize(MessageReader reader)
		{
			base.Deserialize(reader);
			mMatrix.Deserialize(reader);
			mDocPage = new Page(new NIndirectObject(reader.ReadIntPtr()), null);
			// Finalization is turned off for the wrapped page, so its cleanup depends on
			// DisposeOfDocPage or on whoever takes it through ReleaseDocPage.
			GC.SuppressFinalize(mDocPage);
		}
		public void Update(PdfMatrix inMatrix, PdfBox inBox, PdfBox inMargins)
		{
			mMatrix.Dispose();
			mMatrix = inMatrix;
			mBox.Dispose();
			mBox = inBox;
			mMargins.Dispose();
			mMargins = inMargins;
			Update();
		}
		public void Update()
		{
			lock (SyncRoot)
			{
				if (memoryPoolPtr == IntPtr.Zero) 
					throw new InvalidOperationException("Cannot update page because memory pool has not been allocated.");
				int offset = 0;
				// Each Serialize returns the offset just past what it wrote, so matrix, box and
				// margins are packed end to end before the native call reads them.
				offset = Matrix.Serialize(memoryPoolPtr, offset);
				offset = Box.Serialize(memoryPoolPtr, offset);
				offset = Margins.Serialize(memoryPoolPtr, offset);
				ExecuteNativeFcn((int)RequestId.Update);
			}
		}


		public PdfMatrix Matrix { get { return mMatrix; } }
		public PdfBox Box { get { return mBox; } }
		public PdfBox Margins { get { return mMargins; } }
		public Page DocPage { get { return mDocPage; } }
		public Page ReleaseDocPage()
		{
			var page = mDocPage;
            NSoup.ReadyObjectSoup(page);
			// Clearing the field stops Dispose from disposing the page the caller now owns.
			mDocPage = null;
			return page;
		}


		private Page mDocPage;
		private PdfMatrix mMatrix = new PdfMatrix();
		private PdfBox mBox = new PdfBox();
		private PdfBox mMargins = new PdfBox();
	}
}
