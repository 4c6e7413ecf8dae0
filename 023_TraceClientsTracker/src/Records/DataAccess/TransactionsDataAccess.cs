/*
 * Wraps the stored procedures and inline SQL that read and change tracked transactions: their
 * snooze, hidden, completion and indexing status, security groups, split copies, printing and user
 * lookups. Each method opens its own SqlConnection from the one connection string fixed in the
 * constructor and disposes it on return. The class keeps no other state, so its methods can be
 * called in any order. Dapper binds parameters from anonymous objects by member name and maps
 * result columns onto the DTO types. No method catches exceptions, so database errors reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using System.Data.SqlClient;
using Trace.Clients.Tracker.Records.Models;
using Trace.Clients.Tracker.Patients.Models;
using Trace.Common.Transactions;
using LandaRen.Core;
using LandaRen.Core.Utilities;
using System.Data;

namespace Trace.Clients.Tracker.Records.DataAccess
{
    public class TransactionsDataAccess
    {
        /// <summary>
        /// The incoming string passes through SanitizeConnectionString once and the result is kept;
        /// pointing at a different database takes a new instance.
        /// </summary>
        public TransactionsDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        /// <summary>
        /// Get-only and set only in the constructor, so every call uses the same value.
        /// </summary>
        string ConnectionString { get; }

        /// <summary>
        /// The anonymous object takes its member names from the parameters, and those names become
        /// the procedure's argument names, so renaming a parameter changes what the procedure
        /// receives. Only the first returned row is mapped, and null comes back when there are no
        /// rows.
        /// </summary>
        public TrackerTransactionDetailDto GetTransactionDetail(int trackingNumber, int traceUserId, string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                var list = conn.Query<TrackerTransactionDetailDto>("Tracker_GetTransactionDetailForDisplay",
                    new { trackingNumber, traceUserId, userId }, commandType: CommandType.StoredProcedure);

                return list.FirstOrDefault();
            }
        }

        /// <summary>
        /// Follows the same pattern as GetTransactionDetail: the first row is mapped, or null is
        /// returned when there are no rows.
        /// </summary>
        public TrackerBaseDetailForPatientDisplayDto TrackerBaseDetailForPatientDisplay(int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                var list = conn.Query<TrackerBaseDetailForPatientDisplayDto>("Tracker_GetBaseDetailForPatientDisplay",
                    new { TrackingNumber = trackingNumber }, commandType: CommandType.StoredProcedure);

                return list.FirstOrDefault();
            }
        }

        /// <summary>
        /// Never returns null. When the procedure yields no row, it returns a setting with
        /// IsSnoozed false and no DateSnooze, so callers can read the flags directly.
        /// </summary>
        public SnoozeSetting GetSnoozeStatus(int trackingNumber)
        {
            SnoozeSetting defaultSetting = new SnoozeSetting { IsSnoozed = false, DateSnooze = null };

            using (var conn = new SqlConnection(ConnectionString))
            {
                SnoozeSetting snoozeSetting =
                    conn.Query<SnoozeSetting>("TransactionStatus_GetSnoozeStatus",
                        new { TrackingNumber = trackingNumber }, commandType: CommandType.StoredProcedure).FirstOrDefault();

                if (snoozeSetting == null)
                {
                    return defaultSetting;
                }
                else
                {
                    return snoozeSetting;
                }
            }
        }

        /// <summary>
        /// The flag and the date are forwarded as given, with no check that they agree; a null date
        /// goes to the procedure as a database NULL.
        /// </summary>
        public void SetSnooze(int trackingNumber, bool isSetSnooze, DateTime? snoozeDate)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("TransactionStatus_SetSnooze", new
                {
                    TrackingNumber = trackingNumber,
                    IsSnoozed = isSetSnooze,
                    DateSnooze = snoozeDate
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Inserts the document transaction row, then assigns team permissions, as two separate
        /// procedure calls on one connection. They are not wrapped in a database transaction: if
        /// the first call throws, the second never runs, and a failure in the second does not undo
        /// the first. Status defaults to "Complete".
        /// </summary>
        public void CreateTransaction(ApplicationEnum application, string subType, int trackingNumber, string userId, string homeTeam, int serverId, string status = "Complete")
        {
            // One local timestamp feeds TranDate, ReceiveDate, ReceiveTime, LookupDate and
            // PatientInfoXmlCreateDate, so all of them agree.
            var now = DateTime.Now;

            using (var conn = new SqlConnection(ConnectionString))
            {
                // UnLink parses as ((application == DemDictate) & (subType == "DM")) ? "N" : "Y",
                // because == binds tighter than & and & binds tighter than ?:. Only that exact
                // pair gives "N"; DemDictate with "dm" still gives "Y", because the string
                // comparison is case-sensitive. ReceiveDate and ReceiveTime are the same instant
                // written as yyyyMMdd and 24-hour HHmmss text.
                conn.Execute("[dbo].[Import_CreateDocumentTransaction]", new
                {
                    TrackingNumber = trackingNumber,
                    Type = Transaction.GetTransactionType(application),
                    SubType = subType,
                    UnLink = application == ApplicationEnum.DemDictate & subType == "DM" ? "N" : "Y",
                    Status = status,
                    User = userId,
                    ServerId = serverId,
                    TranDate = now,
                    ReceiveDate = now.ToString("yyyyMMdd"),
                    ReceiveTime = now.ToString("HHmmss"),
                    TwsgAppCode = Transaction.GetTwsgAppCode(application),
                    TeamId = homeTeam,
                    LookupDate = now,
                    PatientInfoXmlCreateDate = now
                }, commandType: CommandType.StoredProcedure);

                // Uses the same GetTwsgAppCode result and homeTeam as the insert, so permissions
                // go to the team and code the row was created with.
                conn.Execute("[dbo].[AssignPermissions]", new
                {
                    TrackingNumber = trackingNumber,
                    TeamId = homeTeam,
                    TwsgCode = Transaction.GetTwsgAppCode(application)
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// As in GetTransactionDetail, the local parameter names are sent as the procedure's
        /// argument names.
        /// </summary>
        public void CreateAnnotatedTransaction(int originalTrackingNumber, int newTrackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("Annotation_Duplicate", new { originalTrackingNumber, newTrackingNumber }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// The tracking number is sent as text through ToString, while the other calls here send it
        /// as an integer.
        /// </summary>
        public void Print(int trackingNumber, string teamId, string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("Printer_AutoPrint", new { TrackingNumber = trackingNumber.ToString(), TeamId = teamId, UserId = userId }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// SingleOrDefault returns null when there is no row and throws when the procedure returns
        /// more than one. Position is set only when a row was found and a value was given; with a
        /// null position the mapped item is returned untouched.
        /// </summary>
        public CombinedTransactionItem GetCombineTransactionRow(int trackingNumber, int? position)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                var basicTransactionInformation = conn.Query<CombinedTransactionItem>("Transaction_GetBasicTransInfo", new { TrackingNumber = trackingNumber }, commandType: CommandType.StoredProcedure).SingleOrDefault();

                if (basicTransactionInformation != null && position.HasValue)
                {
                    basicTransactionInformation.Position = position.Value;
                }

                return basicTransactionInformation;
            }
        }

        /// <summary>
        /// This overload builds the row for one patient of the transaction with inline SQL. It
        /// follows the same SingleOrDefault and Position rules as the other overload.
        /// </summary>
        public CombineTransactionPatientItem GetCombineTransactionRow(int trackingNumber, int patientNumber, int? position)
        {
            // The CASE turns stored type codes into display labels and falls back to the raw code:
            // 'FCI' becomes 'Fax Inbound', while an unlisted 'XYZ' stays 'XYZ'. The LEFT JOINs
            // keep the transaction row even with no page or patient data for @PatientNumber. In
            // that case Pages becomes 'All', and each COALESCE takes the HL7 column first, then
            // the plain column, then a placeholder such as '---' or '1/1/1900'. More than one
            // matching page or patient row would multiply the rows and make SingleOrDefault throw.
            var sql = @"
SELECT
	V.[TrackNo] as TrackingNumber,
	@PatientNumber as PatientNumber,
	V.[TranDate] as TransactionDate,
	CASE
		WHEN V.[TranType] = 'SK' THEN 'GaltaTec'
		WHEN V.[TranType] = 'FC' THEN 'Fax Outbound'
		WHEN V.[TranType] = 'FCA' THEN 'Fax - Paper'
		WHEN V.[TranType] = 'FCI' THEN 'Fax Inbound'
		WHEN V.[TranType] = 'AV' THEN 'Voice/On-Demand'
		WHEN V.[TranType] = 'A' THEN 'Automated Call'
		WHEN V.[TranType] = 'MC' THEN 'Voice/Anywhere'
		WHEN V.[TranType] = 'CCM' THEN 'Voice/Auto-Record'
		WHEN V.[TranType] = 'CCD' THEN 'Voice/Auto-Record'
		WHEN V.[TranType] = 'FM' THEN 'Forms'
		WHEN V.[TranType] = 'SC' THEN 'VoiCentral'
		WHEN V.[TranType] = 'DOC' THEN 'Document'
		ELSE V.[TranType]
	END AS TransactionType,
	ISNULL(P.PageRange, 'All') AS Pages,
	COALESCE(D.[HL7_PatientName], D.[PatientName], '---') AS PatientName,
	COALESCE(D.[HL7_PatDOB], D.[PatDOB], '1/1/1900') AS PatientDob,
	COALESCE(D.[HL7_PatAccountNo], D.[PatAccountNo], '---') AS AccountNumber,
	COALESCE(D.[HL7_PatMRNo], D.[PatMRNo], '---') AS MRN
FROM [VCTCommonData] V
	LEFT JOIN VCPatientPages P
		ON P.TrackNo = V.TrackNo AND P.PatientNo = @PatientNumber
	LEFT JOIN [vVCPatientData] D
		ON D.TrackNo = V.TrackNo AND D.PatientNo = @PatientNumber
WHERE V.TrackNo=@TrackingNumber
";

            using (var conn = new SqlConnection(ConnectionString))
            {
                var basicTransactionInformation = conn.Query<CombineTransactionPatientItem>(sql, new
                {
                    TrackingNumber = trackingNumber,
                    PatientNumber = patientNumber
                }, commandType: CommandType.Text).SingleOrDefault();

                if (basicTransactionInformation != null && position.HasValue)
                {
                    basicTransactionInformation.Position = position.Value;
                }

                return basicTransactionInformation;
            }
        }

        /// <summary>
        /// Internal, so it can only be called from within this assembly. The status integer is
        /// passed through with no range check.
        /// </summary>
        internal void SetAutomatedDocumentIndexingStatus(int trackingNumber, int documentIndexingStatus)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("TransactionStatus_SetDocumentIndexingStatus", new
                {
                    TrackingNumber = trackingNumber,
                    SetDocumentIndexingStatus = documentIndexingStatus
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// isHidden defaults to true, so MarkAsHidden(n) hides the transaction and MarkAsHidden(n,
        /// false) unhides it.
        /// </summary>
        public void MarkAsHidden(int trackingNumber, bool isHidden = true)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("TransactionStatus_MarkHidden", new
                {
                    TrackingNumber = trackingNumber,
                    MarkHidden = isHidden
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Returns early when the group is already assigned, so a second call with the same pair
        /// inserts nothing. The check and the insert each open their own connection.
        /// </summary>
        public void AddSecurityGroup(int trackingNumber, string securityGroup)
        {
            if (IsSecurityGroupAssigned(trackingNumber, securityGroup))
            {
                return;
            }

            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("Security_InsertGroup", new
                {
                    TrackingNumber = trackingNumber,
                    SecurityGroupName = securityGroup
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Single throws unless the procedure returns exactly one row. Only a positive count in
        /// that row gives true, so 0 means not assigned.
        /// </summary>
        public bool IsSecurityGroupAssigned(int trackingNumber, string securityGroup)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                var result = conn.Query<int>("Security_IsGroupAssigned",
                                new
                                {
                                    TrackingNumber = trackingNumber,
                                    SecurityGroupName = securityGroup
                                }, commandType: CommandType.StoredProcedure);
                return result.Single() > 0;
            }
        }

        /// <summary>
        /// Only PatientNumber is read from patient, so a null patient throws NullReferenceException
        /// before the procedure runs.
        /// </summary>
        public void CopyTransactionToNewTransactionPatient1(int trackingNumber, int splitTrackingNumber, PatientPrintElement patient)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("Transaction_DuplicateViaSplit", new
                {
                    TrackingNumber = trackingNumber,
                    SplitTrackingNumber = splitTrackingNumber,
                    PatientNumber = patient.PatientNumber
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Takes its arguments in the order tracking number, patient number, split number. The
        /// other split methods take the split number second.
        /// </summary>
        public void CopyPatientIndexingToNewTransactionPatient(int trackingNumber, int patientNumber, int splitTrackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("Patients_CopyIndexingToNextPatient", new
                {
                    TrackingNumber = trackingNumber,
                    SplitTrackingNumber = splitTrackingNumber,
                    PatientNumber = patientNumber
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Copies the transaction to the split number without sending any patient number, unlike
        /// CopyTransactionToNewTransactionPatient1.
        /// </summary>
        public void CopyBaseTransactionInformationNoPatients(int trackingNumber, int splitTrackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("Transaction_DuplicateViaSplitNoPatients", new
                {
                    TrackingNumber = trackingNumber,
                    SplitTrackingNumber = splitTrackingNumber
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Sends the original and split tracking numbers as a pair and reads nothing back.
        /// </summary>
        public void InsertSplitLookup(int trackingNumber, int splitTrackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("VCSplitLookup_InsertNew", new
                {
                    TrackingNumber = trackingNumber,
                    SplitTrackingNumber = splitTrackingNumber
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// A null dateTime reaches the procedure as a database NULL.
        /// </summary>
        public void SetCompletedOnDate(int trackingNumber, DateTime? dateTime)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("TransactionStatus_SetCompletedOn", new
                {
                    TrackingNumber = trackingNumber,
                    CompletedDate = dateTime
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Uses the same procedure and parameters as SetCompletedOnDate. The using block keeps the
        /// connection alive until the awaited call completes.
        /// </summary>
        public async Task SetCompletedOnDateAsync(int trackingNumber, DateTime? dateTime)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                await conn.ExecuteAsync("TransactionStatus_SetCompletedOn", new
                {
                    TrackingNumber = trackingNumber,
                    CompletedDate = dateTime
                }, commandType: CommandType.StoredProcedure);
            }
        }

        public void SetAsDone(int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("Aldavo_SetAsDone", new { TrackingNumber = trackingNumber }, commandType: CommandType.StoredProcedure);
            }
        }

        public List<TransactionUserItem> GetUsersWithRecords(string userId)
        {
            using (IDbConnection conn = new SqlConnection(ConnectionString))
            {
                var to = DateTime.Now;
                // The window starts at midnight 180 days before today and ends now, so a call at
                // 15:00 covers 180 days plus 15 hours. GetQualityUsersWithAudioRecords instead
                // starts exactly 180 days before now.
                var from = DateTime.Today.AddDays(-180);
                return conn.Query<TransactionUserItem>("Users_GetUsersWithTransactions", new { from, to, userId }, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// QueryFirstOrDefault returns null when no user matches and ignores any extra rows.
        /// </summary>
        public QualityUserItem GetQualityUserById(string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                var userDetail =
                    conn.QueryFirstOrDefault<QualityUserItem>("User_GetNameDetail",
                        new { UserId = userId }, commandType: CommandType.StoredProcedure);

                return userDetail;
            }
        }

        public List<QualityUserItem> GetQualityUsersWithAudioRecords(string userId)
        {
            using (IDbConnection conn = new SqlConnection(ConnectionString))
            {
                var to = DateTime.Now;
                // Subtracting from now keeps the current time of day, so the window is exactly 180
                // days long.
                var from = to.AddDays(-180);
                return conn.Query<QualityUserItem>("Quality_GetUsersWithAudio", new { from, to, userId }, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        public List<int> GetRelatedTransactions(int trackingNumber)
        {
            using (IDbConnection conn = new SqlConnection(ConnectionString))
            {
                // Maps the first column of each row to an int; the list is empty when the
                // procedure returns no rows.
                var results = conn.Query<int>("Aldavo_GetBundledItems", new { TrackingNumber = trackingNumber }, commandType: CommandType.StoredProcedure);
                return results.ToList();
            }
        }

        /// <summary>
        /// Updates every row with this TrackNo, and a missing TrackNo changes nothing without
        /// error. The affected-row count is discarded. The three-part name ties this statement to
        /// the Aldavo database.
        /// </summary>
        public void ChangeTransactionType(int trackingNumber, string tranType, string subTranType)
        {
            string sql = @"UPDATE Aldavo.dbo.aldavo
SET TranType = @TranType, SubTranType = @SubTranType
WHERE TrackNo = @TrackingNumber";

            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(sql, new { TrackingNumber = trackingNumber, TranType = tranType, SubTranType = subTranType }, commandType: CommandType.Text);
            }
        }

        public MostRecentUserCall GetRecentAudioRecording(string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // TOP 1 with ORDER BY CallCopyQueueID DESC picks the highest queue id among calls
                // whose transaction has DemRHA_ID equal to userId. IsRecording is 1 while
                // RecordingEnd is still NULL.
                string sql = @"select top 1 
q.TrackingNumber,
case
	when q.RecordingEnd is null then 1
	else 0
end as IsRecording,
q.IsCallInbound,
q.CallStart,
q.CallEnd
from aldavo.dbo.callcopyqueue q
inner join aldavo.dbo.Aldavo v
on q.TrackingNumber = v.TrackNo

where v.DemRHA_ID = @UserID

order by CallCopyQueueID desc";

                var result = conn.Query<MostRecentUserCall>(sql, new { UserID = userId }, commandType: CommandType.Text);

                // TOP 1 returns at most one row, so SingleOrDefault cannot throw here and gives
                // null when the user has no queued call.
                return result.SingleOrDefault();
            }
        }

        internal int GetTransactionPageCount(int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                string sql = @"select [PageCount] from [aldavo].[dbo].[TransactionPageCount] where TrackingNumber = @TrackingNumber";
                var result = conn.Query<int>(sql, new { TrackingNumber = trackingNumber }, commandType: CommandType.Text);
                // SingleOrDefault gives 0, not null, when no row exists, so a missing count looks
                // the same as a zero count. More than one row for the tracking number throws.
                return result.SingleOrDefault();
            }
        }
    }
}
