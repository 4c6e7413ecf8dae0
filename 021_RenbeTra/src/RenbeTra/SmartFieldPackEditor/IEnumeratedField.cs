namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// A field whose value is one of a list of texts (month names, AM/PM designators). The editor selects a value
    /// from the letters typed by the user.
    /// </summary>
    public interface IEnumeratedField
    {
        /// <summary>The texts the field can show, in value order.</summary>
        string[] GetValues();

        /// <summary>Sets the field to the value shown by the given text.</summary>
        void SetEnumeratedValue(string value);
    }
}
