/*
 * Handles the outermost svg element: reads its viewBox, size, preserveAspectRatio and viewport
 * fill, and fixes the document rectangle if none is set yet. Read pushes an attribute level, reads
 * the root attributes, parses the child elements into mElements, then releases the level. ToPDF
 * works out the viewport size, paints the optional viewport fill, clips to the viewport, and maps
 * the viewBox into it before rendering each child with the new bounds.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using WebAlvetor.ABCpdf6.SVG;
using WebAlvetor.ABCpdf6.SVG.Elements;
using WebAlvetor.ABCpdf6.SVG.Attributes;

namespace WebAlvetor.ABCpdf6.SVG.Elements {
	internal class SVGRoot : Container {
		protected LengthAttribute mWidth;
		public LengthAttribute Width {
			get {
				return mWidth;
			}
		}
		protected LengthAttribute mHeight;
		public LengthAttribute Height {
			get {
				return mHeight;
			}
		}
		protected XRect mViewBox;
		protected bool mHasViewBox;
		public XRect ViewBox {
			get {
				return mViewBox;
			}
		}
		protected ColorAttribute mViewPortFill;
		protected PreserveAspectRatioAttribute mPreserveRatio = new PreserveAspectRatioAttribute();
		protected XRect mDocRect = new XRect();
		protected double mViewPortFillOpacity = -1;
		public SVGRoot(object parent)
			: base(parent) {
			Read();
		}
		/// <summary>
		/// A viewBox counts only when it has exactly four values. Otherwise a default box at 0,0 is
		/// built from width and height, falling back to 612 by 792. For example, width="200" with
		/// no viewBox gives 0,0,200,792.
		/// </summary>
		protected void ReadRootAttributes() {
			bool bViewBoxSet = false;
			string sViewBox = mReader.GetAttribute("viewBox");
			if (sViewBox != null) {
				LengthAttribute[] viewBoxValues = SVGUtils.ReadLengthArray(sViewBox);
				mViewBox = new XRect();
				if (viewBoxValues.Length == 4) {
					mViewBox.Left = viewBoxValues[0].ToPixels();
					mViewBox.Bottom = viewBoxValues[1].ToPixels();
					mViewBox.Width = viewBoxValues[2].ToPixels();
					mViewBox.Height = viewBoxValues[3].ToPixels();
					bViewBoxSet = true;
					mHasViewBox = true;
				}
			}
			
			string sRatio = mReader.GetAttribute("preserveAspectRatio");
			if (sRatio != null) {
				mPreserveRatio.ParseValue(sRatio);
			}

			string sWidth = mReader.GetAttribute("width");
			if (sWidth != null) {
				mWidth = LengthAttribute.Parse(sWidth);
			}
			string sHeight = mReader.GetAttribute("height");
			if (sHeight != null) {
				mHeight = LengthAttribute.Parse(sHeight);
			}
			if (!bViewBoxSet) {
				mViewBox = new XRect();
				mViewBox.Left = mViewBox.Bottom = 0;
				mViewBox.Width = sWidth != null ? mWidth.ToPixels() : 612;
				mViewBox.Height = sHeight != null ? mHeight.ToPixels() : 792;
			}

			string sViewPortFill = mReader.GetAttribute("viewport-fill");
			if (sViewPortFill != null) {
				mViewPortFill = new ColorAttribute(this, sViewPortFill, "viewport-fill");
			}
			string sViewPortFillOp = mReader.GetAttribute("viewport-fill-opacity");
			if (sViewPortFillOp != null) {
				// A value of -1 means no opacity was given; ToPDF tests for values of 0 or more.
				mViewPortFillOpacity = SVGUtils.ReadOpacityValue(sViewPortFillOp);
			}
		}
		/// <summary>
		/// DocRect is set only when still null. Percentage sizes resolve against the viewBox when
		/// one was given, otherwise against the default document rect. For example, width="50%"
		/// with a viewBox width of 800 gives 400.
		/// </summary>
		public override void Read() {
			mDoc.Attributes.ReadLevel(mReader);
			ReadRootAttributes();
			if (mDoc.DocRect == null) {
				XRect docRect = new XRect();
				if (!mHasViewBox) {
					docRect.Width = (Width == null) ? mDoc.SVGOptions.DefaultDocumentRect.Width : Width.ToPixels(mDoc.SVGOptions.DefaultDocumentRect.Width);
					docRect.Height = (Height == null) ? mDoc.SVGOptions.DefaultDocumentRect.Height : Height.ToPixels(mDoc.SVGOptions.DefaultDocumentRect.Height);
				} else {
					docRect.Width = (Width == null) ? mDoc.SVGOptions.DefaultDocumentRect.Width : Width.ToPixels(ViewBox.Width);
					docRect.Height = (Height == null) ? mDoc.SVGOptions.DefaultDocumentRect.Height : Height.ToPixels(ViewBox.Height);
				}
				mDoc.DocRect = docRect;
			}
			mDoc.ParseContent("svg", this, mElements);
			mDoc.Attributes.ReleaseLevel();
		}
		public override void ToPDF(PDFContent content, SVGParams p) {
			SVGParams newParams = new SVGParams();
			// A missing width or height takes the incoming box size, so it resolves to that size.
			if (mWidth == null)
				mWidth = new LengthAttribute(p.BBox.Width);
			if (mHeight == null)
				mHeight = new LengthAttribute(p.BBox.Height);
			if (!mHasViewBox) {
				newParams.BBox.Width = mWidth.ToPixels(p.BBox.Width);
				newParams.BBox.Height = mHeight.ToPixels(p.BBox.Height);
			} else {
				newParams.BBox.Width = mWidth.ToPixels(mViewBox.Width);
				newParams.BBox.Height = mHeight.ToPixels(mViewBox.Height);
			}
			if (mViewPortFill != null) {
				// The fill has its own saved state, so its colour and alpha do not carry over to
				// the children.
				content.SaveState();
				content.SetRGBNonStrokeColor(mViewPortFill.Red, mViewPortFill.Green, mViewPortFill.Blue);
				if (mViewPortFillOpacity >=0 ) {
					content.SetNonStrokeAlpha(mViewPortFillOpacity);
				}
				content.Rect(0, 0, newParams.BBox.Width, newParams.BBox.Height);
				content.Fill();
				content.RestoreState();
			}
			// The clip and the viewBox transform stay in effect until the closing RestoreState,
			// after all children are drawn.
			content.SaveState();
			content.Rect(0, 0, newParams.BBox.Width, newParams.BBox.Height);
			content.Clip();
			if (mViewBox != null) {
				Matrix m = mPreserveRatio.GetTransform(newParams.BBox, mViewBox);
				content.Transform(m);
			}
			for (int i = 0; i < mElements.Count; ++i) {
				SVGElement elem = mElements[i] as SVGElement;
				// Non-graphic children are always rendered; graphic ones only when Visible.
				if (!(elem is Graphics) || elem.Visible) {
					elem.ToPDF(content, newParams);
				}
			}
			content.RestoreState();
		}

	}
}
