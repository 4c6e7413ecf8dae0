namespace Trace.Common.StandardFields.Models
{
    /// <summary>
    /// One of the standard patient fields with its display name.
    /// </summary>
    public class StandardFieldMetaDataItem
    {
        public StandardFieldType StandardFieldID { get; set; }
        public string FieldName { get; set; }
    }
}
