/*
 * Edits the minute of a date-time value as a two-character numeric field limited to 0 through 59.
 * When CustomFormat starts with '%' and the owning pack is fixed-width, the field is right-aligned
 * and sized to the text "00", so one-digit and two-digit minutes take the same slot. In every
 * other case, size and alignment come from DateTimeField. Outside editing, the displayed text goes
 * through GetText, and inside editing it comes from the base buffer.
 */
using System;

using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
    /// <summary>
    /// Summary description for MinuteField.
    /// </summary>
    public class MinuteField : DateTimeField
    {
        public static readonly string FieldName = "MinuteField";

        public MinuteField(string customFormat)
            : base(FieldName, customFormat, 2, 0, 59)
        {
        }

        public override Size GetSize(Graphics graphics)
        {
            if (!OwnerFieldPack.FixedWidth || this.CustomFormat[0] != '%')
                return base.GetSize(graphics);

            // MaxSize caches the measured size of "00", so the text is measured only on the first
            // call. Later calls return the cached size.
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
                    if (this.CustomFormat[0] == '%')
                        return Field.TextAlignments.Right;
                }

                return base.TextAlignment;
            }
        }


        public override string GetText(object value)
        {
            // If '%', return calendar minute n°, with no padding
            // otherwise return DateTime minute format with padding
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
