/*
 * Carries the bounding box that SVGDoc sets before drawing the root.
 */
using WebAlvetor.ABCpdf11.Internal.SVG.Elements;

namespace WebAlvetor.ABCpdf11.Internal.SVG
{
	internal sealed class SVGParams
	{
		public XRect BBox = new XRect();
	}
}
