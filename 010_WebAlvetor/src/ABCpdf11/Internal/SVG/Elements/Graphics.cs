/*
 * Turns parsed SVG shape, image, link and pattern elements into PDF drawing commands. Graphics
 * keeps fill and stroke paint state in a ReparsedStyles object. Read parses that state from the
 * element's attributes, ReparseStyleInternal rebuilds it against an inherited attribute set, and
 * UndoReparseStyle restores an earlier snapshot. Circle and Ellipse ToPDF reparse when given
 * attributes, save graphics state, compute geometry and mBBox, call SetStyle, build a path, then
 * call Paint, which paints and restores the state; the reparse is undone last. Image draws through
 * the document's Rect instead of Paint, Link forwards rendering to its children, and Pattern keeps
 * children and their style snapshots but draws nothing itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
    #region Graphics
    /// <summary>
    /// Base for painted elements. mRpStyles is always cast to Graphics.ReparsedStyles here, so
    /// subclasses must hand that type to the constructor, as Image, Circle and Ellipse do.
    /// </summary>
    internal abstract class Graphics : SVGElement
    {
        /// <summary>
        /// Bit flags: SetStyle and Paint test and clear Fill and Stroke independently, so Fill |
        /// Stroke requests both and None requests nothing.
        /// </summary>
        [Flags]
        public enum PaintOperation
        {
            None = 0,
            Fill = 0x1,
            Stroke = 0x2,
        }

        /// <summary>
        /// Per-element paint state that reparsing can swap and restore; Create lets base code make
        /// a fresh instance of this exact subtype.
        /// </summary>
        public class ReparsedStyles : SVGElement.ReparsedStyles
        {
            #region Variables
            /// <summary>
            /// A null Fill or Stroke means no paint: "none" is never stored as a colour, and Paint
            /// skips an operation whose colour is null.
            /// </summary>
            public ColorAttribute Fill;
            public ColorAttribute Stroke;
            public LengthAttribute StrokeWidth;
            /// <summary>
            /// FillRule, StrokeLineCap and StrokeLineJoin keep the raw attribute text; null means
            /// absent, and SetStyle then emits nothing for it.
            /// </summary>
            public string FillRule;
            public string StrokeLineCap;
            public string StrokeLineJoin;
            /// <summary>
            /// StrokeMiterLimit, FillOpacity and StrokeOpacity use -1 for "not specified"; SetStyle
            /// emits opacities only when not negative and the miter limit only when above zero.
            /// </summary>
            public double StrokeMiterLimit;
            /// <summary>
            /// StrokeDashArray is null when absent or "none"; a null StrokeDashOffset is replaced
            /// by a zero length in SetStyle once a dash array is used.
            /// </summary>
            public LengthAttribute[] StrokeDashArray;
            public LengthAttribute StrokeDashOffset;
            public double FillOpacity;
            public double StrokeOpacity;
            #endregion

            #region Create
            /// <summary>
            /// Starts the numeric fields at -1 rather than 0, because an opacity of 0 is a real
            /// value meaning fully transparent; with -1 SetStyle emits no alpha and no miter limit.
            /// </summary>
            public ReparsedStyles()
            {
                StrokeMiterLimit = -1;
                FillOpacity = -1;
                StrokeOpacity = -1;
            }

            public override SVGElement.ReparsedStyles Create()
            {
                return new ReparsedStyles();
            }
            #endregion
            
            #region Static methods
            /// <summary>
            /// Reads fill, fill-opacity and fill-rule for the first parse. Fill and opacity are
            /// written only when found, so when fill is absent or "none", or opacity is absent, the
            /// ref targets keep what they held (the constructor's null and -1). The rule is always
            /// overwritten, with null when absent.
            /// </summary>
            public static void ParseFillStyles(SVGElement elem,
                ref ColorAttribute outFill, ref double outOpacity, ref string outRule)
            {
                string fill = elem.GetAttribute("fill", InheritableAttributes.Fill);
                if (fill != null && fill != "none")
                    outFill = new ColorAttribute(elem, null, fill, "fill");
                
                string opacity = elem.GetAttribute("fill-opacity", InheritableAttributes.FillOpacity);
                if (opacity != null)
                    outOpacity = SVGUtils.ReadOpacityValue(opacity);

                outRule = elem.GetAttribute("fill-rule", InheritableAttributes.FillRule);
            }

            /// <summary>
            /// Recomputes the fill fields against an inherited attribute set. When RefindAttribute
            /// returns false the value from the old styles is copied; when it returns true the
            /// value is replaced, a null giving the default (no fill, defaultOpacity, null rule)
            /// and "none" clearing the fill. Example: fill-opacity refound as null with
            /// defaultOpacity -1 yields -1, so no fill alpha is emitted.
            /// </summary>
            public static void ReparseFillStyles(SVGElement elem, InheritedAttributes inherited,
                ref ColorAttribute outFill, ref double outOpacity, ref string outRule,
                ColorAttribute oldFill, double oldOpacity, string oldRule,
                double defaultOpacity)
            {
                string fill;
                if (!inherited.RefindAttribute("fill", InheritableAttributes.Fill, out fill))
                    outFill = oldFill;
                else
                    outFill = (fill != null && fill != "none") 
                        ? new ColorAttribute(elem, inherited, fill, "fill") : null;

                string opacity;
                if (!inherited.RefindAttribute("fill-opacity", InheritableAttributes.FillOpacity, out opacity))
                    outOpacity = oldOpacity;
                else
                    outOpacity = (opacity == null) 
                        ? defaultOpacity : SVGUtils.ReadOpacityValue(opacity);

                string rule;
                if (!inherited.RefindAttribute("fill-rule", InheritableAttributes.FillRule, out rule))
                    outRule = oldRule;
                else
                    outRule = rule;
            }

            /// <summary>
            /// Stroke counterpart of ParseFillStyles: colour, width, opacity, dash array and dash
            /// offset are written only when present (colour and dash array also only when not
            /// "none"), while cap and join are always overwritten, possibly with null. Lengths are
            /// parsed with the document's SVGOptions.
            /// </summary>
            public static void ParseStrokeStyles(SVGElement elem,
                ref ColorAttribute outStroke, ref LengthAttribute outWidth, ref double outOpacity,
                ref string outLineCap, ref string outLineJoin, ref double outMiterLimit,
                ref LengthAttribute[] outDashArray, ref LengthAttribute outDashOffset)
            {
                SVGOptions options = elem.SVGDoc.SVGOptions;

                string stroke = elem.GetAttribute("stroke", InheritableAttributes.Stroke);
                if (stroke != null && stroke != "none")
                    outStroke = new ColorAttribute(elem, null, stroke, "stroke");

                string width = elem.GetAttribute("stroke-width", InheritableAttributes.StrokeWidth);
                if (width != null)
                    outWidth = LengthAttribute.Parse(width, options);
                
                string opacity = elem.GetAttribute("stroke-opacity", InheritableAttributes.StrokeOpacity);
                if (opacity != null)
                    outOpacity = SVGUtils.ReadOpacityValue(opacity);

                outLineCap = elem.GetAttribute("stroke-linecap", InheritableAttributes.StrokeLineCap);
                outLineJoin = elem.GetAttribute("stroke-linejoin", InheritableAttributes.StrokeLineJoin);
                
                // Example: "4" stores 4, while "0.5" becomes -1 and then behaves like an absent
                // limit, since SetStyle only emits limits above zero.
                string limit = elem.GetAttribute("stroke-miterlimit", InheritableAttributes.StrokeMiterLimit);
                if (limit != null)
                {
                    outMiterLimit = SVGUtils.ReadDouble(limit);
                    if (outMiterLimit < 1)      // very unlikely - a miter limit less than 1
                        outMiterLimit = -1;     //                  wouldn't be useful
                }

                string dashArray = elem.GetAttribute("stroke-dasharray", InheritableAttributes.StrokeDashArray);
                if (dashArray != null && dashArray != "none")
                    outDashArray = SVGUtils.ReadLengthArray(dashArray, options);
                
                string dashOffset = elem.GetAttribute("stroke-dashoffset", InheritableAttributes.StrokeDashOffset);
                if (dashOffset != null)
                    outDashOffset = LengthAttribute.Parse(dashOffset, options);
            }

            /// <summary>
            /// Applies the same keep-or-replace rule as ReparseFillStyles to all eight stroke
            /// fields. On a refound null, width and dash offset become null, opacity becomes
            /// defaultOpacity, and cap and join take the null.
            /// </summary>
            public static void ReparseStrokeStyles(SVGElement elem, InheritedAttributes inherited,
                ref ColorAttribute outStroke, ref LengthAttribute outWidth, ref double outOpacity,
                ref string outLineCap, ref string outLineJoin, ref double outMiterLimit,
                ref LengthAttribute[] outDashArray, ref LengthAttribute outDashOffset,
                ColorAttribute oldStroke, LengthAttribute oldWidth, double oldOpacity,
                string oldLineCap, string oldLineJoin, double oldMiterLimit,
                LengthAttribute[] oldDashArray, LengthAttribute oldDashOffset,
                double defaultOpacity)
            {
                SVGOptions options = elem.SVGDoc.SVGOptions;

                string stroke;
                if (!inherited.RefindAttribute("stroke", InheritableAttributes.Stroke, out stroke))
                    outStroke = oldStroke;
                else
                    outStroke = (stroke != null && stroke != "none") 
                            ? new ColorAttribute(elem, inherited, stroke, "stroke") : null;

                string width;
                if (!inherited.RefindAttribute("stroke-width", InheritableAttributes.StrokeWidth, out width))
                    outWidth = oldWidth;
                else
                    outWidth = (width == null)
                        ? null : LengthAttribute.Parse(width, options);
                
                string opacity;
                if (!inherited.RefindAttribute("stroke-opacity", InheritableAttributes.StrokeOpacity, out opacity))
                    outOpacity = oldOpacity;
                else
                    outOpacity = (opacity == null) 
                        ? defaultOpacity : SVGUtils.ReadOpacityValue(opacity);

                string lineCap;
                if (!inherited.RefindAttribute("stroke-linecap", InheritableAttributes.StrokeLineCap, out lineCap))
                    outLineCap = oldLineCap;
                else
                    outLineCap = lineCap;

                string lineJoin;
                if (!inherited.RefindAttribute("stroke-linejoin", InheritableAttributes.StrokeLineJoin, out lineJoin))
                    outLineJoin = oldLineJoin;
                else
                    outLineJoin = lineJoin;

                // Unlike the first parse, a refound null limit is reset to -1 explicitly; values
                // below 1 are mapped to -1 in both.
                string limit;
                if (!inherited.RefindAttribute("stroke-miterlimit", InheritableAttributes.StrokeMiterLimit, out limit))
                    outMiterLimit = oldMiterLimit;
                else if (limit == null)
                    outMiterLimit = -1;
                else
                {
                    outMiterLimit = SVGUtils.ReadDouble(limit);
                    if (outMiterLimit < 1)  // very unlikely - a miter limit less than 1
                        outMiterLimit = -1; //                  wouldn't be useful
                }

                // A refound "none" clears the dash array to null, after which SetStyle emits no
                // dash pattern for this element.
                string dashArray;
                if (!inherited.RefindAttribute("stroke-dasharray", InheritableAttributes.StrokeDashArray, out dashArray))
                    outDashArray = oldDashArray;
                else
                    outDashArray = (dashArray != null && dashArray != "none")
                        ? SVGUtils.ReadLengthArray(dashArray, options) : null;
                
                string dashOffset;
                if (!inherited.RefindAttribute("stroke-dashoffset", InheritableAttributes.StrokeDashOffset, out dashOffset))
                    outDashOffset = oldDashOffset;
                else
                    outDashOffset = (dashOffset == null)
                        ? null : LengthAttribute.Parse(dashOffset, options);
            }
            #endregion
        }

        #region Constructors
        public Graphics(SVGElement parent, ReparsedStyles styles)
            : base(parent, styles)
        {
        }

        public Graphics(SVGDoc parent, ReparsedStyles styles)
            : base(parent, styles)
        {
        }
        #endregion

        /// <summary>
        /// Fills mRpStyles from the element's own and inherited attributes, then reruns the
        /// visibility check, because visibility depends on the parsed colours and opacities.
        /// </summary>
        public void ParseStyle()
        {
            ReparsedStyles style = (ReparsedStyles)mRpStyles;

            ReparsedStyles.ParseFillStyles(this, 
                ref style.Fill, ref style.FillOpacity, ref style.FillRule);

            ReparsedStyles.ParseStrokeStyles(this,
                ref style.Stroke, ref style.StrokeWidth, ref style.StrokeOpacity,
                ref style.StrokeLineCap, ref style.StrokeLineJoin, ref style.StrokeMiterLimit,
                ref style.StrokeDashArray, ref style.StrokeDashOffset);

            StyleChanged();
        }

        /// <summary>
        /// Derives mVisible from mOriginalVisible and the parsed paint. A visible element whose
        /// paint is fully transparent is hidden but keeps its opacities; an element not originally
        /// visible is hidden and both opacities are forced to 0, so anything still drawn from it
        /// carries zero alpha.
        /// </summary>
        private void StyleChanged()
        {
            if (!mOriginalVisible || IsTransparent())
            {
                mVisible = false;
                if (!mOriginalVisible)
                {
                    ReparsedStyles style = (ReparsedStyles)mRpStyles;
                    style.FillOpacity = 0;
                    style.StrokeOpacity = 0;
                }
            }
            else
                mVisible = mOriginalVisible;
        }

        /// <summary>
        /// True only when neither paint can show: each of stroke and fill must have zero opacity,
        /// no colour, or a solid colour whose own opacity is 0. A gradient or non-solid colour with
        /// nonzero opacity counts as visible. Example: null fill and null stroke give true; a
        /// non-solid fill with FillOpacity -1 gives false, since -1 is not 0.
        /// </summary>
        private bool IsTransparent()
        {
            ReparsedStyles style = (ReparsedStyles)mRpStyles;
            if (style.StrokeOpacity != 0)
            {
                ColorAttribute strokeAttrib = style.Stroke;
                if (strokeAttrib != null)
                {
                    if (!strokeAttrib.IsSolidColor || strokeAttrib.SolidColor.Opacity != 0)
                        return false;
                }
            }
            if (style.FillOpacity != 0)
            {
                ColorAttribute fillAttrib = style.Fill;
                if (fillAttrib != null)
                {
                    if (!fillAttrib.IsSolidColor || fillAttrib.SolidColor.Opacity != 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Base element first, then paint styles, so subclasses that call base.Read already have
        /// parsed styles when they read their own attributes, as Image does with FillOpacity.
        /// </summary>
        public override void Read()
        {
            base.Read();
            
            ParseStyle();
        }

        /// <summary>
        /// Rebuilds the live style from the inherited set, copying unchanged values from oldStyles.
        /// Passing -1 as the default opacity makes a refound null opacity mean "not specified".
        /// StyleChanged is rerun because the new paint can change visibility.
        /// </summary>
        protected override void ReparseStyleInternal(InheritedAttributes inherited, SVGElement.ReparsedStyles oldStyles)
        {
            ReparsedStyles style = (ReparsedStyles)mRpStyles;
            ReparsedStyles rsStyle = (ReparsedStyles)oldStyles;

            ReparsedStyles.ReparseFillStyles(this, inherited,
                ref style.Fill, ref style.FillOpacity, ref style.FillRule,
                rsStyle.Fill, rsStyle.FillOpacity, rsStyle.FillRule, -1);

            ReparsedStyles.ReparseStrokeStyles(this, inherited,
                ref style.Stroke, ref style.StrokeWidth, ref style.StrokeOpacity,
                ref style.StrokeLineCap, ref style.StrokeLineJoin, ref style.StrokeMiterLimit,
                ref style.StrokeDashArray, ref style.StrokeDashOffset,
                rsStyle.Stroke, rsStyle.StrokeWidth, rsStyle.StrokeOpacity,
                rsStyle.StrokeLineCap, rsStyle.StrokeLineJoin, rsStyle.StrokeMiterLimit,
                rsStyle.StrokeDashArray, rsStyle.StrokeDashOffset, -1);

            StyleChanged();
        }

        /// <summary>
        /// When the snapshot passed in is the live style object nothing was replaced, so nothing is
        /// restored and visibility is left alone; otherwise the base restores it and visibility is
        /// recomputed from the restored paint.
        /// </summary>
        public override void UndoReparseStyle(SVGElement.ReparsedStyles oldStyles)
        {
            if (oldStyles == mRpStyles)
                return;

            base.UndoReparseStyle(oldStyles);
            StyleChanged();
        }

        #region SetStyle
        /// <summary>
        /// Applies both fill and stroke, each with its colour.
        /// </summary>
        public PaintOperation SetStyle(PDFContent content)
        {
            return SetStyle(content, PaintOperation.Fill | PaintOperation.Stroke, PaintOperation.Fill | PaintOperation.Stroke);
        }

        /// <summary>
        /// Emits the element transform and paint state into content and returns which operations
        /// can still be painted; Paint should receive this result. paintOp selects fill and/or
        /// stroke, useColor selects which of them also get a colour. Example: Image passes Fill and
        /// None, so no colour or line settings are emitted, only the fill alpha, and Fill comes
        /// back. Opacities and a default dash offset are written into the live style along the way.
        /// </summary>
        public PaintOperation SetStyle(PDFContent content, PaintOperation paintOp, PaintOperation useColor)
        {
            // With nothing to paint, returns before emitting even the transform.
            if (paintOp == PaintOperation.None)
                return paintOp;

            // The element matrix is emitted first so the path coordinates that follow are in the
            // element's own space.
            if (mMatrix != null)
                content.Transform(mMatrix);

            ReparsedStyles style = (ReparsedStyles)mRpStyles;
            // pdfOpacity is passed by ref to both SetShading calls, so whatever the fill gradient
            // sets is seen by the stroke gradient.
            bool pdfOpacity = false;
               
            // set fill color
            ColorAttribute fille = ((paintOp & useColor & PaintOperation.Fill) != 0) ? style.Fill : null;
            // fille is null when Fill is missing from either paintOp or useColor, or when the
            // style has no fill; then no fill colour is emitted, yet the Fill bit stays set.
            if (fille != null)
            {
                if (fille.IsGradient)
                {
                    bool didTransform = false;
                    // Bounding-box gradient units need a box of nonzero size; with a width or
                    // height of at most 1e-06 (a horizontal line, say) the gradient is skipped and
                    // the Fill bit is cleared so Paint will not fill.
                    if (!fille.Gradient.UseBBoxUnits || mBBox.Width > 1e-06 && mBBox.Height > 1e-06)
                    {
                        // Places the gradient using the accumulated matrix and this element's box,
                        // which is why ToPDF sets mBBox before calling SetStyle.
                        fille.Gradient.SetTransform(AccMatrix, mBBox);

                        ColorAttribute solidColor;
                        double opacityMultiplier;
                        didTransform = content.SetShading(fille.Gradient,
                            false, ref pdfOpacity, out solidColor, out opacityMultiplier);
                        // SetShading can report a single solid colour instead of a shading; that
                        // colour is set directly, its opacity multiplier replaces FillOpacity, and
                        // the fill counts as applied.
                        if (solidColor != null)
                        {
                            style.FillOpacity = opacityMultiplier;
                            content.SetRGBNonStrokeColor(solidColor.Red, solidColor.Green, solidColor.Blue);
                            didTransform = true;
                        }
                    }
                    if (!didTransform)
                        paintOp &= ~PaintOperation.Fill;
                }
                else if (fille.IsSolidColor)
                {
                    ColorAttribute solidFill = fille.SolidColor.Color;
                    // The solid colour's own opacity overwrites FillOpacity in the live style
                    // rather than being combined with it.
                    style.FillOpacity = fille.SolidColor.Opacity;
                    content.SetRGBNonStrokeColor(solidFill.Red, solidFill.Green, solidFill.Blue);
                }
                else
                    content.SetRGBNonStrokeColor(fille.Red, fille.Green, fille.Blue);
            }

            // stroke colour
            ColorAttribute strokea = ((paintOp & useColor & PaintOperation.Stroke) != 0) ? style.Stroke : null;
            if (strokea != null)
            {
                // Same steps as the fill branch, with the stroke flag passed to SetShading and the
                // stroke colour and StrokeOpacity set.
                if (strokea.IsGradient)
                {
                    bool didTransform = false;
                    if (!strokea.Gradient.UseBBoxUnits || mBBox.Width > 1e-06 && mBBox.Height > 1e-06)
                    {
                        strokea.Gradient.SetTransform(AccMatrix, mBBox);

                        ColorAttribute solidColor ;
                        double opacityMultiplier;
                        didTransform = content.SetShading(strokea.Gradient,
                            true, ref pdfOpacity, out solidColor, out opacityMultiplier);
                        if (solidColor != null)
                        {
                            style.StrokeOpacity = opacityMultiplier;
                            content.SetRGBStrokeColor(solidColor.Red, solidColor.Green, solidColor.Blue);
                            didTransform = true;
                        }
                    }
                    if (!didTransform)
                        paintOp &= ~PaintOperation.Stroke;
                }
                else if (strokea.IsSolidColor)
                {
                    ColorAttribute solidStroke = strokea.SolidColor.Color;
                    style.StrokeOpacity = strokea.SolidColor.Opacity;
                    content.SetRGBStrokeColor(solidStroke.Red, solidStroke.Green, solidStroke.Blue);
                }
                else
                    content.SetRGBStrokeColor(strokea.Red, strokea.Green, strokea.Blue);
            }

            // Line settings are emitted only while Stroke is still requested; absent values (null,
            // or a miter limit at or below 0) emit nothing. A width of 0 or less is not emitted,
            // and Paint then skips stroking.
            if ((paintOp & PaintOperation.Stroke) != 0)
            {
                // WIDTH
                if (style.StrokeWidth != null)
                {
                    double swidth = style.StrokeWidth.ToPixels();
                    if (swidth > 0)
                        content.SetLineWidth(swidth);
                }

                // STROKE LINE CAP
                if (style.StrokeLineCap != null)
                    content.SetLineCap(style.StrokeLineCap);

                // STROKE LINE JOIN
                if (style.StrokeLineJoin != null)
                    content.SetLineJoin(style.StrokeLineJoin);

                // STROKE MITER LIMIT
                if(style.StrokeMiterLimit > 0)
                    content.SetMiterLimit(style.StrokeMiterLimit);

                // STROKE DASH ARRAY
                if (style.StrokeDashArray != null)
                {
                    // A dash array needs an offset, so a zero offset is created and kept in the
                    // live style when none was given.
                    if (style.StrokeDashOffset == null)
                        style.StrokeDashOffset = new LengthAttribute(0);
                    content.LineDash(style.StrokeDashArray, style.StrokeDashOffset);
                }
            }

            // OPACITY
            if ((paintOp & PaintOperation.Fill) != 0 && style.FillOpacity >= 0)
            {
                // Alpha is set only for operations still enabled and only when an opacity was
                // given; -1 leaves it unset.
                content.SetNonStrokeAlpha(style.FillOpacity);
            }
            if ((paintOp & PaintOperation.Stroke) != 0 && style.StrokeOpacity >= 0)
            {
                content.SetStrokeAlpha(style.StrokeOpacity);
            }
            // The result differs from the requested paintOp only where a gradient could not be
            // applied.
            return paintOp;
        }
        #endregion

        #region Paint
        /// <summary>
        /// Ends the path built after SetStyle with one paint operator and restores the graphics
        /// state saved by the caller, so a ToPDF that calls SaveState must call Paint once.
        /// Stroking needs a stroke colour and a width that is absent or above 0; filling needs a
        /// fill colour.
        /// </summary>
        public void Paint(PDFContent content, PaintOperation paintOp)
        {
            ReparsedStyles style = (ReparsedStyles)mRpStyles;

            bool doStroke = (paintOp & PaintOperation.Stroke) != 0 && style.Stroke != null &&
                (style.StrokeWidth == null || style.StrokeWidth.ToPixels() > 0);
            bool doFill = (paintOp & PaintOperation.Fill) != 0 && style.Fill != null;
            if (doFill)
            {
                // Only the exact text "evenodd" selects the even-odd rule; null or any other value
                // uses the nonzero rule.
                if (style.FillRule == "evenodd")
                {
                    if (doStroke)
                        content.FillThenStrokeEvenOddRule();
                    else
                        content.FillEvenOddRule();
                }
                else
                {
                    if (doStroke)
                        content.FillThenStroke();
                    else
                        content.Fill();
                }
            }
            else if (doStroke)
                content.Stroke();
            else
                content.PaintNoOp();

            // Runs in every branch, the no-op one included, so the state saved before SetStyle is
            // always balanced.
            content.RestoreState();
        }
        #endregion
    }
    #endregion

    #region Image
    /// <summary>
    /// Draws a raster image, from a base64 data URI or a file path, into the rectangle given by x,
    /// y, width and height.
    /// </summary>
    internal sealed class Image : Graphics
    {
        /// <summary>
        /// x and y start as zero lengths, but Read replaces all four geometry fields with whatever
        /// SVGUtils.ReadLength returns.
        /// </summary>
        private LengthAttribute mX = new LengthAttribute(0);
        private LengthAttribute mY = new LengthAttribute(0);
        private LengthAttribute mWidth;
        private LengthAttribute mHeight;
        private string mXLink;

        public Image(SVGElement parent)
            : base(parent, new ReparsedStyles())
        {
            mElementType = "image";

            Read();
        }

        /// <summary>
        /// Reads geometry and the link after Graphics.Read has parsed the styles, then folds the
        /// opacity attribute into FillOpacity: an existing fill opacity is multiplied, otherwise
        /// the opacity is used as is. Example: fill-opacity 0.5 with opacity 0.4 gives 0.2; opacity
        /// 0.4 alone gives 0.4; no opacity leaves FillOpacity untouched.
        /// </summary>
        public override void Read()
        {
            base.Read();

            SVGOptions options = SVGDoc.SVGOptions;

            mX = SVGUtils.ReadLength(mReader.GetAttribute("x"), options);
            mY = SVGUtils.ReadLength(mReader.GetAttribute("y"), options);

            mWidth = SVGUtils.ReadLength(mReader.GetAttribute("width"), options);
            mHeight = SVGUtils.ReadLength(mReader.GetAttribute("height"), options);

            mXLink = mReader.GetAttribute("xlink:href");
            
            string o = mReader.GetAttribute("opacity");
            double opacity = (o == null) ? -1 : SVGUtils.ReadOpacityValue(o);
            if (opacity >= 0)
            {
                ReparsedStyles style = (ReparsedStyles)mRpStyles;

                if (style.FillOpacity >= 0)
                    style.FillOpacity *= opacity;
                else
                    style.FillOpacity = opacity;
            }
        }

        /// <summary>
        /// Loads the image, then draws it with the document's shared Rect set to the image area.
        /// Nothing is drawn when there is no link, a data URI lacks "base64,", or the image has no
        /// frames. The reparse, SaveState and the Rect change are each undone at the end.
        /// </summary>
        public sealed override void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
        {
            if (mXLink == null)
                return;

            XImage xIm = null;
            if (mXLink.StartsWith("data", StringComparison.Ordinal))
            {
                // Example: for "data:image/png;base64,AAAA" the marker is found at 15, adding its
                // 7 characters gives 22, and the text from 22 on is decoded.
                // Convert.FromBase64String throws a FormatException on malformed text, which is
                // not caught here.
                int pos = mXLink.IndexOf("base64,", StringComparison.Ordinal);
                if (pos != -1)
                {
                    pos += 7;
                    string enc64 = mXLink.Substring(pos);
                    byte[] rgb = Convert.FromBase64String(enc64);
                    xIm = new XImage();
                    xIm.SetData(rgb);
                }
            }
            else
            {
                xIm = new XImage();

                // An existing path is used as given; otherwise it is joined with a backslash to
                // the directory of the SVG document's file. If neither exists, the XImage is left
                // without a file.
                if (SVGUtils.FileExists(mXLink))
                    xIm.SetFile(mXLink);
                else
                {
                    // it's relative to the doc
                    FileInfo file = new FileInfo(mDoc.FileName);
                    string path = file.DirectoryName + "\\" + mXLink;
                    if (SVGUtils.FileExists(path))
                        xIm.SetFile(path);
                }
            }
            if (xIm != null && xIm.FrameCount > 0)
            {
                // Reparsing happens only after the image has loaded, so the earlier exits need no
                // undo.
                SVGElement.ReparsedStyles rpStyle = (attributes == null) ? null : ReparseStyle(attributes);
                Doc doc = content.Doc;
                content.SaveState();

                mBBox = new XRect();
                // doc.Rect is shared document state, so its text form is saved here and written
                // back after drawing.
                string oldRectStr = doc.Rect.String;
                doc.Rect.Left = mX.ToPixels(p.BBox.Width);
                // SVG y grows downward from the top while PDF y grows upward from the bottom, so
                // the top edge is the media box height minus y. Example: media height 800 and y
                // 100 give a top of 700.
                doc.Rect.Top = doc.MediaBox.Height - mY.ToPixels(p.BBox.Height);
                doc.Rect.Pin = XRect.Corner.TopLeft;
                doc.Rect.Width = mWidth.ToPixels(p.BBox.Width);
                doc.Rect.Height = mHeight.ToPixels(p.BBox.Height);
                // mBBox takes the same rectangle, so the element's box matches the area the image
                // is placed in.
                mBBox.String = doc.Rect.String;
                
                // Only the fill operation is requested and no colour is set, so this emits just
                // the element transform and the fill alpha from FillOpacity.
                PaintOperation pOp = SetStyle(content, PaintOperation.Fill, PaintOperation.None);

                if (pOp != PaintOperation.None)
                {
                    // Mirrors y and translates by the parent box's left edge and height before the
                    // image code is appended.
                    content.Transform(1.0, 0.0, 0.0, -1.0, p.BBox.Left, p.BBox.Height);
                    // The image is added to the document to obtain its drawing code, which is
                    // appended to this content stream; Detach is then set on the current page for
                    // that id.
                    int id = content.Doc.AddImage(xIm);
                    string code = doc.GetInfo(id, "Stream");
                    content.AddContent(code);
                    doc.SetInfo(content.Doc.Page, "Detach", id);
                }

                content.RestoreState();
                doc.Rect.String = oldRectStr;

                if (rpStyle != null)
                    UndoReparseStyle(rpStyle);
            }
        }
    }
    #endregion

    #region Link
    /// <summary>
    /// Renders an SVG anchor by drawing its children in order; the href is kept for the XLink
    /// property.
    /// </summary>
    internal sealed class Link : SVGElement
    {
        private List<SVGElement> mElements = new List<SVGElement>();
        private string mXLink;
        public string XLink
        {
            get { return mXLink; }
        }

        public Link(SVGElement parent)
            : base(parent, new ReparsedStyles())
        {
            mElementType = "a";

            Read();
        }

        public override void Read()
        {
            mXLink = mReader.GetAttribute("xlink:href");

            mDoc.ParseContent("a", this, mElements);
        }

        /// <summary>
        /// Each child receives the same attributes collection and does its own reparse; the link's
        /// own reparse is applied before the children draw and undone after them.
        /// </summary>
        public sealed override void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
        {
            ReparsedStyles rpStyle = (attributes == null) ? null : ReparseStyle(attributes);

            int sizeElements = mElements.Count;
            for (int i = 0; i < sizeElements; ++i)
            {
                SVGElement elem = mElements[i];
                elem.ToPDF(content, p, attributes);
            }
            if (rpStyle != null)
                UndoReparseStyle(rpStyle);
        }
    }
    #endregion

    #region Pattern
    /// <summary>
    /// Holds pattern content: ToPDF draws nothing, mDisplayed is cleared after reading, and the
    /// children's style snapshots live in the nested ReparsedStyles.
    /// </summary>
    internal sealed class Pattern : SVGElement
    {
        private List<SVGElement> mElements = new List<SVGElement>();
        /// <summary>
        /// Attribute level read from the pattern element, pushed onto the inherited set while the
        /// children are reparsed.
        /// </summary>
        private AttributesLevel mLevel;

        public sealed class ReparsedStyles : SVGElement.ReparsedStyles
        {
            /// <summary>
            /// One snapshot per child from the first reparse, in mElements order, used by
            /// UndoReparseStyle to restore each child.
            /// </summary>
            public SVGElement.ReparsedStyles[] ElementsStyles;

            public override SVGElement.ReparsedStyles Create()
            {
                return new ReparsedStyles();
            }
        }

        /// <summary>
        /// mDisplayed is cleared after Read, so it ends false whatever reading set.
        /// </summary>
        public Pattern(SVGElement parent)
            : base(parent, new ReparsedStyles())
        {
            Read();
            mDisplayed = false;
        }

        /// <summary>
        /// ReadLevel and ReleaseLevel bracket the child parse so the children are read with the
        /// pattern's attributes on the document's attribute stack; the two calls must stay paired.
        /// </summary>
        public override void Read()
        {
            mLevel = mDoc.Attributes.ReadLevel(mReader);

            base.Read();
            
            mDoc.ParseContent("pattern", this, mElements);

            mDoc.Attributes.ReleaseLevel();
        }

        /// <summary>
        /// Pushes the pattern's level so child reparses see it, reparses the base, then reparses
        /// each child against the inherited attributes. Snapshots are stored in oldStyles only when
        /// it has none yet, so the first snapshot of each child is the one kept for undo. The level
        /// is popped again at the end.
        /// </summary>
        protected override void ReparseStyleInternal(InheritedAttributes inherited, SVGElement.ReparsedStyles oldStyles)
        {
            if (mLevel != null)
                inherited.AddLevel(mLevel);

            base.ReparseStyleInternal(inherited, oldStyles);

            ReparsedStyles style = (ReparsedStyles)oldStyles;

            if (style.ElementsStyles == null)
            {
                // Sized from mElements.Count at this moment; UndoReparseStyle checks the array
                // length before indexing.
                style.ElementsStyles = new SVGElement.ReparsedStyles[mElements.Count];
                
                for (int i = 0; i < mElements.Count; ++i)
                {
                    SVGElement elem = mElements[i];

                    style.ElementsStyles[i] = elem.ReparseStyle(inherited.Attributes);
                }
            }
            else
            {
                for (int i = 0; i < mElements.Count; ++i)
                {
                    SVGElement elem = mElements[i];

                    SVGElement.ReparsedStyles subOldStyles = elem.ReparseStyle(inherited.Attributes);
                }
            }

            if (mLevel != null)
                inherited.ReleaseLevel();
        }

        public override void UndoReparseStyle(SVGElement.ReparsedStyles oldStyles)
        {
            // Same identity test as Graphics: when the live style object is passed, nothing is
            // restored, children included.
            if (oldStyles == mRpStyles)
                return;

            base.UndoReparseStyle(oldStyles);

            ReparsedStyles style = (ReparsedStyles)oldStyles;

            // Children are restored in list order from the stored snapshots; indexes beyond the
            // array length are skipped.
            if (style.ElementsStyles != null)
            {
                for (int i = 0; i < mElements.Count; ++i)
                {
                    if (i < style.ElementsStyles.Length)
                    {
                        SVGElement elem = mElements[i];
                        elem.UndoReparseStyle(style.ElementsStyles[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Draws nothing; the pattern's children are not output from here.
        /// </summary>
        public sealed override void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
        {
        }
    }
    #endregion

    #region Circle
    /// <summary>
    /// Draws a circle as four cubic Bezier segments from cx, cy and r.
    /// </summary>
    internal sealed class Circle : Graphics
    {
        /// <summary>
        /// All three default to a zero length, and Read replaces only those present.
        /// </summary>
        private LengthAttribute mCx = new LengthAttribute(0);
        private LengthAttribute mCy = new LengthAttribute(0);
        private LengthAttribute mR = new LengthAttribute(0);

        public Circle(SVGElement parent)
            : base(parent, new ReparsedStyles())
        {
            mElementType = "circle";

            Read();
        }

        /// <summary>
        /// After Graphics.Read, walks each attribute once and picks out cx, cy and r, ignoring
        /// other names. MoveToElement puts the reader back on the element so it is not left on an
        /// attribute.
        /// </summary>
        public override void Read()
        {
            base.Read();

            if (mReader.HasAttributes)
            {
                // parse cx, cy and r attributes
                SVGOptions options = SVGDoc.SVGOptions;

                string value = "";
                while (mReader.MoveToNextAttribute())
                {
                    value = mReader.Value;
                    switch (mReader.Name)
                    {
                        case "cx":
                        {
                            mCx = LengthAttribute.Parse(value, options);
                            break;
                        }
                        case "cy":
                        {
                            mCy = LengthAttribute.Parse(value, options);
                            break;
                        }
                        case "r":
                        {
                            mR = LengthAttribute.Parse(value, options);
                            break;
                        }
                    }
                }
                mReader.MoveToElement();
            }
        }

        /// <summary>
        /// Reparses when given attributes, saves state (Paint restores it), computes geometry, sets
        /// mBBox before SetStyle so bounding-box gradients can use it, and builds the path only
        /// when something can be painted.
        /// </summary>
        public sealed override void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
        {
            SVGElement.ReparsedStyles rpStyle = (attributes == null) ? null : ReparseStyle(attributes);

            content.SaveState();

            #region Compute cx, cy and r
            // cx scales against the box width and cy against its height. For r, a 300 by 400 box
            // gives sqrt(90000 + 160000) = 500, and 500 / √2 ≈ 353.6 is the length a percentage
            // radius refers to.
            double cx = mCx.ToPixels(p.BBox.Width);
            double cy = mCy.ToPixels(p.BBox.Height);

            // percentage length values are relative to the sqrt division of squared width and height by 2
            double r = mR.ToPixels(Math.Sqrt(p.BBox.Width * p.BBox.Width + p.BBox.Height * p.BBox.Height) / Math.Sqrt(2));
            #endregion

            // The box spans cx - r to cx + r in both directions; with r = 0 it has zero size, so
            // SetStyle skips a bounding-box gradient on it.
            mBBox = new XRect();
            mBBox.Left = cx - r;
            mBBox.Bottom = cy - r;
            mBBox.Width = 2 * r;
            mBBox.Height = 2 * r;

            PaintOperation pOp = SetStyle(content);

            if (pOp != PaintOperation.None)
            {
                // Starts at the rightmost point and runs counterclockwise through the top (cx, cy
                // + r), left and bottom points back to the start; each segment's control points
                // sit 0.552 r along the tangents at its ends.
                content.Move(cx + r, cy);
                content.Bezier(cx + r, cy + r * 0.552, cx + r * 0.552, cy + r, cx, cy + r);
                content.Bezier(cx - r * 0.552, cy + r, cx - r, cy + r * 0.552, cx - r, cy);
                content.Bezier(cx - r, cy - r * 0.552, cx - r * 0.552, cy - r, cx, cy - r);
                content.Bezier(cx + r * 0.552, cy - r, cx + r, cy - r * 0.552, cx + r, cy);
            }

            // Called even when no path was built, so the saved state is restored.
            Paint(content, pOp);
            
            if (rpStyle != null)
                UndoReparseStyle(rpStyle);
        }
    }
    #endregion

    #region Ellipse
    /// <summary>
    /// Same drawing as Circle, with separate horizontal and vertical radii.
    /// </summary>
    internal sealed class Ellipse : Graphics
    {
        private LengthAttribute mCx = new LengthAttribute(0); // default value
        private LengthAttribute mCy = new LengthAttribute(0);
        private LengthAttribute mRx = new LengthAttribute(0);
        private LengthAttribute mRy = new LengthAttribute(0);

        public Ellipse(SVGElement parent)
            : base(parent, new ReparsedStyles())
        {
            mElementType = "ellipse";

            Read();
        }

        /// <summary>
        /// Same attribute walk as Circle, picking out cx, cy, rx and ry.
        /// </summary>
        public override void Read()
        {
            base.Read();

            if (mReader.HasAttributes)
            {
                // parse cx, cy, rx and ry attributes
                SVGOptions options = SVGDoc.SVGOptions;

                string value = "";
                while (mReader.MoveToNextAttribute())
                {
                    value = mReader.Value;
                    switch (mReader.Name)
                    {
                        case "cx":
                        {
                            mCx = LengthAttribute.Parse(value, options);
                            break;
                        }
                        case "cy":
                        {
                            mCy = LengthAttribute.Parse(value, options);
                            break;
                        }
                        case "rx":
                        {
                            mRx = LengthAttribute.Parse(value, options);
                            break;
                        }
                        case "ry":
                        {
                            mRy = LengthAttribute.Parse(value, options);
                            break;
                        }
                    }
                }
                mReader.MoveToElement();
            }
        }

        public sealed override void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
        {
            SVGElement.ReparsedStyles rpStyle = (attributes == null) ? null : ReparseStyle(attributes);

            content.SaveState();

            #region Compute cx, cy, rx and ry
            // Each length scales against the matching box side: cx and rx against the width, cy
            // and ry against the height, unlike Circle's diagonal-based r.
            double cx = mCx.ToPixels(p.BBox.Width);
            double cy = mCy.ToPixels(p.BBox.Height);
            double rx = mRx.ToPixels(p.BBox.Width);
            double ry = mRy.ToPixels(p.BBox.Height);
            #endregion

            // Example: cx 50, cy 40, rx 30 and ry 10 give a box starting at (20, 30) of size 60 by
            // 20.
            mBBox = new XRect();
            mBBox.Left = cx - rx;
            mBBox.Bottom = cy - ry;
            mBBox.Width = 2 * rx;
            mBBox.Height = 2 * ry;

            PaintOperation pOp = SetStyle(content);

            if (pOp != PaintOperation.None)
            {
                // Same counterclockwise four-segment path as Circle, with rx scaling the x offsets
                // and ry the y offsets.
                content.Move(cx + rx, cy);
                content.Bezier(cx + rx, cy + ry * 0.552, cx + rx * 0.552, cy + ry, cx, cy + ry);
                content.Bezier(cx - rx * 0.552, cy + ry, cx - rx, cy + ry * 0.552, cx - rx, cy);
                content.Bezier(cx - rx, cy - ry * 0.552, cx - rx * 0.552, cy - ry, cx, cy - ry);
                content.Bezier(cx + rx * 0.552, cy - ry, cx + rx, cy - ry * 0.552, cx + rx, cy);
            }

            Paint(content, pOp);

            if (rpStyle != null)
                UndoReparseStyle(rpStyle);
        }
    }
    #endregion
}
