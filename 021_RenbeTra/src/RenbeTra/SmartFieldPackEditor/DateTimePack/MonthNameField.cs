/*
 * Shows a month as its name instead of its number, while storing the number 1 through 12. The list
 * of names comes from the owning DateTimeFieldPack's CultureInfo. As IEnumeratedField, the field
 * can also be set from a chosen name. In a fixed-width pack its slot is as wide as the widest name
 * in the current list. During editing, a number in the edit buffer is shown as the matching name.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
    /// <summary>
    /// Summary description for MonthNameField.
    /// </summary>
    public class MonthNameField : DateTimeField, IEnumeratedField
    {
        public static readonly string FieldName = "MonthNameField";

        public MonthNameField(string customFormat)
            : base(FieldName, customFormat, 2, 1, 12)
        {
        }

        public override Size GetSize(Graphics graphics)
        {
            if (!OwnerFieldPack.FixedWidth)
                return base.GetSize(graphics);

            if (MaxSize == Size.Empty)
            {
                Size s;
                // Keeps the first size whose width is strictly larger than the current one, so
                // MaxSize ends up as the widest name. It is computed only once while still empty.
                foreach (string str in GetValues())
                {
                    s = GetSize(graphics, str);
                    if (MaxSize.Width < s.Width)
                        MaxSize = s;
                }
            }

            return MaxSize;
        }

        //
        // IEnumeratedField implementation
        //

        public string[] GetValues()
        {
            CultureInfo c = (OwnerFieldPack as DateTimeFieldPack).CultureInfo;
            // The exact format "MMM" selects abbreviated names. Any other CustomFormat, including
            // "MMMM", selects full month names.
            if (CustomFormat == "MMM")
                return c.DateTimeFormat.AbbreviatedMonthNames;
            return c.DateTimeFormat.MonthNames;
        }

        public void SetEnumeratedValue(string value)
        {
            // Converts the name to its 1-based month number, so "January" in the list becomes 1. A
            // name that is not in the list gives IndexOf -1, and 0 is passed.
            OwnerFieldPack.ComputeAndSetValueFromField(this,
                Array.IndexOf(GetValues(), value) + 1);
        }

        public override string GetText(object value)
        {
            string[] s = GetValues();
            // Month numbers are 1-based and array indexes are 0-based, so value 1 reads s[0] and
            // value 12 reads s[11].
            return s[(int)value - 1];
        }

        public override string Text
        {
            get
            {
                if (EditionInProgress)
                {
                    string[] s = GetValues();
                    // A first buffer entry of 0 or less gives a negative index, and the committed
                    // value's name is shown instead.
                    int i = EditionBuffer[0] - 1;
                    if (i >= 0)
                        return s[i];
                }

                return GetText(Value);
            }
        }
    }
}
