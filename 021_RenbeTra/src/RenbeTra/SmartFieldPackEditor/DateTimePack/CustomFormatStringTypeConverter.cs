using System.ComponentModel;

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
    /// <summary>
    /// Offers the standard date and time format strings for the CustomFormat property, while any custom format
    /// can still be typed.
    /// </summary>
    public class CustomFormatStringTypeConverter : StringConverter
    {
        private static readonly string[] s_standardFormats = { "d", "D", "f", "F", "g", "G", "M", "t", "T", "Y" };

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(s_standardFormats);
        }
    }
}
