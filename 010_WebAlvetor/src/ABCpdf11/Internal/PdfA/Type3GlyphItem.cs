/*
 * Holds one Type 3 glyph's width, its owning font info and its name; Assign sets all three
 * together.
 */
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf11.Internal.PdfA {
	[StructLayout(LayoutKind.Auto)]
	struct Type3GlyphItem {
		public double Width;
		public Type3FontInfo FontInfo;
		public string Name;

		public void Assign(double width, Type3FontInfo info, string name) {
			Width = width;
			FontInfo = info;
			Name = name;
		}
	}
}
