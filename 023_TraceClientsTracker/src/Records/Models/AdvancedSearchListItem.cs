using System;
using System.Collections.Generic;

namespace Trace.Clients.Tracker.Records.Models
{
    /// <summary>
    /// One field offered in advanced search. IsStandardField says whether StandardFieldType or
    /// CustomFieldID identifies it.
    /// </summary>
    [Serializable]
    public class AdvancedSearchListItem
    {
        public bool IsStandardField { get; set; }

        public string FieldLabel { get; set; }

        public SearchFieldFormatEnum FieldFormat { get; set; }

        public int CustomFieldID { get; set; }

        //if its a standard field then this value will be 1 of the types
        //if its a custom field then this value will be 0 (or unknown)
        public StandardSearchFieldTypeEnum StandardFieldType { get; set; }

        public int MaxLength { get; set; } 

        public Dictionary<string,string> ListValues { get; set; }

        public bool IsVisible { get; set; }
    }
}
