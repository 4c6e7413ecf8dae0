/*
 * Shared base for text elements that turn a styled text run into the Doc's HTML-style markup, add
 * it to the document, and copy the resulting content stream into the element's PDF content.
 * FormatText drives the flow: it sets the colour and size on the Doc and builds markup with
 * GetStyleString. If adding fails, it retries once with the default SVG font, then widens the
 * bounding box through AdjustBBox. mLink, set by FindLinkElement, wraps the markup in an anchor,
 * and mAscender decides whether an ascender attribute is written.
 */
using System.Globalization;
using System.Text;
using System;
using WebAlvetor.ABCpdf6.SVG.Attributes;

namespace WebAlvetor.ABCpdf6.SVG.Elements
{
    internal abstract class BasicText : Graphics
    {
        /// <summary>
        /// Checked by GetStyleString. Any value of 0 or more, including the default 0, emits
        /// ascender=0; a negative value, which TextArea sets, leaves the attribute out.
        /// </summary>
        protected int mAscender;
        protected string mLink;

        public BasicText(object parent) : base(parent)
        {
        }

        /// <summary>
        /// Maps paint to PDF text rendering modes: 0 is fill only, 1 is stroke only, 2 is fill and
        /// stroke, and 3 is invisible. An element that is not Visible gives 3 whatever its paint.
        /// </summary>
        protected int GetRenderingMode()
        {
            if (!Visible) return 3;

            bool Stroke = (mStroke != null);
            bool Fill = (mFill != null);

            if (Fill && !Stroke) return 0;
            if (!Fill && Stroke) return 1;
            if (Fill && Stroke) return 2;
            if (!Fill && !Stroke) return 3;

            return 0;
        }

        protected string GetStyleString(TextStyle textStyle, string text)
        {
            StringBuilder sb = new StringBuilder();

            if (mLink != null)
            {
                sb.Append("<a href=\"").Append(mLink).Append("\"> ");
            }

            sb.Append("<Font face =\"").Append(textStyle.FontFamily).Append("\" ");
            if (mAscender >= 0) sb.Append("ascender=0 ");
            // The size is rounded to the nearest integer with midpoints going to even, so 11.5
            // becomes 12 and 12.5 becomes 12. FormatText instead truncates 11.7 to 11 for
            // doc.FontSize.
            sb.Append("fontsize=").Append(((int)Math.Round(textStyle.FontSize)).ToString()).Append("");
            if (textStyle.FontStyle != null && textStyle.FontStyle != "normal")
            {
                sb.Append(" font-style=\"").Append(textStyle.FontStyle).Append("\"");
            }
            sb.Append(" rendering-mode=").Append(GetRenderingMode()).Append("");
            if (textStyle.FontWeight != 400)
            {
                sb.Append(" font-weight=\"").Append(textStyle.FontWeight).Append("\"");
            }
            sb.Append(" color-stroke='none' color-fill='none'");

            if (textStyle.Underline)
                sb.Append(" underline='true'");
            if (textStyle.Strike)
                sb.Append(" strike='true'");
            sb.Append(">");


            if (textStyle.Rotate == null)
            {
                // The ampersand is escaped first so the entities added for < and for spaces are
                // not escaped a second time. Each space becomes &nbsp; so that runs of spaces are
                // not collapsed.
                sb.Append(((string)text.Clone()).Replace("&", "&amp;").Replace("<", "&lt;").Replace(" ", "&nbsp;"));
            }
            else
            {
                string newText = "";
                double curRotation = 0;
                // A newly created NumberFormatInfo is culture-independent, so the angle is written
                // with a dot as the decimal separator whatever the thread culture.
                NumberFormatInfo nfi = new NumberFormatInfo();
                nfi.NumberDecimalDigits = 3;
                // Each character gets its own StyleRun. Past the end of Rotate the last angle
                // carries over and is negated, so Rotate {10, 20} on "abc" gives -10, -20, -20.
                for (int i = 0; i < text.Length; i++)
                {
                    if (i < textStyle.Rotate.Length)
                    {
                        curRotation = textStyle.Rotate[i];
                    }
                    string newLetter = text.Substring(i, 1);
                    newLetter = newLetter.Replace("&", "&amp;").Replace("<", "&lt;").Replace(" ", "&nbsp;");
                    newText += "<StyleRun rotate=\"" + (-curRotation).ToString(nfi) + "\">" + newLetter + "</StyleRun>";
                }
                sb.Append(newText);
            }

            sb.Append("</Font>");
            if (mLink != null)
            {
                sb.Append("</a>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Grows mBBox to the union of itself and the parsed rectangle. The first rectangle is
        /// adopted as is, and later ones only push edges outward: Left 10/Right 50 joined with Left
        /// 5/Right 40 gives Left 5/Right 50. A null string changes nothing.
        /// </summary>
        protected void AdjustBBox(string rectString)
        {
            if (rectString != null)
            {
                XRect rect = new XRect();
                rect.String = rectString;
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


        protected void FormatText(PDFContent content, TextChunk chunk)
        {
            Doc doc = content.Doc;

            TextStyle tstyle = chunk.TextStyle;
            if (mFill != null)
            {
                doc.Color.Color = mFill.Color;
            }
            else
            {
                doc.Color.String = "black";
            }

            doc.FontSize = (int)tstyle.FontSize;

            string html = GetStyleString(tstyle, chunk.Text);


            // An id of 0 is treated as failure. The retry writes the default font into the chunk's
            // own TextStyle, so the substitution stays for every later use of that style object.
            int id = content.Doc.AddHtml(html);
            if (id == 0)
            {
                tstyle.FontFamily = mDoc.SVGOptions.DefaultFont;
                html = GetStyleString(tstyle, chunk.Text);
                id = content.Doc.AddHtml(html);
            }
            if (id > 0)
            {
                // The added object's rectangle widens the box, its stream is copied into this
                // content, and the object is then detached from the current page by its id.
                AdjustBBox(content.Doc.GetInfo(id, "Rect"));
                string newContent = content.Doc.GetInfo(id, "Stream");
                content.AddContent(newContent);
                content.Doc.SetInfo(content.Doc.Page, "Detach", id.ToString());
            }
        }

        protected void FindLinkElement()
        {
            // Walks up through the ancestors, and the nearest Link wins. With no Link ancestor,
            // mLink stays null and no anchor is written.
            for (SVGElement e = Parent; e != null; e = e.Parent)
            {
                if (e is Link)
                {
                    mLink = ((Link)e).XLink;
                    return;
                }
            }
        }
    }
}
