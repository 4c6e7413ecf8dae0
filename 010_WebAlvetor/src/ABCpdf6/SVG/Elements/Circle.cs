/*
 * Reads the cx, cy and r lengths of an SVG circle element (each defaults to 0) and draws it as a
 * closed path of four cubic Bézier quarter arcs. Lengths are resolved against the bounding box
 * passed in by the parent. The circle's own bounding box is recorded before styling and painting.
 */
using System;
using System.Drawing;

using WebAlvetor.ABCpdf6.SVG;
using WebAlvetor.ABCpdf6.SVG.Attributes;

namespace WebAlvetor.ABCpdf6.SVG.Elements {
	internal class Circle : Graphics {
		protected LengthAttribute mCx = new LengthAttribute(0);
		protected LengthAttribute mCy = new LengthAttribute(0);
		protected LengthAttribute mR = new LengthAttribute(0);
		public Circle(object parent)
			: base(parent) {
			mElementType = "circle";
			Read();
		}
		public override void Read() {
			base.Read();
			if (mReader.HasAttributes) {
				string a = "";
				while (mReader.MoveToNextAttribute()) {
					a = mReader.Value;
					switch (mReader.Name) {
						case "cx":
							mCx = LengthAttribute.Parse(a);	
							break;
						case "cy":
							mCy = LengthAttribute.Parse(a);	
							break;
						case "r":
							mR = LengthAttribute.Parse(a);	
							break;
					}
				}
				// Moves the reader back from the last attribute to the element node, so later
				// reading continues from the element.
				mReader.MoveToElement();
			}
		}
		public override void ToPDF(PDFContent content, SVGParams p) {
			content.SaveState();
			double x = mCx.ToPixels(p.BBox.Width);
			double y = mCy.ToPixels(p.BBox.Height);
			// A radius given as a percentage resolves against the diagonal divided by √2. For
			// example, a 300×400 box has a 500 diagonal, so the reference length is about 353.6
			// and r="10%" gives about 35.4.
			double radius = mR.ToPixels(Math.Sqrt(p.BBox.Width * p.BBox.Width + p.BBox.Height * p.BBox.Height) / Math.Sqrt(2.0));
			mBBox = new XRect();
			mBBox.Left = x - radius;
			mBBox.Bottom = y - radius;
			mBBox.Width = 2 * radius;
			mBBox.Height = 2 * radius;
			// The style must be set before the path is built, because Paint strokes or fills the
			// path assembled since the Move.
			SetStyle(content);
			content.Move(x + radius, y);
			// 0.552 is the usual control-point factor for approximating a quarter circle with one
			// cubic curve. The path starts at the rightmost point and runs counter-clockwise.
			content.Bezier(x + radius, y + radius * 0.552, x + radius * 0.552, y + radius, x, y + radius);
			content.Bezier(x - radius * 0.552, y + radius, x - radius, y + radius * 0.552, x - radius, y);
			content.Bezier(x - radius, y - radius * 0.552, x - radius * 0.552, y - radius, x, y - radius);
			content.Bezier(x + radius * 0.552, y - radius, x + radius, y - radius * 0.552, x + radius, y);
			Paint(content);
		}
	}
}
