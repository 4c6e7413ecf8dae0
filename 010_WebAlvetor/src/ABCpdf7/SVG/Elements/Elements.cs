/*
 * Three SVG element types read their attributes from the shared XML reader when constructed and
 * later draw themselves into a PDF content stream. Use resolves an xlink:href against the
 * document's referenced objects and draws the target with its own offset and style. Group parses
 * its children and draws them inside a saved graphics state. Ellipse builds its outline from four
 * Bezier curves.
 */
using System;
using WebAlvetor.ABCpdf7.Objects;
using WebAlvetor.ABCpdf7.SVG.Attributes;
using WebAlvetor.ABCpdf7.SVG.StructureDefs;
using System.Drawing.Drawing2D;
using WebAlvetor.ABCpdf7.SVG.Paths;
using WebAlvetor.ABCpdf7.SVG.Values;

namespace WebAlvetor.ABCpdf7.SVG.Elements {
	internal class Use : Graphics {
		private String mXLink;

		private LengthAttribute mX = new LengthAttribute(0);

		private LengthAttribute mY = new LengthAttribute(0);

		public Use(SVGElement parent)
			: base(parent) {
			mElementType = "use";

			Read();
		}

		public override void Read() {
			base.Read();
			// A missing xlink:href leaves mXLink null, so ToPDF still translates but draws
			// nothing.
			mXLink = mReader.GetAttribute("xlink:href");
			mX = SVGUtils.ReadLength(mReader.GetAttribute("x"));
			mY = SVGUtils.ReadLength(mReader.GetAttribute("y"));
			// An identity matrix is supplied when there is no transform, so ToPDF can always clone
			// and translate it.
			if (mMatrix == null)
				mMatrix = new Matrix();
		}

		public override void ToPDF(PDFContent content, SVGParams p) {
			// x resolves against the box width and y against its height. A copy of the stored
			// matrix is translated, so each call applies the offset only once.
			Matrix baseMatrix = mMatrix;
			mMatrix = baseMatrix.Clone();
			mMatrix.Translate((float)mX.ToPixels(p.BBox.Width), (float)mY.ToPixels(p.BBox.Height));

			if (mXLink != null) {
				// Every '#' is removed, so "#logo" and "logo" both look up the key logo. An id
				// with no match draws nothing and raises no error.
				String id = mXLink.Replace("#", "");
				SVGElement target;
				if (mDoc.ReferencedObjects.TryGetValue(id, out target)) {
					content.SaveState();
					SetStyle(content);
					target.ToPDF(content, p);
					content.RestoreState();
				}
			}
			mMatrix = baseMatrix;
		}
	}

	internal class Group : Container {
		public Group(SVGElement parent)
			: base(parent) {
			Read();
		}

		public override void Read() {
			// ReadLevel runs before the children are parsed and ReleaseLevel after, so the two
			// stay paired around ParseContent, and the children are parsed at this group's level.
			mDoc.Attributes.ReadLevel(mReader);
			base.Read();
			mDoc.ParseContent("g", this, mElements);
			mDoc.Attributes.ReleaseLevel();
		}

		public override void ToPDF(PDFContent content, SVGParams p) {
			// SaveState and RestoreState wrap the transform and the children, so the group's
			// matrix does not carry over to later siblings.
			content.SaveState();
			if (mMatrix != null)
				content.Transform(mMatrix);
			for (int i = 0; i < mElements.Count; i++) {
				SVGElement el = mElements[i];
				el.ToPDF(content, p);
			}
			content.RestoreState();
		}
	}

	internal class Ellipse : Graphics {
		protected LengthAttribute mCx = new LengthAttribute(0);

		protected LengthAttribute mCy = new LengthAttribute(0);
		protected LengthAttribute mRx = new LengthAttribute(0);
		protected LengthAttribute mRy = new LengthAttribute(0);

		public Ellipse(
			SVGElement parent)
			: base(parent) {
			mElementType = "ellipse";

			Read();
		}

		public override void Read() {
			base.Read();
			if (mReader.HasAttributes) {
				string value = "";
				while (mReader.MoveToNextAttribute()) {
					value = mReader.Value;
					switch (mReader.Name) {
						case "cx":
							mCx = LengthAttribute.Parse(value);
							break;
						case "cy":
							mCy = LengthAttribute.Parse(value);
							break;
						case "rx":
							mRx = LengthAttribute.Parse(value);
							break;
						case "ry":
							mRy = LengthAttribute.Parse(value);
							break;
					}
				}
				mReader.MoveToElement();
			}
		}

		public override void ToPDF(PDFContent content, SVGParams p) {
			content.SaveState();
			double _cx = mCx.ToPixels(p.BBox.Width);
			double _cy = mCy.ToPixels(p.BBox.Height);
			double _rx = mRx.ToPixels(p.BBox.Width);
			double _ry = mRy.ToPixels(p.BBox.Height);

			// The box is recomputed on each draw. For example, cx=50 and rx=20 give Left 30 and
			// Width 40.
			mBBox = new XRect();
			mBBox.Left = _cx - _rx;
			mBBox.Bottom = _cy - _ry;
			mBBox.Width = 2 * _rx;
			mBBox.Height = 2 * _ry;

			SetStyle(content);

			content.Move(_cx + _rx, _cy);
			// 0.552 approximates the usual constant (about 0.5523) for quarter-ellipse Bezier
			// arcs. The path starts at the rightmost point and runs through cy+ry, the leftmost
			// point and cy-ry back to the start.
			content.Bezier(_cx + _rx, _cy + _ry * 0.552, _cx + _rx * 0.552, _cy + _ry, _cx, _cy + _ry);
			content.Bezier(_cx - _rx * 0.552, _cy + _ry, _cx - _rx, _cy + _ry * 0.552, _cx - _rx, _cy);
			content.Bezier(_cx - _rx, _cy - _ry * 0.552, _cx - _rx * 0.552, _cy - _ry, _cx, _cy - _ry);
			content.Bezier(_cx + _rx * 0.552, _cy - _ry, _cx + _rx, _cy - _ry * 0.552, _cx + _rx, _cy);

			Paint(content);
		}
	}
}
