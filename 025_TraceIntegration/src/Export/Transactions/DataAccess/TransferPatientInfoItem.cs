using System;
using Trace.Common.CustomFields;

namespace Trace.Integration.Export.Transactions.DataAccess
{
    /// <summary>
    /// One indexed patient of a transaction as the export writes it: into the tag file, the PDF
    /// footer and the fax confirmation page.
    /// </summary>
    public class TransferPatientInfoItem
    {
        public int TrackingNumber { get; set; }
        public int TransferQueueID { get; set; }
        public DateTime TransactionDate { get; set; }
        public string TransactionTeamID { get; set; }
        public int? PatientNumber { get; set; }
        public string PatientID { get; set; }
        public string PatientAccountNumber { get; set; }
        public DateTime? AdmitDate { get; set; }
        public string InsuranceCompanyName { get; set; }
        public string PolicyNumber { get; set; }
        public string PatientName { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string MedicalRecordNumber { get; set; }
        public DateTime? PatientDob { get; set; }
        public string HospitalSiteID { get; set; }
        /// <summary>
        /// Value of the profile's document type custom field.
        /// </summary>
        public string DocType { get; set; }
        public CustomFieldEntry[] CustomFields { get; set; }
    }
}
