/*
 * Reads an SVG file and renders it onto a new page of a PDF Doc. ToPDF opens the XML reader, and
 * Parse skips to the first element, loading CSS from xml-stylesheet instructions on the way. Parse
 * then checks that the element is svg and builds the root object. The reader is closed as soon as
 * that returns, so all reading happens while the root is built, with ParseContent as the loop that
 * turns child tags into element objects. Elements share the document's id table, CSS classes,
 * attribute stack and page matrix, while SVGParams carries a bounding box and Style reads fill
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Xml.XPath;
using WebAlvetor.ABCpdf7.SVG.Elements;
using WebAlvetor.ABCpdf7.SVG.CSS;

namespace WebAlvetor.ABCpdf7.SVG
{
    class SVGDoc
    {
        protected SVGXmlReader mReader;
        internal SVGXmlReader XmlReader { get { return mReader; } }

        protected SVGOptions mSVGOptions = new SVGOptions();
        public SVGOptions SVGOptions { get { return mSVGOptions; } }

        /// <summary>
        /// ToPDF reads this after parsing for the page size and matrix, and gradients read it for
        /// user-space coordinates.
        /// </summary>
        protected XRect mDocRect;
        public XRect DocRect { get { return mDocRect; } set { mDocRect = value; } }

        protected string mFileName = "";
        public string FileName { get { return mFileName; } }

        protected AttributesCollection mAttributes;
        protected SVGRoot mSVGRoot;

        protected Matrix mMatrix;
        public Matrix SVGMatrix { get { return mMatrix; } }

        public AttributesCollection Attributes { get { return mAttributes; } }

        internal CSSClassCollection mCSSClasses = new CSSClassCollection();

        /// <summary>
        /// Read by ColorAttribute for url(#id) values and by gradients to find the gradient they
        /// refer to.
        /// </summary>
        public Dictionary<string, SVGElement> ReferencedObjects = new Dictionary<string, SVGElement>();

        public SVGDoc(string fileName)
        {
            mAttributes = new AttributesCollection(this);
            mFileName = fileName;
        }

        protected void Parse()
        {
            // Nodes before the first element are skipped. Only xml-stylesheet instructions among
            // them are used, passed to the CSS classes together with the file name.
            while (mReader.NodeType != System.Xml.XmlNodeType.Element)
            {
                mReader.Read();
                if (mReader.NodeType == XmlNodeType.ProcessingInstruction && mReader.Name == "xml-stylesheet")
                {
                    mCSSClasses.AddClasses(mReader, mFileName);
                }
            }
            // Both a local name of svg and the literal svg:svg are accepted; anything else throws.
            if (mReader.LocalName != "svg" && mReader.LocalName != "svg:svg")
            {
                throw new Exception("Invalid file format");
            }
            mSVGRoot = new SVGRoot(this);
        }

        /// <summary>
        /// Walks the nodes after the current element up to the end tag named rootElement or the end
        /// of input. Each displayed child object goes into elements, with curObject as its parent.
        /// </summary>
        internal void ParseContent(string rootElement, SVGElement curObject, List<SVGElement> elements)
        {
            mReader.MoveToElement();
            if (mReader.IsEmptyElement) return;
            if (!mReader.Read()) return;
            while (true)
            {
               
                if (mReader.NodeType == XmlNodeType.EndElement)
                {
                    // End tags with other names are stepped over, so end tags of unrecognised
                    // nested elements do not stop the loop early.
                    if (mReader.LocalName == rootElement || mReader.Read() == false)
                    {
                        break;
                    }
                    continue;
                }
                // Text and whitespace nodes have an empty local name, so they fall to the default
                // case, which moves one node on.
                SVGElement currentGraphicObject = null;
                switch (mReader.LocalName)
                {
                    case "a":
                        currentGraphicObject = new Link(curObject);
                        break;
                    case "circle":
                        currentGraphicObject = new Circle(curObject);
                        break;
                    case "defs":
                        currentGraphicObject = new Defs(curObject);
                        break;
                    case "ellipse":
                        currentGraphicObject = new Ellipse(curObject);
                        break;
                    case "g":
                        currentGraphicObject = new Group(curObject);
                        break;
                    case "image":
                        currentGraphicObject = new Image(curObject);
                        break;
                    case "line":
                        currentGraphicObject = new Line(curObject);
                        break;
                    case "linearGradient":
                        currentGraphicObject = new LinearGradient(Gradient.GetParentId(mReader, this), curObject);
                        break;
                    case "path":
                        currentGraphicObject = new Path(curObject);
                        break;
                    case "pattern":
                        currentGraphicObject = new Pattern(curObject);
                        break;
                    case "polygon":
                        currentGraphicObject = new Polygon(curObject);
                        break;
                    case "polyline":
                        currentGraphicObject = new Polyline(curObject);
                        break;
                    case "radialGradient":
                        currentGraphicObject = new RadialGradient(Gradient.GetParentId(mReader, this), curObject);
                        break;
                    case "rect":
                        currentGraphicObject = new Rect(curObject);
                        break;
                    case "solidColor":
                        currentGraphicObject = new SolidColor(curObject);
                        break;
                    case "style":                        
                        mCSSClasses.AddClasses(mReader);
                        if (mReader.Read() == false)
                        {
                            return;
                        }                        
                        break;
                    case "svg":
                        currentGraphicObject = new SVGRoot(curObject);
                        break;
                    case "switch":
                        currentGraphicObject = new Switch(curObject);
                        break;
                    case "text":
                        currentGraphicObject = new Text(curObject);
                        break;
                    case "textArea":
                        currentGraphicObject = new TextArea(curObject);
                        break;
                    case "use":
                        currentGraphicObject = new Use(curObject);
                        break;
                    case "clipPath": //Temporarily not supported
                        // Skip moves past the whole element and its content, so nothing inside it
                        // is parsed.
                        mReader.Skip();
                        break;
                    default: // Non-standard element
                        // Reading one node on steps into an unknown element's children, so
                        // recognised tags inside it still reach the same list.
                        if (mReader.Read() == false) return;
                        break;
                }
                if (currentGraphicObject != null)
                {
                    // Objects are built even when hidden; only displayed ones are kept.
                    if (currentGraphicObject.Displayed) elements.Add(currentGraphicObject);
                    if (mReader.Read() == false)
                    {
                        break;
                    }
                }
            }
        }

        public Matrix GetCurentMatrix() // the current composition of the transformation matrix
        {
            Matrix matrix = new Matrix();
            int i = -1;
            string s;
            do
            {
                // The first call passes −2, and each later call passes one less than the position
                // last returned, until no transform is found. Append applies each later-found
                // matrix after the earlier ones.
                s = Attributes.FindAttribute("transform", i - 1, out i);
                if (s != null)
                {
                    Attributes.TransformAttribute t = new Attributes.TransformAttribute(s);
                    matrix.Multiply(t.Matrix, MatrixOrder.Append);
                }
            } while (s != null);

            return matrix;
        }

        public void ToPDF(Doc doc)
        {
            try
            {
                // The finally block closes the reader even if opening, configuring or Parse
                // throws.
                mReader = SVGXmlReader.Open(mFileName, this.SVGOptions.XmlNamespaces);
                if (this.SVGOptions.SkipDTDs)
                {
                    mReader.ValidationType = System.Xml.ValidationType.None;
                    mReader.XmlResolver = new SimpleUrlResolver();
                }
                this.Parse();
            }
            finally
            {
                if (mReader != null) mReader.Close();
            }

            if (mSVGRoot == null)
            {
                throw new Exception("Failed to convert to PDF. SVG root element was not found.");
            }

            doc.MediaBox.Width = mDocRect.Width;
            doc.MediaBox.Height = mDocRect.Height;
            doc.Page = doc.AddPage();
            doc.Rect.String = "-10000000 10000000 10000000 -10000000";

            PDFContent content = new PDFContent(doc);

            // In the svg coordinate system the origin is at the left top corner
            // and the y axis is directed from the top to the bottom. In the pdf
            // page coordinate system the origin is at the left corner and the y
            // axis is directed upwards. Using the following transormation we get
            // from svg coordinate system to the pdf page coordinate system.
            mMatrix = new Matrix(1, 0, 0, -1, (float)mDocRect.Left, (float)mDocRect.Height); // view port to page matrix
            // The matrix maps (x, y) to (x + Left, Height − y). With Left 0 and Height 800, the
            // SVG point (10, 0) lands at (10, 800), the top of the page.
            content.Transform(mMatrix);

            SVGParams param = new SVGParams();
            // The root's starting box comes from the default rectangle in SVGOptions, not from
            // DocRect.
            param.BBox.Width = this.SVGOptions.DefaultDocumentRect.Width;
            param.BBox.Height = this.SVGOptions.DefaultDocumentRect.Height;

            mSVGRoot.ToPDF(content, param);

            // Collected drawing commands reach the page only here, after the whole tree has
            // rendered.
            content.AddToDoc();
        }
    }

    class SVGParams
    {
        public XRect BBox = new XRect();

        public SVGParams() {}
    }

    class Style
    {
        protected string mFillRule;
        public string FillRule { get { return mFillRule; } }

        protected Attributes.ColorAttribute mFill;
        public Attributes.ColorAttribute Fill { get { return mFill; } }

        protected double mFillOpacity = 1;
        public double FillOpacity { get { return mFillOpacity; } }

        public Style(Elements.Graphics parent)
        {
            mFillRule = parent.GetAttribute("fill-rule");
            string fill = parent.GetAttribute("fill");
            // Passing "fill" makes an inherit value search the attribute stack for fill.
            if (fill != null) mFill = new Attributes.ColorAttribute(parent, fill, "fill");
            string fillOpa = parent.GetAttribute("fill-opacity");
            if (fillOpa != null)
                mFillOpacity = SVGUtils.ReadOpacityValue(fillOpa);
        }

        public void SetFillStyle(PDFContent content)
        {
            // Colour is set only when a fill was given. Opacity defaults to 1, so an alpha is
            // emitted unless ReadOpacityValue returned a negative number.
            if (mFill != null) content.SetRGBNonStrokeColor(mFill.Red, mFill.Green, mFill.Blue);
            if (mFillOpacity >= 0) content.SetNonStrokeAlpha(mFillOpacity);
        }
    }
}
