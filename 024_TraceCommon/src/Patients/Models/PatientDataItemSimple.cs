/*
 * A flat view of one patient visit: HL7 and local visit IDs, full and split name, account and
 * record numbers, birth and admit dates, insurance company and policy, site ID, and an IsValid
 * flag that this class never sets itself.
 */
using System;

namespace Trace.Common.Patients.Models
{
    public class PatientDataItemSimple
    {
        public int? HL7_VisitID { get; set; }
        public int? VisitID { get; set; }
        public string PatientName { get; set; }
        public string PatientLastName { get; set; }

        public string PatientFirstName { get; set; }
        public string PatientAccountNumber { get; set; }
        public string MedicalRecordNumber { get; set; }
        public DateTime? PatientDob { get; set; }
        public DateTime? AdmitDate { get; set; }
        public string InsuranceCompanyName { get; set; }
        public string PolicyNumber { get; set; }
        public string SiteID { get; set; }
        public bool IsValid { get; set; }
    }
}
