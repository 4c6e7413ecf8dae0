using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// A check box field; its Value is a bool. Space or a click toggles it.
    /// </summary>
    public class CheckboxField : Field
    {
        public static readonly string CheckboxFieldName = "CheckboxField";

        private const int BoxSize = 13;

        public CheckboxField()
        {
            Name = CheckboxFieldName;
            Actionable = true;
            Value = true;
        }

        /// <summary>Gets or sets the check state (the Value of the field).</summary>
        public bool Checked
        {
            get { return Value is bool && (bool)Value; }
            set { Value = value; }
        }

        /// <summary>The check box shows no text.</summary>
        public override string Text
        {
            get { return ""; }
        }

        public override bool IsValidChar(char c)
        {
            return c == ' ';
        }

        public override void OnKeyPress(KeyPressEventArgs e, out bool outOfEdition)
        {
            outOfEdition = false;
            Checked = !Checked;
            e.Handled = true;
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && OwnerFieldPack.Enabled && OwnerFieldPack.OwnerEditor.Enabled)
                Checked = !Checked;
        }

        public override Size GetSize(Graphics graphics)
        {
            return new Size(BoxSize + 4, Font.Height);
        }

        public override void Draw(Graphics graphics, Rectangle rect, bool selected)
        {
            rect = TranformRectIfRTL(rect);
            Rectangle box = new Rectangle(rect.Left + (rect.Width - BoxSize) / 2, rect.Top + (rect.Height - BoxSize) / 2, BoxSize, BoxSize);
            ButtonState state = Checked ? ButtonState.Checked : ButtonState.Normal;
            if (!OwnerFieldPack.OwnerEditor.Enabled || !OwnerFieldPack.Enabled)
                state |= ButtonState.Inactive;
            ControlPaint.DrawCheckBox(graphics, box, state);
            if (selected)
                ControlPaint.DrawFocusRectangle(graphics, Rectangle.Inflate(box, 1, 1));
        }
    }
}
