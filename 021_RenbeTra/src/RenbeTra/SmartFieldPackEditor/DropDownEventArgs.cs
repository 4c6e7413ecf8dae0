using System;

namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// For the DropDown and CloseUp events: the container that shows (or showed) the drop-down content.
    /// </summary>
    public class DropDownEventArgs : EventArgs
    {
        private DropDownContainer m_dropDownContainer;

        public DropDownEventArgs(DropDownContainer dropDownContainer)
        {
            m_dropDownContainer = dropDownContainer;
        }

        public DropDownContainer DropDownContainer
        {
            get { return m_dropDownContainer; }
        }
    }
}
