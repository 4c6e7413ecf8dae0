/*
 * Fetches one patient's identity, visit and insurance details for a tracking number and patient
 * number, and separately fetches that patient's note. GetIndexedPatient first reads the visit ids
 * linked to the pair. It picks the HL7 visit id when present and the plain visit id otherwise,
 * loads the matching patient row, and hands that row to LoadFromRow, which copies it into a flat
 * object. Every database call sanitizes the connection string first.
 */
using System;
using Trace.Common.Patients.DataAccess;
using LandaRen.Core.Utilities;

namespace Trace.Common.Patients
{
    /// <summary>
    /// Flat copy of a patient row. Text fields hold string.Empty for database nulls, while ids and
    /// dates keep their defaults of 0 or DateTime.MinValue.
    /// </summary>
    public class ConfirmationPatientOnly
    {
        public int VisitID { get; set; }
        public int HL7VisitID { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AccountNumber { get; set; }
        public string MedicalRecordNumber { get; set; }
        public DateTime DOB { get; set; }
        public DateTime AdmitDate { get; set; }
        public string InsuranceCompanyName { get; set; }
        public string PolicyNumber { get; set; }
        public string SiteID { get; set; }

        [Obsolete("Note: replace method with an async getter not using DataSets")]
        public static ConfirmationPatientOnly GetIndexedPatient(int trackingNumber, int patientNumber, string connectionString)
        {
            var ids = PatientDataAccess.GetPatientVisitIds(trackingNumber, patientNumber, connectionString.SanitizeConnectionString());
            // With neither id present there is nothing to look a patient up by, so callers get
            // null.
            if (ids.IsHL7_VisitIDNull() && ids.IsVisitIDNull())
                return null;

            PatientDataSet.PatientsRow patient;

            // The HL7 visit id wins when both are set; for example, an HL7 id of 42 and a visit id
            // of 7 fetch by 42.
            if (!ids.IsHL7_VisitIDNull())
                patient = PatientDataAccess.GetPatientByHL7VisitID(ids.HL7_VisitID, connectionString.SanitizeConnectionString());
            else
                patient = PatientDataAccess.GetPatientByVisitID(ids.VisitID, connectionString.SanitizeConnectionString());

            // If the lookup returns null, LoadFromRow passes that null straight through.
            return LoadFromRow(patient);
        }

        [Obsolete("Note: replace method with an async getter not using DataSets")]
        public static string GetPatientComments(int trackingNumber, int patientNumber, string connectionString)
        {
            return PatientDataAccess.GetPatientNote(trackingNumber, patientNumber, connectionString.SanitizeConnectionString());
        }

        [Obsolete("Note: replace method with an async getter not using DataSets")]
        private static ConfirmationPatientOnly LoadFromRow(PatientDataSet.PatientsRow row)
        {
            if (row == null)
                return null;

            var result = new ConfirmationPatientOnly();
            // Each Is...Null check must come before the typed property, because reading a null
            // column through a typed DataSet property throws. Strings fall back to string.Empty,
            // while AdmitDate, DOB and both ids are simply left unset.
            result.AccountNumber = row.IsPatientAccountNumberNull() ? string.Empty : row.PatientAccountNumber;
            if (!row.IsAdmitDateNull())
                result.AdmitDate = row.AdmitDate;
            if (!row.IsPatientDobNull())
                result.DOB = row.PatientDob;
            result.FirstName = row.IsPatientFirstNameNull() ? string.Empty : row.PatientFirstName;
            result.FullName = row.IsPatientNameNull() ? string.Empty : row.PatientName;
            if (!row.IsHL7_VisitIDNull())
                result.HL7VisitID = row.HL7_VisitID;
            result.InsuranceCompanyName = row.IsInsuranceCompanyNameNull() ? string.Empty : row.InsuranceCompanyName;
            result.LastName = row.IsPatientLastNameNull() ? string.Empty : row.PatientLastName;
            result.MedicalRecordNumber = row.IsMedicalRecordNumberNull() ? string.Empty : row.MedicalRecordNumber;
            result.PolicyNumber = row.IsPolicyNumberNull() ? string.Empty : row.PolicyNumber;
            result.SiteID = row.IsSiteIDNull() ? string.Empty : row.SiteID;
            if (!row.IsVisitIDNull())
                result.VisitID = row.VisitID;
            return result;
        }
    }
}
