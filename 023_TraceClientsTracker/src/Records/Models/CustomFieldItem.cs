/*
 * Describes one custom field definition: id, type, name, default value, required flag and record
 * type.
 */
namespace Trace.Clients.Tracker.Records.Models
{
    public class CustomFieldItem
    {
        public int FieldID { get; set; }

        public string FieldType { get; set; }

        public string FieldName { get; set; }

        public string DefaultValue { get; set; }

        public bool Required { get; set; }

        public string RecordType { get; set; }
    }
}
