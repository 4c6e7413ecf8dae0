/*
 * Maps coordinate-origin name strings to the CoordOrigin enum. ToCoordOrigin needs an exact,
 * case-sensitive match, so lowercase text, null, empty input or any unknown name gives Other.
 */
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Docling {
	/// <summary>
	/// https://github.com/docling-project/docling/blob/v2.28.4/docling_core/types/doc/base.py#L8-L23
	/// </summary>
	enum CoordOrigin {
		TopLeft,
		BottomLeft,
		Other
	}

	static class BaseEnumUtils {
		public const string CoordOrigin_TopLeft = "TOPLEFT";
		public const string CoordOrigin_BottomLeft = "BOTTOMLEFT";
		public static CoordOrigin ToCoordOrigin(string name) {
			switch (name) {
				case "TOPLEFT":
					return CoordOrigin.TopLeft;
				case "BOTTOMLEFT":
					return CoordOrigin.BottomLeft;
				default:
					return CoordOrigin.Other;
			}
		}
	}
}
