/*
 * Carries the outcome of a read: the image produced, the read module and file extension actually
 * used, and horizontal and vertical resolution. The result owns its image: Dispose releases it,
 * and DisposeImage releases it only when loading is not delayed.
 */
using System;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
using System.Drawing;
using System.Windows;

#nullable disable
#pragma warning disable 
namespace WebAlvetor.ABCpdf13
{
	internal sealed class XReadResult : IDisposable
	{
		public void Dispose()
		{
			if (Image != null)
			{
				Image.Dispose();
				// Clearing the reference makes a second Dispose, or a later DisposeImage, skip the
				// image instead of disposing it twice.
				this.Image = null;
			}
		}
		/// <summary>
		/// When delayLoad is true the image is left alive and still reachable through Image;
		/// otherwise this behaves exactly like Dispose.
		/// </summary>
		internal void DisposeImage(bool delayLoad)
		{
			if (Image != null && !delayLoad)
			{
				Image.Dispose();
				this.Image = null;
			}
		}
		#region Implementation
		/// <summary>
		/// Both resolutions default to 96 unless the caller supplies values.
		/// </summary>
		public XReadResult(double hRes = 96d, double vRes = 96d)
		{
			HRes = hRes;
			VRes = vRes;
		}

		public XImage Image
		{
			get
			{
				return _image;
			}
			set
			{
				_image = value;
			}
		}
		public ReadModuleType ActualReadModule
		{
			get
			{
				return _readModule;
			}
			set
			{
				_readModule = value;
			}
		}
		public string ActualFileExtension
		{
			get
			{
				return _fileExt;
			}
			set
			{
				_fileExt = value;
			}
		}
		public double HRes
		{
			get
			{
				return _hRes;
			}
			set
			{
				_hRes = value;
			}
		}
		public double VRes
		{
			get
			{
				return _vRes;
			}
			set
			{
				_vRes = value;
			}
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private XImage _image;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ReadModuleType _readModule;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _fileExt;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _hRes;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _vRes;
		#endregion
	}
}
