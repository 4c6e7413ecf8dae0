using System.Globalization;

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
    /// <summary>
    /// A numeric part of a DateTimeFieldPack (year, month, day, hour, minute, second, fraction, frame), created
    /// from one specifier of the format. A format starting with '%' (a single-letter specifier) shows the number
    /// as is; any other pads it with zeros to MaxChars digits.
    /// </summary>
    public class DateTimeField : NumericField
    {
        private readonly string m_customFormat;

        public DateTimeField(string name, string customFormat, int maxChars, int minValue, int maxValue)
            : base(name, maxChars, minValue, maxValue)
        {
            m_customFormat = customFormat;
        }

        /// <summary>Gets the format specifier this field was created from.</summary>
        public string CustomFormat
        {
            get { return m_customFormat; }
        }

        public override string GetText(object value)
        {
            if (CustomFormat[0] == '%')
                return value.ToString();
            return ((int)value).ToString(new string('0', MaxChars), CultureInfo.InvariantCulture);
        }

        public override string Text
        {
            get
            {
                if (EditionInProgress)
                    return base.Text;
                return GetText(Value);
            }
        }
    }
}
