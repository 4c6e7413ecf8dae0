namespace Trace.Common.CustomFields.Models
{
    /// <summary>
    /// A link of a field to a hospital, department or team, as listed for maintenance.
    /// </summary>
    public class CustomFieldAssociationItem
    {
        public int FieldID { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public string HospitalID { get; set; }
        public string DepartmentID { get; set; }
        public string TeamID { get; set; }
        public string DocumentIndexingName { get; set; }
    }
}
