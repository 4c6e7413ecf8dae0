/*
 * Edits the month number of a date-time value as a two-character numeric field limited to 1
 * through 12. When the pack is fixed-width and CustomFormat starts with '%', the field is sized
 * once to "00" and aligned right. Otherwise DateTimeField supplies the size and alignment. Text
 * shows the edit buffer while editing and the GetText form otherwise, so the padding rule only
 * applies to committed values.
 */
using System;

using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
    /// <summary>
    /// Summary description for MonthField.
    /// </summary>
    public class MonthField : DateTimeField
    {
        public static readonly string FieldName = "MonthField";

        public MonthField(string customFormat)
            : base(FieldName, customFormat, 2, 1, 12)
        {
        }

        public override Size GetSize(Graphics graphics)
        {
            if (!OwnerFieldPack.FixedWidth || this.CustomFormat[0] != '%')
                return base.GetSize(graphics);

            // Measures "00" only while MaxSize is still empty and reuses that size afterwards, so
            // the width stays fixed whatever month is shown.
            if (MaxSize == Size.Empty)
            {
                if (this.CustomFormat[0] == '%')
                    MaxSize = GetSize(graphics, "00");
            }

            return MaxSize;
        }

        public override TextAlignments TextAlignment
        {
            get 
            { 
                if (OwnerFieldPack.FixedWidth)
                {
                    // align right the calendar month n°
                    if (this.CustomFormat[0] == '%')
                        return Field.TextAlignments.Right;
                }
                
                return base.TextAlignment;
            }
        }

        public override string GetText(object value)
        {
            // If '%', return calendar month n°, with no padding
            // otherwise return DateTime month format with padding
            if (CustomFormat[0] == '%' || (int)value >= 10)
                return value.ToString();
            else
                return string.Format("{0:D2}", value);
        }

        public override string Text
        {
            get
            {
                if (EditionInProgress)
                    return base.Text;
                else
                    return GetText(Value);
            }
        }
    }
}
