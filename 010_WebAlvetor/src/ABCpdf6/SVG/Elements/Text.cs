/*
 * Parses an SVG text element into an ordered list of plain text chunks and nested tspans, and the
 * chunks share the element's TextStyle. It renders them into a sub-content placed at the element's
 * x and y. Rendering flips y against the page height and wraps each item in its own save and
 * restore. It merges each span's box into this element's bounding box, then shifts the block for
 * text-anchor middle or end before adding it to the parent content.
 */
using System.Collections;
using System;
using System.Xml;
using WebAlvetor.ABCpdf6.SVG.Attributes;


namespace WebAlvetor.ABCpdf6.SVG.Elements
{
    internal class Text : BasicText
    {
        
        
        protected WebAlvetor.ABCpdf6.SVG.Attributes.LengthAttribute mX = new WebAlvetor.ABCpdf6.SVG.Attributes.LengthAttribute(0);
        protected WebAlvetor.ABCpdf6.SVG.Attributes.LengthAttribute mY = new WebAlvetor.ABCpdf6.SVG.Attributes.LengthAttribute(0);
        
        protected TextStyle mTextStyle;
        public TextStyle TextStyle { get { return mTextStyle; } }

        protected ArrayList mTextContents = new ArrayList();

        /// <summary>
        /// Read runs inside this constructor, so a subclass's Read override executes before the
        /// subclass constructor body. FindLinkElement runs only after parsing is complete.
        /// </summary>
        public Text(object parent) : base(parent)
        {
            mElementType = "text";
            Read();
            FindLinkElement();
        }

        public override void Read()
        {
            base.Read();
            // Opens an attribute level that the ReleaseLevel call after the child loop closes, so
            // every child is read while this level is open.
            mDoc.Attributes.ReadLevel(mReader);
            mTextStyle = new TextStyle(mReader, this);

            // When x or y is absent, the default length of 0 is kept.
            string x = mReader.GetAttribute("x");
            if (x != null)
            {
                mX = LengthAttribute.Parse(x);
            }
            string y = mReader.GetAttribute("y");
            if (y != null)
            {
                mY = LengthAttribute.Parse(y);
            }

            mReader.MoveToElement();
            mReader.MoveToContent();
            string elementName = mReader.LocalName;
            bool isEmpty = mReader.IsEmptyElement;

            // Reads children until the end tag carrying this element's name. An empty element
            // skips the loop, and a tspan that is not Displayed is dropped.
            while (!isEmpty && mReader.Read() && !(mReader.LocalName == elementName && mReader.NodeType == XmlNodeType.EndElement))
            {
                if (mReader.NodeType == XmlNodeType.CDATA)
                {
                    TextChunk chunk = new TextChunk(mReader.Value, mTextStyle);
                    mTextContents.Add(chunk);
                }
                else if (mReader.NodeType == XmlNodeType.Text)
                {
                    TextChunk chunk = new TextChunk(mReader.Value, mTextStyle);
                    mTextContents.Add(chunk);
                }
                else if (mReader.LocalName == "tspan")
                {
                    TextSpan span = new TextSpan(mDoc, mAscender);
                    if (span.Displayed)
                    {
                        mTextContents.Add(span);
                    }
                }
            }
            mDoc.Attributes.ReleaseLevel();
        }

        public override void ToPDF(PDFContent content, SVGParams p)
        {

            double x = 0;
            double y = 0;

            if (mX != null)
            {
                x = mX.ToPixels(p.BBox.Width);
            }
            if (mY != null)
            {
                y = mY.ToPixels(p.BBox.Height);
            }

            content.SaveState();
            PDFContent textContent = content.CreateSubContent();


            textContent.Doc.Pos.X = x;
            // SVG y grows downward while the Doc position is measured from the bottom, so y is
            // subtracted from the page height: with a MediaBox height of 800 and y of 100, Pos.Y
            // is 700.
            textContent.Doc.Pos.Y = textContent.Doc.MediaBox.Height - y;

            for (int i = 0; i < mTextContents.Count; i++)
            {
                if (mTextContents[i] is TextChunk)
                {
                    TextChunk chunk = mTextContents[i] as TextChunk;
                    textContent.SaveState();
                    FormatText(textContent, chunk);
                    textContent.RestoreState();

                }
                else if (mTextContents[i] is TextSpan)
                {
                    TextSpan span = mTextContents[i] as TextSpan;
                    textContent.SaveState();
                    span.Style.SetFillStyle(textContent);
                    span.ToPDF(textContent, p);
                    textContent.RestoreState();
                    if (span.BBox != null)
                    {
                        AdjustBBox(span.BBox.String);
                    }
                }
            }
            textContent.RestoreState();

            // If the Doc position is at 160 for text placed at x 100, delta is -60. That gives tx
            // -30 for middle and -60 for end, while any other anchor keeps 0.
            double delta = x - content.Doc.Pos.X;

            double tx = 0;
            if (mTextStyle.TextAnchor == "middle")
            {
                tx = delta / 2;
            }
            if (mTextStyle.TextAnchor == "end")
            {
                tx = delta;
            }
            SetStyle(content);
            // Mirrors y, moves the origin up by the viewport height and shifts by tx horizontally,
            // then appends the rendered text content.
            content.Transform(1, 0, 0, -1, tx, p.BBox.Height);
            content.AddContent(textContent);
        }
    }
}
