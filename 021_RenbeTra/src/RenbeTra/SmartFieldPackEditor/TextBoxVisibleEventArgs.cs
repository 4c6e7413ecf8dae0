using System;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// For the <see cref="E:RenbeTra.SmartFieldPackEditor.SmartFieldPackEditorControl.TextBoxEnter"/> and <see cref="E:RenbeTra.SmartFieldPackEditor.SmartFieldPackEditorControl.TextBoxLeave"/> events
    /// </summary>
    public class TextBoxVisibleEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the text box text passed in, which may be null.
        /// </summary>
        private string m_text;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="text">Text</param>
        public TextBoxVisibleEventArgs(string text)
        {
            m_text = text;
        }

        /// <summary>
        /// Gets the text
        /// </summary>
        public string Text
        {
            get { return m_text; }
        }
    }
}
