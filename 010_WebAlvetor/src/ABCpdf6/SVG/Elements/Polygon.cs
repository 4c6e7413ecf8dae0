/*
 * Turns an SVG polygon element into a closed PDF path. Construction reads the points attribute
 * into a list of XPoint values, and ToPDF computes the bounding box from them before styling and
 * painting; a missing attribute produces no output.
 */
using System.Collections;
using WebAlvetor.ABCpdf6.Objects;
using WebAlvetor.ABCpdf6.Atoms;
namespace WebAlvetor.ABCpdf6.SVG.Elements {
	class Polygon : Graphics {
		#region Internal Variables
		protected ArrayList mCoordinates;
		#endregion
		public Polygon(object parent)
			: base(parent) {
			mElementType = "polygon";
			Read();
		}
		public override void Read() {
			base.Read(); 
			string points = mReader.GetAttribute("points");
			if (points!=null){
				mCoordinates = SVGUtils.ParsePointsList(points);
			}
		}
		public override void ToPDF(PDFContent content, SVGParams parameters) {
			if (mCoordinates == null){
				return;
			}
			content.SaveState();
			BBoxConstructor bb = new BBoxConstructor();
			for (int i = 0; i < mCoordinates.Count; i++) {
				XPoint p = mCoordinates[i] as XPoint;
				bb.AddPoint(p.X, p.Y);
			}
			mBBox = bb.BBox;
			SetStyle(content);	
			// With points (0,0), (10,0), (10,10) this emits one Move, two Lines and a Close; an
			// empty list adds no path, but Paint still runs.
			if (mCoordinates.Count > 0){
				XPoint p = mCoordinates[0] as XPoint;
				content.Move(p.X, p.Y);
				for (int i = 1; i < mCoordinates.Count; i++) {
					p = mCoordinates[i] as XPoint;
					content.Line(p.X, p.Y);
				}
				content.Close();
			}
			Paint(content);
		}
	}
}
