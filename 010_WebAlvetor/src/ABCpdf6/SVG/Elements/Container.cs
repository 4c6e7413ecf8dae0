/*
 * Base class for SVG elements that hold child elements. Its bounding box is the union of the boxes
 * of its displayed children.
 */
using System.Collections;

namespace WebAlvetor.ABCpdf6.SVG.Elements
{
    internal abstract class Container : SVGElement
    {
        /// <summary>
        /// Filled while the children are parsed. Entries that are not an SVGElement are ignored by
        /// BBox.
        /// </summary>
        protected ArrayList mElements = new ArrayList();

        public Container(object parent)
            : base(parent)
        {
        }
        /// <summary>
        /// Only Displayed is checked, so children with visibility hidden still count. The result is
        /// null when no child contributed a box.
        /// </summary>
        public override XRect BBox
        {
            get
            {
                BBoxConstructor bbox = new BBoxConstructor();
                for (int i = 0; i < mElements.Count; i++)
                {
                    SVGElement e = mElements[i] as SVGElement;
                    if (e != null && e.Displayed)
                    {
                        XRect r = e.BBox;
                        bbox.AddRect(r);
                    }
                }
                if (!bbox.Empty)
                {
                    return bbox.BBox;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
