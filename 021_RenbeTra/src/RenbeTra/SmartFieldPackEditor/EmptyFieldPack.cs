/*
 * A placeholder field pack that stands for "no value". It is marked not valued, its Value reads as
 * null and ignores writes, and it keeps a reference to the pack it was created for. Once attached
 * to an editor, it holds a single selectable StaticField showing NullString, or a space when that
 * is empty. Its text is painted in the editor's disabled color.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// Summary description for EmptyFieldPack.
    /// </summary>
    public class EmptyFieldPack : FieldPack
    {
        /// <summary>
        /// Set only by the constructor and read through ParentFieldPack. Nothing else in this class
        /// uses it.
        /// </summary>
        private FieldPack m_parent;

        public EmptyFieldPack(FieldPack parentFieldPack, string nullString)
        {
            m_parent = parentFieldPack;
            IsValued = false;
            NullString = nullString;
        }

        public FieldPack ParentFieldPack 
        {
            get 
            {
                return m_parent;
            }
        }

        public override FieldPackEditor OwnerEditor
        {
            set
            {
                base.OwnerEditor = value;

                // Without this the empty fieldvalue would have
                // a space on the left (meaning we would have two
                // spaces at the begining)!
                this.SeparatorWidth = 0;

                string nullValue;
                // Both a null and an empty NullString fall back to one space, so the StaticField
                // is never built from an empty string.
                if (NullString != null && NullString.Length != 0)
                    nullValue = NullString;
                else
                    nullValue = " ";
                
                StaticField f = new StaticField(nullValue);
                AddField(f);
                f.Selectable = true;
            }
        }

        public override object Value
        {
            get { return null; }
            set { }
        }

        public override Color ForeColor
        {
            get
            {
                // Reading the color ignores any value assigned through the setter and asks the
                // owner editor each time, so an owner editor must be set before the color is read.
                return OwnerEditor.DisabledForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }
    }
}
