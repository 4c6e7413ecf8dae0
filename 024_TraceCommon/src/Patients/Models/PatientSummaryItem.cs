/*
 * Sums up one indexed patient on a tracked item: tracking and patient numbers, HL7 and local visit
 * IDs, identifiers, name, birth and admit dates, insurance, page range, patient type and service
 * code, completion date, a total of indexed patients, and whether the patient was exported.
 */
using System;

namespace Trace.Common.Patients.Models
{
    public class PatientSummaryItem
    {
        public int TrackNo { get; set; }
        public int PatientNo { get; set; }
        public int? Hl7_VisitId { get; set; }
        public int? VisitId { get; set; }
        public string PatientId { get; set; }
        public string PatientAccountNumber { get; set; }
        public DateTime? AdmitDate { get; set; }
        public string InsuranceCompanyName { get; set; }
        public string PolicyNumber { get; set; }
        public string PatientLastName { get; set; }
        public string PatientFirstName { get; set; }
        public string MedicalRecordNumber { get; set; }
        public DateTime? PatientDob { get; set; }
        public string PageRange { get; set; }
        public string PatientType { get; set; }
        public string ServiceCode { get; set; }
        public DateTime? DateCompleted { get; set; }
        public int TotalIndexedPatients { get; set; }
        public bool IsPatientExported { get; set; }
    }
}
