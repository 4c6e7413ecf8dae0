/*
 * Represents one gradient stop: its offset, stop colour and stop opacity. These are parsed from
 * the element the reader is on at construction and re-evaluated by ReparseStyleInternal.
 * Gradient.GetUpdatedStops uses ShallowCopy to place a stop's colour at a different offset.
 */
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
	internal sealed class GradientStop : SVGElement
	{
		public ColorAttribute Color { get { return ((ReparsedStyles)mRpStyles).Color; } }
		public double Opacity { get { return ((ReparsedStyles)mRpStyles).Opacity; } }
		public double Offset { get { return ((ReparsedStyles)mRpStyles).Offset; } }

		public GradientStop(SVGDoc parentDoc) : base(parentDoc, new ReparsedStyles())
		{
			// Stops are not drawn on their own; Gradient reads their values.
			mDisplayed = false;
			Read();
		}

		/// <summary>
		/// Builds a stop from values without touching the reader; opacity keeps the -1 set by the
		/// ReparsedStyles constructor.
		/// </summary>
		public GradientStop(double offset, ColorAttribute color, SVGDoc doc) : base(doc, new ReparsedStyles())
		{
			ReparsedStyles rpStyles = ((ReparsedStyles)mRpStyles);
			rpStyles.Offset = offset;
			rpStyles.Color = color;
		}

		public GradientStop ShallowCopy(double offset)
		{
			// The clone is given the styles' ShallowCopy result, and the new offset is written to
			// that object.
			GradientStop retVal = (GradientStop)MemberwiseClone();

			ReparsedStyles rpStyles = ((ReparsedStyles)mRpStyles.ShallowCopy());
			retVal.mRpStyles = rpStyles;
			rpStyles.Offset = offset;

			return retVal;
		}

		public override void Read()
		{
			base.Read();
			ReparsedStyles rpStyles = ((ReparsedStyles)mRpStyles);
			string attrVal = GetAttribute("offset", InheritableAttributes.Offset);
			// A missing offset leaves the default 0; "50%" and "0.5" both give 0.5.
			if (attrVal != null)
			{
				if (attrVal.IndexOf("%", System.StringComparison.Ordinal) >= 0)
				{
					rpStyles.Offset = SVGUtils.ReadDouble(attrVal.Replace("%", "")) / 100.0;
				}
				else
				{
					rpStyles.Offset = SVGUtils.ReadDouble(attrVal);
				}
			}

			attrVal = GetAttribute("stop-color", InheritableAttributes.StopColor);
			// A missing stop-color falls back to black.
			rpStyles.Color = new ColorAttribute(this, null, attrVal ?? "black", "stop-color");

			attrVal = GetAttribute("stop-opacity", InheritableAttributes.StopOpacity);
			if (attrVal != null)
			{
				rpStyles.Opacity = SVGUtils.ReadOpacityValue(attrVal);
			}
		}

		protected override void ReparseStyleInternal(InheritedAttributes inherited, SVGElement.ReparsedStyles oldStyles)
		{
			base.ReparseStyleInternal(inherited, oldStyles);
			ReparsedStyles rpStyles = ((ReparsedStyles)mRpStyles);
			ReparsedStyles oldRpStyles = ((ReparsedStyles)oldStyles);

			string attrVal;
			// False keeps the previous value; a found but null value gives the defaults Read
			// would: offset 0, black, opacity -1.
			if (!inherited.RefindAttribute("offset", InheritableAttributes.Offset, out attrVal))
				rpStyles.Offset = oldRpStyles.Offset;
			else
				if (attrVal == null)
					rpStyles.Offset = 0;
				else if (attrVal.IndexOf("%", System.StringComparison.Ordinal) >= 0)
					rpStyles.Offset = SVGUtils.ReadDouble(attrVal.Replace("%", "")) / 100.0;
				else
					rpStyles.Offset = SVGUtils.ReadDouble(attrVal);

			if (!inherited.RefindAttribute("stop-color", InheritableAttributes.StopColor, out attrVal))
				rpStyles.Color = oldRpStyles.Color;
			else
				rpStyles.Color = new ColorAttribute(this, inherited, attrVal ?? "black", "stop-color");

			if (!inherited.RefindAttribute("stop-opacity", InheritableAttributes.StopOpacity, out attrVal))
				rpStyles.Opacity = oldRpStyles.Opacity;
			else
				rpStyles.Opacity = attrVal == null ? -1 : SVGUtils.ReadOpacityValue(attrVal);
		}

		public sealed override void ToPDF(PDFContent content, SVGParams parameters, AttributesCollection attributes)
		{
		}

		public sealed class ReparsedStyles : SVGElement.ReparsedStyles
		{
			public ColorAttribute Color;
			public double Opacity;
			public double Offset;

			public ReparsedStyles()
			{
				// -1 is what a stop keeps when no stop-opacity value is found.
				Opacity = -1;
			}

			public override SVGElement.ReparsedStyles Create() { return new GradientStop.ReparsedStyles(); }
		}
	}
}
