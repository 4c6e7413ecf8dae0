/*
 * Reads and writes transaction records in SQL Server by tracking number, through Dapper calls on
 * stored procedures and a few inline SQL queries. Every method builds its own SqlConnection from
 * ConnectionString and disposes it before returning, so that string is the only state the methods
 * share. Lookups that find no row mostly return null, a default value or an empty string, while a
 * few use Single or First and throw instead. Several detail lookups load a whole result set into a
 * DataTable and hand back only its first row. Creating a transaction resolves a team, inserts the
 * base record and then assigns permissions, in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Trace.Common.Transactions.Models;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions.DataAccess
{
    /// <summary>
    /// Each method stands alone, so no call has to come before another; the only instance data is
    /// the connection string.
    /// </summary>
    public class TransactionDataAccess
    {
        /// <summary>
        /// Read by every method when it opens a connection. Assigning it after construction stores
        /// the value as given, without the SanitizeConnectionString call the constructor makes.
        /// </summary>
        public string ConnectionString { get; set; }

        public TransactionDataAccess (string connectionString)
        {
            // The result of SanitizeConnectionString, not the raw argument, is what every later
            // query connects with.
            ConnectionString = connectionString.SanitizeConnectionString ();
        }

        public void UpdatePageCountForTransaction (int trackingNumber, int pageCount)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Execute returns an affected-row count, which is discarded, so the caller cannot
                // tell whether any row matched trackingNumber.
                connection.Execute("TransactionPageCount_UpdatePages", new { trackingNumber, pageCount  }, commandType: CommandType.StoredProcedure);
           }
        }

        public int? GetParentTrackingNumber (int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Single throws InvalidOperationException unless exactly one row comes back. A
                // single row holding NULL maps to null through int?, while no row at all throws,
                // unlike GetTransactionSplitParent, which returns null in that case.
                return connection.Query<int?> ("Aldavo_GetParentTrackNo", new { trackingNumber }, commandType : CommandType.StoredProcedure).Single();
             }
        }

        internal TransactionRecord GetTransactionRecord (int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // SingleOrDefault gives null when no record is found and throws if the procedure
                // returns more than one row; columns map to TransactionRecord properties by name.
                return connection.Query<TransactionRecord> ("Aldavo_GetRecord", new { trackingNumber }, commandType : CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        public List<int> GetDescendantTrackingNumbers (int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
              // An empty list, not null, comes back when the procedure returns no rows.
              return connection.Query<int>("Aldavo_GetDescendentTransactions", new { trackingNumber }, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        public string GetSubType (int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Null when no row comes back; more than one row throws.
                return connection.Query<string> ("Aldavo_GetSubTransactionType", new { trackingNumber }, commandType : CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        public string GetTransactionTeam (int trackingNumber)
        {
            string teamId;

            try
            {
                using (var conn = new SqlConnection (ConnectionString))
                {
                    // The stored procedure is tried first. Any exception from it, including
                    // SingleOrDefault seeing several rows, sends control to the catch block.
                    teamId = conn.Query<string>("Aldavo_GetTransactionTeam", 
                        new { trackingNumber }, 
                        commandType: CommandType.StoredProcedure).SingleOrDefault ();
                }
            }
            catch
            {
                // Fallback reads the team column straight from the table by TrackNo. Exceptions
                // raised here are not caught and reach the caller.
                var query = @"SELECT TranTeam FROM Aldavo.dbo.Aldavo WHERE TrackNo = @TrackingNumber";
                using (var conn = new SqlConnection (ConnectionString))
                {
                    teamId = conn.Query<string>(query,
                        new { trackingNumber },
                        commandType: CommandType.Text).SingleOrDefault ();
                }
            }

            // Concatenating with string.Empty turns a null teamId into "", so callers get an empty
            // string rather than null when no row is found; a found value such as "T1" passes
            // through unchanged.
            return teamId + string.Empty;
        }

        public async Task<string> GetTransactionTeamAsync (int trackingNumber)
        {
            string teamId;

            try
            {
                using (var conn = new SqlConnection (ConnectionString))
                {
                    // Same procedure-then-inline-SQL fallback as GetTransactionTeam, but awaited;
                    // an exception from the awaited query is still caught by the surrounding
                    // catch.
                    var data = await conn.QueryAsync<string>("Aldavo_GetTransactionTeam", 
                        new { trackingNumber }, 
                        commandType: CommandType.StoredProcedure);
                    teamId = data.SingleOrDefault ();
                }
            }
            catch
            {
                var query = @"SELECT TranTeam FROM Aldavo.dbo.Aldavo WHERE TrackNo = @TrackingNumber";
                using (var conn = new SqlConnection (ConnectionString))
                {
                    var data = await conn.QueryAsync<string>(query,
                        new { trackingNumber },
                        commandType: CommandType.Text);

                    teamId = data.SingleOrDefault ();
                }
            }

            // Same null-to-empty-string rule as the synchronous version.
            return teamId + string.Empty;
        }

        public async Task<(string TeamReportId, string HospitalId)> GetTransactionTeamAndHospitalAsync (int trackingNumber)
        {
            // The inner join drops the row when TranTeam has no matching TeamMaster.Team, so such
            // a transaction yields no row at all.
            var query = @"select v.TranTeam as TeamId, t.HospitalID
from aldavo.dbo.Aldavo v
inner join aldavo.dbo.TeamMaster t
on v.TranTeam = t.Team
where TrackNo = @TrackingNumber";
            using (var conn = new SqlConnection (ConnectionString))
            {
                // QueryFirstAsync throws InvalidOperationException when there is no row and takes
                // the first when there are several. The tuple is filled by column position, TeamId
                // then HospitalID, so reordering the select list would swap the two values.
                var result = await conn.QueryFirstAsync<(string, string)>(query,
                    new { trackingNumber },
                    commandType: CommandType.Text);

                return (result.Item1, result.Item2);
            }
        }

        public int GetTrackingNumber (string rhaId)
        {
            // One DynamicParameters object is reused on every loop pass, and the output TrackNo is
            // read back from it after each call. RHA_ID is sent as a non-Unicode string.
            var parameters = new DynamicParameters();
            parameters.Add("RHA_ID", rhaId, DbType.AnsiString, ParameterDirection.Input);
            parameters.Add("TrackNo", dbType: DbType.Int32, direction: ParameterDirection.Output);

            var trackingNumber = 0;
            // Counts the calls made so far, starting at zero.
            var maxAttempts = 0;

            using (var connection = new SqlConnection (ConnectionString))
            {
                // Calls the procedure until it yields a nonzero number or 50 calls have been made.
                // For example, if the first call yields 0 and the second 4812, the loop runs twice
                // and returns 4812; if all 50 yield 0, the method returns 0.
                while (trackingNumber == 0 && maxAttempts < 50)
                {
                    connection.Execute("dbo.GetTrackNo", 
                        parameters, 
                        commandType: CommandType.StoredProcedure);
                    
                    trackingNumber = parameters.Get<int>("TrackNo");
                    
                    maxAttempts ++;
                }

                return trackingNumber;
            }
        }

        public string GetMediaFilePath (int serverId)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Looks up by serverId, not by tracking number; null when no row comes back.
                return connection.Query<string> ("System_GetTrackNoDir", new { serverId }, commandType: CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        public Tuple<string, string> GetTransactionAndSubTransactionType (int trackingNumber)
        {
            // -1 returns a pair of empty strings without a database call, the same result as when
            // no row is found.
            if (trackingNumber == -1) {
                return new Tuple<string, string> (string.Empty, string.Empty);
            }

            using (var connection = new SqlConnection (ConnectionString)) {
                // The untyped Query returns dynamic rows, so TranType and SubTranType are resolved
                // by column name at run time rather than checked at compile time.
                var result = connection.Query ("Aldavo_GetTransactionTypeBoth", new { trackingNumber }, commandType: CommandType.StoredProcedure).SingleOrDefault ();
                if (result != null) {
                    return new Tuple<string, string> (result.TranType, result.SubTranType);
                }
                return new Tuple<string, string> (string.Empty, string.Empty);
            }
        }

        public (string TransactionType, string SubTransactionType, string Status)
            GetTranAndSubTypeWithStatus(int trackingNumber)
        {
            // As in GetTransactionAndSubTransactionType, -1 returns empty strings without
            // querying.
            if (trackingNumber == -1)
            {
                return (string.Empty, string.Empty, string.Empty);
            }

            using (var connection = new SqlConnection(ConnectionString))
            {
                var transaction = connection.Query("Aldavo_GetTranSubTypeStatus", 
                        new { trackingNumber }, 
                        commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();

                if (transaction != null)
                {
                    // Assigning the dynamic members to string locals converts them at run time. A
                    // NULL column comes back as null, not as the empty string used for the no-row
                    // case.
                    string tranType = transaction.TranType;
                    string subTranType = transaction.SubTranType;
                    string status = transaction.Status;

                    return (TransactionType: tranType, 
                        SubTransactionType: subTranType, 
                        Status: status);
                }

                return (string.Empty, string.Empty, string.Empty);
            }
        }

        public string GetAldavoTransactionType (int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Null when no row comes back; more than one row throws.
                return connection.Query<string> ("Aldavo_GetTransactionType", new { trackingNumber }, commandType: CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        public DocumentDetails GetDocumentDetails (int trackingNumber, string userId)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // First throws InvalidOperationException when the procedure returns no row, unlike
                // the SingleOrDefault lookups here; any rows after the first are ignored.
                return connection.Query<DocumentDetails> ("Transaction_GetDetails_Document", new { trackingNumber, userId }, commandType: CommandType.StoredProcedure).First();
            }
        }

        public DataRow GetVoiceAutoRecordDetails (int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // The reader is loaded in full into a DataTable before the reader and connection
                // are disposed, so the returned row can still be read afterwards and still belongs
                // to that table.
                using (var reader = connection.ExecuteReader ("Transaction_GetDetails_AutoRecord", new { trackingNumber }, commandType: CommandType.StoredProcedure)) {
                    var dataTable = new DataTable ();
                    dataTable.Load (reader);
                    // No row gives null; otherwise only the first row is returned and any others
                    // are dropped.
                    if (dataTable.Rows.Count == 0) {
                        return null;
                    }
                    return dataTable.Rows[0];
                }
            }
        }

        public DataRow GetVoiceAnywhereDetails (string userId, int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Same load-then-first-row pattern as GetVoiceAutoRecordDetails, passing userId as
                // well.
                using (var reader = connection.ExecuteReader ("Transaction_GetDetails_MC", new { trackingNumber, userId }, commandType: CommandType.StoredProcedure)) {
                    var dataTable = new DataTable ();
                    dataTable.Load (reader);
                    if (dataTable.Rows.Count == 0) {
                        return null;
                    }
                    return dataTable.Rows[0];
                }
            }
        }

        public DataRow GetFaxCertDetails (int trackingNumber, string userId)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // This overload passes userId and calls a different procedure from the one taking
                // only trackingNumber; both return null or the first row.
                using (var reader = connection.ExecuteReader ("Transaction_GetDetails_FaxUser", new { trackingNumber, userId }, commandType: CommandType.StoredProcedure)) {
                    var dataTable = new DataTable ();
                    dataTable.Load (reader);
                    if (dataTable.Rows.Count == 0) {
                        return null;
                    }
                    return dataTable.Rows[0];
                }
            }
        }

        public DataRow GetFaxCertDetails (int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Same null-or-first-row result, with trackingNumber as the only parameter.
                using (var reader = connection.ExecuteReader ("Transaction_GetDetails_Fax", new { trackingNumber }, commandType: CommandType.StoredProcedure)) {
                    var dataTable = new DataTable ();
                    dataTable.Load (reader);
                    if (dataTable.Rows.Count == 0) {
                        return null;
                    }
                    return dataTable.Rows[0];
                }
            }
        }

        public DataRow GetSelfCertDetails (int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Uses the VoiCentral_GetStatus procedure rather than a Transaction_GetDetails
                // one, with the same null-or-first-row result.
                using (var reader = connection.ExecuteReader ("VoiCentral_GetStatus", new { trackingNumber }, commandType: CommandType.StoredProcedure)) {
                    var dataTable = new DataTable ();
                    dataTable.Load (reader);
                    if (dataTable.Rows.Count == 0) {
                        return null;
                    }
                    return dataTable.Rows[0];
                }
            }
        }

        public DataRow GetVoiceOnDemandDetails(string userId, int trackingNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // Same load-then-first-row pattern, passing userId with the tracking number.
                using (var reader = connection.ExecuteReader("Transaction_GetDetails_PCCall", new { trackingNumber, userId }, commandType: CommandType.StoredProcedure))
                {
                    var dataTable = new DataTable();
                    dataTable.Load(reader);
                    if (dataTable.Rows.Count == 0)
                    {
                        return null;
                    }
                    return dataTable.Rows[0];
                }
            }
        }

        public DataRow GetGaltaTecDetails (string userId, int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Same load-then-first-row pattern, passing userId with the tracking number.
                using (var reader = connection.ExecuteReader ("Transaction_GetDetails_GaltaTec", new { trackingNumber, userId }, commandType: CommandType.StoredProcedure)) {
                    var dataTable = new DataTable ();
                    dataTable.Load (reader);
                    if (dataTable.Rows.Count == 0) {
                        return null;
                    }
                    return dataTable.Rows[0];
                }
            }
        }

        public string GetTeamCreator (int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Calls the same procedure as GetTransactionTeam but has no inline-SQL fallback,
                // so errors propagate; a missing row or NULL value becomes an empty string.
                return connection
                           .Query<string> ("Aldavo_GetTransactionTeam", new { trackingNumber }, commandType : CommandType.StoredProcedure)
                           .SingleOrDefault () + string.Empty;
            }
        }

        public string GetTransactionUserID (int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Returns null when no row comes back, with no empty-string conversion, unlike
                // GetTransactionStatus.
                return connection.Query<string> ("Aldavo_GetEnteredByUser", new { trackingNumber }, commandType: CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        public string GetTransactionStatus (int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // A missing row or NULL status becomes "" through the concatenation.
                return connection.Query<string> ("Aldavo_GetStatus", new { trackingNumber }, commandType : CommandType.StoredProcedure).SingleOrDefault () + string.Empty;
            }
        }

        public void SetUserID (int trackingNumber, string userId)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // The affected-row count is ignored; exceptions from the procedure reach the
                // caller.
                connection.Execute ("Transaction_SetUserID", new { trackingNumber, userId }, commandType: CommandType.StoredProcedure);
            }
        }

        public void SetTeamID (int trackingNumber, string teamId)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                connection.Execute ("Transaction_SetTeamID", new { trackingNumber, teamId }, commandType: CommandType.StoredProcedure);
            }
        }

        public void AssignSecurityGroup (int trackingNumber, string secGroupId)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                connection.Execute ("Transaction_AssignSecurityGroup", new { trackingNumber, secGroupId }, commandType: CommandType.StoredProcedure);
            }
        }

        public int GetActiveConsentFormTrackingNumber (string patientId, string siteId, int excludeTrackingNumber)
        {
            // Finds the state of the given site, so that the second query can search every site in
            // that state.
            var siteStateQuery = @"SELECT TOP 1 SiteState FROM HL7_SiteLookup WHERE SiteID = @SiteID";
            // Picks a visible UCF-subtype transaction for the same primary patient at any site in
            // that state, other than excludeTrackingNumber; COALESCE turns no match into 0. TOP 1
            // has no ORDER BY, so when several match, any one of them may come back.
            var trackingNumberQuery = @"SELECT COALESCE((SELECT TOP 1 v.TrackNo FROM Aldavo v JOIN VCPatient vcp ON v.TrackNo = vcp.TrackNo AND v.SubTranType = 'UCF' JOIN HL7_PatientVisit hlp on vcp.VisitID = hlp.VisitID AND hlp.PrimaryPatID = @PrimaryPatID AND hlp.SiteID IN(SELECT SiteID FROM HL7_SiteLookup WHERE SiteState = @SiteState) WHERE v.TrackNo <> @ExcludeTrackingNumber AND v.IsHidden = 0), 0)";

            using (var connection = new SqlConnection (ConnectionString)) {
                // Both queries use one connection object, which Dapper opens and closes around
                // each call. An unknown site leaves siteState null, the subquery then compares
                // SiteState = NULL, which matches nothing under SQL's default null handling, and
                // the method returns 0.
                string siteState = connection
                                       .Query<string> (siteStateQuery, new { siteId }, commandType : CommandType.Text)
                                       .SingleOrDefault ();
                // The anonymous member primaryPatId supplies @PrimaryPatID; the other members
                // match their parameters by name.
                return connection
                           .Query<int> (trackingNumberQuery, new { primaryPatId = patientId, siteState, excludeTrackingNumber }, commandType : CommandType.Text)
                           .SingleOrDefault ();
            }
        }

        public int? GetTransactionSplitParent (int childTrackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Null when no split-parent row exists; more than one row throws.
                return connection.Query<int?> ("Transaction_GetParentFromSplit", new { childTrackingNumber }, commandType : CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        public CoreTransactionInfo GetCoreTransactionInfo (int trackingNumber)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Null when the procedure returns no row.
                return connection.Query<CoreTransactionInfo>("Aldavo_GetTransactionInfo", new { trackingNumber }, commandType: CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        public void SetHiddenValue (int trackingNumber, bool isHidden)
        {
            using (var connection = new SqlConnection (ConnectionString)) {
                connection.Execute ("TransactionStatus_MarkHidden", new { trackingNumber, isHidden }, commandType: CommandType.StoredProcedure);
            }
        }

        public bool TransactionHasMovie (int trackingNumber)
        {
            try
            {
                using (var connection = new SqlConnection (ConnectionString)) {
                    // FirstOrDefault gives 0 when no row comes back. Any count above zero means
                    // true, so 3 gives true and 0 gives false.
                    return connection
                           .Query<int> ("Aldavo_HasMovie", new { trackingNumber }, commandType : CommandType.StoredProcedure)
                           .FirstOrDefault () > 0;
               }
            }
            catch (System.Exception)
            {
                // Any exception, such as a connection failure, also gives false, so false covers
                // both no movie and a failed lookup.
                return false;
            }
        }

        internal void CreateTransaction (int serverId, string appCode, string transactionType, string subType, int trackingNumber, string userId, string tranTeam, int serverID, string transactionStatus)
        {
            // Captured once so that entryTime, entryDate, entryTimeText and systemEntryTime all
            // describe the same local moment; a time of 14:05:09 becomes entryTimeText "140509"
            // under the 24-hour HH format.
            var entryTime = System.DateTime.Now;

            using (var connection = new SqlConnection (ConnectionString)) {
                // A null or empty team is replaced by the user's home team before either procedure
                // runs, since both use tranTeam. Single throws unless exactly one home-team row
                // comes back, which stops creation before anything is written.
                if (string.IsNullOrEmpty (tranTeam)) {
                    tranTeam = connection.Query<string> ("Rha_GetUserHomeTeam", new { userId }, commandType: CommandType.StoredProcedure).Single();
                }

                // receivedTestFile is always sent as "Y", and status comes from transactionStatus.
                connection.Execute ("[dbo].[Transaction_CreateNewBaseTransaction]", new {
                    trackingNumber,
                    transactionType,
                    subType,
                    receivedTestFile = "Y",
                    status = transactionStatus,
                    userId,
                    serverId,
                    entryTime,
                    entryDate = entryTime.ToString ("yyyyMMdd"),
                    entryTimeText = entryTime.ToString ("HHmmss"),
                    appCode,
                    tranTeam,
                    systemEntryTime = entryTime,
                }, commandType: CommandType.StoredProcedure);

                // Runs after the base record exists, granting access by the resolved team and
                // passing appCode as the security group ID.
                connection.Execute ("[dbo].[AssignPermissions]", new { trackingNumber, TeamID = tranTeam, SecurityGroupID = appCode }, commandType: CommandType.StoredProcedure);
            }
        }

        internal TransactionDocumentIndexingTrainingStatus GetTransactionDocumentIndexingTrainingStatus (int trackingNumber, int page)
        {
            try {
                using (var connection = new SqlConnection (ConnectionString)) {
                    const string storedProcedureName = "DocumentIndexingTrainingRequests_GetByTrackingNumberAndPage";
                    // No matching row gives the enum's default, the member with value 0, whereas
                    // any exception is turned into Unknown by the catch block.
                    return connection
                        .Query<TransactionDocumentIndexingTrainingStatus>(storedProcedureName, new { trackingNumber, page },
                            commandType: CommandType.StoredProcedure)
                        .FirstOrDefault();
                }
            }
            catch {
                return TransactionDocumentIndexingTrainingStatus.Unknown;
            }
        }

        internal void SetTransactionDocumentIndexingTrainingStatus (string userId, int trackingNumber, int page, TransactionDocumentIndexingTrainingStatus status,
            string trainAction, string fieldsToExtract, string indexerNote) {
            try
            {
                using (var connection = new SqlConnection (ConnectionString)) {
                    const string storedProcedureName = "DocumentIndexingTrainingRequests_InsertOrUpdate";
                    // Dapper sends the status enum as its underlying integer. The empty catch
                    // swallows every exception, so callers get no sign that the insert or update
                    // did not happen.
                    connection.Execute(storedProcedureName, new { trackingNumber, page, userId, status, trainAction, fieldsToExtract, indexerNote }, commandType: CommandType.StoredProcedure);
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets transaction source for both new transactions and updating parent or origin info.
        /// </summary>
        internal void SetTransactionSource(int origin, int trackingNumber, int? parentTrackingNumber, string identifier, string extendedData, System.DateTime? created) {
            using (var connection = new SqlConnection (ConnectionString)) {
                // A null parentTrackingNumber or created goes to the procedure as a database NULL.
                connection.Execute("Transaction_SetTransactionSource", new { origin, trackingNumber, parentTrackingNumber, identifier, extendedData, created }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Updates the parent of the transaction source.
        /// </summary>
        internal void UpdateTransactionSourceParent(int trackingNumber, int parentTrackingNumber) {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Only the tracking number and its new parent are sent; any exception reaches the
                // caller.
                connection.Execute("Transaction_UpdateTransactionSourceParent", new { trackingNumber, parentTrackingNumber }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Updates the origin of the transaction source.
        /// </summary>
        internal void UpdateTransactionSourceOrigin(int trackingNumber, int origin) {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Only the tracking number and its new origin are sent; any exception reaches the
                // caller.
                connection.Execute("Transaction_UpdateTransactionSourceOrigin", new { trackingNumber, origin }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Returns true when VCPatient.RulesAndValidationPassed = true, or when it's NULL.  NULL is treated as true by design.
        /// </summary>
        public bool HasTransactionRulesAndValidationPassed(int trackingNumber, int patientNumber) {
            using (var connection = new SqlConnection (ConnectionString)) {
                // Filters by tracking number and patient number together. No matching row gives
                // null from SingleOrDefault, and two or more matching rows throw.
                const string query = "SELECT RulesAndValidationPassed FROM VCPatient WHERE TrackNo = @TrackingNumber AND PatientNo = @PatientNumber";
                var result = connection.Query<bool?>(query, new { trackingNumber, patientNumber }, commandType: CommandType.Text).SingleOrDefault();
                // A null result gives true, true gives true and false gives false, so a missing
                // row counts as passed as well.
                return !result.HasValue || result.Value;
            }
        }
    }
}
