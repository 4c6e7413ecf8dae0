/*
 * Holds palette settings: a palette kind, optional raw palette bytes, a list of fixed colors, a
 * dither flag and a target size. Encode turns the kind, fixed colors and data into a single string
 * through message format templates, leaving out parts that are empty. The fixed color list is
 * created once in the constructor and exposed directly, so callers edit it in place.
 */
#region -- using --

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using WebAlvetor.ABCpdf14.Internal;
using SC = WebAlvetor.ABCpdf14.Internal.Sentinels;
using C = System.Collections.Generic;
using System.Drawing;

#endregion

namespace WebAlvetor.ABCpdf11 {
	/// <summary>
	/// A palette of different colors that may be used.
	/// </summary>
	[Category("Component"), Description("A palette of different colors that may be used.")]
	[DebuggerDisplay("Definition = {Definition}")]
	public sealed class XPalette {

		#region Fields

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private PaletteDefinition mDefinition;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte[] mData;
		/// <summary>
		/// Created in the constructor and never replaced, so the list returned by FixedColors stays
		/// live.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private C.List<XColor> mFixedColors;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool mDither = true;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int mSize = 256;

		#endregion
		#region Constructors

		/// <summary>
		/// XPalette constructor.
		/// </summary>
		[Category("Settings"), Description("XPalette constructor.")]
		public XPalette() {
			// New palettes start as Adaptive, and with dithering on and a target size of 256 from
			// the field initializers.
			Definition = PaletteDefinition.Adaptive;
			mFixedColors = new C.List<XColor>();
		}

		#endregion
		#region -- properties -----------------------------------------------------------

		#region -- Definition

		/// <summary>
		/// The type of palette.
		/// </summary>
		[Category("Settings"), Description("The type of palette.")]
		public PaletteDefinition Definition {
			get {
				return mDefinition;
			}
			set {
				mDefinition = value;
			}
		}

		#endregion
		#region -- Data

		/// <summary>
		/// The palette data.
		/// </summary>
		[Category("Settings"), Description("The palette data.")]
		public byte[] Data {
			get {
				return mData;
			}
			set {
				mData = value;
			}
		}

		#endregion
		#region -- FixedColors

		/// <summary>
		/// The palette fixed colors.
		/// </summary>
		[Category("Settings"), Description("The palette fixed colors.")]
		public C.IList<XColor> FixedColors {
			get {
				// Returns the internal list itself, so adding or removing colors changes what
				// Encode writes.
				return mFixedColors;
			}
		}

		#endregion
		#region -- Dither

		/// <summary>
		/// Whether to dither colors when exporting.
		/// </summary>
		[Category("Settings"), Description("Whether to dither colors when exporting.")]
		public bool Dither {
			get {
				return mDither;
			}
			set {
				mDither = value;
			}
		}

		#endregion
		#region -- Size

		/// <summary>
		/// The target number of colors in the palette.
		/// </summary>
		[Category("Settings"), Description("The target number of colors in the palette.")]
		public int Size {
			get {
				return mSize;
			}
			set {
				mSize = value;
			}
		}

		#endregion

		#endregion
		#region -- methods --------------------------------------------------------------




		#region -- ToString

		internal string EncodeName() {
			return mDefinition.ToString();
		}

		internal C.IList<XColor> EncodeFixedColors() {
			// An empty list gives null, so PaletteString leaves out the fixed-colors part.
			if (mFixedColors == null || mFixedColors.Count == 0) {
				return null;
			}
			// Copies the colors into an array, taking a snapshot of the list at this moment.
			var colorArray = new XColor[mFixedColors.Count];
			for (int i = 0; i < colorArray.Length; i++) {
				colorArray[i] = mFixedColors[i];
			}
			return colorArray;
		}

		internal string Encode() {
			return PaletteString(EncodeName(), EncodeFixedColors(), Data);
		}

		private static string PaletteString(string paletteName, C.IEnumerable<XColor> fixedColors, byte[] data) {
			StringBuilder stringBuilder = new StringBuilder();
			// The name part is written only when it is non-empty; EncodeName gives the enum member
			// name.
			if (paletteName != null && paletteName.Length > 0) {
				stringBuilder.AppendFormat(XMsgsInternal.PaletteNameFormat, paletteName);
			}
			if (fixedColors != null) {
				int num = 0;
				StringBuilder stringBuilder2 = new StringBuilder();
				foreach (XColor xColor in fixedColors) {
					num++;
					// Spaces inside each color string become underscores, so a color string "0 0
					// 255" is written as "0_0_255".
					stringBuilder2.AppendFormat(XMsgsInternal.PaletteColorFormat, xColor.mColor.String.Replace(' ', '_'));
				}
				if (num > 0) {
					// The count and the joined colors are written only when at least one color was
					// found.
					stringBuilder.AppendFormat(XMsgsInternal.PaletteFixedCountFormat, num, stringBuilder2.ToString());
				}
			}
			if (data != null) {
				StringBuilder stringBuilder3 = new StringBuilder();
				foreach (byte b in data) {
					// Each byte is written as unpadded uppercase hex: 5 gives "5", 10 gives "A",
					// 255 gives "FF".
					stringBuilder3.AppendFormat(XMsgsInternal.PaletteByteFormat, b.ToString("X"));
				}
				stringBuilder.AppendFormat(XMsgsInternal.PaletteDataFormat, data.Length, stringBuilder3.ToString());
			}
			// Removes any spaces left at the end of the combined string.
			return stringBuilder.ToString().TrimEnd(new char[]
			{
				' '
			});
		}
		#endregion

		#endregion
		#region -- enums ----------------------------------------------------------------


		/// <summary>
		/// The type of palette.
		/// </summary>
		[Category("Settings"), Description("The type of palette.")]
		public enum PaletteDefinition {
			/// <summary>
			/// Members take the values 0 to 7 in declared order, so Adaptive, the constructor's
			/// choice, is 0; Encode writes the member name, not the number.
			/// </summary>
			Adaptive,
			WebSafe,
			Windows,
			Macintosh,
			Uniform,
			Grayscale,
			BlackAndWhite,
			Exact,
		}

		#endregion
	}
}
