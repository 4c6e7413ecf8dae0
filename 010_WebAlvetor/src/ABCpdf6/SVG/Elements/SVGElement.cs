/*
 * Base class for all SVG elements. Each element reads its attributes from the document's shared
 * XmlReader while the reader is on the element's node. It records id, visibility, conditional,
 * style and transform values, and later renders itself through ToPDF. GetAttribute looks in the
 * inline style, then the XML attribute, then CSS classes, then inherited document attributes.
 * AccMatrix combines the element's transform with those of its ancestors through the Parent chain.
 */
using System;
using System.Drawing.Drawing2D;
using System.Xml;
using WebAlvetor.ABCpdf6.SVG.Attributes;

namespace WebAlvetor.ABCpdf6.SVG.Elements
{
    internal abstract class SVGElement
    {
        /// <summary>
        /// This reader is the document's reader, shared by every element. It gives this element's
        /// attributes only while it is still on this element's node.
        /// </summary>
        protected XmlReader mReader;
        protected SVGDoc mDoc;
        protected CSSStyleAttribute mCSSStyle;
        protected SVGElement mParent;
        protected String mElementType;
        protected bool mbVisible = true;
        protected bool mbDispayed = true;
        protected Matrix mMatrix;
        protected Matrix mAccMatrix;
        protected XRect mBBox;

        protected string mRequiredFeatures;
        protected string mRequiredExtensions;
        protected string mRequiredFormats;
        protected string mSystemLanguage;
        protected string mRequiredFonts;

        public string RequiredFeatures
        {
            get
            {
                return mRequiredFeatures;
            }
        }
        public string RequiredExtensions
        {
            get
            {
                return mRequiredExtensions;
            }
        }
        public string RequiredFormats
        {
            get
            {
                return mRequiredFormats;
            }
        }
        public string SystemLanguage
        {
            get
            {
                return mSystemLanguage;
            }
        }
        public string RequiredFonts
        {
            get
            {
                return mRequiredFonts;
            }
        }


        /// <summary>
        /// A parent element passes on its document, while an SVGDoc parent makes this a top-level
        /// element. Any other parent returns early and leaves mDoc, mReader and mParent null.
        /// </summary>
        public SVGElement(object parent)
        {

            if (parent is SVGElement)
            {
                mParent = parent as SVGElement;
                mDoc = mParent.SVGDoc;
            }
            else if (parent is SVGDoc)
                mDoc = parent as SVGDoc;
            else
                return;

            mReader = mDoc.XmlReader;
        }

        public SVGElement Parent
        {
            get
            {
                return mParent;
            }
        }
        public SVGDoc SVGDoc
        {
            get
            {
                return mDoc;
            }
        }

        // If there is a css style value, return it.
        // Else check xml attribute.
        // If there is a "class" attribute, search for this class in the parsed document, using the
        // element type and the attribute name
        // If no value has been found, check the element hierarchy
        internal virtual string GetAttribute(string name)
        {
            if (mCSSStyle != null)
            {
                string s = mCSSStyle.GetAttribute(name);
                if (s != null)
                {
                    return s;
                }
            }
            string d = mReader.GetAttribute(name);
            if (d != null)
            {
                return d;
            }
            // The class lookup uses mElementType, which stays null unless a subclass sets it, as
            // Use does. mDoc.Attributes holds values pushed by enclosing elements through
            // ReadLevel, as Switch does.
            d = mDoc.mCSSClasses.FindAttribute(mElementType, mReader.GetAttribute("class"), name);
            if (d != null)
            {
                return d;
            }
            return mDoc.Attributes.FindAttribute(name);
        }


        /// <summary>
        /// Registers this element under its id, or under xml:id when id is absent, so a Use element
        /// can find it. A later element with the same id replaces the earlier entry.
        /// </summary>
        public void ParseCoreAttributes()
        {
            string idValue = mReader.GetAttribute("id");
            if (idValue == null)
            {
                idValue = mReader.GetAttribute("xml:id");
            }
            if (idValue != null)
            {
                mDoc.ReferencedObjects[idValue] = this;
            }
        }

        /// <summary>
        /// Reads only the XML attributes, not style or class. Any visibility other than "visible"
        /// hides the element. Display hides it only for the exact value "none".
        /// </summary>
        public void ParseVisibilityAttributes()
        {
            string v = mReader.GetAttribute("visibility");
            if (v != null)
                Visible = (v == "visible");
            string d = mReader.GetAttribute("display");
            if (d != null)
                Displayed = (d != "none");
        }

        /// <summary>
        /// Stores the raw attribute text. A null value means the attribute is absent, and
        /// Switch.CheckCondition treats that as satisfied.
        /// </summary>
        protected void ParseConditionalAttributes()
        {
            mRequiredFeatures = mReader.GetAttribute("requiredFeatures");
            mRequiredExtensions = mReader.GetAttribute("requiredExtensions");
            mSystemLanguage = mReader.GetAttribute("systemLanguage");
            mRequiredFormats = mReader.GetAttribute("requiredFormats");
            mRequiredFonts = mReader.GetAttribute("requiredFonts");
        }

        /// <summary>
        /// The id is registered here before subclasses parse their children. mCSSStyle is set here
        /// so that GetAttribute calls in subclass Read overrides see the inline style.
        /// </summary>
        public virtual void Read()
        {
            ParseCoreAttributes();
            ParseVisibilityAttributes();
            ParseConditionalAttributes();

            string styleValue = mReader.GetAttribute("style");
            if (styleValue != null)
            {
                mCSSStyle = new CSSStyleAttribute(styleValue);
            }

            string transformValue = mReader.GetAttribute("transform");
            if (transformValue != null)
            {
                mMatrix = TransformAttribute.GetMatrix(transformValue);
            }
        }
        public bool Visible
        {
            get
            {
                return mbVisible;
            }
            set
            {
                mbVisible = value;
            }
        }
        public bool Displayed
        {
            get
            {
                return mbDispayed;
            }
            set
            {
                mbDispayed = value;
            }
        }
        public Matrix AccMatrix
        {
            get
            {
                // Computed on first use and then cached, so later changes to mMatrix are not
                // picked up. Example: an element with translate(10,0) inside a scale(2) group maps
                // (1,0) to (11,0) and then to (22,0).
                if (mAccMatrix == null)
                {
                    if (mMatrix != null)
                        mAccMatrix = mMatrix.Clone();
                    else
                        mAccMatrix = new Matrix();
                    if (Parent != null)
                    {
                        // Appending the parent makes this element's transform act first, then
                        // each ancestor's.
                        mAccMatrix.Multiply(Parent.AccMatrix, MatrixOrder.Append);
                    }
                }
                return mAccMatrix;
            }
        }
        public virtual XRect BBox
        {
            get
            {
                return mBBox;
            }
        }

        public abstract void ToPDF(PDFContent content, SVGParams parameters);
    }
}
