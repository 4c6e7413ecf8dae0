namespace Trace.Common.StandardFields.Models
{
    /// <summary>
    /// A standard patient field as set up for a hospital, department or team (Type "H", "D" or
    /// "T" with TypeID the id of that hospital, department or team).
    /// </summary>
    public class StandardFieldItem
    {
        public int StandardFieldMetaDataID { get; set; }
        public StandardFieldType StandardFieldID { get; set; }
        public string FieldName { get; set; }
        public bool IsRequired { get; set; }
        public string Type { get; set; }
        public string TypeID { get; set; }
    }
}
