/*
 * A colour table read as an entry count, a component count and then count × components bytes. The
 * indexer expands one entry into a Color. With 2 components the first byte fills R, G and B and
 * the second is alpha; with 4 components they are R, G, B, A. Any other component count throws
 * only when an entry is accessed.
 */
using System;
using WebAlvetor.ABCpdf10.Internal;

namespace WebAlvetor.ABCpdf10.Exporters
{
	sealed internal class PdfPalette : Deserializable
	{
		int _numItems = 0;
		int _components = 4;
		byte[] _buffer = null;

		public override void Deserialize(MessageReader reader)
		{
			_numItems = reader.ReadInt32();
			_components = reader.ReadInt32();

			_buffer = reader.ReadByteArray(_numItems * _components);
		}

		public int Count
		{
			get { return _numItems; }
		}

		public sealed class Color
		{
			public byte R, G, B, A;
			public Color() { }
		}

		public Color this[int index]
		{
			get
			{
				if (index >= Count || index < 0)
					throw new ArgumentException("index must be less than Count and non-negative");

				var c = new Color();
				// Entries are packed back to back; index 3 with 4 components starts at byte 12.
				int offset = index * _components;
				if (_components == 2)
				{
					c.R = _buffer[offset++];
					c.G = c.R;
					c.B = c.R;
					c.A = _buffer[offset];
				}
				else if (_components == 4)
				{
					c.R = _buffer[offset++];
					c.G = _buffer[offset++];
					c.B = _buffer[offset++];
					c.A = _buffer[offset];
				}
				else
				{
					throw new InvalidOperationException("Unsupported number of palette components: " + _components);
				}

				return c;
			}
		}
	}
}
