/*
 * One-character hemisphere field that shows the owning LatLongFieldPack's SignChar and flips the
 * sign of the pack's value instead of storing its own number. Typed characters are accepted only
 * if, after upper-casing, they match one of the pack's SignChars. A key that differs from the
 * current sign toggles the value, and Increment and Decrement both perform the same toggle. In
 * fixed-width packs the slot is as wide as the widest sign character.
 */
using System;

using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor.LatitudeLongitude
{
    /// <summary>
    /// Summary description for SignField.
    /// </summary>
	public class LatLongSignField : Field
	{
        public static readonly string LatLongSignFieldName = "SignField";

        public LatLongSignField()
        {
            Name = LatLongSignFieldName;
            MaxChars = 1;
        }

        /// <summary>
        /// Called when the size of the content (char string in our case) of the Field is needed. 
        /// </summary>
        public override Size GetSize(System.Drawing.Graphics graphics)
        {
            if (!OwnerFieldPack.FixedWidth)
                return base.GetSize(graphics);

            if (MaxSize == Size.Empty)
            {
                if (!OwnerFieldPack.FixedWidth)
                    MaxSize = GetSize(graphics, this.Text);
                else
                {
                    Size s;
                    char[] c = ((LatLongFieldPack)OwnerFieldPack).SignChars;
                    // Measures each allowed sign character alone and caches the widest, so
                    // switching between, say, 'E' and 'W' does not change the layout.
                    for (int i = 0; i < c.Length; i++)
                    {
                        s = GetSize(graphics, new string(c[i], 1));
                        if (MaxSize.Width < s.Width)
                            MaxSize = s;
                    }
                }
            }

            return MaxSize;
        }

        public override void Increment()
        {
            // A value of zero is left unchanged, so the sign cannot be flipped at 0. Otherwise
            // Value is negated and handed to the pack to recompute.
            if ((decimal)((LatLongFieldPack)OwnerFieldPack).Value != 0.0m)
                // Toggle the sign field 
                OwnerFieldPack.ComputeAndSetValueFromField(this, -(decimal)Value);
        }

        public override void Decrement()
        {
            Increment();
        }

        /// <summary>
        /// Called when a key has to be typed. Called by OnKeyPress
        /// </summary>
        public override bool IsValidChar(char c)
        {
            char[] signs = ((LatLongFieldPack)OwnerFieldPack).SignChars;
            for (int i = 0; i < signs.Length; i++)
            {
                // Only the typed character is upper-cased, so the comparison assumes SignChars
                // holds upper-case letters. For longitude, both 'w' and 'W' are accepted.
                if (Char.ToUpper(c) == signs[i])
                    return true;
            }
            return false;
        }

        public override void OnKeyPress(KeyPressEventArgs e, out bool outOfEdition)
        {
            // The field is left after any key. Typing the sign already shown, for example 'E' on
            // an east value, changes nothing, and a different sign toggles it.
            outOfEdition = true;

            // Toggle the sign field? 
            if (((LatLongFieldPack)OwnerFieldPack).SignChar != Char.ToUpper(e.KeyChar))
                Increment();
        }

        public override string Text
        {
            get
            {
                // The text is derived from the pack's current value on every read, so it follows
                // changes made by other fields without being stored here.
                return new string(((LatLongFieldPack)OwnerFieldPack).SignChar, 1);
            }
        }
	}
}
