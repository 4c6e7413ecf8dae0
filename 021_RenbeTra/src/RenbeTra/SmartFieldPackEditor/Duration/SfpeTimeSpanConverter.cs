namespace RenbeTra.SmartFieldPackEditor.Duration
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// TimeSpan converter for the duration limits of the TimeSpan editors: an empty text is a zero duration, which
    /// a maximum reads as "no limit", and TimeSpan.MaxValue (no limit) is shown as an empty text.
    /// </summary>
    public class SfpeTimeSpanConverter : TimeSpanConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string && ((string)value).Trim().Length == 0)
                return TimeSpan.Zero;

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is TimeSpan && (TimeSpan)value == TimeSpan.MaxValue)
                return "";

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
