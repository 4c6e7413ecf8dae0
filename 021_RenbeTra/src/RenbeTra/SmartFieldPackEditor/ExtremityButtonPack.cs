using System.Drawing;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// FieldPack anchored to the right edge of the editor, holding its up-down and drop-down buttons. The buttons
    /// fill the height inside the border. It is not part of the editor text.
    /// </summary>
    public class ExtremityButtonPack : FieldPack
    {
        public static readonly string FieldPackName = "ExtremityButtonPack";

        public ExtremityButtonPack()
        {
            Name = FieldPackName;
            IsValued = false;
            IsNull = false;
            Anchored = true;
            SeparatorWidth = 0;
        }

        public override void RepositionFields(Graphics graphics, Rectangle availableRect)
        {
            int border = OwnerEditor.BorderWidth;
            int height = OwnerEditor.ClientSize.Height - 2 * border;
            int x = availableRect.Left;
            foreach (Field field in this)
            {
                int width = field.GetSize(graphics).Width;
                field.CurrentlyDisplayedAtRect = new Rectangle(x, border, width, height);
                x += width;
            }
            CurrentlyDisplayedAtRect = new Rectangle(availableRect.Left, availableRect.Top, x - availableRect.Left, availableRect.Height);
        }
    }
}
