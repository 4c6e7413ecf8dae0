/*
 * Builds and draws the structural SVG elements that hold other elements: containers in general, g,
 * the svg root, switch and use. Each constructor calls Read, which pushes the element's attributes
 * onto the document's attribute stack, parses the children into mElements and pops that level
 * again. ToPDF follows the same pattern: it pushes the level onto the passed attributes, reparses
 * styles, saves the graphics state and applies any transform. It then draws the children and
 * undoes those steps in reverse order. Container keeps the children's reparsed styles so
 * UndoReparseStyle can put them back.
 */
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;
using WebAlvetor.ABCpdf11.Internal.XmlPackage;
using WebAlvetor.FlashEngine;
using System;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
	internal abstract class Container : SVGElement
	{
		public class ReparsedStyles : SVGElement.ReparsedStyles
		{
			/// <summary>
			/// Per-child styles saved at the first reparse, indexed like mElements, for use by
			/// UndoReparseStyle.
			/// </summary>
			public SVGElement.ReparsedStyles[] ElementsStyles;

			public override SVGElement.ReparsedStyles Create()
			{
				return new Container.ReparsedStyles();
			}
		}

		protected List<SVGElement> mElements = new List<SVGElement>();

		public override XRect BBox
		{
			get
			{
				// Combines the boxes of displayed children; null and hidden children are skipped,
				// and if none is left the result is null.
				BBoxConstructor bboxCtr = new BBoxConstructor();
				for (int i = 0; i < mElements.Count; i++)
				{
					SVGElement elem = mElements[i];
					if (elem != null && elem.Displayed)
					{
						XRect elemBBox = elem.BBox;
						bboxCtr.AddRect(elemBBox);
					}
				}
				if (!bboxCtr.Empty)
					return bboxCtr.BBox;
				return null;
			}
		}

		public Container(SVGElement parent, ReparsedStyles styles) : base(parent, styles) { }
		public Container(SVGDoc parent, ReparsedStyles styles) : base(parent, styles) { }

		protected override void ReparseStyleInternal(InheritedAttributes inherited, SVGElement.ReparsedStyles oldStyles)
		{
			ReparseStyleInternal(inherited, oldStyles, true);
		}

		/// <summary>
		/// With doElements set, the children are reparsed as well. On the first call their styles
		/// are kept in ElementsStyles so they can be undone; later calls reparse without keeping
		/// them. Group, SVGRoot and Switch pass false, and Defs reaches this through the
		/// two-argument override, which passes true.
		/// </summary>
		protected void ReparseStyleInternal(InheritedAttributes inherited, SVGElement.ReparsedStyles oldStyles, bool doElements)
		{
			base.ReparseStyleInternal(inherited, oldStyles);
			if (doElements)
			{
				Container.ReparsedStyles conStyles = (Container.ReparsedStyles)oldStyles;
				if (conStyles.ElementsStyles == null)
				{
					conStyles.ElementsStyles = new SVGElement.ReparsedStyles[mElements.Count];
					for (int a = 0; a < mElements.Count; a++)
					{
						conStyles.ElementsStyles[a] = mElements[a].ReparseStyle(inherited.Attributes);
					}
				}
				else
				{
					for (int a = 0; a < mElements.Count; a++)
					{
						SVGElement.ReparsedStyles st = mElements[a].ReparseStyle(inherited.Attributes);
					}
				}
			}
		}

		public override void UndoReparseStyle(SVGElement.ReparsedStyles oldStyles)
		{
			UndoReparseStyle(oldStyles, true);
		}

		protected void UndoReparseStyle(SVGElement.ReparsedStyles oldStyles, bool doElements)
		{
			// There is nothing to undo when the saved styles are the ones already in use.
			if (oldStyles == mRpStyles)
				return;
			base.UndoReparseStyle(oldStyles);
			if (doElements)
			{
				Container.ReparsedStyles conStyles = (Container.ReparsedStyles)oldStyles;
				if (conStyles.ElementsStyles != null)
				{
					for (int a = 0; a < mElements.Count; a++)
					{
						// The index check stops a child list longer than the saved array from
						// reading past the array's end.
						if (a < conStyles.ElementsStyles.Length)
							mElements[a].UndoReparseStyle(conStyles.ElementsStyles[a]);
					}
				}
			}
		}
	}

	internal sealed class Group : Container
	{
		AttributesLevel mLevel;

		public Group(SVGElement parent) : base(parent, new Container.ReparsedStyles()) 
		{
			Read();
		}

		public override void Read()
		{
			mLevel = mDoc.Attributes.ReadLevel(mReader);
			base.Read();
			mDoc.ParseContent("g", this, mElements);
			mDoc.Attributes.ReleaseLevel();
		}

		protected override void ReparseStyleInternal(InheritedAttributes inherited, SVGElement.ReparsedStyles oldStyles)
		{
			if (mLevel != null)
				inherited.AddLevel(mLevel);
			ReparseStyleInternal(inherited, oldStyles, false);
			if (mLevel != null)
				inherited.ReleaseLevel();
		}

		public override void UndoReparseStyle(SVGElement.ReparsedStyles oldStyles)
		{
			UndoReparseStyle(oldStyles, false);
		}

		public override sealed void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
		{
			// The level is pushed before the reparse so the reparse sees this group's attributes,
			// and it is popped last, after the undo.
			if(attributes != null && mLevel != null)
				attributes.AddLevel(mLevel);
			SVGElement.ReparsedStyles rpStyles = (attributes == null ? null : ReparseStyle(attributes));

			content.SaveState();
			if (mMatrix != null)
				content.Transform(mMatrix);
			for (int i = 0; i < mElements.Count; i++)
			{
				SVGElement e = mElements[i];
                // Hidden children are skipped unless DrawInvisible is set.
                if (e.Visible || mDoc.SVGOptions.DrawInvisible) e.ToPDF(content, p, attributes);
			}
			content.RestoreState();

			if (rpStyles != null)
				UndoReparseStyle(rpStyles);
			if (attributes != null && mLevel != null)
				attributes.ReleaseLevel();
		}
	}

	internal sealed class SVGRoot : Container
	{
		AttributesLevel mLevel;
		LengthAttribute mWidth, mHeight;
		XRect mViewBox;
		bool mHasViewBox;
		PreserveAspectRatioAttribute mPreserveRatio = new PreserveAspectRatioAttribute();

		ColorAttribute mViewPortFill = null;
		double mViewPortFillOpacity = -1.0;

		public LengthAttribute Width			{ get { return mWidth; } }
		public LengthAttribute Height			{ get { return mHeight; } }
		public XRect ViewBox { get { return mViewBox; } }

		public SVGRoot(SVGElement parent)	: base(parent, new Container.ReparsedStyles()) 
		{
			Read();
		}

		public SVGRoot(SVGDoc parent) : base(parent, new Container.ReparsedStyles())
		{
			Read();
		}

		/// <summary>
		/// Percentages in the viewBox resolve against the default document size. A viewBox without
		/// exactly four values is ignored: the fallback box of 0,0,width,height is used, and
		/// mHasViewBox stays false.
		/// </summary>
		void ReadRootAttributes(double defaultWidth, double defaultHeight)
		{
			SVGOptions opts = SVGDoc.SVGOptions;

			string ar = mReader.GetAttribute("preserveAspectRatio");
			if (ar != null)
				mPreserveRatio.ParseValue(ar);

			//read the width & height (if present)
			string width = mReader.GetAttribute("width");
			if (width != null)
				mWidth = LengthAttribute.Parse(width, opts);
			string height = mReader.GetAttribute("height");
			if (height != null)
				mHeight = LengthAttribute.Parse(height, opts); ;

			bool haveViewBox = false;
			string viewBox = mReader.GetAttribute("viewBox");
			if (viewBox != null)
			{
				LengthAttribute[] viewBoxArr = SVGUtils.ReadLengthArray(viewBox, opts);
				mViewBox = new XRect();
				if (viewBoxArr.Length == 4)
				{
					mViewBox.SetRect(viewBoxArr[0].ToPixels(defaultWidth), viewBoxArr[1].ToPixels(defaultHeight), viewBoxArr[2].ToPixels(defaultWidth), viewBoxArr[3].ToPixels(defaultHeight));
					haveViewBox = true;
					mHasViewBox = true;
				}
			}
			if (!haveViewBox)
			{
				mViewBox = new XRect();
				// For example, with no viewBox, width="50%" and a default width of 600 give a
				// fallback box 300 wide.
				mViewBox.SetRect(0.0, 0.0, (width != null ? mWidth.ToPixels(defaultWidth) : defaultWidth), (height != null ? mHeight.ToPixels(defaultHeight) : defaultHeight));
			}


			string vFill = mReader.GetAttribute("viewport-fill");
			if (vFill != null)
				mViewPortFill = new ColorAttribute(this, null, vFill, "viewport-fill");

			string vFillOpacity = mReader.GetAttribute("viewport-fill-opacity");
			if (vFillOpacity != null)
				mViewPortFillOpacity = SVGUtils.ReadOpacityValue(vFillOpacity);
		}

		public override void Read()
		{
			mLevel = mDoc.Attributes.ReadLevel(mReader);

			double defaultDocWidth = mDoc.SVGOptions.DefaultDocumentRect.Width;
			double defaultDocHeight = mDoc.SVGOptions.DefaultDocumentRect.Height;

			ReadRootAttributes(defaultDocWidth, defaultDocHeight);

			// With ShrinkToFit set and no width or height, the document rect is taken from the
			// viewBox. Otherwise, if it is still unset, it is sized from width and height.
			if (mDoc.DocRect == null && mDoc.SVGOptions.ShrinkToFit && mWidth==null && mHeight == null && ViewBox != null)
				mDoc.DocRect = new XRect(ViewBox.ToString());
			if (mDoc.DocRect == null)
			{
				XRect defaultDocRect = mDoc.SVGOptions.DefaultDocumentRect;
				XRect docRect = new XRect();
				// Percentages here resolve against the viewBox size, or against the defaults when
				// there is no viewBox attribute, as in ToPDF.
				docRect.Width = (Width == null ? defaultDocWidth : Width.ToPixels((mHasViewBox ? ViewBox.Width : defaultDocWidth)));
				docRect.Height = (Height == null ? defaultDocHeight : Height.ToPixels((mHasViewBox ? ViewBox.Height : defaultDocHeight)));
				mDoc.DocRect = docRect;	//this is a bit arbitary as we can't actually know for sure that this is the root object
			}
			mDoc.ParseContent("svg",	this, mElements);
			mDoc.Attributes.ReleaseLevel();
		}

		protected override void ReparseStyleInternal(InheritedAttributes inherited, SVGElement.ReparsedStyles oldStyles)
		{
			if (mLevel != null)
				inherited.AddLevel(mLevel);
			ReparseStyleInternal(inherited, oldStyles, false);
			if (mLevel != null)
				inherited.ReleaseLevel();
		}

		public override void UndoReparseStyle(SVGElement.ReparsedStyles oldStyles)
		{
			UndoReparseStyle(oldStyles, false);
		}

		public override sealed void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
		{

			if (attributes != null && mLevel != null)
				attributes.AddLevel(mLevel);

			SVGElement.ReparsedStyles rpStyles = (attributes == null ? null : ReparseStyle(attributes));

			// A missing width or height takes the caller's box size. The field is written, so
			// later calls keep that value.
			if (mWidth == null) mWidth = new LengthAttribute(p.BBox.Width);
			if (mHeight == null) mHeight = new LengthAttribute(p.BBox.Height);

			SVGParams subParams = new SVGParams();
			// For example, with a viewBox width of 100, width="50%" gives a 50 unit wide viewport.
			// Without a viewBox attribute, percentages resolve against the default document size,
			// as the fallback viewBox does.
			subParams.BBox.Width = mWidth.ToPixels(mHasViewBox ? mViewBox.Width : mDoc.SVGOptions.DefaultDocumentRect.Width);
			subParams.BBox.Height = mHeight.ToPixels(mHasViewBox ? mViewBox.Height : mDoc.SVGOptions.DefaultDocumentRect.Height);

			// The viewport fill is painted before the clip is set, in its own saved state, and
			// covers 0,0 up to the viewport size.
			if (mViewPortFill != null)
			{
				content.SaveState();
				content.SetRGBNonStrokeColor(mViewPortFill.Red,mViewPortFill.Green,mViewPortFill.Blue);
				if (mViewPortFillOpacity >= 0)
					content.SetNonStrokeAlpha(mViewPortFillOpacity);
				content.Rect(0, 0, subParams.BBox.Width, subParams.BBox.Height);
				content.Fill();
				content.RestoreState();
			}

			bool been = false;
			for (int i = 0; i < mElements.Count; i++)
			{
				SVGElement e = mElements[i];

				// Only Graphics children are filtered by visibility; every other child always gets
				// its ToPDF call.
				if (!(e is Graphics) || e.Visible || mDoc.SVGOptions.DrawInvisible)
				{
					// The clip and viewBox transform are set once, just before the first child
					// that is drawn. A save/restore wraps them, so they end when this element
					// returns.
					if (!been)
					{
						been = true;
						content.SaveState();
						content.Rect(0.0, 0.0, subParams.BBox.Width, subParams.BBox.Height);
						content.Clip();

						if (mViewBox != null)
						{
							// The transform comes from the preserveAspectRatio setting, the
							// viewport box and the viewBox.
							MatrixD m = mPreserveRatio.GetTransform(subParams.BBox, mViewBox);
							content.Transform(m);
						}

						//if we don't set defaults then it'll pick up the ones as left by the last graphics element
						if (mParent == null)
							content.SetMiterLimit(4.0);
					}
					e.ToPDF(content, subParams, attributes);
				}
			}
			// The state is restored only if it was saved, so a root that draws nothing leaves the
			// state stack balanced.
			if (been)
				content.RestoreState();

			if (rpStyles != null)
				UndoReparseStyle(rpStyles);
			if (attributes != null && mLevel != null)
				attributes.ReleaseLevel();
		}
	}

	internal sealed class Switch : Container
	{
		/// <summary>
		/// requiredFeatures entries are matched exactly against this list; a child that names any
		/// feature not listed here fails.
		/// </summary>
		static readonly string[] mAvailableFeatures = new string[]
			{
	"http://www.w3.org/Graphics/SVG/feature/1.2/#SVG",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#SVG-static",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#CoreAttribute",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#Structure",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#ConditionalProcessing",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#ConditionalProcessingAttribute",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#Image",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#Shape",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#Text",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#PaintAttribute",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#OpacityAttribute",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#GraphicsAttribute",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#Gradient",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#SolidColor",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#XlinkAttribute",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#ExternalResourcesRequiredAttribute",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#Font",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#Hyperlinking",
	"http://www.w3.org/Graphics/SVG/feature/1.2/#Extensibility"
			};
		/// <summary>
		/// The list is empty, so a child with any requiredExtensions value fails the test.
		/// </summary>
		static readonly string[] mAvailableExtensions = new string[]
			{
			};

		AttributesLevel mLevel;

		public Switch(SVGElement parent) : base(parent, new Container.ReparsedStyles()) 
		{
			Read();
		}

		public override void Read()
		{
			mLevel = mDoc.Attributes.ReadLevel(mReader);
			base.Read();
			mDoc.ParseContent("switch", this, mElements);
			mDoc.Attributes.ReleaseLevel();
		}

		protected override void ReparseStyleInternal(InheritedAttributes inherited, SVGElement.ReparsedStyles oldStyles)
		{
			if (mLevel != null)
				inherited.AddLevel(mLevel);
			ReparseStyleInternal(inherited, oldStyles, false);
			if (mLevel != null)
				inherited.ReleaseLevel();
		}

		public override void UndoReparseStyle(SVGElement.ReparsedStyles oldStyles)
		{
			UndoReparseStyle(oldStyles, false);
		}

		/// <summary>
		/// A child passes when every requiredFeatures entry is in the list, it has no
		/// requiredExtensions, and, if systemLanguage is set, the culture's two-letter code equals
		/// one of its entries exactly ("en" matches, "en-US" does not). Values are split on commas
		/// only, so "a, b" yields the entry " b", with its space.
		/// </summary>
		bool CheckCondition(SVGElement elem) {
			if (elem.RequiredFeatures != null) {
				string[] features = elem.RequiredFeatures.Split(",".ToCharArray());
				for (int i = 0; i < features.Length; i++) {
					if (Array.IndexOf(mAvailableFeatures, features[i]) == -1)
						return false;
				}
			}
			if (elem.RequiredExtensions != null) {
				string[] features = elem.RequiredExtensions.Split(",".ToCharArray());
				for (int i = 0; i < features.Length; i++) {
					if (features.Length > 0  && Array.IndexOf(mAvailableExtensions, features[i]) == -1)
						return false;
				}
			}
			if(elem.SystemLanguage != null) {
				string[] features = elem.SystemLanguage.Split(",".ToCharArray()); 
				bool hasIt = false;
				string language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
				for (int i = 0; i < features.Length; i++) {
					if (Array.IndexOf(features, language) >= 0) { 
						hasIt = true;
						break;
					}
				}
				if (!hasIt)
					return false;
			}	
			return true;
		}

		public override sealed void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
		{
			if (attributes != null && mLevel != null)
				attributes.AddLevel(mLevel);

			SVGElement.ReparsedStyles rpStyles = (attributes == null ? null : ReparseStyle(attributes));

			content.SaveState();
			if (mMatrix != null)
				content.Transform(mMatrix);
			for (int i = 0; i < mElements.Count; i++)
			{
				SVGElement e = mElements[i];
				// Only the first child that passes CheckCondition is drawn; if none passes,
				// nothing is drawn.
				if (CheckCondition(e))
				{
					e.ToPDF(content, p, attributes);
					break; //and thats it
				}
			}
			content.RestoreState();

			if (rpStyles != null)
				UndoReparseStyle(rpStyles);
			if (attributes != null && mLevel != null)
				attributes.ReleaseLevel();
		}
	}

	internal sealed class Use : Graphics
	{
		AttributesLevel mLevel;
		AttributesCollection mParseAttributes;

		string mXLink;
		/// <summary>
		/// x and y default to zero and are resolved against the viewport box at draw time.
		/// </summary>
		LengthAttribute mX = new LengthAttribute(0), mY = new LengthAttribute(0);

		public Use(SVGElement parent) : base(parent, new Graphics.ReparsedStyles())
		{
			mElementType = "use";
			Read();
		}

		public override void Read()
		{
			base.Read();
			SVGOptions SVGOptions = this.SVGDoc.SVGOptions;

			mLevel = mDoc.Attributes.ReadLevel(mReader);

			mXLink = mReader.GetAttribute("xlink:href");
			mX = SVGUtils.ReadLength(mReader.GetAttribute("x"), SVGOptions);
			mY = SVGUtils.ReadLength(mReader.GetAttribute("y"), SVGOptions);
			// mMatrix always exists after Read because ToPDF translates it.
			if (mMatrix == null) mMatrix = new MatrixD();

			// Built from the document's attribute stack before this element's level is released,
			// and used when ToPDF is called without attributes.
			mParseAttributes = new AttributesCollection(mDoc.Attributes);

			mDoc.Attributes.ReleaseLevel();
		}

		public override sealed void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
		{
			// The offset is added to mMatrix for this call and taken off again at the end.
			double dx = mX.ToPixels(p.BBox.Width), dy = mY.ToPixels(p.BBox.Height);
			mMatrix.Translate(dx, dy);
			if (mXLink != null)
			{
				// The id is looked up with every '#' removed, so "#a" finds "a"; an unknown id
				// draws nothing.
				string uriReference = mXLink.Replace("#", "");
				SVGElement elem;
				if (mDoc.ReferencedObjects.TryGetValue(uriReference, out elem))
				{
					SVGElement.ReparsedStyles rpStyles = (attributes == null ? null : ReparseStyle(attributes));

					if (attributes != null && mLevel != null)
						attributes.AddLevel(mLevel);
					// The referenced element is drawn inside a saved state after SetStyle, so
					// state set during the draw ends with this call.
					content.SaveState();
					Graphics.PaintOperation op = SetStyle(content);
					elem.ToPDF(content, p, (attributes	?? mParseAttributes));
					content.RestoreState();
					if (attributes != null && mLevel != null)
						attributes.ReleaseLevel();

					if (rpStyles != null)
						UndoReparseStyle(rpStyles);
				}
			}
			// Removing the offset keeps repeated draws from adding it up, and this runs even when
			// the reference is not found.
			mMatrix.Translate(-dx, -dy);
		}
	}
}
