using System;

namespace WebAlvetor.ABCpdf12.Operations
{
	/// <summary>
	/// Renders the current page of a document with its Rendering settings.
	/// </summary>
	public class RenderOperation : IDisposable
	{
		private Doc mDoc;

		public RenderOperation(Doc doc)
		{
			mDoc = doc;
		}

		/// <summary>
		/// Saves the image to the file, in the format of its extension.
		/// </summary>
		public void Save(string path)
		{
			if (mDoc == null)
				throw new ObjectDisposedException(nameof(RenderOperation));
			mDoc.Rendering.Save(path);
		}

		public void Dispose()
		{
			mDoc = null;
		}
	}
}
