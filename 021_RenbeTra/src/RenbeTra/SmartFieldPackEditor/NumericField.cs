using System;
using System.Globalization;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// A field holding an integer between MinValue and MaxValue, typed digit by digit (at most MaxChars digits)
    /// and stepped by the arrow keys and the mouse wheel. Changes are handed to the owner FieldPack through
    /// ComputeAndSetValueFromField; the pack then sets the Value of its fields.
    /// </summary>
    public class NumericField : Field
    {
        private int m_minValue;
        private int m_maxValue;

        public NumericField(string name, int maxChars, int minValue, int maxValue)
        {
            Name = name;
            MaxChars = maxChars;
            m_minValue = minValue;
            m_maxValue = maxValue;
            Value = minValue;
        }

        /// <summary>Gets or sets the smallest value of the field.</summary>
        public int MinValue
        {
            get { return m_minValue; }
            set { m_minValue = value; }
        }

        /// <summary>Gets or sets the largest value of the field.</summary>
        public int MaxValue
        {
            get { return m_maxValue; }
            set { m_maxValue = value; }
        }

        /// <summary>While typing, the digits typed so far; otherwise the value.</summary>
        public override string Text
        {
            get
            {
                if (EditionInProgress && CurrentTypePos > 0)
                {
                    char[] digits = new char[CurrentTypePos];
                    for (int i = 0; i < CurrentTypePos; i++)
                        digits[i] = (char)('0' + EditionBuffer[i]);
                    return new string(digits);
                }
                return base.Text;
            }
        }

        /// <summary>Brings a value within MinValue and MaxValue.</summary>
        protected int Clamp(int value)
        {
            return Math.Max(m_minValue, Math.Min(m_maxValue, value));
        }

        /// <summary>Reads the digits of a text as a value of this field, within its limits.</summary>
        public virtual object Parse(string text)
        {
            return Clamp(int.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture));
        }

        public override bool IsValidChar(char c)
        {
            return c >= '0' && c <= '9';
        }

        /// <summary>
        /// Adds a typed digit. The edition ends (and is committed) once MaxChars digits are typed or when one more
        /// digit would exceed MaxValue.
        /// </summary>
        public override void OnKeyPress(KeyPressEventArgs e, out bool outOfEdition)
        {
            outOfEdition = false;
            if (!IsValidChar(e.KeyChar))
                return;

            if (!EditionInProgress)
                EditionInProgress = true;

            EditionBuffer[CurrentTypePos] = (char)(e.KeyChar - '0');
            CurrentTypePos++;
            e.Handled = true;

            if (CurrentTypePos >= MaxChars || (long)ValueCurrentlyInEdition * 10 > m_maxValue)
            {
                EditionInProgress = false;
                outOfEdition = true;
            }
        }

        /// <summary>Hands the typed value, within the field limits, to the owner FieldPack.</summary>
        protected override void CommitChanges()
        {
            if (OwnerFieldPack != null && CurrentTypePos > 0)
                OwnerFieldPack.ComputeAndSetValueFromField(this, Clamp(ValueCurrentlyInEdition));
            base.CommitChanges();
        }

        public override void Increment()
        {
            int v = Convert.ToInt32(Value);
            if (v < m_maxValue)
                OwnerFieldPack.ComputeAndSetValueFromField(this, v + 1);
        }

        public override void Decrement()
        {
            int v = Convert.ToInt32(Value);
            if (v > m_minValue)
                OwnerFieldPack.ComputeAndSetValueFromField(this, v - 1);
        }

        public override void GoHome()
        {
            OwnerFieldPack.ComputeAndSetValueFromField(this, m_minValue);
        }

        public override void GoEnd()
        {
            OwnerFieldPack.ComputeAndSetValueFromField(this, m_maxValue);
        }
    }
}
