using System;
using System.Globalization;

namespace LandaRen.Core.Utilities
{
    /// <summary>
    /// Lenient conversions of database, setting and form values. Null, DBNull and text that does
    /// not convert give the default instead of an exception.
    /// </summary>
    public static class Change
    {
        /// <summary>
        /// Text is read without regard to case or surrounding blanks: true, t, yes, y, on and 1 are
        /// true; false, f, no, n, off and 0 are false; other whole numbers are true unless zero.
        /// A number is true unless zero.
        /// </summary>
        public static bool ToBool(this object value, bool defaultValue = false)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return defaultValue;
                case bool b:
                    return b;
                case string s:
                    switch (s.Trim().ToLowerInvariant())
                    {
                        case "true":
                        case "t":
                        case "yes":
                        case "y":
                        case "on":
                            return true;
                        case "false":
                        case "f":
                        case "no":
                        case "n":
                        case "off":
                            return false;
                    }

                    return long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
                        ? number != 0
                        : defaultValue;
                case IConvertible convertible:
                    try
                    {
                        return convertible.ToDecimal(CultureInfo.InvariantCulture) != 0;
                    }
                    catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
                    {
                        return defaultValue;
                    }
                default:
                    return defaultValue;
            }
        }

        /// <summary>
        /// Text must be a whole number (blanks around it are allowed); "1.5" gives the default.
        /// Other numbers are rounded to the nearest whole number.
        /// </summary>
        public static int ToInt(this object value, int defaultValue = 0)
        {
            return ToNullableInt(value) ?? defaultValue;
        }

        public static int? ToNullableInt(this object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return null;
                case int i:
                    return i;
                case string s:
                    return int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
                        ? number
                        : (int?)null;
                case IConvertible convertible:
                    try
                    {
                        return convertible.ToInt32(CultureInfo.InvariantCulture);
                    }
                    catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
                    {
                        return null;
                    }
                default:
                    return null;
            }
        }
    }
}
