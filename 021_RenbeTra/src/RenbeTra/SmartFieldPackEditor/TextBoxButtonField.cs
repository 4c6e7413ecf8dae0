using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// Used by TextBoxFieldPack. Represents a button on the right side of a TextBox to activate the TextBox.
    /// The button is visible only when the left button of the mouse isn't pressed because
    /// the TextBox can be activated by a click. This behavior is specified by
    /// FieldPack.MouseOverVisibility.
    /// </summary>
    public class TextBoxButtonField : ButtonField
    {
        /// <summary>
        /// Define the name for <see cref="T:RenbeTra.SmartFieldPackEditor.TextBoxButtonField"/>. Use this value if you want to set by code the defauft text to be copied. See <see cref="P:RenbeTra.SmartFieldPackEditor.CopyToClipboardEventArgs.DefaultText"/>
        /// </summary>
        public static readonly string TextBoxButtonFieldName = "TextBoxButtonField";

        /// <summary>
        /// Constructor
        /// </summary>
        public TextBoxButtonField()
        {
            // This name is the key to use when the copied text is set by code.
            Name = TextBoxButtonFieldName;
        }

        /// <summary>
        /// Draw the button that can show the TextBox
        /// </summary>
        /// <param name="graphics">Graphics context</param>
        /// <param name="rect">Location</param>
        /// <param name="selected">True if this button should look like selected</param>
        public override void Draw(Graphics graphics, Rectangle rect, bool selected)
        {
            // The button background is drawn first, so the dots are painted on top of it.
            base.Draw(graphics, rect, selected);

            //Drawing '...'
            using (Pen pen = new Pen(OwnerFieldPack.OwnerEditor.DrawManager.GetButtonTextColor(OwnerFieldPack.OwnerEditor.Enabled && OwnerFieldPack.Enabled)))
            {
                // This is a box 4 px wide, centred, with 3 px above and 5 px below. Right is
                // Left+4 and Bottom is Top+Height-8, so the bottom line sits inside the cell.
                rect = new Rectangle(
                       rect.Left + (rect.Width - 5) / 2, rect.Top + 3,
                       4, rect.Height - 8);

                // These draw two short ticks at the top, a vertical bar in the middle, and two
                // ticks at the bottom.
                graphics.DrawLine(pen, rect.Left, rect.Top, rect.Left + 1, rect.Top);
                graphics.DrawLine(pen, rect.Right, rect.Top, rect.Right - 1, rect.Top);
                graphics.DrawLine(pen, rect.Left + 2, rect.Top + 1, rect.Left + 2, rect.Bottom - 1);
                graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Left + 1, rect.Bottom);
                graphics.DrawLine(pen, rect.Right, rect.Bottom, rect.Right - 1, rect.Bottom);
            }
        }
    }
}
