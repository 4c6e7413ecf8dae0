/*
 * Search criteria for finding patients by name, account, record number, payer, insurance ID, and
 * birth and admit dates, plus the ID of the user asking.
 */
using System;

namespace Trace.Common.Patients.Models
{
    public class PatientQuery
    {
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string AccountNumber { get; set; }
        public string MedicalRecordNumber { get; set; }
        public string Payer { get; set; }
        public string InsuranceID { get; set; }
        public DateTime? Dob { get; set; }
        public string UserID { get; set; }
        public DateTime? AdmitDate { get; set; }
    }
}
