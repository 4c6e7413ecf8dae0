using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// A push button drawn in the editor, as wide as a scroll bar and as high as the editor. It cannot be
    /// selected; it is drawn pressed while the left mouse button is held on it.
    /// </summary>
    public class ButtonField : Field
    {
        private bool m_pressed;

        public ButtonField()
        {
            ReadOnly = true;
            Actionable = true;
            Typeable = false;
        }

        public override bool Selectable
        {
            get { return false; }
            set { }
        }

        /// <summary>Gets whether the button is held down.</summary>
        protected bool Pressed
        {
            get { return m_pressed; }
        }

        public override Size GetSize(Graphics graphics)
        {
            return new Size(SystemInformation.VerticalScrollBarWidth, OwnerFieldPack.OwnerEditor.ClientRectangle.Height);
        }

        public override void Draw(Graphics graphics, Rectangle rect, bool selected)
        {
            ButtonState state = m_pressed ? ButtonState.Pushed : ButtonState.Normal;
            if (!OwnerFieldPack.OwnerEditor.Enabled || !OwnerFieldPack.Enabled)
                state = ButtonState.Inactive;
            ControlPaint.DrawButton(graphics, TranformRectIfRTL(rect), state);
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && OwnerFieldPack.Enabled)
            {
                m_pressed = true;
                OwnerFieldPack.OwnerEditor.Invalidate();
            }
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            m_pressed = false;
            OwnerFieldPack.OwnerEditor.Invalidate();
        }
    }
}
