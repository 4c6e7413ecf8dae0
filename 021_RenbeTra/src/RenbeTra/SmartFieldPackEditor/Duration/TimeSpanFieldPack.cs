/*
 * Edits a duration as a row of numeric fields separated by fixed text, laid out from a custom
 * format string. Setting CustomFormat, or attaching an owner editor, runs RecreateFields, which
 * splits the format with a regex into literal text, time separators and day, hour, minute, second,
 * fraction and frame fields, then caps the top field from MaxValue. The whole value lives in
 * m_Value: UpdateFields pushes its parts down into the fields, and ComputeAndSetValueFromField
 * rebuilds a TimeSpan from one edited field and sends it back through the Value setter, which
 * clamps it and reports the change. The field classes format, size and step their own numbers, and
 * with ChangeValueAtFieldBounds set they move the whole pack value instead of stopping at their
 * limits. Parse walks the same field layout on a temporary pack to read text back into a TimeSpan.
 */
namespace RenbeTra.SmartFieldPackEditor.Duration
{
    using System;
    using System.Text.RegularExpressions;
    using System.Drawing;
    using System.Drawing.Design;
    using System.ComponentModel.Design;
    using System.Windows.Forms;

    /// <summary>
    /// The typed field references below let the pack find each kind of field without walking the
    /// field list, and their nullness decides which field holds the total amount.
    /// </summary>
    public class TimeSpanFieldPack : FieldPack
    {
        /// <summary>
        /// Given as Name by both constructors.
        /// </summary>
        public static readonly string FieldPackName = "TimeSpan";
        public static readonly string StaticFieldNameDays = "Days";
        public static readonly string StaticFieldNameHours = "Hours";
        public static readonly string StaticFieldNameMinutes = "Minutes";
        public static readonly string StaticFieldNameSeconds = "Seconds";
        public static readonly string StaticFieldNamePrecision = "Precision";
        public static readonly string StaticFieldNameFrames = "Frames";
        /// <summary>
        /// Name of the literal text before the first field; later literal texts take the name
        /// chosen by the field match before them.
        /// </summary>
        public static readonly string StaticFieldNameLeading = "Punctuation";

        /// <summary>
        /// Raised by the CustomFormat setter after the fields have been rebuilt for the new format.
        /// </summary>
        public event EventHandler CustomFormatChanged;
        /// <summary>
        /// Count of F or T letters in the fraction pattern, used to scale an edited fraction back
        /// to ticks; "FFF" gives 3, so a typed 250 becomes 250 * 10^4 = 2,500,000 ticks, or 0.25 s.
        /// </summary>
        private int m_DecimalPrecision;
        /// <summary>
        /// Off by default; when true, the field classes step the whole pack value at their limits
        /// instead of calling the base Increment or Decrement.
        /// </summary>
        private bool m_ChangeValueAtFieldBoundsValue = false;
        public bool ChangeValueAtFieldBounds
        {
            get
            {
                return m_ChangeValueAtFieldBoundsValue;
            }

            set
            {
                m_ChangeValueAtFieldBoundsValue = value;
            }
        }
        /// <summary>
        /// Set by RecreateFields when the format contains that kind of field; a null reference
        /// means the format lacks it.
        /// </summary>
        private TimeSpanDayField fieldDay = null;
        private TimeSpanHourField fieldHour = null;
        private TimeSpanMinuteField fieldMinute = null;
        private TimeSpanSecondField fieldSecond = null;
        private TimeSpanPrecisionField fieldPrecision = null;
        private TimeSpanFrameField fieldFrame = null;
        private string customFormat;
        /// <summary>
        /// Null while the pack is empty, otherwise a TimeSpan already clamped to MinValue and
        /// MaxValue.
        /// </summary>
        private object m_Value;

        public override FieldPackEditor OwnerEditor
        {
            get
            {
                return base.OwnerEditor;
            }

            // Rebuilding here runs the field layout again inside the new editor's BeginUpdate and
            // EndUpdate; setting null leaves the fields as they are.
            set
            {
                base.OwnerEditor = value;
                if (value != null)
                    this.RecreateFields();
            }
        }

        public TimeSpanFieldPack(string customFormat)
        {
            this.PreviousValue = TimeSpan.Zero;
            this.Name = TimeSpanFieldPack.FieldPackName;
            this.FixedWidth = false;
            // The format is set last because its setter runs RecreateFields, which reads MaxValue.
            this.CustomFormat = customFormat;
        }

        public TimeSpanFieldPack(string customFormat, TimeSpan minValue, TimeSpan maxValue)
        {
            this.PreviousValue = TimeSpan.Zero;
            this.Name = TimeSpanFieldPack.FieldPackName;
            this.FixedWidth = false;
            // MinValue and MaxValue are set before the format so the rebuild can cap the top field
            // from MaxValue.
            this.MinValue = minValue;
            this.MaxValue = maxValue;
            this.CustomFormat = customFormat;
        }

#region Field Analyzing Property
        /// <summary>
        /// True when the format has hours but no days, so the hour field shows total hours;
        /// 1.06:00:00 then shows 30 rather than 6.
        /// </summary>
        public bool HourIsMostSignificantField
        {
            get
            {
                return (this.fieldDay == null && this.fieldHour != null);
            }
        }

        /// <summary>
        /// Tests only the hour field above it, so minutes show total minutes whenever hours are
        /// absent.
        /// </summary>
        public bool MinuteIsMostSignificantField
        {
            get
            {
                return (this.fieldHour == null && this.fieldMinute != null);
            }
        }

        /// <summary>
        /// Tests only the minute field above it, so seconds show total seconds whenever minutes are
        /// absent.
        /// </summary>
        public bool SecondIsMostSignificantField
        {
            get
            {
                return (this.fieldMinute == null && this.fieldSecond != null);
            }
        }

        /// <summary>
        /// Tests only the second field above it; with no seconds in the format, the fraction field
        /// is capped from MaxValue's ticks.
        /// </summary>
        public bool PrecisionIsMostSignificantField
        {
            get
            {
                return (this.fieldSecond == null && this.fieldPrecision != null);
            }
        }
#endregion

#region Set custom format and recreate field structure
        /// <summary>
        /// Parses customFormat from left to right, turning literal text into StaticField entries
        /// and pattern letters into numeric fields, in the order they appear.
        /// </summary>
        public void RecreateFields()
        {
            // Cleared first so the most-significant checks reflect only the new format.
            this.fieldDay = null;
            this.fieldHour = null;
            this.fieldMinute = null;
            this.fieldSecond = null;
            this.fieldPrecision = null;

            if (this.OwnerEditor != null)
                this.OwnerEditor.BeginUpdate();

            this.ClearFields();

            // Escaped characters and quoted text are tried first, so pattern letters inside them stay
            // literal and do not become editable fields.
            Regex staticfieldSeparator = new Regex("(\\\\.)|('[^']*')|(:)|(D+|d+|H+|h+|M+|m+|S+|s+|F+|f+|T+|t+|[Vv][0-9.]+)");
            // Text between matches is not matched by the regex; it is gathered into leadingString
            // from previousMatchEndIndex up to the next match.
            MatchCollection matches = staticfieldSeparator.Matches(this.customFormat);
            // leadingString collects literal text until a separator or field match ends it;
            // staticfieldName names that pending text.
            string leadingString = "";
            int previousMatchEndIndex = 0;
            string staticfieldName = TimeSpanFieldPack.StaticFieldNameLeading;
            foreach (Match match in matches)
            {
                // Group 1 is a backslash escape; only the escaped character is kept, so "\h" adds
                // a literal "h" rather than an hour field.
                if (match.Groups[1].Success)
                {
                    // add the string between previous match and current match
                    if (match.Index > previousMatchEndIndex)
                        leadingString += this.customFormat.Substring(previousMatchEndIndex, match.Index - previousMatchEndIndex);

                    // Add char TO string non-editable field
                    leadingString += match.Value[1];
                }
                // group 2 match something inside '' (eg : '->')
                else if (match.Groups[2].Success)
                {
                    // add the string between previous match and current match
                    if (match.Index > previousMatchEndIndex)
                        leadingString += this.customFormat.Substring(previousMatchEndIndex, match.Index - previousMatchEndIndex);
                    // Strips the enclosing quotes, so "'->'" adds "->".
                    leadingString += match.Value.Substring(1, match.Value.Length - 2);
                }
                // group 3 match the separator
                else if (match.Groups[3].Success)
                {
                    // filter empty separators
                    if ((leadingString.Length > 0) || (match.Index > previousMatchEndIndex))
                    {
                        // add the string between previous match and current match
                        leadingString += this.customFormat.Substring(previousMatchEndIndex, match.Index - previousMatchEndIndex);
                        // Add static field
                        this.AddField(new StaticField(leadingString, staticfieldName));
                        staticfieldName = "";
                        leadingString = "";
                    }
                    // The colon becomes its own unnamed static field showing the culture's time
                    // separator instead of a literal ':'.
                    this.AddField(new StaticField(match.Value.Replace(new string(':', 1), CultureInfo.DateTimeFormat.TimeSeparator)));
                }
                else if (match.Groups[4].Success)
                {
                    // we have finished this static field
                    if ((leadingString.Length > 0) || (match.Index > previousMatchEndIndex))
                    {
                        // add the string between previous match and current match
                        leadingString += this.customFormat.Substring(previousMatchEndIndex, match.Index - previousMatchEndIndex);
                        // Add static field
                        this.AddField(new StaticField(leadingString, staticfieldName));
                        staticfieldName = "";
                        leadingString = "";
                    }
                    if (match.Value.Length > 0)
                    {
                        // H+
                        if (match.Value[0] == 'H' || match.Value[0] == 'h')
                        {
                            // The matched letters, for example "hh", are passed to the field as
                            // its format; upper or lower case decides padding and sizing in the
                            // field classes.
                            this.fieldHour = new TimeSpanHourField(match.Value);
                            this.AddField(this.fieldHour);
                            staticfieldName = TimeSpanFieldPack.StaticFieldNameHours;
                        }
                        // M+
                        else if (match.Value[0] == 'M' || match.Value[0] == 'm')
                        {
                            this.fieldMinute = new TimeSpanMinuteField(match.Value);
                            this.AddField(this.fieldMinute);
                            staticfieldName = TimeSpanFieldPack.StaticFieldNameMinutes;
                        }
                        // S+
                        else if (match.Value[0] == 'S' || match.Value[0] == 's')
                        {
                            this.fieldSecond = new TimeSpanSecondField(match.Value);
                            this.AddField(this.fieldSecond);
                            staticfieldName = TimeSpanFieldPack.StaticFieldNamePrecision;
                        }
                        // D+
                        else if (match.Value[0] == 'D' || match.Value[0] == 'd')
                        {
                            this.fieldDay = new TimeSpanDayField(match.Value);
                            this.AddField(this.fieldDay);
                            staticfieldName = TimeSpanFieldPack.StaticFieldNameDays;
                        }
                            // F+
                        else if (match.Value[0] == 'F' || match.Value[0] == 'f')
                        {
                            // A fraction pattern records its digit count; the F and T forms differ
                            // only in the flag passed to the field.
                            this.m_DecimalPrecision = match.Value.Length;
                            this.fieldPrecision = new TimeSpanPrecisionField(match.Value, true);
                            this.AddField(this.fieldPrecision);
                            staticfieldName = TimeSpanFieldPack.StaticFieldNamePrecision;
                        }
                        // T+
                        else if (match.Value[0] == 'T' || match.Value[0] == 't')
                        {
                            this.m_DecimalPrecision = match.Value.Length;
                            this.fieldPrecision = new TimeSpanPrecisionField(match.Value, false);
                            this.AddField(this.fieldPrecision);
                            staticfieldName = TimeSpanFieldPack.StaticFieldNamePrecision;
                        }
                            // V+
                        else if (match.Value[0] == 'V' || match.Value[0] == 'v')
                        {
                            // The digits after the letter give the frame rate. For example, "V25"
                            // gives 25 fps. The pattern writes a fraction with '.', so the text is
                            // parsed with the invariant culture.
                            double framesPerSecond = double.Parse(match.Value.Substring(1), System.Globalization.CultureInfo.InvariantCulture);
                            this.fieldFrame = new TimeSpanFrameField(match.Value, framesPerSecond);
                            this.AddField(this.fieldFrame);
                            staticfieldName = TimeSpanFieldPack.StaticFieldNameFrames;
                        }
                    }
                }
                // store match end index to find end of static field string (end of match)
                previousMatchEndIndex = match.Index + match.Length;
            }
            // Caps only the most significant field, so it can hold the whole maximum; the first
            // true test in this chain wins and lower fields keep their own ranges such as 0 to 23.
            // With MaxValue 100:30:00 and hours on top, TotalHours 100.5 casts to 100, giving
            // MaxValue 100 and MaxChars 3.
            if( this.MaxValue != null )
            {
                TimeSpan maxTime = (TimeSpan)this.MaxValue;
                if (this.HourIsMostSignificantField)
                {
                    this.fieldHour.MaxValue = (int)maxTime.TotalHours;
                    this.fieldHour.MaxChars = ((int)maxTime.TotalHours).ToString().Length;
                }
                else if (this.MinuteIsMostSignificantField)
                {
                    // Math.Min keeps the total below int.MaxValue before the cast.
                    this.fieldMinute.MaxValue = (int)Math.Min(maxTime.TotalMinutes, int.MaxValue);
                    this.fieldMinute.MaxChars = ((int)Math.Min(maxTime.TotalMinutes, int.MaxValue)).ToString().Length;
                }
                else if (this.SecondIsMostSignificantField)
                {
                    this.fieldSecond.MaxValue = (int)Math.Min(maxTime.TotalSeconds, int.MaxValue);
                    this.fieldSecond.MaxChars = ((int)Math.Min(maxTime.TotalSeconds, int.MaxValue)).ToString().Length;
                }
                else if (this.PrecisionIsMostSignificantField)
                {
                    this.fieldPrecision.MaxValue = (int)maxTime.Ticks;
                }
                else if (this.fieldDay != null)
                {
                    // Reached only when days are present and no lower field was found to be on
                    // top.
                    this.fieldDay.MaxValue = (int)maxTime.TotalDays;
                    this.fieldDay.MaxChars = ((int)maxTime.TotalDays).ToString().Length;
                }
            }

            // Fills the new fields from the current value.
            this.UpdateFields();

            if (this.OwnerEditor != null)
                this.OwnerEditor.EndUpdate();
        }
#endregion

#region FieldPack customFormat
        public string CustomFormat
        {
            get
            {
                return this.customFormat;
            }

            // Assigning the format rebuilds every field at once; the event is raised afterwards,
            // even when the text is unchanged.
            set
            {
                this.customFormat = value;
                this.RecreateFields();

                // Broadcast format event
                if (this.CustomFormatChanged != null)
                    this.CustomFormatChanged(this, EventArgs.Empty);
            }
        }
#endregion

#region FieldPack Value
        /// <summary>
        /// Reads back null or a boxed TimeSpan.
        /// </summary>
        public override object Value
        {
            get
            {
                return this.m_Value;
            }
            set
            {
                // BeginValueSet and EndValueSet bracket the whole setter, including the path where
                // nothing changes.
                this.BeginValueSet();

                // Skips all work when the incoming value equals the stored one, with null compared
                // as well.
                if ((this.m_Value == null && value != null) ||
                    (this.m_Value != null && !this.m_Value.Equals(value)))
                {
                    object previousValue = this.m_Value;
                    // Any value that is not a TimeSpan, including DBNull, empties the pack.
                    if (value == null || value == DBNull.Value || value.GetType() != typeof(TimeSpan))
                    {
                        this.ResetEmptyFieldPack();
                        this.m_Value = null;
                        this.IsNull = true;
                    }
                    else
                    {
                        TimeSpan newValue = (TimeSpan)value;
                        // Clamps into range; with MaxValue 01:00:00, setting 01:30:00 stores
                        // 01:00:00.
                        if (this.MaxValue != null && newValue > (TimeSpan)this.MaxValue)
                            this.m_Value = (TimeSpan)this.MaxValue;
                        else if (this.MinValue != null && newValue < (TimeSpan)this.MinValue)
                            this.m_Value = (TimeSpan)this.MinValue;
                        else
                            this.m_Value = newValue;
                        this.IsNull = false;
                    }
                    // Update display if in Null state or if the value changed
                    if (this.IsNull ||
                        (this.m_Value != null && (previousValue == null || !this.m_Value.Equals(previousValue))))
                    {
                        this.UpdateFields();
                    }
                    // Broadcast value change
                    if ((this.m_Value == null && previousValue != null) ||
                        (this.m_Value != null && (previousValue == null || !this.m_Value.Equals(previousValue))))
                        base.Value = this.m_Value;
                }
                this.EndValueSet();
            }
        }

        /// <summary>
        /// Writes each field's part of m_Value, picking fields by Name; the most significant field
        /// gets a truncated total and the others get their usual component.
        /// </summary>
        protected override void UpdateFields()
        {
            this.BeginUpdateFields();
            if (!this.IsNull)
            {
                // With a 1.06:30:00 value and format "hh:mm", hours take (int)TotalHours = 30 and
                // minutes take 30.
                TimeSpan theTimeSpan = (TimeSpan)this.m_Value;
                foreach (Field field in this)
                {
                    if (field.Name == TimeSpanDayField.FieldName)
                        field.Value = theTimeSpan.Days;
                    else if (field.Name == TimeSpanHourField.FieldName)
                    {
                        if (this.HourIsMostSignificantField)
                            field.Value = (int)theTimeSpan.TotalHours;
                        else
                            field.Value = theTimeSpan.Hours;
                    }
                    else if (field.Name == TimeSpanMinuteField.FieldName)
                    {
                        if (this.MinuteIsMostSignificantField)
                            field.Value = (int)theTimeSpan.TotalMinutes;
                        else
                            field.Value = theTimeSpan.Minutes;
                    }
                    else if (field.Name == TimeSpanSecondField.FieldName)
                    {
                        if (this.SecondIsMostSignificantField)
                            field.Value = (int)theTimeSpan.TotalSeconds;
                        else
                            field.Value = theTimeSpan.Seconds;

                    }
                    else if (field.Name == TimeSpanPrecisionField.FieldName)
                    {
                        TimeSpanPrecisionField precisionField = field as TimeSpanPrecisionField;
                        // The fraction field takes the ticks within the current second, scaled
                        // down to its MaxChars digits and truncated: 1,234,567 ticks with three
                        // digits gives 1,234,567 / 10^4 = 123.
                        long totalTicks = theTimeSpan.Ticks % TimeSpan.TicksPerDay;
                        int tickInSecondAmount = (int)(totalTicks % TimeSpan.TicksPerSecond);
                        field.Value = (int)((decimal)tickInSecondAmount / (decimal)Math.Pow(10, 7 - precisionField.MaxChars));
                    }
                    else if (field.Name == TimeSpanFrameField.FieldName)
                    {
                        TimeSpanFrameField frameField = field as TimeSpanFrameField;
                        long totalTicks = theTimeSpan.Ticks % TimeSpan.TicksPerDay;
                        int tickInSecondAmount = (int)(totalTicks % TimeSpan.TicksPerSecond);
                        // Ticks within the second become a frame number by Math.Round, which
                        // rounds halves to even: 0.5 s at 25 fps gives 12.5, shown as 12.
                        field.Value = (int)Math.Round((double)tickInSecondAmount * frameField.FramesPerSecond / TimeSpan.TicksPerSecond);
                    }
                }
            }
            this.EndUpdateFields();
        }

        /// <summary>
        /// Rebuilds the value from the other parts of m_Value plus the edited field's new number,
        /// then assigns Value so clamping and change reporting apply; returns false when the pack
        /// is empty or the rebuild throws, and true otherwise, even if the value was clamped.
        /// </summary>
        public override bool ComputeAndSetValueFromField(Field editedField, object value)
        {
            if (this.m_Value == null) return false;
            TimeSpan theTimeSpan = (TimeSpan)this.m_Value;
            // Ticks within the current second are kept by the second, minute, hour and day
            // branches so that editing them does not lose the fraction.
            long totalTicks = theTimeSpan.Ticks % TimeSpan.TicksPerDay;
            int tickInSecondAmount = (int)(totalTicks % TimeSpan.TicksPerSecond);
            try
            {
                if (editedField is TimeSpanFrameField)
                {
                    // A frame edit drops the sub-second part and adds frames / fps seconds: frame
                    // 12 at 25 fps adds 12 / 25 * 10^7 = 4,800,000 ticks, or 0.48 s.
                    TimeSpan newTimeSpan = new TimeSpan(theTimeSpan.Days, theTimeSpan.Hours, theTimeSpan.Minutes, theTimeSpan.Seconds);
                    this.Value = newTimeSpan + new TimeSpan((long)((int)value / (editedField as TimeSpanFrameField).FramesPerSecond * TimeSpan.TicksPerSecond));
                }
                else if (editedField is TimeSpanPrecisionField)
                {
                    TimeSpan newTimeSpan = new TimeSpan(theTimeSpan.Days, theTimeSpan.Hours, theTimeSpan.Minutes, theTimeSpan.Seconds);
                    // A fraction edit drops the sub-second part and scales the digits back up: 250
                    // with three digits adds 2,500,000 ticks.
                    this.Value = newTimeSpan + TimeSpan.FromTicks((int)value * (long)Math.Pow(10, 7 - this.m_DecimalPrecision));
                }
                else if (editedField is TimeSpanSecondField)
                {
                    // As the top field, seconds hold the whole duration, so the value is rebuilt
                    // from seconds alone; 90 gives 00:01:30 plus the old fraction.
                    if (this.SecondIsMostSignificantField)
                        this.Value = new TimeSpan(0, 0, (int)value) + TimeSpan.FromTicks(tickInSecondAmount);
                    else
                        this.Value = new TimeSpan(theTimeSpan.Days, theTimeSpan.Hours, theTimeSpan.Minutes, (int)value) + TimeSpan.FromTicks(tickInSecondAmount);
                }
                else if (editedField is TimeSpanMinuteField)
                {
                    // The TimeSpan constructor carries overflow upward, so 90 minutes with 15
                    // seconds gives 01:30:15.
                    if (this.MinuteIsMostSignificantField)
                        this.Value = new TimeSpan(0, (int)value, theTimeSpan.Seconds) + TimeSpan.FromTicks(tickInSecondAmount);
                    else
                        this.Value = new TimeSpan(theTimeSpan.Days, theTimeSpan.Hours, (int)value, theTimeSpan.Seconds) + TimeSpan.FromTicks(tickInSecondAmount);
                }
                else if (editedField is TimeSpanHourField)
                {
                    // Hours above 23 roll into days, so 30 gives 1.06:mm:ss.
                    if (this.HourIsMostSignificantField)
                        this.Value = new TimeSpan((int)value, theTimeSpan.Minutes, theTimeSpan.Seconds) + TimeSpan.FromTicks(tickInSecondAmount);
                    else
                        this.Value = new TimeSpan(theTimeSpan.Days, (int)value, theTimeSpan.Minutes, theTimeSpan.Seconds) + TimeSpan.FromTicks(tickInSecondAmount);
                }
                else if (editedField is TimeSpanDayField)
                {
                    this.Value = new TimeSpan((int)value, theTimeSpan.Hours, theTimeSpan.Minutes, theTimeSpan.Seconds) + TimeSpan.FromTicks(tickInSecondAmount);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves to MinValue; with no minimum set, the Value setter empties the pack.
        /// </summary>
        public override void GoHome()
        {
            this.Value = this.MinValue;
        }
        #endregion

        #region Parse
        /// <summary>
        /// Reads text laid out in this pack's format and returns the duration it describes, and
        /// needs both MinValue and MaxValue set, since the casts fail otherwise. A temporary pack
        /// with the same format and limits starts at zero, and its fields are walked in order,
        /// consuming input as they go. Any failure is reported as a FormatException.
        /// </summary>
        public TimeSpan Parse(string str)
        {
            TimeSpanFieldPack tempFieldPack;
            try
            {
                tempFieldPack = new TimeSpanFieldPack(this.CustomFormat, (TimeSpan)this.MinValue, (TimeSpan)this.MaxValue);
                tempFieldPack.Value = TimeSpan.Zero;
                foreach (Field field in tempFieldPack)
                {
                    if (field is StaticField)
                    {
                        string constantText = field.Value as string;
                        // Static text must match exactly; input shorter than the text makes
                        // Substring throw, which also ends as a FormatException.
                        if (!str.Substring(0, constantText.Length).Equals(constantText))
                            throw new FormatException("Wrong format");
                        str = str.Substring(constantText.Length);
                    }
                    else if (field is NumericField)
                    {
                        // A numeric field takes every leading digit, with no length limit from the
                        // field.
                        Regex regex = new Regex("^\\d+");
                        Match match = regex.Match(str);
                        if (!match.Success)
                            throw new FormatException("Wrong format");
                        str = str.Substring(match.Value.Length);
                        // Each number goes through ComputeAndSetValueFromField so it is combined
                        // the same way as a typed edit; the boolean result is not checked.
                        tempFieldPack.ComputeAndSetValueFromField(field, (field as NumericField).Parse(match.Value));
                    }
                    // Input that ends early leaves later fields at zero, and text left over after
                    // the last field is not checked.
                    if (str.Length == 0) break;
                }
            }
            catch
            {
                throw new FormatException("Wrong format");
            }
            return (TimeSpan)tempFieldPack.Value;
        }
        #endregion
    }

    /// <summary>
    /// Shows the frame number within the current second. Its range is 0 to the rounded rate minus
    /// one, and its width is the digit count of the whole rate: 25 fps gives 2 digits and 0 to 24.
    /// </summary>
    public class TimeSpanFrameField : TimeSpanField
    {
        public static readonly string FieldName = "Frame";
        private double m_FramesPerSecond;
        public double FramesPerSecond
        {
            get
            {
                return this.m_FramesPerSecond;
            }
        }
        public TimeSpanFrameField(string customFormat, double framesPerSecond)
            : base(TimeSpanFrameField.FieldName, customFormat, ((int)framesPerSecond).ToString().Length, 0, (int)Math.Round(framesPerSecond) - 1)
        {
            m_FramesPerSecond = framesPerSecond;
        }

        public override Field.TextAlignments TextAlignment
        {
            get
            {
                return TextAlignments.Left;
            }
        }

        public override Size GetSize(Graphics graphics)
        {
            // Only the lowercase form gets a fixed width, measured once from a row of MaxChars
            // zeros and cached in MaxSize; the uppercase form is measured from its text.
            if (this.OwnerFieldPack.FixedWidth && this.CustomFormat[0] != 'V')
            {
                if (this.MaxSize == Size.Empty)
                {
                    if (this.CustomFormat[0] == 'v')
                        this.MaxSize = this.GetSize(graphics, new string('0', this.MaxChars));
                }
                return this.MaxSize;
            }
            return base.GetSize(graphics);
        }
        /// <summary>
        /// Uppercase prints the plain number; lowercase pads with zeros to MaxChars, so 7 with two
        /// digits prints "07".
        /// </summary>
        public override string GetText(object value)
        {
            if (this.CustomFormat[0] == 'V')
                return value.ToString();
            string str = new string('0', this.MaxChars);
            str = "{0:" + str + "}";
            return string.Format(str, (int)value);
        }
        public override string Text
        {
            get
            {
                // While the user is typing, the typed text is shown instead of the formatted
                // value.
                if (this.EditionInProgress)
                    return base.Text;
                return this.GetText(this.Value);
            }
        }

        public override void Increment()
        {
            // At the last frame, the sub-second part is dropped and one second added, moving to
            // frame 0 of the next second; a seconds value of 60 is carried into minutes by the
            // constructor.
            if (((TimeSpanFieldPack)this.OwnerFieldPack).ChangeValueAtFieldBounds && (int)this.Value == this.MaxValue)
            {
                TimeSpan timeSpanFieldPackTime = (TimeSpan)this.OwnerFieldPack.Value;
                timeSpanFieldPackTime = new TimeSpan(timeSpanFieldPackTime.Days, timeSpanFieldPackTime.Hours, timeSpanFieldPackTime.Minutes, timeSpanFieldPackTime.Seconds + 1);
                this.OwnerFieldPack.Value = timeSpanFieldPackTime;
            }
            else
                base.Increment();
        }

        public override void Decrement()
        {
            // At frame 0, when more than one frame of time remains, the value moves to one frame
            // before the start of the current second; 00:00:05 at 25 fps becomes 00:00:04.96,
            // shown as frame 24.
            if (((TimeSpanFieldPack)this.OwnerFieldPack).ChangeValueAtFieldBounds && (int)this.Value == this.MinValue)
            {
                if ((TimeSpan)this.OwnerFieldPack.Value > new TimeSpan((long)(1 / m_FramesPerSecond * TimeSpan.TicksPerSecond)))
                {
                    TimeSpan timeSpanFieldPackTime = (TimeSpan)this.OwnerFieldPack.Value;
                    timeSpanFieldPackTime = new TimeSpan(timeSpanFieldPackTime.Days, timeSpanFieldPackTime.Hours, timeSpanFieldPackTime.Minutes, timeSpanFieldPackTime.Seconds) - new TimeSpan((long)(1 / m_FramesPerSecond * TimeSpan.TicksPerSecond));
                    this.OwnerFieldPack.Value = timeSpanFieldPackTime;
                    return;
                }
            }
            base.Decrement();
        }
    }

    /// <summary>
    /// Hours run 0 to 23 in two digits by default; RecreateFields raises MaxValue and MaxChars when
    /// hours are the top field.
    /// </summary>
    public class TimeSpanHourField : TimeSpanField
    {
        public static readonly string FieldName = "Hour";
        public TimeSpanHourField(string customFormat)
            : base(TimeSpanHourField.FieldName, customFormat, 2, 0, 23)
        {
        }

        public override Field.TextAlignments TextAlignment
        {
            get
            {
                return TextAlignments.Right;
            }
        }

        public override Size GetSize(Graphics graphics)
        {
            // Fixed width applies to the lowercase form only and is cached after the first
            // measurement.
            if (this.OwnerFieldPack.FixedWidth && this.CustomFormat[0] != 'H')
            {
                if (this.MaxSize == Size.Empty)
                {
                    if (this.CustomFormat[0] == 'h')
                        this.MaxSize = this.GetSize(graphics, new string('0', this.MaxChars));
                }
                return this.MaxSize;
            }
            return base.GetSize(graphics);
        }
        public override string GetText(object value)
        {
            // "H" prints the bare number, so 5 stays "5"; "h" pads to MaxChars, giving "05".
            if (this.CustomFormat[0] == 'H')
                return value.ToString();
            string str = new string('0', this.MaxChars);
            str = "{0:" + str + "}";
            return string.Format(str, (int)value);
        }
        public override string Text
        {
            get
            {
                if (this.EditionInProgress)
                    return base.Text;
                return this.GetText(this.Value);
            }
        }

        public override void Increment()
        {
            // When hours are below days, stepping past 23 adds an hour to the pack value, so
            // 0.23:10:00 becomes 1.00:10:00 instead of the field handling it.
            if (((TimeSpanFieldPack)this.OwnerFieldPack).ChangeValueAtFieldBounds && !((TimeSpanFieldPack)this.OwnerFieldPack).HourIsMostSignificantField && (int)this.Value == this.MaxValue)
                this.OwnerFieldPack.Value = ((TimeSpan)this.OwnerFieldPack.Value).Add(new TimeSpan(1, 0, 0));
            else
                base.Increment();
        }

        public override void Decrement()
        {
            // At 0 with more than an hour left, an hour is subtracted from the whole value, so
            // 1.00:30:00 becomes 23:30:00.
            if (((TimeSpanFieldPack)this.OwnerFieldPack).ChangeValueAtFieldBounds && (int)this.Value == this.MinValue)
            {
                if ((TimeSpan)this.OwnerFieldPack.Value > new TimeSpan(1, 0, 0))
                {
                    this.OwnerFieldPack.Value = ((TimeSpan)this.OwnerFieldPack.Value).Add(new TimeSpan(-1, 0, 0));
                    return;
                }
            }
            base.Decrement();
        }
    }

    /// <summary>
    /// Minutes run 0 to 59 in two digits by default; RecreateFields raises the limits when minutes
    /// are the top field.
    /// </summary>
    public class TimeSpanMinuteField : TimeSpanField
    {
        public static readonly string FieldName = "Minute";
        public TimeSpanMinuteField(string customFormat)
            : base(TimeSpanMinuteField.FieldName, customFormat, 2, 0, 59)
        {
        }

        public override Field.TextAlignments TextAlignment
        {
            get
            {
                return TextAlignments.Right;
            }
        }

        public override Size GetSize(Graphics graphics)
        {
            // Fixed width applies to the lowercase form only, measured from MaxChars zeros and
            // cached.
            if (this.OwnerFieldPack.FixedWidth && this.CustomFormat[0] != 'M')
            {
                if (this.MaxSize == Size.Empty)
                {
                    if (this.CustomFormat[0] == 'm')
                        this.MaxSize = this.GetSize(graphics, new string('0', this.MaxChars));
                }
                return this.MaxSize;
            }
            return base.GetSize(graphics);
        }
        public override string GetText(object value)
        {
            // "M" prints the bare number; "m" pads to MaxChars, so 5 prints "05".
            if (this.CustomFormat[0] == 'M')
                return value.ToString();
            string str = new string('0', this.MaxChars);
            str = "{0:" + str + "}";
            return string.Format(str, (int)value);
        }
        public override string Text
        {
            get
            {
                if (this.EditionInProgress)
                    return base.Text;
                return this.GetText(this.Value);
            }
        }

        public override void Increment()
        {
            // When minutes are not the top field, stepping past 59 adds a minute to the pack
            // value, so 01:59:10 becomes 02:00:10.
            if (((TimeSpanFieldPack)this.OwnerFieldPack).ChangeValueAtFieldBounds && !((TimeSpanFieldPack)this.OwnerFieldPack).MinuteIsMostSignificantField && (int)this.Value == this.MaxValue)
                this.OwnerFieldPack.Value = ((TimeSpan)this.OwnerFieldPack.Value).Add(new TimeSpan(0, 1, 0));
            else
                base.Increment();
        }

        public override void Decrement()
        {
            // At 0 with more than a minute left, a minute is subtracted from the whole value, so
            // 02:00:10 becomes 01:59:10.
            if (((TimeSpanFieldPack)this.OwnerFieldPack).ChangeValueAtFieldBounds && (int)this.Value == this.MinValue)
            {
                if ((TimeSpan)this.OwnerFieldPack.Value > new TimeSpan(0, 1, 0))
                {
                    this.OwnerFieldPack.Value = ((TimeSpan)this.OwnerFieldPack.Value).Add(new TimeSpan(0, -1, 0));
                    return;
                }
            }
            base.Decrement();
        }
    }
}
