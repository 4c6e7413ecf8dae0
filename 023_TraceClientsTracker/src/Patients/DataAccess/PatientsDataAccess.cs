using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using LandaRen.Core.Utilities;
using Trace.Clients.Tracker.Patients.Models;
using Trace.Common.Patients.Models;

namespace Trace.Clients.Tracker.Patients.DataAccess
{
    /// <summary>
    /// Patient data of the Tracker in the Aldavo database. A visit is named by its visit ID or its
    /// HL7 visit ID; either may be null. Every call opens and disposes its own connection.
    /// </summary>
    public class PatientsDataAccess
    {
        public PatientsDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        private string ConnectionString { get; }

        public bool IsPhotoAvailable(int? visitId, int? hl7VisitId)
        {
            return GetPhoto(visitId, hl7VisitId)?.Photo?.Length > 0;
        }

        /// <summary>
        /// The photo and its MIME type; null and an empty type when the visit has no photo.
        /// </summary>
        public byte[] GetPatientPhoto(int? visitId, int? hl7VisitId, out string mimeType)
        {
            var photo = GetPhoto(visitId, hl7VisitId);
            mimeType = photo?.MimeType ?? string.Empty;
            return photo?.Photo;
        }

        /// <summary>
        /// DateTime.MinValue when the visit has no photo.
        /// </summary>
        public DateTime GetPatientPhotoDate(int? visitId, int? hl7VisitId)
        {
            return GetPhoto(visitId, hl7VisitId)?.PhotoDate ?? DateTime.MinValue;
        }

        public bool IsVisitIndexedToTransaction(int? visitId, int? hl7VisitId, int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<int>("Patients_IsVisitIndexedToTransaction",
                    new { VisitId = visitId, HL7VisitId = hl7VisitId, TrackingNumber = trackingNumber },
                    commandType: CommandType.StoredProcedure).FirstOrDefault() > 0;
            }
        }

        /// <summary>
        /// Patients matching the search (names, numbers, dates) that the user's security groups
        /// may see; HL7 patients are included when the server supports HL7.
        /// </summary>
        public async Task<List<PatientListMatchItem>> GetPatientOnlyListingAsync(PatientSearchItem searchItem, bool isHl7Supported)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return (await conn.QueryAsync<PatientListMatchItem>("Tracker_GetPatientOnlyListing",
                    new
                    {
                        UserId = searchItem.UserID,
                        SecGroupList = searchItem.UserSecurityGroups == null ? null : string.Join(",", searchItem.UserSecurityGroups),
                        UserAccountNumber = searchItem.UserAccountNumber,
                        searchItem.BeginDate,
                        searchItem.EndDate,
                        searchItem.LastName,
                        searchItem.FirstName,
                        searchItem.MedicalRecordNumber,
                        searchItem.AccountNumber,
                        searchItem.AdmitDate,
                        searchItem.DOB,
                        IsHl7Supported = isHl7Supported
                    }, commandType: CommandType.StoredProcedure)).ToList();
            }
        }

        /// <summary>
        /// The transactions of a visit (or of one tracking number) that the user's security groups
        /// may see.
        /// </summary>
        public DataTable GetPatientTrackingData(string userId, string[] secGroupList, int? visitId, int? hl7VisitId, int? trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            using (var reader = conn.ExecuteReader("Tracker_GetPatientTrackingData",
                       new
                       {
                           UserId = userId,
                           SecGroupList = secGroupList == null ? null : string.Join(",", secGroupList),
                           VisitId = visitId,
                           HL7VisitId = hl7VisitId,
                           TrackingNumber = trackingNumber
                       }, commandType: CommandType.StoredProcedure))
            {
                var data = new DataTable();
                data.Load(reader);
                return data;
            }
        }

        /// <summary>
        /// Patients that a transaction's patient can be reconciled with. Manual patients are
        /// searched when reconciling a manual patient, and unassigned manual patients only when
        /// that is enabled.
        /// </summary>
        public List<PatientSearchMatchItem> SearchForReconcileEligiblePatients(PatientQuery query, string userId, bool isReconcilingManualPatient, bool isPatientManualUnassignedEnabled)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientSearchMatchItem>("Tracker_SearchReconcileEligiblePatients",
                    new
                    {
                        firstName = query.FirstName,
                        lastName = query.LastName,
                        MRNo = query.MedicalRecordNumber,
                        accountNo = query.AccountNumber,
                        dob = query.Dob,
                        policyNo = query.InsuranceID,
                        payer = query.Payer,
                        admitDate = query.AdmitDate,
                        userId,
                        IsReconcilingManualPatient = isReconcilingManualPatient,
                        IsPatientManualUnassignedEnabled = isPatientManualUnassignedEnabled
                    }, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Stores the pages of the transaction that belong to the patient, as page range text such
        /// as "1-3,5".
        /// </summary>
        public void SetPatientPageRange(int trackingNumber, int patientNumber, string pageAssociations)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("VCPatientPages_Save",
                    new { TrackingNumber = trackingNumber, PatientNumber = patientNumber, PageRange = pageAssociations },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// The stored page range text, or null when the patient has none.
        /// </summary>
        public string PatientPageRangeFound(int trackingNumber, int patientNumber)
        {
            return new Common.Patients.DataAccess.PatientDataAccess(ConnectionString).GetPatientPageAssignment(trackingNumber, patientNumber);
        }

        public string GetAccountNumber(int hl7VisitId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<string>("SELECT PatAcctNo FROM HL7_PatientVisit WHERE VisitID = @HL7VisitId",
                    new { HL7VisitId = hl7VisitId }, commandType: CommandType.Text).FirstOrDefault();
            }
        }

        /// <summary>
        /// The page ranges of every patient of a split fax.
        /// </summary>
        public List<PatientPageRangeItem> GetPatientSplitFaxData(int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientPageRangeItem>("SELECT TrackNo, PatientNo, PageRange FROM VCPatientPages WHERE TrackNo = @TrackingNumber ORDER BY PatientNo",
                    new { TrackingNumber = trackingNumber }, commandType: CommandType.Text).ToList();
            }
        }

        public PatientSiteStatusClass GetVisitExtendedDataForReconcile(int? visitId, int? hl7VisitId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientSiteStatusClass>("Patients_GetVisitExtendedDataForReconcile",
                    new { VisitId = visitId, HL7VisitId = hl7VisitId },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        private PatientPhoto GetPhoto(int? visitId, int? hl7VisitId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientPhoto>("Patients_GetPhoto",
                    new { VisitId = visitId, HL7VisitId = hl7VisitId },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        private class PatientPhoto
        {
            public byte[] Photo { get; set; }
            public string MimeType { get; set; }
            public DateTime? PhotoDate { get; set; }
        }
    }
}
