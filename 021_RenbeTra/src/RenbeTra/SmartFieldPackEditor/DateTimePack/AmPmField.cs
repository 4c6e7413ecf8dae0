using System;
using System.Drawing;
using System.Globalization;

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
    /// <summary>
    /// AM/PM designator of a 12-hour DateTimeFieldPack ("t" or "tt"): value 0 for AM, 1 for PM. The arrow keys
    /// toggle it; typing the first letter of a designator selects it.
    /// </summary>
    public class AmPmField : DateTimeField, IEnumeratedField
    {
        public static readonly string FieldName = "AmPmField";

        public AmPmField(string customFormat)
            : base(FieldName, customFormat, 1, 0, 1)
        {
        }

        public string[] GetValues()
        {
            CultureInfo c = OwnerFieldPack.CultureInfo;
            string am = c.DateTimeFormat.AMDesignator;
            string pm = c.DateTimeFormat.PMDesignator;
            if (am.Length == 0 || pm.Length == 0)
                return new string[] { "AM", "PM" };
            return new string[] { am, pm };
        }

        public void SetEnumeratedValue(string value)
        {
            int index = Array.IndexOf(GetValues(), value);
            if (index >= 0)
                OwnerFieldPack.ComputeAndSetValueFromField(this, index);
        }

        public override bool IsValidChar(char c)
        {
            return false;
        }

        public override string GetText(object value)
        {
            string text = GetValues()[(int)value];
            // "t" shows the first letter of the designator.
            return CustomFormat == "%t" ? text.Substring(0, 1) : text;
        }

        public override Size GetSize(Graphics graphics)
        {
            if (!OwnerFieldPack.FixedWidth)
                return base.GetSize(graphics);
            if (MaxSize == Size.Empty)
            {
                for (int i = 0; i < 2; i++)
                {
                    Size s = GetSize(graphics, GetText(i));
                    if (MaxSize.Width < s.Width)
                        MaxSize = s;
                }
            }
            return MaxSize;
        }

        public override void Increment()
        {
            OwnerFieldPack.ComputeAndSetValueFromField(this, 1 - (int)Value);
        }

        public override void Decrement()
        {
            Increment();
        }
    }
}
