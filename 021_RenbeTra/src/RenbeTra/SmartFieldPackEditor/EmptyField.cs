namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// The field a FieldPack returns when asked for a field it does not hold. It shows nothing and cannot be
    /// selected or typed into.
    /// </summary>
    public class EmptyField : Field
    {
        public EmptyField()
        {
            Selectable = false;
            Typeable = false;
            ReadOnly = true;
        }
    }
}
