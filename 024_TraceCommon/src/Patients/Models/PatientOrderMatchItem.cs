/*
 * One order matched to a patient: the patient's name, birth date, account and record numbers,
 * insurance and HL7 visit ID, together with the order's ID, type, provider, procedure, patient
 * type and site.
 */
using System;

namespace Trace.Common.Patients.Models
{
    [Serializable()]
    public class PatientOrderMatchItem
    {
        public string PatFirstName { get; set; }
        public string PatLastName { get; set; }
        public string InsCompName { get; set; }
        public string PolicyNo { get; set; }
        public DateTime? PatDOB { get; set; }
        public string PatAcctNo { get; set; }
        public int? HL7_VisitID { get; set; }
        public string PatMRNo { get; set; }
        public string OrderID { get; set; }
        public string OrderType { get; set; }
        public string ProviderName { get; set; }
        public string ProcedureName { get; set; }
        public string PatientType { get; set; }
        public string SiteID { get; set; }
        /// <summary>
        /// True only for the exact, case-sensitive account number UNASSIGNED; a null account number
        /// gives false.
        /// </summary>
        public bool IsUnassigned => string.Compare(PatAcctNo, "UNASSIGNED", StringComparison.Ordinal) == 0;
    }
}
