/*
 * Carries the result of an image read: the XImage, the read module and file extension actually
 * used, and horizontal and vertical resolution, defaulting to 96 each. Dispose releases the image
 * and clears it, while DisposeImage does so only when delayLoad is false.
 */
using System;
using SD = System.Drawing;
using System.Drawing.Imaging;

namespace WebAlvetor.ABCpdf14 {
	internal sealed class XReadResult : IDisposable {
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private XImage image;
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private ReadModuleType actualReadModule;
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string actualFileExtension;
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private double horizontalResolution;
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private double verticalResolution;
		/// <summary>
		/// Only the resolutions are set here, so Image and the extension start null until assigned.
		/// </summary>
		public XReadResult(double hRes = 96.0, double vRes = 96.0) {
			HRes = hRes;
			VRes = vRes;
		}
		public XImage Image {
			get {
				return image;
			}
			set {
				image = value;
			}
		}
		public ReadModuleType ActualReadModule {
			get {
				return actualReadModule;
			}
			set {
				actualReadModule = value;
			}
		}
		public string ActualFileExtension {
			get {
				return actualFileExtension;
			}
			set {
				actualFileExtension = value;
			}
		}
		public double HRes {
			get {
				return horizontalResolution;
			}
			set {
				horizontalResolution = value;
			}
		}
		public double VRes {
			get {
				return verticalResolution;
			}
			set {
				verticalResolution = value;
			}
		}
		public void Dispose() {
			if (Image != null) {
				Image.Dispose();
				// Clearing the reference makes a repeated Dispose skip the call instead of
				// disposing the same XImage twice.
				Image = null;
			}
		}
		internal void DisposeImage(bool delayLoad) {
			// When delayLoad is true the image stays held, and only Dispose will release it.
			if (Image != null && !delayLoad) {
				Image.Dispose();
				Image = null;
			}
		}
	}
}
