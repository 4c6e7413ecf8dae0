using WebAlvetor.ABCpdf14;

namespace WebAlvetor.ABCpdf12
{
using WebAlvetor.ABCpdf14.Objects;
using WebAlvetor.ABCpdf14.Atoms;
using WebAlvetor.ABCpdf14.Internal;
using System.ComponentModel;
using System.Diagnostics;
	/// <summary>
	/// Settings to pass to Doc.Save0x to control how the save is performed. 
	/// </summary>
	[Category("Component"),Description("XSaveTemplateData Class.")]
	public sealed class XSaveTemplateData
	{
#region constructors
		/// <summary>
		/// XSaveTemplateData constructor.
		/// </summary>
		[Category("Settings"),Description("XSaveTemplateData constructor.")]
		public XSaveTemplateData()
		{
            // Each instance owns its own inner settings object, and every property reads or writes
            // it directly, so nothing is cached here.
            _data = new MSaveTemplateData();
		}
#endregion
#region properties
		
		/// <summary>
		/// The measurement horizontal resolution.
		/// </summary>
		[Category("Settings"),Description("The measurement horizontal resolution.")]
		public double MeasureDpiX
		{
			// This is read-only, and SetMeasureResolution is the only way to change it.
			get { return _data.MeasureDpiX; }			
		}
        /// <summary>
        /// The vertical measurement resolution.
        /// </summary>
        [Category("Settings"), Description("The vertical measurement resolution.")]
        public double MeasureDpiY
        {
            get { return _data.MeasureDpiY; }
        }
		/// <summary>
		/// The smoothing for displaying images.
		/// </summary>
		[Category("Settings"),Description("The smoothing for displaying images.")]
		public RasterSmoothing ImageDisplaySmoothing
		{
			// The casts convert by underlying value, not by name, so a member missing from this
			// enum comes back as an unnamed number.
			get { return (RasterSmoothing)_data.ImageDisplaySmoothing; }
            // Enum values cross between the ABCpdf12 and ABCpdf14 RasterSmoothing types by numeric
            // value, so both enums must keep the same underlying numbers for each member.
            set { _data.ImageDisplaySmoothing = (WebAlvetor.ABCpdf14.RasterSmoothing)value; }
		}
		/// <summary>
		/// The JPEG quality level.
		/// </summary>
		[Category("Settings"),Description("The JPEG quality level.")]
		public int JpegQuality
		{
			get { return _data.JpegQuality; }
            // The value is passed through unchecked, so any range rule is enforced by the inner
            // object.
            set { _data.JpegQuality = value; }
		}
		/// <summary>
		/// Whether JPEG images are re-encoded in JPEG.
		/// </summary>
		[Category("Settings"),Description("Whether JPEG images are re-encoded in JPEG.")]
		public bool ReencodeJpeg
		{
			get { return _data.ReencodeJpeg; }
            set { _data.ReencodeJpeg = value; }
		}
		/// <summary>
		/// Sets the measurement resolutions.
		/// </summary>
		/// <param name="dpi">The horizontal and vertical resolution to measure pages in (pixels-per-inch).</param>
		[Category("Settings"), Description("Sets the measurement resolutions.")]
		public void SetMeasureResolution(double dpi)
		{
			// One value sets both axes, so MeasureDpiX and MeasureDpiY read back equal afterwards.
			_data.SetMeasureResolution(dpi);
		}
		/// <summary>
		/// Sets the measurement resolutions.
		/// </summary>
		/// <param name="dpiX">The horizontal resolution to measure pages in (pixels-per-inch).</param>
        /// <param name="dpiY">The vertical resolution to measure pages in (pixels-per-inch).</param>
		[Category("Settings"), Description("Sets the measurement resolutions.")]
		public void SetMeasureResolution(double dpiX, double dpiY)
		{
			_data.SetMeasureResolution(dpiX, dpiY);
		}
#endregion
#region private
        /// <summary>
        /// All state lives in this field. Hiding it from the debugger leaves only the public
        /// properties on view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal MSaveTemplateData _data;
#endregion
#region static
		/// <summary>
		/// The template that specifies one page per frame.
		/// </summary>
		[Category("Settings"),Description("The template that specifies one page per frame.")]
		public const string Template_OnePagePerFrame = "OnePagePerFrame\0ABCpdf";
#endregion
	}
}
