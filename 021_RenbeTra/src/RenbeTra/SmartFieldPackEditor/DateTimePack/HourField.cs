/*
 * Formats an hour value stored as 0–23, passing 0 and 23 as the base field's range. For the
 * formats "h", "%h" and "hh" it converts to a 12-hour clock. It zero-pads to two digits unless the
 * format starts with '%'. In a fixed-width pack with a '%' format, it reserves the width of "88"
 * and right-aligns, so one- and two-digit hours occupy the same box.
 */
using System.Drawing;

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
    public class HourField : DateTimeField
    {
        public HourField(string customFormat)
            : base(FieldName, customFormat, 2, 0, 23)
        {
        }

        public static readonly string FieldName = "Hour";

        public override Size GetSize(Graphics graphics)
        {
            // Only a fixed-width pack with a '%' format uses the cached width; every other case
            // measures through the base class.
            if (!this.OwnerFieldPack.FixedWidth || CustomFormat[0] != '%')
            {
                return base.GetSize(graphics);
            }
            else
            {
                // The sample "88" is measured once and kept in MaxSize, so later calls return the
                // cached size without measuring again.
                if (this.MaxSize == Size.Empty)
                {
                    if (CustomFormat[0] == '%')
                        this.MaxSize = this.GetSize(graphics, "88");
                }
                
                return this.MaxSize;
            }
        }

        public override TextAlignments TextAlignment
        {
            get
            {
                // Right alignment pairs with the "88" width, so a one-digit hour sits against the
                // right edge next to two-digit ones.
                if (this.OwnerFieldPack.FixedWidth)
                {
                    if (CustomFormat[0] == '%')
                        return TextAlignments.Right;
                }

                return base.TextAlignment;
            }
        }

        public override string GetText(object value)
        {
            // The value must be a boxed int; the cast throws for null or any other type.
            int hour = (int)value;

            if (this.CustomFormat == "h" ||
                this.CustomFormat == "%h" ||
                this.CustomFormat == "hh")
            {
                // 12-hour mapping: 0 becomes 12, and 13–23 drop by 12 (15 gives 3), while 1–12 are
                // unchanged.
                if (hour == 0)
                {
                    hour = 12;
                }
                else if (hour > 12)
                {
                    hour -= 12;
                }
            }

            // With format "h" and value 15, the hour becomes 3, and since "h" doesn't start with
            // '%', the result is "03".
            if (CustomFormat[0] == '%' || hour >= 10)
            {
                return hour.ToString();
            }
            else
            {
                return "0" + hour.ToString();
            }
        }

        public override string Text
        {
            get
            {
                // While the user is editing, the base class text is returned, so typed characters
                // aren't replaced by the formatted value.
                if (this.EditionInProgress)
                {
                    return base.Text;
                }
                else
                {
                    return this.GetText(this.Value);
                }
            }
        }
    }
}
