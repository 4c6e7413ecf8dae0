/*
 * Reads and writes patient, visit, insurance, order and search data in SQL Server, mostly by
 * calling stored procedures through Dapper. Instance methods use the connection string given to
 * the constructor; the static methods take their own string and pass it through the same
 * SanitizeConnectionString call. Every method opens its own SqlConnection and disposes it before
 * returning, so no connection or transaction spans two calls. Each lookup sets its own rule for
 * zero or several rows: some throw, some return null, some return an empty or invalid-flagged
 * object. The quick index search and the two signature searches send inline parameterized SQL
 * instead of a procedure.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Trace.Common.Patients.Models;
using Trace.Common.Vendors.Docubee.Models;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Common.Patients.DataAccess
{
    /// <summary>
    /// Holds no state other than the processed connection string, so callers can use the static
    /// helpers without an instance and the instance methods without any setup beyond construction.
    /// </summary>
    public class PatientDataAccess
    {
        /// <summary>
        /// Every instance method builds its connections from the value kept here, after
        /// SanitizeConnectionString has run, never from the raw argument.
        /// </summary>
        public PatientDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        private string ConnectionString { get; }

        /// <summary>
        /// SingleOrDefault yields null when the procedure returns no row and throws when it returns
        /// more than one, so the pair of tracking and patient number is expected to identify at
        /// most one page assignment.
        /// </summary>
        public string GetPatientPageAssignment(int trackingNumber,
            int patientNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<string>("VCPatientPages_Retrieve",
                    new
                    {
                        TrackingNumber = trackingNumber,
                        PatientNumber = patientNumber
                    },
                    commandType: CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        /// <summary>
        /// The reader is loaded into an untyped DataTable first and then merged into the typed
        /// PatientsDataTable, so the procedure's columns are matched to the typed schema by name.
        /// </summary>
        public static PatientDataSet.PatientsRow GetPatientByHL7VisitID(int hl7VisitId, string connectionString)
        {
            using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
            using (var reader = conn.ExecuteReader(
                "Patients_GetDataByHL7VisitID",
                new { HL7_VisitID = hl7VisitId },
                commandType: CommandType.StoredProcedure))
            {
                var rawData = new DataTable();
                rawData.Load(reader);

                var result = new PatientDataSet.PatientsDataTable();
                result.Merge(rawData);

                // Indexing row 0 throws when the HL7 visit id matches nothing, so an unknown id
                // surfaces as an exception rather than null; any rows after the first are ignored.
                return result[0];
            }
        }

        /// <summary>
        /// Same load-and-merge path as GetPatientByHL7VisitID, keyed by the internal visit id; the
        /// closing index likewise throws when no row comes back.
        /// </summary>
        public static PatientDataSet.PatientsRow GetPatientByVisitID(int visitId, string connectionString)
        {
            using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
            using (
                var reader = conn.ExecuteReader(
                    "Patients_GetDataByVisitID",
                    new { VisitID = visitId },
                    commandType: CommandType.StoredProcedure))
            {
                var rawData = new DataTable();
                rawData.Load(reader);

                var result = new PatientDataSet.PatientsDataTable();
                result.Merge(rawData);

                return result[0];
            }
        }

        /// <summary>
        /// Returns null when the patient has no note row and throws if the procedure yields more
        /// than one row.
        /// </summary>
        public static string GetPatientNote(int trackingNumber, int patientNumber, string connectionString)
        {
            using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                return conn.Query<string>(
                    "VCNotes_GetNoteForPatient",
                    new
                    {
                        TrackingNumber = trackingNumber,
                        PatientNumber = patientNumber
                    },
                    commandType: CommandType.StoredProcedure
                ).SingleOrDefault();
            }
        }

        /// <summary>
        /// Unlike the two row lookups above, this one does not throw on an empty result; it hands
        /// back a placeholder row instead.
        /// </summary>
        public static PatientDataSet.PatientIdsRow GetPatientVisitIds(int trackingNumber, int patientNumber,
            string connectionString)
        {
            using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
            using (var reader = conn.ExecuteReader(
                "Patients_GetVisitIDs",
                new { TrackingNumber = trackingNumber, PatientNumber = patientNumber },
                commandType: CommandType.StoredProcedure))
            {
                var rawData = new DataTable();
                rawData.Load(reader);

                var result = new PatientDataSet.PatientIdsDataTable();
                result.Merge(rawData);

                // When several rows come back, only the first is used.
                if (result.Count > 0)
                    return result[0];

                // NewPatientIdsRow creates a row that is not added to the table; both id columns
                // are set to null explicitly so a caller testing for null sees no visit, whatever
                // defaults the columns might carry.
                var noRecord = result.NewPatientIdsRow();
                noRecord.SetHL7_VisitIDNull();
                noRecord.SetVisitIDNull();

                return noRecord;
            }
        }

        /// <summary>
        /// Returns the one full visit record for a visit id, or an empty PatientFullVisitData when
        /// anything fails.
        /// </summary>
        internal async Task<PatientFullVisitData> GetFullPatientVisitDetail(int visitId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                try
                {
                    // Single throws when the procedure returns zero rows or more than one, and
                    // that exception lands in the catch below like any database error.
                    return (await conn.QueryAsync<PatientFullVisitData>("Patients_GetFullVisitRecord",
                        new { VisitId = visitId },
                        commandType: CommandType.StoredProcedure)).Single();
                }
                catch (Exception ex)
                {
                    // Every exception is logged under the VoiceConnect application and swallowed,
                    // so a missing visit and a failed query both reach the caller as the same
                    // empty object.
                    Log.LogException(
                        ApplicationEnum.VoiceConnect,
                        "PatientDataAccess.GetFullPatientVisitDetail",
                        $"Unable to get patient visit record for '{visitId}'",
                        ex);

                    return new PatientFullVisitData();
                }
            }
        }

        /// <summary>
        /// Dapper buffers Query results by default, so the whole result is read before the
        /// connection is disposed and the returned sequence can be enumerated afterwards.
        /// </summary>
        internal IEnumerable<IndexedPatientItem> GetPatientVisitIds(int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<IndexedPatientItem>(
                    "VCPatient_GetPatientsIndexedToTransaction",
                    new
                    {
                        TrackingNumber = trackingNumber
                    },
                    commandType: CommandType.StoredProcedure
                );
            }
        }

        /// <summary>
        /// Zero rows yields an empty list without error; any exception is logged and also turns
        /// into an empty list, so callers cannot tell the two apart.
        /// </summary>
        internal async Task<List<PatientFullMasterData>> GetFullPatientMasterDetail(string primaryPatientId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                try
                {
                    return (await conn.QueryAsync<PatientFullMasterData>("Patients_GetFullMasterRecord",
                        new { PrimaryPatientId = primaryPatientId },
                        commandType: CommandType.StoredProcedure)).ToList();
                }
                catch (Exception ex)
                {
                    Log.LogException(
                        ApplicationEnum.VoiceConnect,
                        "PatientDataAccess.GetFullPatientMasterDetail",
                        $"Unable to get patient master record for '{primaryPatientId}'",
                        ex);

                    return new List<PatientFullMasterData>();
                }
            }
        }

        /// <summary>
        /// Single throws unless the procedure returns exactly one visit id, so callers must only
        /// ask for patients already linked to a visit.
        /// </summary>
        internal int GetPatientVisitId(int trackingNumber, int patientNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<int>("Patients_GetVisitId",
                    new
                    {
                        TrackingNumber = trackingNumber,
                        PatientNumber = patientNumber
                    },
                    commandType: CommandType.StoredProcedure).Single();
            }
        }

        /// <summary>
        /// Inserts a patient through InsertPatientData and returns the visit id the procedure
        /// reports through its output parameter.
        /// </summary>
        public int CreatePatientForInternalTranscriptionProcess(
            string firstName,
            string lastName,
            DateTime? dateBirth,
            string mrnNumber,
            DateTime? admitDate,
            string insuranceId,
            string payerInfo,
            string accountNumber,
            string userId
        )
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // Parameters are bound by name, so their order here does not matter to the
                // procedure; null strings or dates are sent as database NULL.
                var parameters = new DynamicParameters();
                parameters.Add("NewLastName", lastName, DbType.AnsiString, ParameterDirection.Input);
                parameters.Add("NewFirstName", firstName, DbType.AnsiString, ParameterDirection.Input);
                parameters.Add("NewAccountNo", accountNumber, DbType.AnsiString, ParameterDirection.Input);
                parameters.Add("NewMRNo", mrnNumber, DbType.AnsiString, ParameterDirection.Input);
                // DateTime? values are typed explicitly as DbType.DateTime so a null date still
                // carries a type for the procedure call.
                parameters.Add("NewDOB", dateBirth, DbType.DateTime, ParameterDirection.Input);
                parameters.Add("NewPolicyNo", insuranceId, DbType.AnsiString, ParameterDirection.Input);
                parameters.Add("NewInsCompName", payerInfo, DbType.AnsiString, ParameterDirection.Input);
                parameters.Add("NewAdmitDate", admitDate, DbType.DateTime, ParameterDirection.Input);
                // Declared as output only, with no input value; the procedure is expected to fill
                // it with the new visit id.
                parameters.Add("NewVisitID", dbType: DbType.Int32, direction: ParameterDirection.Output);
                parameters.Add("UserID", userId, DbType.AnsiString, ParameterDirection.Input);

                conn.Execute("InsertPatientData", parameters, commandType: CommandType.StoredProcedure);
                // The output value exists only after Execute returns, so this read must follow the
                // call; if the procedure sets NewVisitID to 1234, the method returns 1234.
                return parameters.Get<int>("NewVisitID");
            }
        }

        /// <summary>
        /// Calls the same procedure as the overload below but supplies only the HL7 visit id; the
        /// procedure must accept either parameter set.
        /// </summary>
        public List<PatientInsuranceSummmary> GetAdditionalInsuranceSummaries(int hl7VisitId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientInsuranceSummmary>("Patients_GetAdditionalInsuranceSummaries",
                    new { HL7_VisitID = hl7VisitId },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Keys the insurance lookup by primary patient id and account number instead of HL7 visit
        /// id, using the same procedure.
        /// </summary>
        public List<PatientInsuranceSummmary> GetAdditionalInsuranceSummaries(string primaryPatId, string accountNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientInsuranceSummmary>("Patients_GetAdditionalInsuranceSummaries",
                    new { PrimaryPatID = primaryPatId, AccountNumber = accountNumber },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Single throws unless exactly one extended-data row exists for the HL7 visit id.
        /// </summary>
        public PatientExtendedDataItem GetExtendedPatientInformation(int hl7VisitId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientExtendedDataItem>("Patients_GetExtendedData",
                    new { HL7_VisitID = hl7VisitId },
                    commandType: CommandType.StoredProcedure).Single();
            }
        }

        /// <summary>
        /// Returns every insurance row for the HL7 visit; an empty list means none was found.
        /// </summary>
        public List<PatientExtendedInsuranceDataItem> GetExtendedPatientInsuranceInformation(int hl7VisitId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientExtendedInsuranceDataItem>("Patients_GetExtendedInsuranceData",
                    new { HL7_VisitID = hl7VisitId },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Returns every diagnosis row for the HL7 visit; an empty list means none was found.
        /// </summary>
        public List<PatientExtendedDiagnosticItem> GetExtendedPatientDiagnosisInformation(int hl7VisitId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientExtendedDiagnosticItem>("Patients_GetExtendedDiagnosisData",
                    new { HL7_VisitID = hl7VisitId },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Returns null when the HL7 visit has no extended row and throws on more than one.
        /// </summary>
        public Hl7ExtendedPatientData GetHl7ExtendedData(int hlVisitId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<Hl7ExtendedPatientData>("Patients_GetExtendedHl7Data",
                    new { HL7_VisitID = hlVisitId },
                    commandType: CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        /// <summary>
        /// The anonymous property names become the parameter names trackingNumber and patientIndex;
        /// a null patientIndex is sent as NULL, leaving the procedure to decide whether that means
        /// all patients.
        /// </summary>
        public List<PatientDataItemDetail> GetPatientCoreData(int trackingNumber, int? patientIndex)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientDataItemDetail>("vVCPatientData_Retrieve",
                    new { trackingNumber, patientIndex },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Looks up a patient by visit id, HL7 visit id or both, and marks the result valid only
        /// when a row was found.
        /// </summary>
        public PatientDataItemSimple GetPatientCoreData(int? visitId, int? hl7VisitId)
        {
            PatientDataItemSimple result = null;

            using (var conn = new SqlConnection(ConnectionString))
            {
                // When both ids are given, both queries run in this order and the HL7 result
                // replaces the first one, even when it is null: visitId 10 found but hl7VisitId 20
                // not found gives an invalid result.
                if (visitId != null)
                {
                    result = conn.Query<PatientDataItemSimple>("Patients_GetDataByVisitID",
                        new { VisitID = visitId.Value },
                        commandType: CommandType.StoredProcedure).FirstOrDefault();
                }
                if (hl7VisitId != null)
                {
                    result = conn.Query<PatientDataItemSimple>("Patients_GetDataByHL7VisitID",
                        new { HL7_VisitID = hl7VisitId.Value },
                        commandType: CommandType.StoredProcedure).FirstOrDefault();
                }
            }

            // Passing neither id runs no query and also lands here, so callers always get a
            // non-null object and must check IsValid.
            if (result == null)
            {
                return new PatientDataItemSimple { IsValid = false };
            }

            // IsValid is set in code because the procedure's rows do not provide it.
            result.IsValid = true;
            return result;
        }

        /// <summary>
        /// Asynchronous twin of GetPatientCoreData with the same query order and the same rule that
        /// the HL7 lookup, when given, decides the result.
        /// </summary>
        public async Task<PatientDataItemSimple> GetPatientCoreDataAsync(int? visitId, int? hl7VisitId)
        {
            PatientDataItemSimple result = null;

            using (var conn = new SqlConnection(ConnectionString))
            {
                if (visitId != null)
                {
                    result = (await conn.QueryAsync<PatientDataItemSimple>("Patients_GetDataByVisitID",
                        new { VisitID = visitId.Value },
                        commandType: CommandType.StoredProcedure)).FirstOrDefault();
                }
                if (hl7VisitId != null)
                {
                    result = (await conn.QueryAsync<PatientDataItemSimple>("Patients_GetDataByHL7VisitID",
                        new { HL7_VisitID = hl7VisitId.Value },
                        commandType: CommandType.StoredProcedure)).FirstOrDefault();
                }
            }

            if (result == null)
            {
                return new PatientDataItemSimple { IsValid = false };
            }

            result.IsValid = true;
            return result;
        }

        /// <summary>
        /// The explicit Open is not required by Dapper, which opens closed connections itself; here
        /// the connection stays open until the using block disposes it.
        /// </summary>
        public List<PatientSystemIndexedItem> GetPatientDemographicsByHl7Visit(int hl7VisitId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                return conn.Query<PatientSystemIndexedItem>("GetPatientDemographicsByHL7Visit",
                    new { HL7_VisitID = hl7VisitId },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// FirstOrDefault over DateTime? gives null both when the procedure returns no row and when
        /// the discharge date column is NULL.
        /// </summary>
        public DateTime? GetPatientDischargeDate(int visitId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<DateTime?>("Patients_GetDischargeDate",
                    new { VisitID = visitId },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        /// <summary>
        /// Lists summary rows for every patient on the tracking number; see the overload below for
        /// one patient.
        /// </summary>
        public List<PatientSummaryItem> GetPatientSummaryData(int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientSummaryItem>("Patients_GetSummaryInfo",
                    new { trackingNumber },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// SingleOrDefault returns null when the tracking and patient pair has no summary and
        /// throws on more than one row.
        /// </summary>
        public PatientSummaryItem GetPatientSummaryData(int trackingNumber, int patientNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientSummaryItem>("Patients_GetSummaryInfoWithPatient",
                    new
                    {
                        trackingNumber = trackingNumber,
                        patientNumber = patientNumber
                    },
                    commandType: CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        /// <summary>
        /// Reading bool? and falling back to false means no row and a NULL value both report the
        /// patient as not indexed.
        /// </summary>
        public bool IsPatientIndexedToHl7(int trackingNumber, int patientNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<bool?>("Patients_IsPatientIndexedToHl7",
                    new { trackingNumber = trackingNumber, patientNumber = patientNumber },
                    commandType: CommandType.StoredProcedure).SingleOrDefault() ?? false;
            }
        }

        /// <summary>
        /// Asynchronous form of GetPatientSummaryData for a whole tracking number, calling the same
        /// procedure.
        /// </summary>
        public async Task<List<PatientSummaryItem>> GetPatientSummaryDataAsync(int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return (await conn.QueryAsync<PatientSummaryItem>("Patients_GetSummaryInfo",
                    new { trackingNumber },
                    commandType: CommandType.StoredProcedure)).ToList();
            }
        }

        /// <summary>
        /// Same two-id pattern as GetPatientCoreData but against the indexed-patient procedures;
        /// with both ids given, the HL7 result wins even when empty.
        /// </summary>
        public PatientDataItemSimple GetTransactionPatientCoreData(int? visitId, int? hl7VisitId)
        {
            PatientDataItemSimple result = null;

            using (var conn = new SqlConnection(ConnectionString))
            {
                if (visitId != null)
                {
                    result = conn.Query<PatientDataItemSimple>("Patients_GetCoreIndexedPatient",
                        new { VisitID = visitId.Value },
                        commandType: CommandType.StoredProcedure).FirstOrDefault();
                }
                if (hl7VisitId != null)
                {
                    result = conn.Query<PatientDataItemSimple>("Patients_GetCoreH7IndexedPatient",
                        new { HL7_VisitID = hl7VisitId.Value },
                        commandType: CommandType.StoredProcedure).FirstOrDefault();
                }
            }

            // Neither id given, or the deciding query found nothing, yields an object flagged
            // invalid rather than null.
            if (result == null)
            {
                return new PatientDataItemSimple { IsValid = false };
            }

            result.IsValid = true;
            return result;
        }

        /// <summary>
        /// Returns the first patient that matches on both MRN and account number, or on account
        /// number alone when the account is not the literal UNASSIGNED.
        /// </summary>
        public PatientSearchMatchItem QuickSearchPatientsToIndex(string mrn, string accountNo)
        {
            // For mrn M1 and account UNASSIGNED only rows with MRN M1 and account UNASSIGNED
            // match; for account A7 any row with account A7 matches whatever its MRN.
            var query = $@"
SELECT [HL7_VisitID] AS [Hl7VisitId]
      ,[VisitID] AS [VisitId]
      ,[PatLastName] AS [LastName]
      ,[PatFirstName] AS [FirstName]
      ,[PatAcctNo] AS [AccountNumber]
      ,[PatMRNo] AS [MedicalRecordNumber]
      ,[PatDOB] AS [DateOfBirth]
      ,[AdmitDate] AS [AdmitDate]
      ,[InsCompName] AS [InsuranceProvider]
      ,[PolicyNo] AS [InsurancePolicyNumber]
      ,[SiteID] AS [SiteId]
      ,[PatientType] AS [PatientType]
  FROM [aldavo].[dbo].[vSearchPatientsToIndex]
  WHERE (PatMrNo = @Mrn AND PatAcctNo = @AccountNumber) OR (@AccountNumber != 'UNASSIGNED' AND PatAcctNo = @AccountNumber)
";

            using (var conn = new SqlConnection(ConnectionString))
            {
                // The query has no ORDER BY, so when several rows match, which one FirstOrDefault
                // returns is left to the server.
                return conn.Query<PatientSearchMatchItem>(query
                    , new { Mrn = mrn, AccountNumber = accountNo }).FirstOrDefault();
            }
        }

        /// <summary>
        /// Searches HL7 patients within one site: forceSiteId when supplied, otherwise the site
        /// looked up for the user.
        /// </summary>
        public List<PatientSearchMatchItem> SearchHl7Patients(
            PatientQuery query, string userId, string forceSiteId = null)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                string siteId;

                // Only a null forceSiteId triggers the lookup; SingleOrDefault gives null when the
                // user has no site and throws when the procedure returns more than one.
                if (forceSiteId == null)
                {
                    // Attempt to get the site the user has by looking up their home team
                    siteId = conn.Query<string>("Hospital_GetSiteIDFromUserHospital",
                        new { userId }, commandType: CommandType.StoredProcedure).SingleOrDefault();
                }
                else
                {
                    siteId = forceSiteId;
                }

                // No site, whether null from the lookup or an empty forceSiteId, returns an empty
                // list without running the search, so results are never widened beyond a site.
                if (string.IsNullOrEmpty(siteId))
                {
                    return new List<PatientSearchMatchItem>();
                }

                // Null fields in the query object are sent as NULL; how NULL criteria are treated
                // is up to the SearchHL7PatientsToIndex procedure.
                return conn.Query<PatientSearchMatchItem>(
                        "SearchHL7PatientsToIndex",
                        new
                        {
                            firstName = query.FirstName,
                            lastName = query.LastName,
                            MRNo = query.MedicalRecordNumber,
                            accountNo = query.AccountNumber,
                            dob = query.Dob,
                            siteId = siteId,
                            policyNo = query.InsuranceID,
                            payer = query.Payer,
                            admitDate = query.AdmitDate
                        },
                        commandType: CommandType.StoredProcedure)
                    .ToList();
            }
        }

        /// <summary>
        /// Unlike SearchHl7Patients, no site is resolved here; the user id travels inside the query
        /// object to the procedure.
        /// </summary>
        public List<PatientSearchMatchItem> SearchPatients(PatientQuery query)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                return conn.Query<PatientSearchMatchItem>(
                    "SearchPatients_Main",
                    new
                    {
                        firstName = query.FirstName,
                        lastName = query.LastName,
                        MRNo = query.MedicalRecordNumber,
                        accountNo = query.AccountNumber,
                        dob = query.Dob,
                        policyNo = query.InsuranceID,
                        payer = query.Payer,
                        userId = query.UserID
                    },
                    commandType: CommandType.StoredProcedure)
                    .ToList();
            }
        }

        /// <summary>
        /// Returns true when the pair maps to a visit row, passing back its visit id and HL7 visit
        /// id.
        /// </summary>
        public bool TryGetPatientVisit(int trackingNumber, int patientNumber, out int? outVisitId,
            out int? outHl7VisitId)
        {
            // Out parameters must be set on every path; clearing them first makes the false return
            // carry nulls.
            outVisitId = null;
            outHl7VisitId = null;

            using (var conn = new SqlConnection(ConnectionString))
            {
                // The untyped Query returns dynamic rows, and SingleOrDefault throws if the
                // procedure returns more than one row for the pair.
                var result = conn.Query("Patients_GetVisitIDs",
                    new { trackingNumber, patientNumber },
                    commandType: CommandType.StoredProcedure).SingleOrDefault();

                // A found row whose columns are NULL still returns true, with null out values, so
                // callers should check the ids as well as the result.
                if (result != null)
                {
                    outVisitId = result.VisitID;
                    outHl7VisitId = result.HL7_VisitID;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Order searches below each pass a team id with their criteria, so matches are scoped by
        /// team; each returns an empty list when nothing matches.
        /// </summary>
        internal List<PatientOrderMatchItem> SearchOrdersById(string orderID, string teamId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientOrderMatchItem>("HL7_FindPatientOrdersByOrderId",
                    new { OrderID = orderID, TeamID = teamId },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        internal List<PatientOrderMatchItem> SearchOrdersByMrn(string mrn, string teamId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientOrderMatchItem>("HL7_FindPatientOrdersByMrn",
                    new { MRN = mrn, TeamID = teamId },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        internal List<PatientOrderMatchItem> SearchOrdersByAcct(string accountNumber, string teamId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientOrderMatchItem>("HL7_FindPatientOrdersByAcct",
                    new { AccountNo = accountNumber, TeamID = teamId },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// dob is a non-nullable DateTime, so this search always sends a concrete date together
        /// with both name parts.
        /// </summary>
        internal List<PatientOrderMatchItem> SearchOrdersByName(string firstName, string lastName, DateTime dob,
            string teamId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientOrderMatchItem>("HL7_FindPatientOrdersByNameDob",
                    new { FirstName = firstName, LastName = lastName, DOB = dob, TeamID = teamId },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        internal List<PatientOrderMatchItem> SearchOrdersByMrnAcct(string mrn, string accountNumber, string teamId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<PatientOrderMatchItem>("HL7_FindPatientOrdersByMrnAcct",
                    new { MRN = mrn, AccountNo = accountNumber, TeamID = teamId },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Executes User_ChangeHomeTeam for the user and tracking number; RestoreTeamForUser calls
        /// the matching restore procedure.
        /// </summary>
        internal void ChangeTeamForUser(int traceUserId, int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("User_ChangeHomeTeam",
                    new { TraceUserId = traceUserId, TrackingNumber = trackingNumber },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Takes only the user id; nothing is returned to show whether the procedure changed
        /// anything.
        /// </summary>
        internal void RestoreTeamForUser(int traceUserId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("User_RestoreHomeTeam",
                    new { TraceUserId = traceUserId },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Finds up to 250 HL7 patients whose MRN starts with the given text and who have both a
        /// mobile phone and an email, within the sites the user's home team may search.
        /// </summary>
        internal List<TracePatientPhysicianMatchItem> SearchPatientsForSignature(string userId, string mrn)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // The script picks a mode from flags: TeamSearchAcrossMultipleSites set to 1 for
                // the home team gives mode 0 (all team-mapped sites), else the global MultiSite
                // flag gives mode 1 (one hospital site), else MultiSiteByTeam gives mode 1, else
                // mode 2 (all sites); when mode 1 is chosen but no site is found, no mode is set
                // and no rows come back.
                var query =
                    $@"-- Multisite, which is poorly named, restricts a search to a particular site and in this particular query it is setup globally (a specific team search will be done if needed)
DECLARE @Multisite VARCHAR(127)

SELECT @Multisite = Value_1
FROM FlagMaster
WHERE Flag = 'HL7-MultiSite'

-- Look up the user's configuration for whether to omit cancelled visits or not
DECLARE @TeamID VARCHAR(10)

SET @TeamID = (
		SELECT HomeTeam
		FROM aldavo.dbo.rha
		WHERE RHA_ID = @RHAID
		);

-- Note, if team search across sites is enabled, it overrides the setting for multisite (in any form). This will enable selected sites to be returned in a search.
DECLARE @TEAM_SEARCH_ACROSS_SITES VARCHAR(127)

SELECT @TEAM_SEARCH_ACROSS_SITES = Value_1
FROM FlagMaster
WHERE Flag = 'HL7-TeamSearchAcrossMultipleSites'
	AND Team = @TeamID

DECLARE @SITEID VARCHAR(50)
	,@SearchBySite INT;

-- Searching by the HL7_TeamSite_Lookup
IF @TEAM_SEARCH_ACROSS_SITES = '1'
BEGIN
	SET @SearchBySite = 0;
END
		-- If doing HospitalSites_Lookup only
ELSE IF @MULTISITE = '1'
BEGIN
	SELECT @SITEID = SiteID
	FROM HospitalSite_Lookup
	WHERE (
			HospitalID = (
				SELECT HospitalID
				FROM TeamMaster
				WHERE Team = (
						SELECT HomeTeam
						FROM RHA
						WHERE (RHA_ID = @RHAID)
						)
				)
			)

	IF @SITEID <> ''
		SET @SearchBySite = 1
END
ELSE
	-- Searching by HospitalSites_Lookup but instead of it being a generic flag set for the whole Trace system, check by the user's team only
BEGIN
	DECLARE @team VARCHAR(10);

	SELECT @MULTISITE = Value_1
		,@TEAM = Team
	FROM FlagMaster
	WHERE Flag = 'HL7-MultiSiteByTeam'
		AND Team = @TeamID

	IF @MULTISITE = '1'
	BEGIN
		-- The flag is set for this setup, so check team-site table
		SELECT @SITEID = SiteID
		FROM HospitalSite_Lookup
		WHERE (
				HospitalID = (
					SELECT HospitalID
					FROM TeamMaster
					WHERE Team = @TEAM
					)
				)

		IF @SITEID <> ''
			SET @SearchBySite = 1
	END
	ELSE
	BEGIN
		-- Fall back to all HL7 regardless of site
		SET @SearchBySite = 2
	END
END

-- Search by all the team associated mappings
IF @SearchBySite = 0
BEGIN
	SELECT TOP 250 PatFirstName + ' ' + PatLastName AS [Name]
		,PatMRNo AS Mrn
		,PatEmail AS Email
		,PatPhoneMobile AS [Phone]
	FROM HL7_PatientMaster WITH (NOLOCK)
	WHERE PatMRNo LIKE @Mrn + '%'
		AND PatientDataSourceId = 0
		AND SiteID IN (SELECT SiteID FROM HL7_TeamSite_Lookup WHERE TeamId = @TeamId)
		AND PatPhoneMobile is not null
		AND PatEmail is not null
	ORDER BY PatLastName
		,PatFirstName
END

-- Search by a single site defined by @SITEID
IF @SearchBySite = 1
BEGIN
	SELECT TOP 250 PatFirstName + ' ' + PatLastName AS [Name]
		,PatMRNo AS Mrn
		,PatEmail AS Email
		,PatPhoneMobile AS [Phone]
	FROM HL7_PatientMaster WITH (NOLOCK)
	WHERE PatMRNo LIKE @Mrn + '%'
		AND PatientDataSourceId = 0
		AND SiteID = @SITEID
		AND PatPhoneMobile is not null
		AND PatEmail is not null
	ORDER BY PatLastName
		,PatFirstName
END

-- Search across all sites
IF @SearchBySite = 2
BEGIN
	SELECT TOP 250 PatFirstName + ' ' + PatLastName AS [Name]
		,PatMRNo AS Mrn
		,PatEmail AS Email
		,PatPhoneMobile AS [Phone]
	FROM HL7_PatientMaster WITH (NOLOCK)
	WHERE PatMRNo LIKE @Mrn + '%'
		AND PatientDataSourceId = 0
		AND PatPhoneMobile is not null
		AND PatEmail is not null
	ORDER BY PatLastName
		,PatFirstName
END";
                // userId is bound to RHAID, which the script uses to find the home team; the MRN
                // is matched with LIKE, so any wildcard characters it contains act as wildcards.
                return conn.Query<TracePatientPhysicianMatchItem>(query,
                    new { mrn = mrn, RHAID = userId }, commandType: CommandType.Text).ToList();
            }
        }

        /// <summary>
        /// Same site-selection script as the MRN search, but patients are matched by first-name and
        /// last-name prefixes instead of MRN.
        /// </summary>
        internal List<TracePatientPhysicianMatchItem> SearchPatientsForSignature(string userId, string firstName, string lastName)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // As in the MRN variant, a flag that selects a single site yields no rows when no
                // site can be found for the team's hospital.
                var query =
                    $@"-- Multisite, which is poorly named, restricts a search to a particular site and in this particular query it is setup globally (a specific team search will be done if needed)
DECLARE @Multisite VARCHAR(127)

SELECT @Multisite = Value_1
FROM FlagMaster
WHERE Flag = 'HL7-MultiSite'

-- Look up the user's configuration for whether to omit cancelled visits or not
DECLARE @TeamID VARCHAR(10)

SET @TeamID = (
		SELECT HomeTeam
		FROM aldavo.dbo.rha
		WHERE RHA_ID = @RHAID
		);

-- Note, if team search across sites is enabled, it overrides the setting for multisite (in any form). This will enable selected sites to be returned in a search.
DECLARE @TEAM_SEARCH_ACROSS_SITES VARCHAR(127)

SELECT @TEAM_SEARCH_ACROSS_SITES = Value_1
FROM FlagMaster
WHERE Flag = 'HL7-TeamSearchAcrossMultipleSites'
	AND Team = @TeamID

DECLARE @SITEID VARCHAR(50)
	,@SearchBySite INT;

-- Searching by the HL7_TeamSite_Lookup
IF @TEAM_SEARCH_ACROSS_SITES = '1'
BEGIN
	SET @SearchBySite = 0;
END
		-- If doing HospitalSites_Lookup only
ELSE IF @MULTISITE = '1'
BEGIN
	SELECT @SITEID = SiteID
	FROM HospitalSite_Lookup
	WHERE (
			HospitalID = (
				SELECT HospitalID
				FROM TeamMaster
				WHERE Team = (
						SELECT HomeTeam
						FROM RHA
						WHERE (RHA_ID = @RHAID)
						)
				)
			)

	IF @SITEID <> ''
		SET @SearchBySite = 1
END
ELSE
	-- Searching by HospitalSites_Lookup but instead of it being a generic flag set for the whole Trace system, check by the user's team only
BEGIN
	DECLARE @team VARCHAR(10);

	SELECT @MULTISITE = Value_1
		,@TEAM = Team
	FROM FlagMaster
	WHERE Flag = 'HL7-MultiSiteByTeam'
		AND Team = @TeamID

	IF @MULTISITE = '1'
	BEGIN
		-- The flag is set for this setup, so check team-site table
		SELECT @SITEID = SiteID
		FROM HospitalSite_Lookup
		WHERE (
				HospitalID = (
					SELECT HospitalID
					FROM TeamMaster
					WHERE Team = @TEAM
					)
				)

		IF @SITEID <> ''
			SET @SearchBySite = 1
	END
	ELSE
	BEGIN
		-- Fall back to all HL7 regardless of site
		SET @SearchBySite = 2
	END
END

-- Search by all the team associated mappings
IF @SearchBySite = 0
BEGIN
	SELECT TOP 250 PatFirstName + ' ' + PatLastName AS [Name]
		,PatMRNo AS Mrn
		,PatEmail AS Email
		,PatPhoneMobile AS [Phone]
	FROM HL7_PatientMaster WITH (NOLOCK)
	WHERE PatFirstName LIKE @FirstName + '%' and PatLastName LIKE @LastName + '%'
		AND PatientDataSourceId = 0
		AND SiteID IN (SELECT SiteID FROM HL7_TeamSite_Lookup WHERE TeamId = @TeamId)
		AND PatPhoneMobile is not null
		AND PatEmail is not null
	ORDER BY PatLastName
		,PatFirstName
END

-- Search by a single site defined by @SITEID
IF @SearchBySite = 1
BEGIN
	SELECT TOP 250 PatFirstName + ' ' + PatLastName AS [Name]
		,PatMRNo AS Mrn
		,PatEmail AS Email
		,PatPhoneMobile AS [Phone]
	FROM HL7_PatientMaster WITH (NOLOCK)
	WHERE PatFirstName LIKE @FirstName + '%' and PatLastName LIKE @LastName + '%'
		AND PatientDataSourceId = 0
		AND SiteID = @SITEID
		AND PatPhoneMobile is not null
		AND PatEmail is not null
	ORDER BY PatLastName
		,PatFirstName
END

-- Search across all sites
IF @SearchBySite = 2
BEGIN
	SELECT TOP 250 PatFirstName + ' ' + PatLastName AS [Name]
		,PatMRNo AS Mrn
		,PatEmail AS Email
		,PatPhoneMobile AS [Phone]
	FROM HL7_PatientMaster WITH (NOLOCK)
	WHERE PatFirstName LIKE @FirstName + '%' and PatLastName LIKE @LastName + '%'
		AND PatientDataSourceId = 0
		AND PatPhoneMobile is not null
		AND PatEmail is not null
	ORDER BY PatLastName
		,PatFirstName
END";
                // A null first or last name makes its LIKE test unknown, so both name parts must
                // be supplied for any rows to match.
                return conn.Query<TracePatientPhysicianMatchItem>(query,
                    new { firstName = firstName, lastName = lastName, RHAID = userId }, 
                    commandType: CommandType.Text).ToList();
            }
        }

        /// <summary>
        /// fieldId is sent as FieldIndex; the result is null when the patient has no value for that
        /// field and an exception when more than one row comes back.
        /// </summary>
        internal string GetCustomFieldValue(int trackingNumber, int patientNumber, int fieldId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<string>("Patients_LookupCustomFieldValue",
                    new
                    {
                        TrackingNumber = trackingNumber,
                        PatientNumber = patientNumber,
                        FieldIndex = fieldId
                    },
                    commandType: CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        /// <summary>
        /// Single throws unless the procedure returns exactly one order request value for the
        /// tracking and patient pair.
        /// </summary>
        internal int GetOrderRequest(int trackingNumber, int patientNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<int>("Patients_GetOrderRequest",
                    new
                    {
                        TrackingNumber = trackingNumber,
                        PatientNumber = patientNumber
                    },
                    commandType: CommandType.StoredProcedure).Single();
            }
        }
    }
}
