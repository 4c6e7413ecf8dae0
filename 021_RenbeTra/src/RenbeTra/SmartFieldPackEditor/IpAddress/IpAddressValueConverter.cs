/*
 * Extends the uint converter so that an empty string and null map to each other. ConvertFrom turns
 * "" into null, and ConvertTo turns null into "" for any destination type. All other input goes to
 * the base uint conversion. The editor's Value property uses this converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace RenbeTra.SmartFieldPackEditor.IpAddress
{
    public class IpAddressValueConverter : UInt32Converter
    {
        public IpAddressValueConverter()
        {
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                if ((value as string).Length == 0)
                {
                    return null;
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value == null)
            {
                return "";
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
