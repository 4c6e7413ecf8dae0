/*
 * One row of a patient match list: whether it came from HL7 data, HL7 and local visit IDs, name,
 * record number, birth and admit dates, insurance ID and company, account and primary patient IDs,
 * and an hl7ImageMark string.
 */
using System;

namespace Trace.Common.Patients.Models
{
    public class PatientListMatchItem
    {
        public bool IsHL7Data { get; set; }
        public int? HL7_VisitID { get; set; }
        public int? VisitID { get; set; }
        public string PatientLastName { get; set; }
        public string PatientFirstName { get; set; }
        public string MedicalRecordNumber { get; set; }
        public DateTime? PatientDOB { get; set; }
        public string InsuranceID { get; set; }
        public string InsuranceCompanyName { get; set; }
        public DateTime? AdmitDate { get; set; }
        public string AccountNumber { get; set; }
        public string PrimaryPatientID { get; set; }
        public string hl7ImageMark { get; set; }
    }
}
