using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf11.Internal.PdfA {
	/// <summary>
	/// Per-font record of Type 3 glyph widths, used to detect glyphs whose widths disagree.
	/// </summary>
	sealed class Type3FontInfo {
		// This def is just for format strings and for providing readers with
		// context.
		public FormatObjectDef<PdfValidation.DictDef> Def;
		// When these are first encountered all their child glyphs should be
		// validated (even ones not included in any text-string being
		// rendered).
		public readonly Dictionary<string, Glyph> Glyphs;
		/// <summary>
		/// Set once glyph widths are found to disagree.
		/// </summary>
		public bool WidthsInconsistent;

		public Type3FontInfo(ref FormatObjectDef<PdfValidation.DictDef> def) {
			Def = def;
			Glyphs = new Dictionary<string, Glyph>();
		}

		[StructLayout(LayoutKind.Auto)]
		public struct Glyph {
			public double Width;
			/// <summary>
			/// The ID of the glyph's description stream.
			/// </summary>
			public int DescriptionId;

			public Glyph(double width, int id) {
				Width = width;
				DescriptionId = id;
			}
		}
	}
}
