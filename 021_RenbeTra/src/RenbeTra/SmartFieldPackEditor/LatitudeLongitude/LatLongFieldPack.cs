using System;

namespace RenbeTra.SmartFieldPackEditor.LatitudeLongitude
{
    /// <summary>
    /// Base of the latitude/longitude packs. The Value is in decimal degrees (negative for the second sign char,
    /// for example West), shown as a sign field, degrees and, as VisibleFields says, minutes and seconds, then
    /// Precision decimals of the last unit shown. The subclass builds the fields and sets the limits in
    /// RecreateFields.
    /// </summary>
    public abstract class LatLongFieldPack : FieldPack
    {
        private LatLongEditor.VisibleFieldsMode m_visibleFields;
        private int m_precision;
        private decimal m_resolution;
        private object m_value = 0m;

        protected LatLongFieldPack(LatLongEditor.VisibleFieldsMode visibleFields, int precision)
        {
            m_visibleFields = visibleFields;
            m_precision = precision;
            IsNull = false;
            RecreateFields();
        }

        public LatLongEditor.VisibleFieldsMode VisibleFields
        {
            get { return m_visibleFields; }
            set
            {
                m_visibleFields = value;
                RecreateFields();
            }
        }

        /// <summary>Gets or sets the number of decimals of the last unit shown.</summary>
        public int Precision
        {
            get { return m_precision; }
            set
            {
                m_precision = value;
                RecreateFields();
            }
        }

        /// <summary>Gets the smallest step of the value, in degrees.</summary>
        public decimal Resolution
        {
            get { return m_resolution; }
            protected set { m_resolution = value; }
        }

        /// <summary>Sign char shown for the value (for the positive or the negative side).</summary>
        public abstract char SignChar { get; }

        /// <summary>The two sign chars, positive side first.</summary>
        public abstract char[] SignChars { get; }

        protected abstract void RecreateFields();

        /// <summary>Gets or sets the value in decimal degrees, kept within MinValue and MaxValue, or null.</summary>
        public override object Value
        {
            get { return m_value; }
            set
            {
                BeginValueSet();
                object newValue = null;
                if (value != null && value != DBNull.Value)
                {
                    decimal degrees = Convert.ToDecimal(value);
                    if (MinValue != null && degrees < (decimal)MinValue)
                        degrees = (decimal)MinValue;
                    else if (MaxValue != null && degrees > (decimal)MaxValue)
                        degrees = (decimal)MaxValue;
                    newValue = degrees;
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

        /// <summary>Units of the smallest digit in one degree.</summary>
        private long UnitsPerDegree
        {
            get
            {
                long units = (long)Math.Pow(10, m_precision);
                if (m_visibleFields == LatLongEditor.VisibleFieldsMode.DegMin)
                    units *= 60;
                else if (m_visibleFields == LatLongEditor.VisibleFieldsMode.DegMinSec)
                    units *= 3600;
                return units;
            }
        }

        protected override void UpdateFields()
        {
            BeginUpdateFields();
            if (!IsNull)
            {
                decimal degrees = (decimal)m_value;
                long units = (long)Math.Round(Math.Abs(degrees) * UnitsPerDegree, MidpointRounding.AwayFromZero);
                long scale = (long)Math.Pow(10, m_precision);
                int precision = (int)(units % scale);
                units /= scale;
                int seconds = 0;
                int minutes = 0;
                if (m_visibleFields == LatLongEditor.VisibleFieldsMode.DegMinSec)
                {
                    seconds = (int)(units % 60);
                    units /= 60;
                }
                if (m_visibleFields != LatLongEditor.VisibleFieldsMode.Deg)
                {
                    minutes = (int)(units % 60);
                    units /= 60;
                }

                foreach (Field field in this)
                {
                    if (field.Name == LatLongSignField.LatLongSignFieldName)
                        field.Value = degrees;
                    else if (field.Name == LatLongDegreeField.FieldName)
                        field.Value = (int)units;
                    else if (field.Name == LatLongMinuteField.FieldName)
                        field.Value = minutes;
                    else if (field.Name == LatLongSecondField.FieldName)
                        field.Value = seconds;
                    else if (field.Name == LatLongPrecisionField.FieldName)
                        field.Value = precision;
                }
            }
            EndUpdateFields();
        }

        /// <summary>
        /// The sign field gives the new value itself; any other field replaces its part of the value, whose sign
        /// is kept.
        /// </summary>
        public override bool ComputeAndSetValueFromField(Field editedField, object value)
        {
            if (IsNull)
                return false;

            decimal current = (decimal)m_value;
            decimal newValue;
            if (editedField.Name == LatLongSignField.LatLongSignFieldName)
            {
                newValue = Convert.ToDecimal(value);
            }
            else
            {
                long degrees = PartOf(editedField, LatLongDegreeField.FieldName, value);
                long minutes = PartOf(editedField, LatLongMinuteField.FieldName, value);
                long seconds = PartOf(editedField, LatLongSecondField.FieldName, value);
                long precision = PartOf(editedField, LatLongPrecisionField.FieldName, value);
                long units = degrees;
                if (m_visibleFields != LatLongEditor.VisibleFieldsMode.Deg)
                    units = units * 60 + minutes;
                if (m_visibleFields == LatLongEditor.VisibleFieldsMode.DegMinSec)
                    units = units * 60 + seconds;
                units = units * (long)Math.Pow(10, m_precision) + precision;
                newValue = units / (decimal)UnitsPerDegree;
                if (current < 0)
                    newValue = -newValue;
            }

            if (newValue == current)
                return false;
            Value = newValue;
            return true;
        }

        /// <summary>The value of a part: the edited value for the edited field, else what its field shows.</summary>
        private long PartOf(Field editedField, string fieldName, object value)
        {
            if (editedField.Name == fieldName)
                return Convert.ToInt64(value);
            return Convert.ToInt64(GetField(fieldName).Value);
        }
    }
}
