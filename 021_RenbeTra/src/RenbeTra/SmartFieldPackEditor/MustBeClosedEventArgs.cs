using System;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// For the DropDownContainer.MustBeClosed event: whether the edited pack takes the value of the drop-down
    /// content when it closes.
    /// </summary>
    public class MustBeClosedEventArgs : EventArgs
    {
        private readonly bool mValidateValue;

        public MustBeClosedEventArgs(bool validateValue)
        {
            this.mValidateValue = validateValue;
        }

        public bool ValidateValue
        {
            get
            {
                return mValidateValue;
            }
        }
    }
}
