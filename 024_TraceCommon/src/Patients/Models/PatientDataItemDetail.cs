/*
 * Holds one patient entry stored with a tracked item: tracking and patient numbers, visit IDs,
 * name, birth and admit dates, account, insurance and record identifiers, page range, index count
 * and flags. Each property carries the column named in the comment above it, and the nullable
 * types stand for columns that may be empty.
 */
using System;

namespace Trace.Common.Patients.Models
{
    /// <summary>
    /// Marked serializable so that formatters that require the attribute can persist or pass
    /// instances.
    /// </summary>
    [Serializable()]
    public class PatientDataItemDetail
    {
        // APP_TKR
        public int TrackNo { get; set; }

        // PAT_NUM
        public int? PatientNo { get; set; }

        // PAT_HL7_SOURCE
        public bool IsHL7Data { get; set; }

        // PAT_HL7_DATA
        public bool IsEmpty { get; set; }

        /// <summary>
        /// A second visit ID kept apart from VisitID; both are nullable, so either may be absent
        /// for a row.
        /// </summary>
        public int? HL7_VisitID { get; set; }

        // PAT_AID
        public int? VisitID { get; set; }

        // PAT_ID01
        public string PatientID { get; set; }

        // PAT_ACCT_NO
        public string PatientAccountNumber { get; set; }

        // PAT_ADMIT_DATE
        public DateTime? AdmitDate { get; set; }

        // PAT_INS_CO_NAME
        public string InsuranceCompanyName { get; set; }

        // PAT_INS_POLICY_NO
        public string PolicyNumber { get; set; }

        // PAT_NAME_PROV
        public string PatientName { get; set; }

        // PAT_NAME_LAST
        public string PatientLastName { get; set; }

        // PAT_NAME_FIRST
        public string PatientFirstName { get; set; }

        // PAT_ID02
        public string MedicalRecordNumber { get; set; }

        // PAT_BIRTHDATE
        public DateTime? PatientDob { get; set; }

        // APP_PG
        public string PageRange { get; set; }

        // PAT_INDEX_CT
        public int? PatIndexCount { get; set; }

        // PAT_OCR_COMMENT
        public bool? HasComment { get; set; }
    }
}
