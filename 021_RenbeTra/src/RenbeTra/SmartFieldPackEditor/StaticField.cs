namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// A field showing a constant text (a separator or a literal of a format). Its Value is the text. It is not
    /// selectable and cannot be typed into.
    /// </summary>
    public class StaticField : Field
    {
        public StaticField(string text)
            : this(text, "")
        {
        }

        public StaticField(string text, string name)
        {
            Name = name;
            Value = text;
            Selectable = false;
            Typeable = false;
        }
    }
}
