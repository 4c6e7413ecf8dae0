/*
 * Wraps a flat byte buffer of Count palette entries. Each entry is two bytes (gray, then alpha) or
 * four (red, green, blue, alpha). Entries can be read back one at a time or converted all at once
 * to XColor values.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using WebAlvetor.ABCpdf11.Objects;

namespace WebAlvetor.ABCpdf11.Exporters
{
	internal sealed class PaletteRGBA
	{
		#region Data

		internal sealed class Color
		{
			public byte R, G, B, A;
		}

		#endregion


		#region Object Model

		internal PaletteRGBA(int count, int components, byte[] buffer)
		{
			this.Count = count;
			mComponents = components;
			mBuffer = buffer;
		}

		public Color this[int index]
		{
			get
			{
				if (index >= Count || index < 0) throw new ArgumentException("index must be less than Count and non-negative");
				Color result = new Color();
				// Entries are packed back to back: with four components, index 3 starts at byte 12
				// and uses bytes 12 to 15.
				int offset = index * mComponents;
				if (mComponents == 2)
				{
					result.R = mBuffer[offset++];  // Greys
					result.G = result.R;
					result.B = result.R;
					result.A = mBuffer[offset];
				}
				else if (mComponents == 4)
				{
					result.R = mBuffer[offset++];
					result.G = mBuffer[offset++];
					result.B = mBuffer[offset++];
					result.A = mBuffer[offset];
				}
				else throw new InvalidOperationException("Unsupported number of palette components: " + mComponents.ToString());
				return result;
			}
		}

		#endregion

		#region Private Implementation

		public int Count { get; private set; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int mComponents;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private byte[] mBuffer;

		public XColor[] MakeXColors()
		{
			XColor[] colors = new XColor[Count];

			for (int i = 0; i < Count; i++)
			{
				int offset = i * mComponents;
				// Unlike the indexer, other component counts do not throw here, and those entries
				// keep the array's default value.
				if (mComponents == 2)
				{
					XColor color = XColor.FromGray(mBuffer[offset++]);
					color.Alpha = mBuffer[offset];
					colors[i] = color;
				}
				else if (mComponents == 4)
				{
					XColor color = XColor.FromRgb(mBuffer[offset++], mBuffer[offset++], mBuffer[offset++]);
					color.Alpha = mBuffer[offset];
					colors[i] = color;
				}
			}
			return colors;
		}

		#endregion
	}
}
