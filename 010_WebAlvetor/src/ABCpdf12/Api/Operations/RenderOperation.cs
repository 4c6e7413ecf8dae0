using System;

namespace WebAlvetor.ABCpdf12.Operations
{
	/// <summary>
	/// Renders the current page of a document with its Rendering settings as they are when the
	/// operation is made; Save can run later, also on another thread.
	/// </summary>
	public class RenderOperation : IDisposable
	{
		private XRendering.Job mJob;

		public RenderOperation(Doc doc)
		{
			mJob = doc.Rendering.Prepare();
		}

		/// <summary>
		/// Saves the image to the file, in the format of its extension.
		/// </summary>
		public void Save(string path)
		{
			if (mJob == null)
				throw new ObjectDisposedException(nameof(RenderOperation));
			System.IO.File.WriteAllBytes(path, mJob.GetData(path));
		}

		public void Dispose()
		{
			mJob = null;
		}
	}
}
