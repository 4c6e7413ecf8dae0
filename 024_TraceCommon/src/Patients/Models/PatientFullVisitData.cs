/*
 * Holds the full set of values for one patient visit: patient, account, pre-admit, alternate visit
 * and site identifiers, admit type, patient class, service and financial class, the admitting,
 * attending and referring doctors' names and IDs, admit and discharge dates, three user text
 * fields, a record status, and created and modified stamps.
 */
using System;

namespace Trace.Common.Patients.Models
{
    public class PatientFullVisitData
    {
        public string PrimaryPatID { get; set; }
        public string PatAcctNo { get; set; }
        public string AdmitType { get; set; }
        public string PreAdmitNo { get; set; }
        public string RefDocLName { get; set; }
        public string RefDocFName { get; set; }
        public string PatientType { get; set; }
        public string FinancialClass { get; set; }
        public DateTime? AdmitDate { get; set; }
        public DateTime? DischargeDate { get; set; }
        public string AltVisitID { get; set; }
        public string AdmitDocFName { get; set; }
        public string AdmitDocLName { get; set; }
        public string AdmitDocID { get; set; }
        public string AttendingDocFName { get; set; }
        public string AttendingDocLName { get; set; }
        public string AttendingDocID { get; set; }
        public string HarAcctNo { get; set; }
        public string PatientClass { get; set; }
        public string Service { get; set; }
        public string SiteID { get; set; }
        /// <summary>
        /// A non-nullable short, so it reads 0 when never set rather than null, unlike the status
        /// ID and dates below.
        /// </summary>
        public short PatientDataSourceId { get; set; }
        public string User1 { get; set; }
        public string User2 { get; set; }
        public string User3 { get; set; }
        public string RefDocID { get; set; }
        public int? RecordStatusId { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
    }
}
