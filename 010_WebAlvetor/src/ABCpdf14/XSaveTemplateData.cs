/*
 * Carries template settings for saving, as a thin shell over an MSaveTemplateData created in the
 * constructor: every property and method reads or writes that object, and the class holds no other
 * state. The measurement resolutions are read-only and change only through the
 * SetMeasureResolution overloads. COM callers reach those overloads through an explicit interface
 * method that takes the vertical value as an object, so it can be left out.
 */
namespace WebAlvetor.ABCpdf14
{
    using System;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using System.Diagnostics;
    using WebAlvetor.ABCpdf14.Internal;

    /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveTemplateData"]/*'/>
    [Guid("1FE24F90-A5CC-4E24-93D2-993D2751606A")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IXSaveTemplateData))]
    [ProgId("ABCpdf14.XSaveTemplateData")]
    [Category("Component")]
    [Description("XSaveTemplateData Class.")]
    public sealed class XSaveTemplateData : IXSaveTemplateData
    {
        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveTemplateData.TEMPLATE_OnePagePerFrame"]/*'/>
        [Category("Settings")]
        [Description("The template that specifies one page per frame.")]
        public const String Template_OnePagePerFrame = "OnePagePerFrame\0ABCpdf";

        // internal
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal MSaveTemplateData _data;

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveTemplateData.Cons"]/*'/>
        [Category("Settings")]
        [Description("XSaveTemplateData constructor.")]
        public XSaveTemplateData()
        {
            // Each instance gets a fresh MSaveTemplateData, so two XSaveTemplateData objects do
            // not start out sharing settings.
            _data = new MSaveTemplateData();
        }

        /// <summary>
        /// Returns the same shared ComFactory.Instance as XSaveOptions; reachable only through
        /// IXSaveTemplateData.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IComFactory IXSaveTemplateData.ComFactory
        {
            get { return ComFactory.Instance; }
        }

        /// <summary>
        /// COM entry point where dpiY may be absent or of any type: when Utilities.ComToDouble can
        /// convert it, the two-value overload runs; otherwise the one-value overload gets dpiX
        /// alone.
        /// </summary>
        void IXSaveTemplateData.SetMeasureResolution(double dpiX, object dpiY)
        {
            // Starting value only; it is read after the conversion reports success, and by then it
            // holds the converted number.
            double dpiYValue = 0;
            if (Utilities.ComToDouble(dpiY, ref dpiYValue))
                SetMeasureResolution(dpiX, dpiYValue);
            else
                SetMeasureResolution(dpiX);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveTemplateData.MeasureDpiX"]/*'/>
        [Category("Settings")]
        [Description("The measurement horizontal resolution.")]
        public double MeasureDpiX
        {
            // No setter: both resolutions change only through SetMeasureResolution.
            get { return _data.MeasureDpiX; }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveTemplateData.MeasureDpiY"]/*'/>
        [Category("Settings")]
        [Description("The vertical measurement resolution.")]
        public double MeasureDpiY
        {
            get { return _data.MeasureDpiY; }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveTemplateData.ImageDisplaySmoothing"]/*'/>
        [Category("Settings")]
        [Description("The smoothing for displaying images.")]
        public RasterSmoothing ImageDisplaySmoothing
        {
            // Stored in _data as given; this class does not check the value.
            get { return _data.ImageDisplaySmoothing; }
            set { _data.ImageDisplaySmoothing = value; }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveTemplateData.JpegQuality"]/*'/>
        [Category("Settings")]
        [Description("The JPEG quality level.")]
        public int JpegQuality
        {
            // The value goes to _data unchanged; any range rule for the quality is up to
            // MSaveTemplateData.
            get { return _data.JpegQuality; }
            set { _data.JpegQuality = value; }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveTemplateData.ReencodeJpeg"]/*'/>
        [Category("Settings")]
        [Description("Whether JPEG images are re-encoded in JPEG.")]
        public bool ReencodeJpeg
        {
            // Passed straight to _data; this class adds no rule of its own for when re-encoding
            // happens.
            get { return _data.ReencodeJpeg; }
            set { _data.ReencodeJpeg = value; }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveTemplateData.SetMeasureResolution-2"]/*'/>
        [Category("Settings")]
        [Description("Sets the measurement resolutions.")]
        public void SetMeasureResolution(double dpi)
        {
            // Single-value form, also used by the COM method when dpiY cannot be converted to a
            // number.
            _data.SetMeasureResolution(dpi);
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveTemplateData.SetMeasureResolution-3"]/*'/>
        [Category("Settings")]
        [Description("Sets the measurement resolutions.")]
        public void SetMeasureResolution(double dpiX, double dpiY)
        {
            // Both values go to _data in one call; the COM method uses this form when dpiY
            // converts to a number.
            _data.SetMeasureResolution(dpiX, dpiY);
        }
    }
}
