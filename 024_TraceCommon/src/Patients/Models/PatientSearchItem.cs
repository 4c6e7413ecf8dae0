/*
 * Search input tied to a user, their security groups and their account, with a required begin and
 * end date range, name, record and account numbers, optional admit and birth dates, a relative
 * date text and a validity flag.
 */
using System;
using System.Collections.ObjectModel;

namespace Trace.Common.Patients.Models
{
    [Serializable()]
    public class PatientSearchItem
    {
        public string UserID { get; set; }
        public Collection<string> UserSecurityGroups { get; set; }
        public string UserAccountNumber { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string MedicalRecordNumber { get; set; }
        public string AccountNumber { get; set; }
        public DateTime? AdmitDate { get; set; }
        public DateTime? DOB { get; set; }
        public string RelativeDateValue { get; set; }
        public bool IsValid { get; set; }
    }
}
