using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf7.SVG.Elements
{
    // Text-related classes (tspan) and the shared/common parts
    // are defined in this file.

    /// <summary>
    /// Base of &lt;tspan&gt;, &lt;textPath&gt; etc.
    /// </summary>
    abstract class BasicText : Graphics
    {
        protected Int32 mAscender;
        protected string mLink = null;

        public BasicText(SVGElement parent)
            : base(parent)
        {
        }

        public BasicText(SVGDoc parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Calculate the 'rendering-mode' int from 'fill' and 'stroke'.
        /// </summary>
        protected int GetRenderingMode()
        {
            if (!Visible)
            {
                // Invisible text uses mode 3, the same as having neither fill nor stroke.
                return 3;
            }
            // A stroke counts when its width is unset or positive; a zero width gives no outline.
            bool hasStroke = (mStroke != null)
                && (mStrokeWidth == null || (mStrokeWidth.ToPixels() > 0));
            bool hasFill = mFill != null;

            // Modes: 0 fill only, 1 stroke only, 2 fill and stroke, 3 neither.
            if (hasFill && !hasStroke)
            {
                return 0;
            }
            if (!hasFill && hasStroke)
            {
                return 1;
            }
            if (hasFill && hasStroke)
            {
                return 2;
            }
            if (!hasFill && !hasStroke)
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// Generate the AddHtml() string of the text chunk.
        /// </summary>
        protected string GetStyleString(TextStyle textStyle, string text)
        {
            StringBuilder styleStr = new StringBuilder();
            if (mLink != null)
            {
                styleStr.Append("<a href=\"").Append(mLink).Append("\"> ");
            }
            styleStr.Append("<Font face =\"").Append(textStyle.FontFamily).Append("\" ");

            // Any character from U+00FF upward in the family name switches the font to Unicode.
            if (Regex.IsMatch(textStyle.FontFamily, @"[\u00FF-\uFFFF]"))
            {
                styleStr.Append("language=\"Unicode\" ");
            }
            // mAscender is only set by the second TextSpan constructor; otherwise it keeps the
            // Int32 default of 0, so ascender=0 is still emitted.
            if (mAscender >= 0)
            {
                styleStr.Append("ascender=0 ");
            }
            
            // Math.Round rounds halves to even by default, so 12.5 becomes 12 and 13.5 becomes 14.
            styleStr.Append("fontsize=").Append(((int)Math.Round(textStyle.FontSize)).ToString()).Append("");

            if (textStyle.FontStyle != null && textStyle.FontStyle != "normal")
            {
                styleStr.Append(" font-style=\"").Append(textStyle.FontStyle).Append("\"");
            }

            styleStr.Append(" rendering-mode=").Append(GetRenderingMode()).Append("");

            if (textStyle.FontWeight != 400)
            {
                styleStr.Append(" font-weight=\"").Append(textStyle.FontWeight).Append("\"");
            }
            // Color is left out of the markup; FormatText sets doc.Color before AddHtml.
            styleStr.Append(" color-stroke='none' color-fill='none'");

            if (textStyle.Underline)
            {
                styleStr.Append(" underline='true'");
            }
            if (textStyle.Strike)
            {
                styleStr.Append(" strike='true'");
            }
            styleStr.Append(">");

            if (textStyle.Rotate == null)
            {
                styleStr.Append((text.Clone() as string).Replace("&", "&amp;").Replace("<", "&lt;").Replace(" ", "&nbsp;"));
            }
            else
            {
                string wordWithRotate = "";
                double curRotate = 0.0;
                // no tab exists in SVG text string, will not handle it specially.
                System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
                nfi.NumberDecimalDigits = 3;
                
                for (Int32 i = 0; i < text.Length; i++)
                {
                    // When the rotate list is shorter than the text, the last angle repeats for
                    // the remaining characters; an empty list gives 0. For rotate [10, 20] and
                    // "abcd", the angles are 10, 20, 20, 20.
                    if (i < textStyle.Rotate.Length)
                    {
                        curRotate = textStyle.Rotate[i];
                    }
                    string s = text.Substring(i, 1);

                    s = s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(" ", "&nbsp;");
                    // Each angle is negated, so rotate 30 is written as rotate="-30".
                    wordWithRotate += "<StyleRun rotate=\"" 
                        + (-curRotate).ToString(nfi)
                        + "\">" + s + "</StyleRun>";
                }
                styleStr.Append(wordWithRotate);
            }

            styleStr.Append("</Font>");
            if (mLink != null)
            {
                styleStr.Append("</a>");
            }
            return styleStr.ToString();
        }

        /// <summary>
        /// Adjust the bounding box of the 'textPath' or 'tspan',
        /// by using the 'Rect' of the added html.
        /// </summary>
        protected void AdjustBBox(String rectString)
        {
            // Rect is in pixels at present, so do not use UnitConverter for convert here.
            if (rectString != null)
            {
                XRect rect = new XRect();
                // rect string is only in pixel.
                rect.String = rectString;

                // The first rect is adopted as is; later rects only widen it. Top is treated as
                // the larger y, so the box grows upward.
                if (mBBox == null)
                {
                    mBBox = rect;
                }
                else
                {
                    if (mBBox.Left > rect.Left)
                    {
                        mBBox.Left = rect.Left;
                    }
                    if (mBBox.Right < rect.Right)
                    {
                        mBBox.Right = rect.Right;
                    }
                    if (mBBox.Bottom > rect.Bottom)
                    {
                        mBBox.Bottom = rect.Bottom;
                    }
                    if (mBBox.Top < rect.Top)
                    {
                        mBBox.Top = rect.Top;
                    }
                }
            }
        }

        /// <param name="content">The content object.</param>
        /// <param name="chunk">The text chunk to be formatted and added into doc.</param>
        protected void FormatText(PDFContent content, TextChunk chunk)
        {
            Doc doc = content.Doc;
            TextStyle textStyle = chunk.TextStyle;

            // If no fill color, black.
            if (mFill != null)
            {
                // mFill from FillStyle at parent Text element.
                doc.Color.Color = mFill.Color;
            }
            else
            {
                doc.Color.String = "black";
            }
            doc.TextStyle.Size = textStyle.FontSize;

            string styleString
                = GetStyleString(textStyle, chunk.Text) /* text with color and size*/;

            // A return of 0 means the markup was not added; a positive id means it was.
            Int32 theid = doc.AddHtml(styleString);
            if (theid == 0)
            {
                // The fallback writes the default font into the chunk's TextStyle, and there is
                // only one retry.
                textStyle.FontFamily = mDoc.SVGOptions.DefaultFont;
                styleString
                    = GetStyleString(textStyle, chunk.Text);
                theid = doc.AddHtml(styleString);
            }
            if (theid > 0)
            {
                // Adjust the bounding box
                AdjustBBox(doc.GetInfo(theid, "Rect"));

                // The drawn stream is copied into our content. Detaching the id keeps the doc from
                // also drawing it on its current page.
                string content2 = doc.GetInfo(theid, "Stream");
                content.AddContent(content2);
                // detach this id, avoid re-added to other page.
                doc.SetInfo(doc.Page, "Detach", theid);
            }
        }

        /// <summary>
        /// Finds the 'a' element which is an ancestor of this element
        /// and saves its link in this.mLink.
        /// </summary>
        protected void FindLinkElement()
        {
            // The nearest Link ancestor wins. If there is none, mLink stays null and no anchor is
            // written.
            for (SVGElement temp = Parent; temp != null; temp = temp.Parent)
            {
                if (temp is Link)
                {
                    mLink = (temp as Link).XLink;
                    return;
                }
            }
        }
    } // class BasicText

    /// <summary>
    /// Text element is sub group of text.
    /// </summary>
    class TextSpan : BasicText
    {
        protected TextStyle mTextStyle;
        protected Style mStyle;

        /// <summary>
        /// the contents of the element
        /// </summary>
        protected List<object> mTextContents = new List<object>();

        public Style Style
        {
            get
            {
                return mStyle;
            }
        }

        protected double mX;
        public double X
        {
            get
            {
                return mX;
            }
            set
            {
                mX = value;
            }
        }
        protected double mY;
        public double Y
        {
            get
            {
                return mY;
            }
            set
            {
                mY = value;
            }
        }
        public TextSpan(SVGDoc parent)
            : base(parent)
        {
            mElementType = "tspan";
            Read();
        }

        /// <summary>
        /// Constructs a tspan with the given ascender setting.
        /// </summary>
        public TextSpan(SVGDoc parent, Int32 ascender)
            : base(parent)
        {
            mElementType = "tspan";
            Read();
            // This is set after Read, so it has no effect while Read runs.
            mAscender = ascender;
        }

        public override void Read()
        {
            base.Read();

            // ReadLevel must be matched by ReleaseLevel at the end of Read.
            mDoc.Attributes.ReadLevel(mReader);

            // The order of the following method invokation must be guaranteed.
            mStyle = new Style(this);
            mReader.MoveToContent();
            mTextStyle = new TextStyle(mReader, this);

            // The loop ends at this tspan's end tag. A nested TextSpan reads through its own end
            // tag, so that tag never ends this loop.
            while (mReader.Read() && (mReader.LocalName != "tspan" || mReader.NodeType != XmlNodeType.EndElement))
            {
                if (mReader.NodeType == XmlNodeType.CDATA || mReader.NodeType == XmlNodeType.Text)
                {
                    // text chunk 'e.g. abcdefg'  or  ' '
                    TextChunk chunk = new TextChunk(mReader.Value, mTextStyle);

                    mTextContents.Add(chunk);
                }
                else if (mReader.LocalName == "tspan")
                {
                    // A nested tspan.
                    mTextContents.Add(new TextSpan(mDoc));
                }
            }

            mDoc.Attributes.ReleaseLevel();
        }

        public override void ToPDF(PDFContent content, SVGParams p)
        {
            for (Int32 i = 0; i < mTextContents.Count; i++)
            {
                // Draw text chunk
                if (mTextContents[i] is TextChunk)
                {
                    TextChunk chunk = mTextContents[i] as TextChunk;

                    // Draw text with FormatText;
                    content.SaveState();
                    // SaveState and RestoreState keep each chunk's color changes from reaching the
                    // next chunk.
                    FormatText(content, chunk);
                    content.RestoreState();
                }
                else if (mTextContents[i] is TextSpan)
                {
                    TextSpan textSpan = mTextContents[i] as TextSpan;

                    content.SaveState();

                    textSpan.Style.SetFillStyle(content);
                    textSpan.ToPDF(content, p);

                    content.RestoreState();

                    // A nested span's box is merged into ours, so the outer box covers all its
                    // children.
                    if (textSpan.BBox != null)
                    {
                        AdjustBBox(textSpan.BBox.String); // already in SVG
                    }
                }
            }
        }

    } // class TextSpan

} // WebAlvetor.ABCpdf7.SVG.Elements
