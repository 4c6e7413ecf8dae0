using System.ComponentModel;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// For the ValueChanging events of the month calendar and the DateTimePicker: carries the value about to be
    /// set. Setting Cancel keeps the current value.
    /// </summary>
    public class ValueChangingEventArgs : CancelEventArgs
    {
        private object m_newValue;

        public ValueChangingEventArgs(object newValue)
        {
            m_newValue = newValue;
        }

        /// <summary>Gets the value about to be set (a DateTime, or null for no date).</summary>
        public object NewValue
        {
            get { return m_newValue; }
        }
    }
}
