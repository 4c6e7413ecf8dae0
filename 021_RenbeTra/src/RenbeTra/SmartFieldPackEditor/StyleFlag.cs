namespace RenbeTra.SmartFieldPackEditor
{
    /// <summary>
    /// A font style flag of a Field: either set to a value, or unset so that the style of the owner FieldPack applies.
    /// </summary>
    public class StyleFlag
    {
        private bool m_isNull = true;
        private bool m_value;

        /// <summary>Gets whether the flag has never been set.</summary>
        public bool IsNull
        {
            get { return m_isNull; }
        }

        /// <summary>Gets or sets the flag; setting it makes the flag no longer null.</summary>
        public bool Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                m_isNull = false;
            }
        }
    }
}
