using System;
using System.ComponentModel;
using System.Globalization;

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
    /// <summary>
    /// DateTime converter for the date values of the DateTimePicker that maps between an empty string and null.
    /// </summary>
    public class DateTimeValueConverter : DateTimeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string && (value as string).Trim().Length == 0)
                return null;

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value == null && destinationType == typeof(string))
                return "";

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
