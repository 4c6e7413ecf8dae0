/*
 * Holds a color lookup table, read as an item count and a component count followed by items ×
 * components bytes, and decodes one entry into a Color on request.
 */
using System;

namespace WebAlvetor.ABCpdf7.Internal.Render
{
    internal class PdfPalette : Deserializable
    {
        //instance variables
        private int _items;
        private int _components;
        private byte[] _buffer;

        public override void Deserialize(MessageReader reader)
        {
            _items = reader.ReadInt32();
            _components = reader.ReadInt32();
            // Entries are stored back to back, exactly _items × _components bytes in all.
            _buffer = reader.ReadByteArray(_items * _components);
        }

        public int Count
        {
            get { return _items; }
        }

        public Color this[int index]
        {
            get 
            {
                // Out-of-range indexes throw ArgumentException before the buffer is touched.
                if (index >= Count || index < 0)
                {
                    throw new ArgumentException("index must be less than Count and non-negative");
                }
                Color color = new Color();
                // Entry index starts index × _components bytes in; for example, with 4 components,
                // index 2 reads bytes 8 to 11 as R, G, B, A.
                int buffPos = index * _components;
                // Two components mean gray then alpha, and the gray byte is copied into R, G and
                // B; for example, index 3 reads bytes 6 and 7.
                if (_components == 2)
                {
                    color.R = _buffer[buffPos++];
                    color.G = color.R;
                    color.B = color.R;
                    color.A = _buffer[buffPos];
                }
                else if (_components == 4)
                {
                    color.R = _buffer[buffPos++];
                    color.G = _buffer[buffPos++];
                    color.B = _buffer[buffPos++];
                    color.A = _buffer[buffPos];
                }
                else
                {
                    // A palette with any other component count, such as 1 or 3, can be
                    // deserialized but not indexed.
                    throw new InvalidOperationException("Unsupported number of palette components: " + _components);
                }
                return color;
            }
        }

        #region Color class

        /// <summary>
        /// The indexer returns a new instance on every call, so changing it doesn't alter the
        /// palette.
        /// </summary>
        public class Color
        {
            public byte R;
            public byte G;
            public byte B;
            public byte A;
        }

        #endregion
    }
}
