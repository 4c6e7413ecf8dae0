using System;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// For the Field.ValueChanged event: carries the new value of the field.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        private object m_value;

        public ValueChangedEventArgs(object value)
        {
            m_value = value;
        }

        /// <summary>Gets the new value.</summary>
        public object Value
        {
            get { return m_value; }
        }
    }
}
