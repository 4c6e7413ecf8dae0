/*
 * Rendered bitmap held in the renderer's image cache, identified by a cache number instead of a
 * stored name.
 */
using WebAlvetor.ABCpdf7.Objects;

namespace WebAlvetor.ABCpdf7.Internal.Render
{
    internal class PdfCachedBitmap : PdfRenderedBitmap
    {

        private int _cacheNo;

        /// <summary>
        /// Reads the matrix, color-space type, width, height, cache number and scan info, then a
        /// flag telling whether a palette follows; when the flag is false, _palette stays null.
        /// </summary>
        public override void Deserialize(MessageReader reader)
        {
            _transform.Deserialize(reader);
            _colorSpace = PdfColorSpace.ReadColorSpaceType(reader);
            _width = reader.ReadInt32();
            _height = reader.ReadInt32();
            _cacheNo = reader.ReadInt32();
            _scanInfo.Deserialize(reader);
            bool hasPalette = reader.ReadBoolean();
            if (hasPalette)
            {
                _palette = new PdfPalette();
                _palette.Deserialize(reader);
            }
        }


        public int CacheNo
        {
            get { return _cacheNo; }
        }

        /// <summary>
        /// Built from the number; for example, CacheNo 3 gives "CachedImageNo3".
        /// </summary>
        public override string Name
        {
            get { return "CachedImageNo" + CacheNo; }
        }

    }
}
