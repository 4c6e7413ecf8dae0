/*
 * Represents an svg element: reading its viewBox, preserveAspectRatio, width, height and
 * viewport-fill attributes, then parsing its children. The first root read fixes the document
 * rectangle. ToPDF sizes a viewport from the parent box and paints the optional fill. It clips,
 * applies the viewBox transform and renders the children inside one saved graphics state.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using WebAlvetor.ABCpdf7.SVG.Elements;
using WebAlvetor.ABCpdf7.SVG.Attributes;
using WebAlvetor.ABCpdf7.SVG;


namespace WebAlvetor.ABCpdf7.SVG.Elements
{
	internal class SVGRoot : Container
	{
#region parameters
#region height
	 
		protected LengthAttribute mHeight;
		public LengthAttribute Height
		{
			get { return mHeight; }
		}
#endregion
#region width
	 
		protected LengthAttribute mWidth;
		public LengthAttribute Width
		{
			get { return mWidth; }
		}
#endregion
		protected PreserveAspectRatioAttribute mPreserveRatio = new PreserveAspectRatioAttribute();
		protected XRect mDocRect=new XRect();
#region viewBox
	 
		protected XRect mViewBox;
		protected bool mHasViewBox;
		public XRect ViewBox
		{
			get { return mViewBox; }
		}
#endregion
		protected ColorAttribute mViewPortFill;
		/// <summary>
		/// -1 means no opacity was given; only values of 0 or more are applied.
		/// </summary>
		protected double mViewPortFillOpacity=-1.0;
#endregion
		public SVGRoot(SVGElement parent) : base(parent)
		{
			Read();
		}

		public SVGRoot(SVGDoc parent) : base(parent)
		{
			Read();
		}

		protected void ReadRootAttributes()
		{
			bool haveViewBox=false;
			string attValue=mReader.GetAttribute("viewBox");
			if (attValue!=null)
			{
				// Exactly four lengths are needed, read as min-x, min-y (stored in Bottom), width
				// and height; any other count falls back to the default box below.
				LengthAttribute[] lengths=SVGUtils.ReadLengthArray(attValue);
				mViewBox=new XRect();
				if (lengths.Length==4)
				{
					mViewBox.Left=lengths[0].ToPixels();
					mViewBox.Bottom=lengths[1].ToPixels();
					mViewBox.Width=lengths[2].ToPixels();
					mViewBox.Height=lengths[3].ToPixels();
					haveViewBox=true;
					mHasViewBox=true;
				}
			}
			attValue=mReader.GetAttribute("preserveAspectRatio");
			if (attValue!=null)
			{
				mPreserveRatio.ParseValue(attValue);
			}
			string widthValue=mReader.GetAttribute("width");
			if (widthValue!=null)
			{
				mWidth=LengthAttribute.Parse(widthValue);
			}
			string heightValue=mReader.GetAttribute("height");
			if (heightValue!=null)
			{
				mHeight=LengthAttribute.Parse(heightValue);
			}
			if (!haveViewBox)
			{
				mViewBox=new XRect();
				mViewBox.Left=mViewBox.Bottom=0.0;
				// Missing dimensions fall back to 612 and 792, so width="200" with no viewBox
				// gives a box of 0 0 200 792.
				mViewBox.Width=(widthValue!=null) ? mWidth.ToPixels() : 612.0;
				mViewBox.Height=(heightValue!=null) ? mHeight.ToPixels() : 792.0;
			}

			attValue=mReader.GetAttribute("viewport-fill");
			if (attValue!=null)
			{
				mViewPortFill=new ColorAttribute(this,attValue,"viewport-fill");
			}
			attValue=mReader.GetAttribute("viewport-fill-opacity");
			if (attValue!=null)
			{
				mViewPortFillOpacity=SVGUtils.ReadOpacityValue(attValue);
			}
		}

		public override void Read()
		{
			// The attribute level is pushed before this element's attributes and children are
			// read, and released after them.
			mDoc.Attributes.ReadLevel(mReader);
			ReadRootAttributes();
			// Only the first root to reach this point sets DocRect; nested roots leave it as it
			// is.
			if (mDoc.DocRect==null)
			{
				XRect rect=new XRect();
				if (!mHasViewBox)
				{
					// Relative lengths resolve against the default document size when there is no
					// viewBox, and against the viewBox size when there is one.
					rect.Width=(Width==null) ? mDoc.SVGOptions.DefaultDocumentRect.Width : Width.ToPixels(mDoc.SVGOptions.DefaultDocumentRect.Width);
					rect.Height=(Height==null) ? mDoc.SVGOptions.DefaultDocumentRect.Height : Height.ToPixels(mDoc.SVGOptions.DefaultDocumentRect.Height);
				}
				else
				{
					rect.Width=(Width==null) ? mDoc.SVGOptions.DefaultDocumentRect.Width : Width.ToPixels(ViewBox.Width);
					rect.Height=(Height==null) ? mDoc.SVGOptions.DefaultDocumentRect.Height : Height.ToPixels(ViewBox.Height);

				}
				mDoc.DocRect=rect;
			}
			mDoc.ParseContent("svg",this,mElements);
			mDoc.Attributes.ReleaseLevel();
		}


		public override void ToPDF(PDFContent content,SVGParams p)
		{
			// Missing dimensions are stored as the parent box size, so they persist for later
			// calls.
			if (mWidth==null)
			{
				mWidth=new LengthAttribute(p.BBox.Width);
			}
			if (mHeight==null)
			{
				mHeight=new LengthAttribute(p.BBox.Height);
			}

			SVGParams subParams=new SVGParams();
			if (!mHasViewBox)
			{
				subParams.BBox.Width=mWidth.ToPixels(p.BBox.Width);
				subParams.BBox.Height=mHeight.ToPixels(p.BBox.Height);
			}
			else
			{
				subParams.BBox.Width=mWidth.ToPixels(mViewBox.Width);
				subParams.BBox.Height=mHeight.ToPixels(mViewBox.Height);
			}
			if (mViewPortFill!=null)
			{
				content.SaveState();
				content.SetRGBNonStrokeColor(mViewPortFill.Red,mViewPortFill.Green,mViewPortFill.Blue);
				if (mViewPortFillOpacity>=0.0)
				{
					content.SetNonStrokeAlpha(mViewPortFillOpacity);
				}
				content.Rect(0.0,0.0,subParams.BBox.Width,subParams.BBox.Height);
				content.Fill();
				content.RestoreState();
			}
			// Save, clip and transform are emitted only once a child will actually be drawn:
			// non-graphics elements always count, graphics elements only when visible. The single
			// RestoreState at the end pairs with that save.
			bool firstItem=false;
			for (int i=0; i<mElements.Count; i++)
			{
				SVGElement elem=(SVGElement)mElements[i];
				if(!(elem is Graphics) || elem.Visible)
				{
					if (!firstItem)
					{
						firstItem=true;
						content.SaveState();
						content.Rect(0.0,0.0,subParams.BBox.Width,subParams.BBox.Height);
						content.Clip();
						// After Read, mViewBox is always set, either from the attribute or from
						// the defaults.
						if (mViewBox!=null)
						{
							Matrix transform=mPreserveRatio.GetTransform(subParams.BBox,mViewBox);
							content.Transform(transform);
						}
						// The miter limit is set only for a root that has no parent element.
						if (mParent==null)
						{
							content.SetMiterLimit(4.0);	// needs to be PDF default for now
						}
					}
					elem.ToPDF(content,subParams);
				}
			}
			if (firstItem)
			{
				content.RestoreState();
			}
		}
	}
}
