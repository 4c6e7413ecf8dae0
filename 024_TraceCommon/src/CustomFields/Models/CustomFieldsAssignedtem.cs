namespace Trace.Common.CustomFields.Models
{
    /// <summary>
    /// A field definition as assigned to a user or team. FieldType is the one-letter database
    /// code (see CustomFields.ConvertFieldType).
    /// </summary>
    public class CustomFieldsAssignedtem
    {
        public int FieldID { get; set; }
        public string FieldType { get; set; }
        public string FieldName { get; set; }
        public string DefaultValue { get; set; }
        public bool Required { get; set; }
        public string RecordType { get; set; }
        public string DocumentIndexingName { get; set; }
    }
}
