using System.Collections.Generic;
using Trace.Common.Clients;
using Trace.Common.Clients.DataAccess;

namespace Trace.Common.Core
{
    /// <summary>
    /// A custom field as a client application shows and fills it: FieldType is the one-letter
    /// database code, a dropdown field ("S") carries its options, and ActualValue is the value
    /// entered, as text.
    /// </summary>
    public class CustomField
    {
        public int FieldID { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public string DefaultValue { get; set; }
        public bool Required { get; set; }
        public List<string> SelectionValues { get; set; }
        public string ActualValue { get; set; }

        /// <summary>
        /// The fields assigned to the user; every client application gets the same list.
        /// </summary>
        public static List<CustomField> GetCustomFields(string userId, ApplicationTypes applicationType, string connectionString)
        {
            var fields = new List<CustomField>();
            foreach (var row in ClientDataAccess.GetCustomFields(userId, connectionString))
            {
                fields.Add(new CustomField
                {
                    FieldID = row.FieldID,
                    FieldName = row.IsFieldNameNull() ? string.Empty : row.FieldName,
                    FieldType = row.FieldType,
                    DefaultValue = row.IsDefaultValueNull() ? string.Empty : row.DefaultValue,
                    Required = !row.IsRequiredNull() && row.Required,
                    SelectionValues = row.FieldType == "S"
                        ? ClientDataAccess.GetSelectionFieldValues(userId, row.FieldID, connectionString)
                        : new List<string>()
                });
            }

            return fields;
        }
    }
}
