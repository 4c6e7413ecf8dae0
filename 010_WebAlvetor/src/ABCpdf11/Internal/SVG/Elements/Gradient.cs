/*
 * Holds what SVG gradient elements share: units, gradientTransform and the stop children, read
 * from the XML reader and re-evaluated when inherited styles change. Read fills the styles from
 * attributes and creates a GradientStop for each stop child. It also captures an attribute level
 * that ReparseStyleInternal later pushes while the stops are reparsed. MergeWithParent fills unset
 * values and stops from the gradient named by xlink:href, and SetTransform calls it before
 * building the gradient matrix. With two or more stops, GetUpdatedStops returns offsets that start
 * at 0, never decrease and end at 1.
 */
using System.Collections.Generic;
using System.Xml;
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
	internal abstract class Gradient : SVGElement
	{
		/// <summary>
		/// Level captured by Read while the stops read their attributes; it stays null for a
		/// self-closing element, and ReparseStyleInternal then pushes nothing.
		/// </summary>
		protected AttributesLevel mLevel;
		/// <summary>
		/// Id of the gradient this one inherits from, looked up in the document's ReferencedObjects
		/// by MergeWithParent.
		/// </summary>
		protected string mParentGradientId;
		protected bool mLoaded;
		/// <summary>
		/// Set while MergeWithParent walks up the href chain, so if A refers to B and B refers back
		/// to A, the walk stops on reaching A again instead of recursing without end.
		/// </summary>
		private bool mMerging;

		protected MatrixD mGradientMatrix;
		public MatrixD TransformMatrix { get { return mGradientMatrix; } }

		protected XRect mGradientBBox;
		public XRect TargetBBox { get { return mGradientBBox; } }

		/// <summary>
		/// Only userSpaceOnUse turns bounding-box units off, so an undefined value counts as
		/// objectBoundingBox.
		/// </summary>
		public bool UseBBoxUnits { get { return ((ReparsedStyles)mRpStyles).BBoxUnits != (int)Units.USERSPACEONUSE; } }

		/// <summary>
		/// Filled by Read, or by MergeWithParent with the parent's own stop objects when this
		/// gradient has none.
		/// </summary>
		internal List<GradientStop> mStops = new List<GradientStop>();

		public Gradient(SVGElement parent, ReparsedStyles styles) : base(parent, styles) { }

		/// <summary>
		/// Returns the text after the first '#', so "#base" gives "base", but only when the element
		/// also has an id. A value with no '#' comes back whole, because IndexOf gives -1 and
		/// Substring(0) keeps everything.
		/// </summary>
		public static string GetParentId(XmlReader reader, SVGDoc doc)
		{
			string parent = reader.GetAttribute("xlink:href");
			string id = reader.GetAttribute("id");

			if (parent != null && id != null)
			{
				// this gradient inherites its properties from another gradient
				int ind = parent.IndexOf("#", System.StringComparison.Ordinal);
				return parent.Substring(ind + 1);
			}

			return null;
		}

		public override void Read()
		{
			// Kept so the loop below can recognise this element's own end tag.
			string gName = mReader.LocalName;
			base.Read();

			ReparsedStyles rpStyles = ((ReparsedStyles)mRpStyles);

			string gradientUnits = GetAttribute("gradientUnits", InheritableAttributes.GradientUnits);
			// Any other value, including a missing one, becomes UNDEFINED so that MergeWithParent
			// can fill it from a parent gradient.
			rpStyles.BBoxUnits = gradientUnits == "objectBoundingBox" ? (int)Units.OBJECTBBOX : gradientUnits == "userSpaceOnUse" ? (int)Units.USERSPACEONUSE : (int)Units.UNDEFINED;

			string gradientTransform = GetAttribute("gradientTransform", InheritableAttributes.GradientTransform);
			if (gradientTransform != null)
			{
				rpStyles.GradientTransformAttr = new TransformAttribute(gradientTransform);
			}

			if (mReader.IsEmptyElement)
				return;

			mReader.MoveToElement();
			mReader.MoveToContent();

			// Paired with the ReleaseLevel below; the level stays open while each stop reads its
			// own attributes from the shared reader.
			mLevel = mDoc.Attributes.ReadLevel(mReader);

			while (mReader.Read() && (mReader.LocalName != gName || mReader.NodeType != XmlNodeType.EndElement))
			{
				if (mReader.LocalName == "stop" && mReader.NodeType == XmlNodeType.Element)
				{
					mStops.Add(new GradientStop(mDoc));
				}
			}

			mDoc.Attributes.ReleaseLevel();
		}

		protected override void ReparseStyleInternal(InheritedAttributes inherited, SVGElement.ReparsedStyles oldStyles)
		{
			base.ReparseStyleInternal(inherited, oldStyles);

			ReparsedStyles rpStyles = ((ReparsedStyles)mRpStyles);
			ReparsedStyles oldRpStyles = ((ReparsedStyles)oldStyles);

			string gradientUnits;
			// A false result means the value is unchanged, so the previous result is reused rather
			// than parsed again.
			if (!inherited.RefindAttribute("gradientUnits", InheritableAttributes.GradientUnits, out gradientUnits))
				rpStyles.BBoxUnits = oldRpStyles.BBoxUnits;
			else
				rpStyles.BBoxUnits = gradientUnits == "objectBoundingBox" ? (int)Units.OBJECTBBOX : gradientUnits == "userSpaceOnUse" ? (int)Units.USERSPACEONUSE : (int)Units.UNDEFINED;

			string gradientTransform;
			if (!inherited.RefindAttribute("gradientTransform", InheritableAttributes.GradientTransform, out gradientTransform))
				rpStyles.GradientTransformAttr = oldRpStyles.GradientTransformAttr;
			else
				rpStyles.GradientTransformAttr = gradientTransform == null ? null : new TransformAttribute(gradientTransform);

			if (mLevel != null)
				inherited.AddLevel(mLevel);

			// Only the first reparse records each stop's previous styles for UndoReparseStyle to
			// restore; later passes reparse the stops without recording.
			if (oldRpStyles.StopsStyles == null)
			{
				oldRpStyles.StopsStyles = new SVGElement.ReparsedStyles[mStops.Count];
				for (int i = 0; i < mStops.Count; i++)
					oldRpStyles.StopsStyles[i] = mStops[i].ReparseStyle(inherited.Attributes);
			}
			else
				for (int i = 0; i < mStops.Count; i++)
				{
					SVGElement.ReparsedStyles tmpRpStyles = mStops[i].ReparseStyle(inherited.Attributes);
				}
			if (mLevel != null)
				inherited.ReleaseLevel();
		}

		public override void UndoReparseStyle(SVGElement.ReparsedStyles oldStyles)
		{
			if (oldStyles == mRpStyles)
				return;
			base.UndoReparseStyle(oldStyles);

			ReparsedStyles stls = ((ReparsedStyles)oldStyles);

			if (stls.StopsStyles != null)
			{
				// Restores only as many stops as were recorded, in case the stop list has grown
				// since.
				for (int i = 0; i < mStops.Count; i++)
				{
					if (i < stls.StopsStyles.Length)
					{
						mStops[i].UndoReparseStyle(stls.StopsStyles[i]);
					}
				}
			}
		}

		/// <summary>
		/// produced a new list of stops that meets PDFs zero based offset requirements
		/// </summary>
		public virtual List<GradientStop> GetUpdatedStops()
		{
			List<GradientStop> aReturnStops = new List<GradientStop>();

			if (mStops.Count == 1)
			{
				aReturnStops.Add(mStops[0]);
			}
			else if (mStops.Count > 1)
			{
				// Example with offsets 0.3 and 0.6: prev becomes a copy at 0, which is added ahead
				// of 0.3. Then 0.6 is added, and the tail adds a copy of the last stop at 1,
				// giving 0, 0.3, 0.6, 1.
				GradientStop prev = mStops[0];

				if (prev.Offset != 0)
				{
					prev = prev.ShallowCopy(0);
				}
				bool bAdd = true;

				for (int i = 0; i < mStops.Count; i++)
				{
					// A stop not at least 0.001 past the previous one is clamped up to that offset
					// and held as pending. For example, 0.5, 0.4, 1 yields 0.5, a copy of the 0.4
					// stop at 0.5, then 1.
					if (mStops[i].Offset < (prev.Offset + 0.001))
					{
						prev = mStops[i].Offset == prev.Offset ? mStops[i] : mStops[i].ShallowCopy(prev.Offset);
						bAdd = true;
					}
					else
					{
						if (bAdd)
							aReturnStops.Add(prev);
						prev = mStops[i];

						// Offsets above 0.999 snap to 1, and reaching 1 ends the loop, so any
						// later stops are dropped.
						double dOffset = prev.Offset > 0.999 ? 1 : prev.Offset;
						aReturnStops.Add(prev.Offset != dOffset ? prev.ShallowCopy(dOffset) : prev);

						bAdd = false;
						if (dOffset >= 1)
							break;
					}
				}

				// When the stops fall short of 1, the pending stop is flushed and its colour is
				// extended with a copy at 1.
				if (prev.Offset < 1)
				{
					if (bAdd)
						aReturnStops.Add(prev);
					aReturnStops.Add(prev.ShallowCopy(1));
				}
			}
			return aReturnStops;
		}

		public virtual void SetTransform(MatrixD matrix, XRect bbox)
		{
			// Merging first lets units and a transform inherited through xlink:href take effect
			// below.
			MergeWithParent();
			mGradientBBox = bbox ?? new XRect();

			if (UseBBoxUnits)
			{
				// Bounding-box units scale by the box's width and height and offset to its left
				// and bottom edges.
				mGradientMatrix = new MatrixD(mGradientBBox.Width, 0, 0, mGradientBBox.Height, mGradientBBox.Left, mGradientBBox.Bottom);
			}
			else
			{
				mGradientMatrix = new MatrixD();
			}

			if (matrix != null)
				mGradientMatrix.PostMultiply(matrix);

			mGradientMatrix.PostMultiply(mDoc.SVGMatrix);

			ReparsedStyles rpStyles = ((ReparsedStyles)mRpStyles);
			if (rpStyles.GradientTransformAttr != null)
				mGradientMatrix.Multiply(rpStyles.GradientTransformAttr.Matrix);
		}

		/// <summary>
		/// Gradients draw nothing themselves; sealed so subclasses cannot add output here.
		/// </summary>
		public sealed override void ToPDF(PDFContent content, SVGParams parameters, AttributesCollection attributes)
		{
		}

		protected double Distance(double x1, double y1, double x2, double y2)
		{
			// Straight-line distance, e.g. (0,0) to (3,4) gives 5.
			return System.Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
		}

		public class ReparsedStyles : SVGElement.ReparsedStyles
		{
			public int BBoxUnits;
			public TransformAttribute GradientTransformAttr;
			public SVGElement.ReparsedStyles[] StopsStyles;

			public override SVGElement.ReparsedStyles Create() { return new Gradient.ReparsedStyles(); }
		}

		protected virtual Gradient MergeWithParent()
		{
			Gradient aParent = null;
			if (mParentGradientId != null)
			{
				SVGElement elm;
				if (this.SVGDoc.ReferencedObjects.TryGetValue(mParentGradientId, out elm))
				{
					aParent = elm as Gradient;
				}
			}
			// Returns null with nothing merged when there is no resolvable parent, or when this
			// gradient is already being merged further down a cycle.
			if (aParent == null || mMerging)
				return null;
			mMerging = true;
			try
			{
				// The parent is merged first, so values it inherits pass on down a chain of
				// references.
				aParent.MergeWithParent();
			}
			finally
			{
				mMerging = false;
			}

			ReparsedStyles rpStyles = ((ReparsedStyles)mRpStyles);
			ReparsedStyles rpParentStyles = ((ReparsedStyles)aParent.mRpStyles);

			if (rpStyles.BBoxUnits == (int)Units.UNDEFINED)
			{
				rpStyles.BBoxUnits = rpParentStyles.BBoxUnits;
			}

			if (rpStyles.GradientTransformAttr == null)
			{
				rpStyles.GradientTransformAttr = rpParentStyles.GradientTransformAttr;
			}

			if (rpStyles.StopsStyles == null)
			{
				rpStyles.StopsStyles = rpParentStyles.StopsStyles;
			}

			if (mStops.Count <= 0)
			{
				// Adds the parent's stop objects themselves, so both gradients hold the same
				// instances.
				mStops.AddRange(aParent.mStops);
			}

			return aParent;
		}
	}
}
