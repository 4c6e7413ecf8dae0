using System;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// For the <see cref="E:RenbeTra.SmartFieldPackEditor.SmartFieldPackEditorControl.FieldAdded"/> event
    /// </summary>
    public class FieldAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the field passed in by the caller, which may be null.
        /// </summary>
        private Field m_field;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="field">Field added</param>
        public FieldAddedEventArgs(Field field)
        {
            m_field = field;
        }

        /// <summary>
        /// Gets the field added
        /// </summary>
        public Field Field
        {
            get { return m_field; }
        }
    }
}
