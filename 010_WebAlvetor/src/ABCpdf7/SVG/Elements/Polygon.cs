/*
 * Reads the element's points attribute into a coordinate list during construction and draws it as
 * a closed path when converted to PDF. Conversion builds a bounding box from all the points,
 * applies the style, moves to the first point, draws lines through the rest, closes the path and
 * paints it. If the attribute is absent, nothing is drawn and no graphics state is saved.
 */
using System.Collections.Generic;


namespace WebAlvetor.ABCpdf7.SVG.Elements
{
    ///<summary>
    /// A polygon element
    ///</summary>
    ///
	/// spec: http://www.w3.org/TR/SVG12/painting.html
	
	class Polygon : Graphics
	{
        protected List<XPoint> mCoordinates;

		///<summary>
		/// Constructor
		///</summary>
		public Polygon(SVGElement parent) : base(parent)
		{
            mElementType = "polygon";

            // Reading happens in the constructor, so the coordinates are ready before ToPDF runs.
            Read();
        }

        public override void Read()
        {
			base.Read();

            string points = mReader.GetAttribute("points");
            if(points != null)
            {
                mCoordinates = SVGUtils.ParsePointsList(points);
            }
        }

		public override void ToPDF(PDFContent content, SVGParams parameters)
		{
            // A missing points attribute returns before SaveState, so nothing is pushed.
            if(mCoordinates == null)
            {
                return;
            }

            content.SaveState();

            BBoxConstructor constructor = new BBoxConstructor();
            for (int i = 0; i < mCoordinates.Count; i++)
            {
                XPoint point = mCoordinates[i];
                constructor.AddPoint(point.X, point.Y);
            }

            mBBox = constructor.BBox;

            SetStyle(content);
            // An empty point list still saves state, styles and paints, but it adds no path.
            if (mCoordinates.Count > 0)
            {
                XPoint end = mCoordinates[0];
                content.Move(end.X, end.Y);
                for (int i = 1; i < mCoordinates.Count; i++)
                {
                    XPoint pt = mCoordinates[i];
                    content.Line(pt.X, pt.Y);
                }
                // Closing joins the last point back to the first, so three points give a triangle
                // with three edges.
                content.Close();
            }

			Paint(content);
		}
	}
}
