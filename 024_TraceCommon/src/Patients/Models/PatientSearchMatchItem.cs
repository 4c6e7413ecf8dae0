/*
 * One patient visit returned by a search: name, birth and admit dates, account and record numbers,
 * visit IDs, insurance, patient type, site, visit status and contact details.
 */
using System;

namespace Trace.Common.Patients.Models
{
    [Serializable()]
    public class PatientSearchMatchItem
    {
        public string PatFirstName { get; set; }
        public string PatLastName { get; set; }
        public DateTime? PatDOB { get; set; }
        public string PatAcctNo { get; set; }
        public DateTime? AdmitDate { get; set; }
        public int? VisitID { get; set; }
        public int? HL7_VisitID { get; set; }
        public string PatMRNo { get; set; }
        public string InsCompName { get; set; }
        public string PolicyNo { get; set; }
        public string PatientType { get; set; }
        public string SiteID { get; set; }
        /// <summary>
        /// Uses the same exact ordinal test as the order match: only the literal UNASSIGNED counts,
        /// and null does not.
        /// </summary>
        public bool IsUnassigned => string.Compare(PatAcctNo, "UNASSIGNED", StringComparison.Ordinal) == 0;
        public string VisitStatus { get; set; }
        public string PatPhoneHome { get; set; }
        public string PatPhoneMobile { get; set; }
        public string PatEmail { get; set; }
    }
}
