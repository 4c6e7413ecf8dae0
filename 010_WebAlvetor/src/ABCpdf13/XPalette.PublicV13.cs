/*
 * Describes a color palette for image export: its kind, optional raw data, fixed colors, dithering
 * flag and target color count. Encode writes these out as text: a "/Name" line, then an optional
 * COLORS block and an optional DATA block, with each entry on its own line and prefixed by an
 * underscore.
 */
using System;
using System.Text;
using System.Security;
using WebAlvetor.ABCpdf13.Internal;
using WebAlvetor.ABCpdf13.Operations;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.Generic;
using WebAlvetor.ABCpdf14.Internal;

namespace WebAlvetor.ABCpdf13
{
	[Category("Component")]
	[Description("A palette of different colors that may be used.")]
	[DebuggerDisplay("Definition = {Definition}")]
	public sealed class XPalette
	{
		[Category("Settings")]
		[Description("The type of palette.")]
		public enum PaletteDefinition
		{
			Adaptive,
			WebSafe,
			Windows,
			Macintosh,
			Uniform,
			Grayscale,
			BlackAndWhite,
			Exact,
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private PaletteDefinition		mDefinition;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte[]				mData;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private List<XColor>			mFixedColors;
		/// <summary>
		/// Defaults are dithering on and a target size of 256; the constructor selects Adaptive.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool					mDither = true;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int					mSize = 256;
		[Category("Settings")]
		[Description("XPalette constructor.")]
		public XPalette()
		{
			Definition = PaletteDefinition.Adaptive;
			mFixedColors = new List<XColor>();
		}
		[Category("Settings")]
		[Description("The type of palette.")]
		public PaletteDefinition		Definition																	{ get { return mDefinition; } set { mDefinition = value; } }
		[Category("Settings")]
		[Description("The palette data.")]
		public byte[]					Data																		{ get { return mData; } set { mData = value; } }
		[Category("Settings")]
		[Description("The palette fixed colors.")]
		public IList<XColor>			FixedColors																	{ get { return mFixedColors; } }
		[Category("Settings")]
		[Description("Whether to dither colors when exporting.")]
		public bool						Dither																		{ get { return mDither; } set { mDither = value; } }
		[Category("Settings")]
		[Description("The target number of colors in the palette.")]
		public int						Size																		{ get { return mSize; } set { mSize = value; } }
		/// <summary>
		/// The enum member's name is used, so WebSafe is written as "/WebSafe".
		/// </summary>
		internal string					EncodeName()																{ return mDefinition.ToString(); }
		/// <summary>
		/// Returns null for an empty list, so Encode writes no COLORS block. Otherwise it returns
		/// an array copy of the list.
		/// </summary>
		internal IList<XColor>			EncodeFixedColors()
		{
			if (mFixedColors == null || mFixedColors.Count == 0)
				return null;
			XColor[] colors = new XColor[mFixedColors.Count];
			for (int n = 0 ; n < colors.Length ; n++)
				colors[n] = mFixedColors[n];
			return colors;
		}
		internal string					Encode()                                                                    { return Encode(this.EncodeName(), this.EncodeFixedColors(), this.Data); }
		private static string			Encode(string name, IEnumerable<XColor> colors, byte[] data)
		{
			StringBuilder encoded = new StringBuilder();

			if (name != null && name.Length > 0)
				encoded.AppendFormat("/{0}\n", name);

			if (colors != null)
			{
				StringBuilder strColor = new StringBuilder();
				int num = 0;
				foreach (XColor color in colors)
				{
					num++;
					// Spaces become underscores so that each color is a single token. For example,
					// a color string "0.5 1 0" becomes the line "_0.5_1_0".
					strColor.AppendFormat("_{0}\n", color.mColor.String.Replace(' ', '_'));
				}
				if (num > 0)
					encoded.AppendFormat("/COLORS {0} (\n{1})\n", num, strColor.ToString());
			}

			if (data != null)
			{
				StringBuilder strData = new StringBuilder();
				foreach (byte curByte in data)
					strData.AppendFormat("_{0}\n", curByte.ToString("x2"));
				encoded.AppendFormat(";/DATA {0} (\n{1})\n", data.Length, strData.ToString());
			}

			return encoded.ToString().TrimEnd(' ');
		}
	}
}
