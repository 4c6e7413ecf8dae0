/*
 * Holds one patient field's id, name, value and required flag; the constructor sets both required
 * flags from one argument.
 */
namespace Trace.Common.Patients.Rules
{
    public class PatientField
    {
        public string FieldName { get; set; }
        public int FieldId { get; set; }
        public bool IsRequired { get; set; }
        public bool IsNowRequired { get; set; }
        public string FieldValue { get; set; }

        public PatientField(int id, string name, string value, bool required)
        {
            FieldId = id;
            FieldName = name;
            FieldValue = value;
            IsRequired = required;
            // Starts equal to IsRequired; each flag can be set separately afterward.
            IsNowRequired = required;
        }
    }
}
