using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenbeTra.SmartFieldPackEditor.Duration;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// Use this field pack to activate a TextBox (available though the TextBox property) over the editor.
    /// </summary>
    public class TextboxFieldPack : FieldPack
    {
        private FpeTextBox m_textBox;

        /// <summary>
        /// Define the name for <see cref="T:RenbeTra.SmartFieldPackEditor.TextboxFieldPack"/>.
        /// </summary>
        public static readonly string FieldPackName = "TextboxFieldPack";

        /// <summary>
        /// Constructor
        /// </summary>
        public TextboxFieldPack()
        {
            Name = FieldPackName;

            // The text box is created here so that Value can be set on the next line. It is only
            // parented and placed in ApplyLayout.
            m_textBox = new FpeTextBox();

            //default value for text
            Value = "";
        }

        /// <summary>
        /// Gets the TextBox activated
        /// </summary>
        public TextBox TextBox
        {
            get { return m_textBox; }
        }

        /// <summary>
        /// This must run after RepositionFields, because the width is taken from
        /// CurrentlyDisplayedAtRect.
        /// </summary>
        internal void ApplyLayout()
        {
            m_textBox.BorderStyle = BorderStyle.None;
            m_textBox.Parent = OwnerEditor;
            m_textBox.Font = OwnerEditor.Font;
            m_textBox.BackColor = OwnerEditor.DrawManager.GetEditorBackColor();
            m_textBox.ForeColor = OwnerEditor.ForeColor;
            m_textBox.Left = OwnerEditor.Offset.Width;
            m_textBox.Width = CurrentlyDisplayedAtRect.Width;

            // The text box is centred vertically, and an odd leftover pixel goes above it. For
            // example, a height of 21 and a font of 14 give h=7, so y is 3+1 plus the offset.
            int h = OwnerEditor.ClientSize.Height - m_textBox.Font.Height;
            int y = (h / 2) + OwnerEditor.Offset.Height;

            if ((h % 2) == 1)
                ++y;

            m_textBox.Top = y;
        }

        /// <summary>
        /// After this call m_textBox is null. Focus checks for that, but Value and ApplyLayout do
        /// not.
        /// </summary>
        internal void DetachTextBox()
        {
            OwnerEditor.Controls.Remove(m_textBox);
            m_textBox = null;
        }

        /// <summary>
        /// Gets or sets the value for this FieldPack. Set a string value to change the text in the TextBox
        /// </summary>
        [Browsable(false)]
        public override object Value
        {
            get
            {
                return m_textBox.Text;
            }
            set
            {
                // The IsNull flag is cleared on every set, even when the text is empty.
                m_textBox.Text = value.ToString();
                IsNull = false;
            }
        }

        /// <summary>
        /// Activated the TextBox
        /// </summary>
        public new void Focus()
        {
            if (m_textBox != null)
            {
                if (m_textBox.Focus()) { }; //to remove FxCop warning CA1806
            }
        }

        /// <summary>
        /// Depending if an <see cref="T:RenbeTra.SmartFieldPackEditor.ExtremityButtonPack"/> is available, reposition the TextBox
        /// </summary>
        /// <param name="graphics">Context used for drawing</param>
        /// <param name="availableRect">Rectangle available for all fieldpack</param>
        /// <remarks>This function is called by the editor, don't call it unless you know what you're doing</remarks>
        public override void RepositionFields(Graphics graphics, Rectangle availableRect)
        {
            // The text box stops one pixel before the extremity buttons. Without them it runs to
            // the editor's client width.
            ExtremityButtonPack extremityButtonPack = OwnerEditor.GetFieldPack(ExtremityButtonPack.FieldPackName) as ExtremityButtonPack;

            int width = extremityButtonPack == null ? OwnerEditor.ClientSize.Width : extremityButtonPack.CurrentlyDisplayedAtRect.Left - 1;

            CurrentlyDisplayedAtRect = new Rectangle(OwnerEditor.Offset.Width, availableRect.Top, width - OwnerEditor.Offset.Width, availableRect.Height);
        }
    }
}
