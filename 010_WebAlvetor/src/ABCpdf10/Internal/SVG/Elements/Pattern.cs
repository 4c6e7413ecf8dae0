/*
 * Holds a pattern element's children without drawing anything: ToPDF is empty and the element is
 * marked as not displayed. The children are parsed while the pattern's attribute level is pushed,
 * and restyling passes are forwarded to them. Their previous styles are kept in a
 * Pattern.ReparsedStyles record so that an undo can restore the pattern and each child.
 */
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf10.Internal.SVG.Elements
{
    internal sealed class Pattern: SVGElement
    {
        /// <summary>
        /// Attribute level read from the pattern element; it is pushed again around child
        /// restyling.
        /// </summary>
        private AttributesLevel mLevel;
        private List<SVGElement> mElements = new List<SVGElement>();

        public Pattern(SVGElement parent): base(parent, new ReparsedStyles())
        {
            Read();
            mDisplayed = false;
        }

        public override void Read()
        {
            // The level is pushed before the children are parsed and released after, so it is in
            // place while they are read.
            mLevel = mDoc.Attributes.ReadLevel(mReader);
            base.Read();
            mDoc.ParseContent("pattern", this, mElements);
            mDoc.Attributes.ReleaseLevel();
        }

        protected override void ReparseStyleInternal(InheritedAttributes inherited, SVGElement.ReparsedStyles oldStyles)
        {
            // A null level adds nothing, and the release below is skipped the same way, so pushes
            // and releases stay paired.
            if (mLevel != null)
                inherited.AddLevel(mLevel);
            base.ReparseStyleInternal(inherited, oldStyles);
            ReparsedStyles ps = (ReparsedStyles)oldStyles;
            // Only the first pass on a record stores the children's previous styles. Later passes
            // restyle the children without overwriting what an undo will restore.
            if (null == ps.ElementsStyles) {
                ps.ElementsStyles = new SVGElement.ReparsedStyles[mElements.Count];
                for (int i = 0; i < mElements.Count; i++)
                    ps.ElementsStyles[i] = mElements[i].ReparseStyle(inherited.Attributes);
            } else {
                for (int i = 0; i < mElements.Count; i++)
                    mElements[i].ReparseStyle(inherited.Attributes);
            }
            if (mLevel != null)
                inherited.ReleaseLevel();
        }

        public override void UndoReparseStyle(SVGElement.ReparsedStyles oldStyles)
        {
            // When given the object held in mRpStyles, nothing is undone.
            if (oldStyles == mRpStyles)
                return;
            base.UndoReparseStyle(oldStyles);
            ReparsedStyles ps = (ReparsedStyles)oldStyles;
            if (null != ps.ElementsStyles) {
                // The length check covers children added after the styles were saved; those
                // children are left as they are.
                for (int i = 0; i < mElements.Count; i++)
                    if( i < ps.ElementsStyles.Length)
                        mElements[i].UndoReparseStyle(ps.ElementsStyles[i]);
            }
        }

        /// <summary>
        /// A pattern draws nothing by itself.
        /// </summary>
        public sealed override void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
        {
        }

        public sealed class ReparsedStyles : global::WebAlvetor.ABCpdf10.Internal.SVG.Elements.SVGElement.ReparsedStyles
        {
            /// <summary>
            /// Returns this derived type, so a record created through the base type still has room
            /// for ElementsStyles.
            /// </summary>
            public override SVGElement.ReparsedStyles Create()
            {
                return new ReparsedStyles();
            }

            public ReparsedStyles ()
            {
            }

            /// <summary>
            /// Null until the first ReparseStyleInternal call on this record. After that it holds
            /// one entry per child, in mElements order.
            /// </summary>
            public global::WebAlvetor.ABCpdf10.Internal.SVG.Elements.SVGElement.ReparsedStyles[] ElementsStyles;
        }
    }
}
