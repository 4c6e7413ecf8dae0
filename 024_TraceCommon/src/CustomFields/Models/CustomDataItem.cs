using System;
using System.Collections.Generic;

namespace Trace.Common.CustomFields.Models
{
    /// <summary>
    /// A field definition as edited in maintenance: its typed default value and the hospitals,
    /// departments and teams it is linked to. TeamAccess maps a team to its access setting (DR or
    /// DNR), TeamDefaultValues a team to its own default.
    /// </summary>
    public class CustomDataItem
    {
        public int FieldID { get; set; }
        public FieldTypeEnum FieldType { get; set; }
        public string Description { get; set; }
        public string RecordType { get; set; }
        public int SortOrder { get; set; }
        public bool IsRequired { get; set; }
        public string DocumentIndexingName { get; set; }
        public string UserID { get; set; }

        public bool HasDefaultValue { get; set; }
        public string DefaultTextValue { get; set; }
        public double DefaultNumericValue { get; set; }
        public DateTime DefaultDateValue { get; set; }
        public bool DefaultBoolValue { get; set; }

        public List<string> DropdownOptions { get; set; }
        public List<string> HospitalIDList { get; set; }
        public List<string> DepartmentIDList { get; set; }
        public List<string> TeamIDList { get; set; }
        public Dictionary<string, string> TeamAccess { get; set; }
        public Dictionary<string, string> TeamDefaultValues { get; set; }
    }
}
