/*
 * Holds one patient record as plain string properties: names, birth date, account and medical
 * record numbers, admit date, insurance, visit, site and patient type.
 */
namespace Trace.VoiceOnDemand.Windows.Models
{
    class PatientBindingItem
    {
        /// <summary>
        /// This flag is held as text rather than a bool, so any check on it compares strings.
        /// </summary>
        public string IsHl7 { get; set; }
        public string PatientName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DateOfBirth { get; set; }
        public string AccountNumber { get; set; }
        public string MedicalRecordNumber { get; set; }
        public string AdmitDate { get; set; }
        public string InsuranceProvider { get; set; }
        public string InsurancePolicyNumber { get; set; }
        public string VisitID { get; set; }
        public string HL7VisitID { get; set; }
        public string SiteId { get; set; }
        public string PatientType { get; set; }
    }
}
