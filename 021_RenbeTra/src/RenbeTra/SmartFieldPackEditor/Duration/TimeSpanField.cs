namespace RenbeTra.SmartFieldPackEditor.Duration
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;

    /// <summary>
    /// A numeric part of a TimeSpanFieldPack, created from one group of letters of the format. An upper-case
    /// format shows the number as is; a lower-case one pads it with zeros to MaxChars digits and, in a fixed-width
    /// pack, keeps the width of MaxChars digits.
    /// </summary>
    public class TimeSpanField : NumericField
    {
        private readonly string m_customFormat;

        public TimeSpanField(string name, string customFormat, int maxChars, int minValue, int maxValue)
            : base(name, maxChars, minValue, maxValue)
        {
            m_customFormat = customFormat;
        }

        /// <summary>Gets the letters of the format this field was created from.</summary>
        public string CustomFormat
        {
            get { return m_customFormat; }
        }

        public override Field.TextAlignments TextAlignment
        {
            get { return TextAlignments.Right; }
        }

        public override Size GetSize(Graphics graphics)
        {
            if (this.OwnerFieldPack.FixedWidth && char.IsLower(this.CustomFormat[0]))
            {
                if (this.MaxSize == Size.Empty)
                    this.MaxSize = this.GetSize(graphics, new string('0', this.MaxChars));
                return this.MaxSize;
            }
            return base.GetSize(graphics);
        }

        public override string GetText(object value)
        {
            if (char.IsUpper(this.CustomFormat[0]))
                return value.ToString();
            return ((int)value).ToString(new string('0', this.MaxChars), CultureInfo.InvariantCulture);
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
    }

    /// <summary>Days of a duration: as many digits as format letters (more when the pack maximum needs them).</summary>
    public class TimeSpanDayField : TimeSpanField
    {
        public static readonly string FieldName = "Day";

        public TimeSpanDayField(string customFormat)
            : base(TimeSpanDayField.FieldName, customFormat, customFormat.Length, 0, (int)Math.Pow(10, customFormat.Length) - 1)
        {
        }
    }

    /// <summary>Seconds of a duration, 0 to 59 unless seconds are the largest unit shown.</summary>
    public class TimeSpanSecondField : TimeSpanField
    {
        public static readonly string FieldName = "Second";

        public TimeSpanSecondField(string customFormat)
            : base(TimeSpanSecondField.FieldName, customFormat, 2, 0, 59)
        {
        }

        public override void Increment()
        {
            // As with minutes, the step carries into the minute only when a larger unit is shown.
            if (((TimeSpanFieldPack)this.OwnerFieldPack).ChangeValueAtFieldBounds && !((TimeSpanFieldPack)this.OwnerFieldPack).SecondIsMostSignificantField && (int)this.Value == this.MaxValue)
                this.OwnerFieldPack.Value = ((TimeSpan)this.OwnerFieldPack.Value).Add(new TimeSpan(0, 0, 1));
            else
                base.Increment();
        }

        public override void Decrement()
        {
            if (((TimeSpanFieldPack)this.OwnerFieldPack).ChangeValueAtFieldBounds && (int)this.Value == this.MinValue)
            {
                if ((TimeSpan)this.OwnerFieldPack.Value > new TimeSpan(0, 0, 1))
                {
                    this.OwnerFieldPack.Value = ((TimeSpan)this.OwnerFieldPack.Value).Add(new TimeSpan(0, 0, -1));
                    return;
                }
            }
            base.Decrement();
        }
    }

    /// <summary>
    /// Digits below the second ('F'/'f' or 'T'/'t', one digit per letter), always zero padded. As a fraction
    /// ('F'/'f') it is left aligned and digits typed are the leading digits: "5" in a three-digit field is 500.
    /// </summary>
    public class TimeSpanPrecisionField : TimeSpanField
    {
        public static readonly string FieldName = "Fraction";

        private readonly bool m_fraction;

        public TimeSpanPrecisionField(string customFormat, bool fraction)
            : base(TimeSpanPrecisionField.FieldName, customFormat, customFormat.Length, 0, (int)Math.Pow(10, customFormat.Length) - 1)
        {
            m_fraction = fraction;
        }

        public override Field.TextAlignments TextAlignment
        {
            get { return m_fraction ? TextAlignments.Left : TextAlignments.Right; }
        }

        public override string GetText(object value)
        {
            return ((int)value).ToString(new string('0', this.MaxChars), CultureInfo.InvariantCulture);
        }

        protected override void CommitChanges()
        {
            if (m_fraction && this.OwnerFieldPack != null && this.CurrentTypePos > 0)
            {
                this.OwnerFieldPack.ComputeAndSetValueFromField(this, this.ValueCurrentlyInEdition * (int)Math.Pow(10, this.MaxChars - this.CurrentTypePos));
                this.EditionInProgress = false;
            }
            else
                base.CommitChanges();
        }
    }
}
