/*
 * Holds the colour and opacity of an SVG solid-color element for other elements to look up through
 * the Color and Opacity properties; it draws nothing itself. Values are read from the element or
 * its inherited attributes at construction and resolved again by ReparseStyleInternal when style
 * overrides are applied.
 */
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
    internal sealed class SolidColor : SVGElement
    {
        public SolidColor(SVGElement parent)
            : base(parent, new ReparsedStyles())
        {
            Read();
        }

        /// <summary>
        /// Both properties cast mRpStyles to the nested ReparsedStyles, which the constructor
        /// passes to the base.
        /// </summary>
        public ColorAttribute Color { get { return ((ReparsedStyles)mRpStyles).Color; } }
        public double Opacity { get { return ((ReparsedStyles)mRpStyles).Opacity; } }

        public sealed class ReparsedStyles : SVGElement.ReparsedStyles
        {
            public ReparsedStyles()
            {
                // -1 stands for an opacity that was not given.
                Opacity = -1;
            }
            public ColorAttribute Color;
            public double Opacity;

            /// <summary>
            /// Returns a fresh instance of this subclass rather than of the base kind.
            /// </summary>
            public override SVGElement.ReparsedStyles Create()
            {
                return new ReparsedStyles();
            }
        }

        public override void Read()
        {
            base.Read();

            ReparsedStyles rp = (ReparsedStyles)mRpStyles;
            string val = GetAttribute("solid-color", InheritableAttributes.SolidColor);
            // Without a solid-color value the colour falls back to black.
            if (val == null)
                val = "black";
            rp.Color = new ColorAttribute(this, null, val, "solid-color");


            val = GetAttribute("solid-opacity", InheritableAttributes.SolidOpacity);
            // Opacity is set only when a value is found, otherwise it keeps -1.
            if (val != null)
                rp.Opacity = SVGUtils.ReadOpacityValue(val);
        }

        protected override void ReparseStyleInternal(InheritedAttributes inherited, SVGElement.ReparsedStyles oldStyles)
        {
            base.ReparseStyleInternal(inherited, oldStyles);

            ReparsedStyles rp = (ReparsedStyles)mRpStyles;
            ReparsedStyles old = (ReparsedStyles)oldStyles;

            string val;
            // When RefindAttribute reports false the value from before the override is kept; when
            // it reports true, a null result resets to black, or to -1 for opacity.
            if (!inherited.RefindAttribute("solid-color", InheritableAttributes.SolidColor, out val))
                rp.Color = old.Color;
            else
                rp.Color = new ColorAttribute(this, inherited, val == null ? "black" : val, "solid-color");

            if (!inherited.RefindAttribute("solid-opacity", InheritableAttributes.SolidOpacity, out val))
                rp.Opacity = old.Opacity;
            else
                rp.Opacity = val == null ? -1 : SVGUtils.ReadOpacityValue(val);
        }

        /// <summary>
        /// Produces no content; the element only supplies a colour and an opacity.
        /// </summary>
        public sealed override void ToPDF(PDFContent content, SVGParams parameters, AttributesCollection attributes)
        {
        }
    }
}
