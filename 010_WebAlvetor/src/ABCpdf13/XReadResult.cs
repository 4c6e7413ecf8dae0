/*
 * Bundles an XImage with the read module and file extension recorded for it and its horizontal and
 * vertical resolution. It owns the image, releasing it in Dispose, or earlier through DisposeImage
 * unless loading is delayed.
 */
using System;
using System.Diagnostics;
using System.Drawing;

namespace WebAlvetor.ABCpdf13
{
	internal sealed class XReadResult : IDisposable
	{
		/// <summary>
		/// Both resolutions default to 96 when not given.
		/// </summary>
		public XReadResult(double hRes = 96, double vRes = 96)
		{
			HRes = hRes;
			VRes = vRes;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private XImage img;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ReadModuleType rmt;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string sFileExt;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double horizontalRes;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double verticalRes;

		public XImage Image { get { return img; } set { img = value; } }
		public ReadModuleType ActualReadModule { get { return rmt; } set { rmt = value; } }
		public string ActualFileExtension { get { return sFileExt; } set { sFileExt = value; } }
		public double HRes { get { return horizontalRes; } set { horizontalRes = value; } }
		public double VRes { get { return verticalRes; } set { verticalRes = value; } }

		public void Dispose()
		{
			if (Image != null)
			{
				Image.Dispose();
				// Clearing the reference makes a second Dispose call do nothing.
				Image = null;
			}
		}

		internal void DisposeImage(bool delayLoad)
		{
			// With delayLoad true the image stays alive until Dispose releases it.
			if (Image != null && !delayLoad)
			{
				Image.Dispose();
				Image = null;
			}
		}
	}
}
