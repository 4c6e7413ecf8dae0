/*
 * Common base for bitmaps the renderer returns. Each subclass's Deserialize fills these protected
 * fields and the subclass supplies Name, while the read-only properties expose the fields to
 * callers.
 */
using WebAlvetor.ABCpdf7.Objects;

namespace WebAlvetor.ABCpdf7.Internal.Render
{
    internal abstract class PdfRenderedBitmap : Deserializable
    {
        protected PdfRenderedBitmap()
        {
        }

        protected PdfMatrix _transform = new PdfMatrix();
        /// <summary>
        /// Stays DeviceRGB unless a subclass reads a color space.
        /// </summary>
        protected ColorSpaceType _colorSpace = ColorSpaceType.DeviceRGB;
        protected int _width;
        protected int _height;
        protected ScanInfo _scanInfo = new ScanInfo();
        /// <summary>
        /// Null unless a subclass reads one.
        /// </summary>
        protected PdfPalette _palette;

        public abstract string Name
        {
            get;
        }


        public PdfMatrix Transform
        {
            get { return _transform; }
        }

        public ColorSpaceType ColorSpace
        {
            get { return _colorSpace; }
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        public ScanInfo ScanInfo
        {
            get { return _scanInfo; }
        }

        public PdfPalette Palette
        {
            get { return _palette; }
        }
    }
}
