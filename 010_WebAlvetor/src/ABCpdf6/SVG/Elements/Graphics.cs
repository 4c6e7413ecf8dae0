/*
 * Holds the painting properties shared by SVG shapes. Read parses fill, stroke, line and opacity
 * settings, and SetStyle writes them into a PDFContent stream. Paint emits the operator that fills
 * and/or strokes the current path and then restores the graphics state. Callers therefore call
 * content.SaveState, then SetStyle, then draw the path, then Paint. Unset numeric values are kept
 * at -1 and skipped when writing, so the PDF keeps the state it inherited.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using WebAlvetor.ABCpdf6.SVG.Attributes;
using WebAlvetor.ABCpdf6.SVG.Paths;

namespace WebAlvetor.ABCpdf6.SVG.Elements
{
    internal abstract class Graphics : SVGElement
    {

        protected ColorAttribute mFill;
        protected ColorAttribute mStroke;
        protected LengthAttribute mStrokeWidth;
        protected string mFillRule;
        protected string mStrokeLineCap;
        protected string mStrokeLineJoin;
        /// <summary>
        /// -1 means unset. ParseStyle turns values below 1 into -1, and SetStyle writes only values
        /// above 0.
        /// </summary>
        protected double mStrokeMiterLimit = -1;
        protected LengthAttribute[] mStrokeDashArray;
        protected LengthAttribute mStrokeDashOffset = new LengthAttribute(0);
        /// <summary>
        /// -1 means no opacity was given. SetStyle writes an alpha value only when it is 0 or more.
        /// </summary>
        private double mFillOpacity = -1;
        private double mStrokeOpacity = -1;

        public Graphics(object parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Each value comes through GetAttribute. An inline style, the XML attribute, a CSS class
        /// rule or an inherited value can supply it, in that order of precedence.
        /// </summary>
        public void ParseStyle()
        {
            string fillValue = GetAttribute("fill");
            if (fillValue != null)
            {
                // Do not set default values, just fill and stroke if they appear in the style attribute
                if (fillValue != "none")
                {
                    mFill = new ColorAttribute(this, fillValue, "fill");
                }
            }

            string strokeValue = GetAttribute("stroke");
            if (strokeValue != null)
            {
                // As with fill, "none" leaves the field null, and Paint then skips that operation.
                if (strokeValue != "none")
                {
                    mStroke = new ColorAttribute(this, strokeValue, "stroke");
                }
            }

            string strokeWidthValue = GetAttribute("stroke-width");
            if (strokeWidthValue != null)
            {
                mStrokeWidth = LengthAttribute.Parse(strokeWidthValue);
            }
            // These three stay null when absent, and SetStyle then writes nothing for them.
            mFillRule = GetAttribute("fill-rule");
            mStrokeLineCap = GetAttribute("stroke-linecap");
            mStrokeLineJoin = GetAttribute("stroke-linejoin");

            string strokeMiterLimitValue = GetAttribute("stroke-miterlimit");
            if (strokeMiterLimitValue != null)
            {
                mStrokeMiterLimit = SVGUtils.ReadDouble(strokeMiterLimitValue);
                // A miter limit below 1 falls back to unset, so no SetMiterLimit call is made.
                if (mStrokeMiterLimit < 1) mStrokeMiterLimit = -1;
            }


            string strokeDashArrayValue = GetAttribute("stroke-dasharray");
            if (strokeDashArrayValue != null)
            {
                if (strokeDashArrayValue != "none")
                {
                    // An absent dasharray or one set to "none" leaves the field null, so no
                    // LineDash is written.
                    mStrokeDashArray = SVGUtils.ReadLengthArray(strokeDashArrayValue);
                }
            }

            string strokeDashOffsetValue = GetAttribute("stroke-dashoffset");
            if (strokeDashOffsetValue != null)
            {
                mStrokeDashOffset = LengthAttribute.Parse(strokeDashOffsetValue);
            }

            string fillOpacityValue = GetAttribute("fill-opacity");
            if (fillOpacityValue != null)
            {
                mFillOpacity = SVGUtils.ReadOpacityValue(fillOpacityValue);
            }

            string strokeOpacityValue = GetAttribute("stroke-opacity");
            if (strokeOpacityValue != null)
            {
                mStrokeOpacity = SVGUtils.ReadOpacityValue(strokeOpacityValue);
            }

        }

        /// <summary>
        /// base.Read must run first because it fills mCSSStyle. GetAttribute checks mCSSStyle
        /// before the XML attributes when ParseStyle runs.
        /// </summary>
        public override void Read()
        {
            base.Read();
            ParseStyle();
        }

        // Sets fill, stroke color, render mode depending on values.
        // Must have a save state before
        public void SetStyle(PDFContent content)
        {
            // The element's transform goes into the content first, so the line width and dash
            // lengths set below apply in its user space.
            if (mMatrix != null)
                content.Transform(mMatrix);

            if (mFill != null)
            {
                if (mFill.IsGradient)
                {
                    // Gradients are placed using the matrix built from all ancestors plus the
                    // element's own box, not mMatrix alone.
                    mFill.Gradient.SetTransform(AccMatrix, mBBox);
                    content.SetShading(mFill.Gradient, false);
                }
                else if (mFill.IsSolidColor)
                {
                    ColorAttribute clr = mFill.SolidColor.Color;
                    // A solid-color paint carries its own opacity. It replaces any fill-opacity
                    // read earlier, and SetNonStrokeAlpha below then writes it.
                    mFillOpacity = mFill.SolidColor.Opacity;
                    content.SetRGBNonStrokeColor(clr.Red, clr.Green, clr.Blue);
                }
                else
                {
                    content.SetRGBNonStrokeColor(mFill.Red, mFill.Green, mFill.Blue);
                }
            }
            if (mStroke != null)
            {
                if (mStroke.IsGradient)
                {
                    mStroke.Gradient.SetTransform(AccMatrix, mBBox);
                    content.SetShading(mStroke.Gradient, true);
                }
                else if (mStroke.IsSolidColor)
                {
                    ColorAttribute clr = mStroke.SolidColor.Color;
                    mStrokeOpacity = mStroke.SolidColor.Opacity;
                    content.SetRGBStrokeColor(clr.Red, clr.Green, clr.Blue);
                }
                else
                {
                    content.SetRGBStrokeColor(mStroke.Red, mStroke.Green, mStroke.Blue);
                }
            }
            if (mStrokeWidth != null)
            {
                content.SetLineWidth(mStrokeWidth.ToPixels());
            }
            if (mStrokeLineCap != null)
            {
                content.SetLineCap(mStrokeLineCap);
            }
            if (mStrokeLineJoin != null)
            {
                content.SetLineJoin(mStrokeLineJoin);
            }
            if (mStrokeMiterLimit > 0)
            {
                content.SetMiterLimit(mStrokeMiterLimit);
            }
            if (mStrokeDashArray != null)
            {
                content.LineDash(mStrokeDashArray, mStrokeDashOffset);
            }
            if (mFillOpacity >= 0)
            {
                content.SetNonStrokeAlpha(mFillOpacity);
            }
            if (mStrokeOpacity >= 0)
            {
                content.SetStrokeAlpha(mStrokeOpacity);
            }

        }

        /// <summary>
        /// Chooses one of four mutually exclusive operators based on which of mFill and mStroke are
        /// set. With neither set, PaintNoOp still ends the path. The closing RestoreState pairs
        /// with the SaveState the caller made before SetStyle.
        /// </summary>
        public void Paint(PDFContent content)
        {
            bool stroke = !(mStroke == null);
            bool fill = !(mFill == null);

            if (stroke && fill)
            {
                // Any fill-rule other than "evenodd", including null, uses the nonzero rule.
                if (mFillRule == "evenodd")
                {
                    content.FillThenStrokeEvenOddRule();
                }
                else
                {
                    content.FillThenStroke();
                }
            }
            if (stroke && !fill)
            {
                content.Stroke();
            }
            if (!stroke && fill)
            {
                if (mFillRule == "evenodd")
                {
                    content.FillEvenOddRule();
                }
                else
                {
                    content.Fill();
                }
            }
            if (!stroke && !fill)
            {
                content.PaintNoOp();
            }
            content.RestoreState();
        }

    }
}
