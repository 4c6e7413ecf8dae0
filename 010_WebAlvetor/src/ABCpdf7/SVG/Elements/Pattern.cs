/*
 * Reads an SVG pattern element with its attributes pushed as a document attribute level, collects
 * its child elements into a private list, then releases the level and marks the element as not
 * displayed; its PDF output draws nothing.
 */
using System.Collections.Generic;
using WebAlvetor.ABCpdf7;
using WebAlvetor.ABCpdf7.SVG.Attributes;

namespace WebAlvetor.ABCpdf7.SVG.Elements
{
    class Pattern : SVGElement
    {
        #region Fields
        protected List<SVGElement> mElements = new List<SVGElement>();
        #endregion

        #region Methods
        public Pattern(SVGElement parent)
            : base(parent)
        {
            Read();
            mbDispayed = false;
        }

        public override void Read()
        {
            mDoc.Attributes.ReadLevel(mReader);
            base.Read();
            mDoc.ParseContent("pattern", this, mElements);
            mDoc.Attributes.ReleaseLevel();
        }

        public override void ToPDF(PDFContent content, SVGParams p)
        {
        }
        #endregion
    }
}
