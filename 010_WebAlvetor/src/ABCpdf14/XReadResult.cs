/*
 * Carries the result of reading an image: the XImage, a read module type, a file extension and
 * horizontal and vertical resolutions, all settable after construction. Disposing the result
 * disposes the held image and drops the reference. DisposeImage does the same unless delayLoad is
 * true.
 */
using System;

namespace WebAlvetor.ABCpdf14
{
internal sealed class XReadResult : IDisposable
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
#pragma warning disable IDE0032
	private XImage image;
#pragma warning restore IDE0032

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
#pragma warning disable IDE0032
	private ReadModuleType actualReadModule;
#pragma warning restore IDE0032

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
#pragma warning disable IDE0032
	private string actualFileExtension;
#pragma warning restore IDE0032

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
#pragma warning disable IDE0032
	private double hRes;
#pragma warning restore IDE0032

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
#pragma warning disable IDE0032
	private double vRes;
#pragma warning restore IDE0032

	/// <summary>
	/// Both resolutions are 96 unless given, and are assigned through the properties rather than
	/// the fields.
	/// </summary>
	public XReadResult(double hRes = 96d, double vRes = 96d)
	{
		this.HRes = hRes;
		this.VRes = vRes;
	}

	public XImage Image
	{
		get
		{
			return this.image;
		}
		set
		{
			this.image = value;
		}
	}

	public ReadModuleType ActualReadModule
	{
		get
		{
			return this.actualReadModule;
		}
		set
		{
			this.actualReadModule = value;
		}
	}

	public string ActualFileExtension
	{
		get
		{
			return this.actualFileExtension;
		}
		set
		{
			this.actualFileExtension = value;
		}
	}

	public double HRes
	{
		get
		{
			return this.hRes;
		}
		set
		{
			this.hRes = value;
		}
	}

	public double VRes
	{
		get
		{
			return this.vRes;
		}
		set
		{
			this.vRes = value;
		}
	}

	public void Dispose()
	{
		if (this.Image != null)
		{
			this.Image.Dispose();
			// Clearing the reference makes a second Dispose do nothing instead of disposing the
			// image twice.
			this.Image = null;
		}
	}

	/// <summary>
	/// With delayLoad true the image stays undisposed and referenced; with false this acts like
	/// Dispose.
	/// </summary>
	internal void DisposeImage(bool delayLoad)
	{
		if (this.Image != null && delayLoad == false)
		{
			this.Image.Dispose();
			this.Image = null;
		}
	}
}
}
