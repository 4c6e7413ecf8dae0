using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// Up and down buttons at the right edge of the editor (ShowUpDown): a click on the upper half increments the
    /// selected field, on the lower half decrements it.
    /// </summary>
    public class UpDownButtonField : ButtonField
    {
        public static readonly string FieldName = "UpDownButtonField";

        public UpDownButtonField()
        {
            Name = FieldName;
        }

        public override void Draw(Graphics graphics, Rectangle rect, bool selected)
        {
            rect = TranformRectIfRTL(rect);
            ButtonState state = (OwnerFieldPack.OwnerEditor.Enabled && OwnerFieldPack.Enabled) ? ButtonState.Normal : ButtonState.Inactive;
            int half = rect.Height / 2;
            ControlPaint.DrawScrollButton(graphics, new Rectangle(rect.Left, rect.Top, rect.Width, half), ScrollButton.Up, state);
            ControlPaint.DrawScrollButton(graphics, new Rectangle(rect.Left, rect.Top + half, rect.Width, rect.Height - half), ScrollButton.Down, state);
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Field field = OwnerFieldPack.OwnerEditor.SelectedField;
            if (e.Button != MouseButtons.Left || !OwnerFieldPack.Enabled || field == null || field.ReadOnly ||
                field.OwnerFieldPack is EmptyFieldPack || !field.OwnerFieldPack.Enabled)
                return;

            field.EditionInProgress = false;
            if (e.Y < CurrentlyDisplayedAtRect.Top + CurrentlyDisplayedAtRect.Height / 2)
                field.Increment();
            else
                field.Decrement();
        }
    }
}
