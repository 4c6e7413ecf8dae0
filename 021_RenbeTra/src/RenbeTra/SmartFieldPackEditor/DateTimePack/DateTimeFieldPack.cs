using System;
using System.Globalization;
using System.Text;

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
    /// <summary>
    /// FieldPack editing a DateTime. Its fields are built from CustomFormat: a standard format ("d", "D", "T",
    /// "g", ...) is first expanded to the pattern of the culture, then each specifier of the pattern becomes a
    /// field (year, month number or name, day, day name, hour, minute, second, fraction, AM/PM, frames 'V'/'v'
    /// followed by the frame rate) and the rest becomes constant text. The value stays within MinValue and
    /// MaxValue; a day beyond the end of the month becomes the last day of the month.
    /// </summary>
    public class DateTimeFieldPack : FieldPack
    {
        public static readonly string FieldPackName = "DateTimeFieldPack";
        public static readonly string YearFieldName = "YearField";
        public static readonly string DayFieldName = "DayField";
        public static readonly string DayNameFieldName = "DayNameField";
        public static readonly string SecondFieldName = "SecondField";
        public static readonly string FractionFieldName = "FractionField";

        private string m_customFormat;
        private string m_dayNameFormat = "dddd";
        private object m_value;

        /// <summary>Occurs when CustomFormat is set (the fields have been built again).</summary>
        public event EventHandler CustomFormatChanged;

        public DateTimeFieldPack(string customFormat)
        {
            Name = FieldPackName;
            CanBeEditedWithDropDown = true;
            MinValue = DateTime.MinValue;
            MaxValue = DateTime.MaxValue;
            CustomFormat = customFormat;
        }

        /// <summary>The fields are built again with the culture of the new editor.</summary>
        public override FieldPackEditor OwnerEditor
        {
            get { return base.OwnerEditor; }
            set
            {
                base.OwnerEditor = value;
                if (value != null)
                    RecreateFields();
            }
        }

        /// <summary>Gets or sets the format (standard or custom) the fields are built from.</summary>
        public string CustomFormat
        {
            get { return m_customFormat; }
            set
            {
                m_customFormat = value;
                RecreateFields();
                if (CustomFormatChanged != null)
                    CustomFormatChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Gets or sets the date (a DateTime), or null. Anything else than a DateTime sets null.</summary>
        public override object Value
        {
            get { return m_value; }
            set
            {
                BeginValueSet();
                object newValue = null;
                if (value is DateTime)
                {
                    DateTime date = (DateTime)value;
                    if (MinValue != null && date < (DateTime)MinValue)
                        date = (DateTime)MinValue;
                    else if (MaxValue != null && date > (DateTime)MaxValue)
                        date = (DateTime)MaxValue;
                    newValue = date;
                }

                if (newValue == null ? m_value != null : !newValue.Equals(m_value))
                {
                    m_value = newValue;
                    IsNull = newValue == null;
                    UpdateFields();
                    base.Value = newValue;
                }
                EndValueSet();
            }
        }

        /// <summary>The drop-down edits the date in a month calendar limited to MinValue and MaxValue.</summary>
        public override IDropDownContent GetDropDownContent()
        {
            return new MonthCalendarDropDown((DateTime)MinValue, (DateTime)MaxValue);
        }

        /// <summary>Ctrl+Home goes to MinValue.</summary>
        public override void GoHome()
        {
            Value = MinValue;
        }

        #region Fields

        /// <summary>The pattern of a standard format in the pack culture; a custom format is returned as it is.</summary>
        private string ExpandFormat(string format)
        {
            if (string.IsNullOrEmpty(format))
                format = "G";
            if (format.Length == 1)
            {
                try
                {
                    return CultureInfo.DateTimeFormat.GetAllDateTimePatterns(format[0])[0];
                }
                catch (FormatException)
                {
                }
            }
            return format;
        }

        private void RecreateFields()
        {
            if (OwnerEditor != null)
                OwnerEditor.BeginUpdate();

            ClearFields();
            DateTimeFormatInfo info = CultureInfo.DateTimeFormat;
            string pattern = ExpandFormat(m_customFormat);
            StringBuilder literal = new StringBuilder();
            int i = 0;
            while (i < pattern.Length)
            {
                char c = pattern[i];
                if (c == '\'' || c == '"')
                {
                    int end = pattern.IndexOf(c, i + 1);
                    if (end < 0)
                        end = pattern.Length;
                    literal.Append(pattern, i + 1, end - i - 1);
                    i = end + 1;
                    continue;
                }
                if (c == '\\' && i + 1 < pattern.Length)
                {
                    literal.Append(pattern[i + 1]);
                    i += 2;
                    continue;
                }
                if (c == '%')
                {
                    i++;
                    continue;
                }
                if (c == '/' || c == ':')
                {
                    literal.Append(c == '/' ? info.DateSeparator : info.TimeSeparator);
                    i++;
                    continue;
                }

                int count = 1;
                while (i + count < pattern.Length && pattern[i + count] == c)
                    count++;
                int length = count;
                Field field = CreateField(pattern, i, ref length);
                if (field == null)
                {
                    literal.Append(pattern, i, count);
                    i += count;
                    continue;
                }
                if (literal.Length > 0)
                {
                    AddField(new StaticField(literal.ToString()));
                    literal.Length = 0;
                }
                AddField(field);
                i += length;
            }
            if (literal.Length > 0)
                AddField(new StaticField(literal.ToString()));

            UpdateFields();

            if (OwnerEditor != null)
                OwnerEditor.EndUpdate();
        }

        /// <summary>The field for the specifier at a position of the pattern, or null for literal text.</summary>
        private Field CreateField(string pattern, int index, ref int length)
        {
            char c = pattern[index];
            bool single = length == 1;
            switch (c)
            {
                case 'y':
                    if (length <= 2)
                        return new DateTimeField(YearFieldName, single ? "%y" : "yy", 2, 0, 99);
                    return new DateTimeField(YearFieldName, "yyyy", 4, 1, 9999);
                case 'M':
                    if (length <= 2)
                        return new MonthField(single ? "%M" : "MM");
                    return new MonthNameField(length == 3 ? "MMM" : "MMMM");
                case 'd':
                    if (length <= 2)
                        return new DateTimeField(DayFieldName, single ? "%d" : "dd", 2, 1, 31);
                    m_dayNameFormat = length == 3 ? "ddd" : "dddd";
                    return new StaticField("", DayNameFieldName);
                case 'h':
                    return new HourField(single ? "h" : "hh");
                case 'H':
                    return new HourField(single ? "%H" : "HH");
                case 'm':
                    return new MinuteField(single ? "%m" : "mm");
                case 's':
                    return new DateTimeField(SecondFieldName, single ? "%s" : "ss", 2, 0, 59);
                case 'f':
                case 'F':
                    length = Math.Min(length, 7);
                    return new DateTimeField(FractionFieldName, new string('f', length), length, 0, (int)Math.Pow(10, length) - 1);
                case 't':
                    return new AmPmField(single ? "%t" : "tt");
                case 'V':
                case 'v':
                    int digits = 0;
                    while (index + length + digits < pattern.Length && char.IsDigit(pattern[index + length + digits]))
                        digits++;
                    if (digits == 0)
                        return null;
                    string format = pattern.Substring(index, length + digits);
                    length += digits;
                    return new FrameField(format, double.Parse(format.Substring(length - digits), CultureInfo.InvariantCulture));
            }
            return null;
        }

        protected override void UpdateFields()
        {
            BeginUpdateFields();
            if (!IsNull)
            {
                DateTime date = (DateTime)m_value;
                long ticksInSecond = date.Ticks % TimeSpan.TicksPerSecond;
                foreach (Field field in this)
                {
                    if (field.Name == YearFieldName)
                        field.Value = field.MaxChars == 2 ? date.Year % 100 : date.Year;
                    else if (field.Name == MonthField.FieldName || field.Name == MonthNameField.FieldName)
                        field.Value = date.Month;
                    else if (field.Name == DayFieldName)
                        field.Value = date.Day;
                    else if (field.Name == DayNameFieldName)
                        field.Value = date.ToString(m_dayNameFormat, CultureInfo);
                    else if (field.Name == HourField.FieldName)
                        field.Value = date.Hour;
                    else if (field.Name == MinuteField.FieldName)
                        field.Value = date.Minute;
                    else if (field.Name == SecondFieldName)
                        field.Value = date.Second;
                    else if (field.Name == FractionFieldName)
                        field.Value = (int)(ticksInSecond / (long)Math.Pow(10, 7 - field.MaxChars));
                    else if (field.Name == AmPmField.FieldName)
                        field.Value = date.Hour < 12 ? 0 : 1;
                    else if (field.Name == FrameField.FieldName)
                        field.Value = (int)(ticksInSecond * ((FrameField)field).FramesPerSecond / TimeSpan.TicksPerSecond);
                }
            }
            EndUpdateFields();
        }

        /// <summary>
        /// Replaces the part of the date that a field shows by the value given for it. A 12-hour field takes 1 to
        /// 12 within the current half of the day; the day is kept within the month, and the date within MinValue
        /// and MaxValue.
        /// </summary>
        public override bool ComputeAndSetValueFromField(Field editedField, object value)
        {
            if (m_value == null)
                return false;

            DateTime date = (DateTime)m_value;
            int v = Convert.ToInt32(value);
            int year = date.Year, month = date.Month, day = date.Day;
            int hour = date.Hour, minute = date.Minute, second = date.Second;
            long ticksInSecond = date.Ticks % TimeSpan.TicksPerSecond;
            string name = editedField.Name;

            if (name == YearFieldName)
                year = editedField.MaxChars == 2 ? CultureInfo.Calendar.ToFourDigitYear(v) : v;
            else if (name == MonthField.FieldName || name == MonthNameField.FieldName)
                month = v;
            else if (name == DayFieldName)
                day = v;
            else if (name == HourField.FieldName)
            {
                string format = ((HourField)editedField).CustomFormat;
                if ((format == "h" || format == "hh") && v <= 12)
                    hour = v % 12 + (date.Hour < 12 ? 0 : 12);
                else
                    hour = v;
            }
            else if (name == MinuteField.FieldName)
                minute = v;
            else if (name == SecondFieldName)
                second = v;
            else if (name == FractionFieldName)
                ticksInSecond = v * (long)Math.Pow(10, 7 - editedField.MaxChars);
            else if (name == AmPmField.FieldName)
                hour = hour % 12 + (v == 0 ? 0 : 12);
            else if (name == FrameField.FieldName)
                ticksInSecond = (long)(v * TimeSpan.TicksPerSecond / ((FrameField)editedField).FramesPerSecond);
            else
                return false;

            year = Math.Max(1, Math.Min(9999, year));
            month = Math.Max(1, Math.Min(12, month));
            day = Math.Max(1, Math.Min(DateTime.DaysInMonth(year, month), day));
            hour = Math.Max(0, Math.Min(23, hour));
            DateTime newDate = new DateTime(year, month, day, hour, minute, second, date.Kind).AddTicks(ticksInSecond);

            object previous = m_value;
            Value = newDate;
            if (previous.Equals(m_value))
            {
                // The typed value was brought back to the current date: the fields show it again.
                UpdateFields();
                return false;
            }
            return true;
        }

        #endregion Fields
    }
}
