namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// A control shown in a DropDownContainer to edit the value of a FieldPack (for example the month calendar of
    /// the DateTimePicker).
    /// </summary>
    public interface IDropDownContent
    {
        /// <summary>Gets or sets the value edited in the drop-down.</summary>
        object Value { get; set; }

        /// <summary>Sets the editor whose FieldPack is edited.</summary>
        FieldPackEditor Editor { set; }

        /// <summary>Sets the container that hosts the content.</summary>
        DropDownContainer DropDownContainer { set; }

        /// <summary>Index of the selected item, or -1 when the content is not a list.</summary>
        int GetSelectedIndex();
    }
}
