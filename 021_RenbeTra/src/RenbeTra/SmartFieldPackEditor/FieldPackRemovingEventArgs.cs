/*
 * Event data that carries a single FieldPack, fixed at construction and exposed only through a
 * read-only property.
 */
using System;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    public class FieldPackRemovingEventArgs : EventArgs
    {
        private FieldPack m_fieldPack = null;

        public FieldPackRemovingEventArgs(FieldPack fieldPack)
        {
            m_fieldPack = fieldPack;
        }

        public FieldPack FieldPack
        {
            get
            {
                return m_fieldPack;
            }
        }
    }
}
