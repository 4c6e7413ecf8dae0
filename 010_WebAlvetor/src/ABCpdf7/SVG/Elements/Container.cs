/*
 * Base for SVG elements that hold child elements in mElements; the bounding box is built from the
 * displayed children.
 */
using System.Collections.Generic;

using WebAlvetor.ABCpdf7;
using WebAlvetor.ABCpdf7.SVG.Attributes;
using WebAlvetor.ABCpdf7.SVG;

namespace WebAlvetor.ABCpdf7.SVG.Elements
{
	internal abstract class Container : SVGElement
	{
		protected List<SVGElement> mElements = new List<SVGElement>();

		public Container(SVGElement parent) : base(parent) { }
		public Container(SVGDoc parent) : base(parent) { }

		public override XRect BBox
		{
			get
			{
				BBoxConstructor bbox = new BBoxConstructor();
				// Children that are null or not displayed are skipped. When no child adds a rect,
				// the property returns null rather than a box.
				for (int i = 0; i < mElements.Count; i++)
				{
					SVGElement element = mElements[i];
					if (mElements[i] != null && element.Displayed)
					{
						XRect elementBBox = element.BBox;
						bbox.AddRect(elementBBox);
					}
				}
				if (!bbox.Empty)
				{
					return bbox.BBox;
				}
				return null;
			}
		}
	}
}
