/*
 * Builds audit reports as DataTables. One report looks up a single tracking number through a
 * stored procedure. Two per-user activity reports cover a date range, and their SQL is assembled
 * in code. Each method opens its own SqlConnection from ConnectionString, runs one command through
 * Dapper, and loads the whole result into a DataTable before the reader and connection are
 * disposed. The per-user reports check every user ID before splicing the list into an IN clause,
 * while the two dates go in as real parameters.
 */
using Dapper;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Reports.DataAccess
{
    public class AuditDataAccess
    {
        public AuditDataAccess(string connectionString)
        {
            // Every method reads ConnectionString when it is called, so a later assignment to the
            // property affects the calls after it.
            ConnectionString = connectionString.SanitizeConnectionString();
        }
        public string ConnectionString { get; set; }

        public DataTable GetByTrackingNumber(int trackingNumber)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                // The two nulls are Dapper's transaction and command timeout, so the name runs as
                // a stored procedure with one @trackingNumber parameter and the default timeout.
                using (var reader = con.ExecuteReader("Audit_GetByTrackingNumber", new { trackingNumber },
                    null, null, CommandType.StoredProcedure))
                {
                    var dt = new DataTable();
                    // Load reads every row from the reader, so the returned table stays usable
                    // after the using blocks dispose the reader and the connection.
                    dt.Load(reader);

                    return dt;
                }
            }
        }

        /// <summary>
        /// Returns one row per audit event in the WHERE clause's event list for the given users,
        /// with both startDate and endDate inclusive, ordered by user name, then time, then
        /// tracking number.
        /// </summary>
        public DataTable GetByUser(string[] userList, DateTime startDate, DateTime endDate)
        {
            // Validate each user ID to ensure it's a valid 7-digit numeric string to prevent SQL injection
            if (userList != null)
            {
                foreach (var userId in userList)
                {
                    // A null list skips this loop. An ID such as "1234567" passes, while "123456",
                    // "12345678" or "12a4567" throws before any SQL is built.
                    if (string.IsNullOrEmpty(userId) ||
                        userId.Length != 7 ||
                        !userId.All(char.IsDigit))
                    {
                        throw new ArgumentException("Each user ID must be a string of exactly 7 numeric characters.", nameof(userList));
                    }
                }
            }

            // userList is joined with quote-comma-quote separators, so { "1234567", "7654321" }
            // becomes IN ('1234567','7654321') and an empty array becomes IN (''). A simple CASE
            // returns the first matching WHEN, so code 148 yields 'Forward'. VT is an inner join
            // on C.TranTeam, so audit rows with no matching CoreTransactionDataView team are not
            // returned. ExtraDetail reads the Assignment userID attribute first and falls back to
            // groupID only when userID is empty.
            var sql =
            $@"SELECT
	A.DateChanged as ActionDate,
	A.TrackingNumber as TrackNo,
	VT.Description as TranTeam,
	CASE A.AuditEvent
		WHEN 100 THEN 'Index Patient'
		WHEN 101 THEN 'Remove Patient'
		WHEN 102 THEN 'Update Patient'
		WHEN 104 THEN 'Reconcile'
		WHEN 146 THEN 'Fax Split'
		WHEN 50 THEN 'Assigned Transaction'
		WHEN 51 THEN 'Unassigned Transaction'
		WHEN 76 THEN 'Delete'
		WHEN 148 THEN 'Forward'
		WHEN 73 THEN 'Archive'
		WHEN 74 THEN 'Unarchive'
		WHEN 70 THEN 'View'
		WHEN 77 THEN 'Export'
		WHEN 75 THEN 'Email'
		WHEN 31 THEN 'Notification Closed'
		WHEN 30 THEN 'Notify'
		WHEN 140 THEN 'Complete Fax'
		WHEN 72 THEN 'Annotated'
		WHEN 10 THEN 'Login'
		WHEN 76 THEN 'Delete'
		WHEN 78 THEN 'Doc Letter'
		WHEN 80 THEN 'Rotate'
		WHEN 81 THEN 'Print'
		WHEN 82 THEN 'Download'
		WHEN 83 THEN 'Secure Send'
		WHEN 84 THEN 'Email'
		WHEN 89 THEN 'Electronically Sign'
		WHEN 148 THEN 'Send Fax'
	END AS Action,
	CASE
		WHEN C.TranType IS NULL and C.Status = 'NoDTMF' THEN 'FaxCert Inbound'
		WHEN C.TranType IS NULL and A.AuditEvent IN (148, 146, 140) THEN 'Fax Inbound'
		WHEN C.TranType = 'FCI' THEN 'Fax Inbound'
		WHEN C.TranType = 'FC' THEN 'Fax Outbound'
		WHEN C.TranType = 'FCA' THEN 'Fax - Paper'
		WHEN C.TranType = 'A' THEN 'Automated Call'
		WHEN C.TranType = 'MC' THEN 'Voice/Anywhere'
		WHEN C.TranType = 'AV' THEN 'Voice/On-Demand'
		WHEN C.TranType = 'SK' THEN 'GaltaTec'
		WHEN C.TranType = 'FM' THEN 'Forms'
		WHEN C.TranType = 'SC' THEN 'VoiCentral'
		WHEN C.TranType = 'CCM' THEN 'Voice/Auto-Record'
		WHEN C.TranType = 'CCD' THEN 'Voice/Auto-Record'
		WHEN C.TranType = 'DOC' THEN 'Document'
		ELSE '-'
	END as RecordType,
	R.LastName + ', ' + R.FirstName as [User],
	A.UserID as [UserID],
	A.AuditChanges.value('(//Notes)[1]', 'varchar(512)') AS Result,
	TM.Description AS [UserTeam],
	p.FullName as [PatientName],
	p.AccountNumber,
	p.MRN,
	COALESCE(fid.Description, fi.RemoteID, '') AS [FaxSource],
	fi.DateReceived as [FaxDate],
	CASE C.[Status]
		WHEN 'Complete' THEN 'Complete'
		WHEN 'Completed' THEN 'Complete'
		WHEN 'finish' THEN 'Complete'
		WHEN 'finished' THEN 'Complete'
		WHEN 'fc-nodtmf' THEN 'New'
		WHEN 'fc-dead' THEN 'Deleted'
		WHEN 'sk-done' THEN 'Complete'
		WHEN 'fc-done' THEN 'Complete'
		WHEN 'FC-FAILED' THEN 'Failed'
		ELSE 'In Process'
	END AS [Status],
    V.LastUpdate AS StatusDate,
	fi.DestFaxNo,
	CQ.Duration AS [Call Duration],
	CASE
		WHEN p.HL7_VisitID IS NOT NULL THEN 'Y'
		WHEN p.VisitID IS NOT NULL THEN 'Y'
		ELSE 'N'
	END AS PatientIndexed,
	CASE
		WHEN a.AuditEvent IN (50, 51) AND a.AuditChanges.value('(/Changes/Change/Assignment/@userID)[1]', 'varchar(50)') <> '' THEN 
			(SELECT 'User: ' + ISNULL(CalcFullName1, 'Unknown') FROM RHA WHERE RHA_ID = a.AuditChanges.value('(/Changes/Change/Assignment/@userID)[1]', 'varchar(50)'))
		WHEN a.AuditEvent IN (50, 51) AND a.AuditChanges.value('(/Changes/Change/Assignment/@groupID)[1]', 'varchar(50)') <> '' THEN
			(SELECT 'Group: ' + ISNULL(GroupName, 'Unknown') FROM SecGroupMaster WHERE SecGroupID = a.AuditChanges.value('(/Changes/Change/Assignment/@groupID)[1]', 'varchar(50)'))				
		ELSE NULL
	END AS ExtraDetail
FROM Auditing A
	LEFT JOIN CoreTransactionDataView C
		ON (A.TrackingNumber = C.TrackNo)
	INNER JOIN RHA R
		ON A.UserID = R.RHA_ID
	LEFT JOIN aldavo V
		ON A.TrackingNumber = V.TrackNo
	INNER JOIN TeamMaster TM
		ON TM.Team = R.HomeTeam
	INNER JOIN TeamMaster VT
		ON VT.Team = C.TranTeam
	LEFT JOIN PatientDataView p
		ON A.TrackingNumber = p.TrackNo
	LEFT JOIN FC_FaxItems fi
		ON A.TrackingNumber = fi.TrackNo
	LEFT JOIN FC_RemoteID fid
		ON LTRIM(RTRIM(fi.RemoteID)) = LTRIM(RTRIM(fid.RemoteID))
	LEFT JOIN AudioDataView CQ
		ON A.TrackingNumber = CQ.TrackingNumber
WHERE A.DateChanged <= @EndDate
	AND A.DateChanged >= @StartDate
	AND (A.AuditEvent IN (100,146,50,51,104,76,148,70,77,75,31,30,140,72,10,89))
    AND (A.UserID in ('{string.Join("','", userList)}'))
ORDER BY R.LastName, R.FirstName, A.DateChanged, A.TrackingNumber, p.PatientNo";

            using (var con = new SqlConnection(ConnectionString))
            {
                // No timeout is passed here, so the command uses the provider default, unlike the
                // extended report below.
                using (var reader = con.ExecuteReader(sql, new
                {
                    startDate,
                    endDate
                }))
                {
                    var dt = new DataTable();
                    dt.Load(reader);

                    return dt;
                }
            }
        }
        /// <summary>
        /// Has no AuditEvent filter, so every audit action by the listed users in the range is
        /// returned, with patient columns taken from vVCPatientData.
        /// </summary>
        public DataTable GetByUserExtended(string[] userList, DateTime startDate, DateTime endDate)
        {
            // Validate each user ID to ensure it's a valid 7-digit numeric string to prevent SQL injection
            if (userList != null)
            {
                foreach (var userId in userList)
                {
                    // This is the same 7-digit check as in GetByUser, and it must run before the
                    // list is joined into the SQL text below.
                    if (string.IsNullOrEmpty(userId) ||
                        userId.Length != 7 ||
                        !userId.All(char.IsDigit))
                    {
                        throw new ArgumentException("Each user ID must be a string of exactly 7 numeric characters.", nameof(userList));
                    }
                }
            }

            // Q: Why isn't this based on the Contacts table?
            // A: This is desired b/c we want attempts where no contact is established as well.
            var sql =
            $@"
SELECT a.DateChanged AS [Date],
	a.TrackingNumber AS [TrackingNumber],
	a.AuditChanges.value('(//Notes)[1]', 'varchar(512)') AS [Action],
	r.LastName + ', ' + r.FirstName AS [TraceUser],
	t.[Description] AS [Team],
	CASE
		WHEN v.TranType = 'FM'
			THEN 'Form'
		WHEN v.TranType = 'SK'
			THEN 'GaltaTec'
		WHEN v.TranType = 'DOC'
			THEN 'Document'
		WHEN v.TranType = 'AV'
			THEN 'Voice/On-Demand'
		WHEN v.TranType = 'A'
			THEN 'AC'
		WHEN v.TranType = 'CCM'
			THEN 'Voice/Auto-Record'
		WHEN v.TranType = 'CCD'
			THEN 'Voice/Auto-Record'
		WHEN v.TranType = 'SC'
			THEN 'VoiCentral'
		WHEN v.TranType = 'MC'
			THEN 'Voice/Anywhere'
		WHEN v.TranType = 'FC'
			THEN 'Fax Outbound'
		WHEN v.TranType = 'FCA'
			THEN 'Fax - Paper'
		WHEN v.TranType = 'FCI'
			THEN 'Fax Inbound'
		ELSE v.TranType
	END AS [Record Type],
	CQ.Duration AS [Call Duration],
	ISNULL(P.PatientName, P.HL7_PatientName) as PatientName,
	ISNULL(P.PatMRNo, P.HL7_PatMRNo) as MRN,
	ISNULL(P.PatDOB, P.HL7_PatDOB) as DateBirth,
	ISNULL(P.PolicyNo, P.HL7_PolicyNo) as InsuranceID,
	ISNULL(P.InsuranceCompanyName, P.HL7_InsuranceCompanyName) as Payer,
	ISNULL(P.AdmitDate, P.HL7_AdmitDate) as AdmitDate,
	ISNULL(P.PatAccountNo, P.HL7_PatAccountNo) as AccountNumber,
	CASE
		WHEN a.AuditEvent IN (50, 51) AND a.AuditChanges.value('(/Changes/Change/Assignment/@userID)[1]', 'varchar(50)') <> '' THEN 
			(SELECT 'User: ' + ISNULL(CalcFullName1, 'Unknown') FROM RHA WHERE RHA_ID = a.AuditChanges.value('(/Changes/Change/Assignment/@userID)[1]', 'varchar(50)'))
		WHEN a.AuditEvent IN (50, 51) AND a.AuditChanges.value('(/Changes/Change/Assignment/@groupID)[1]', 'varchar(50)') <> '' THEN
			(SELECT 'Group: ' + ISNULL(GroupName, 'Unknown') FROM SecGroupMaster WHERE SecGroupID = a.AuditChanges.value('(/Changes/Change/Assignment/@groupID)[1]', 'varchar(50)'))				
		ELSE NULL
	END AS ExtraDetail
FROM [Auditing] a
INNER JOIN RHA r
	ON a.UserID = r.RHA_ID
LEFT JOIN Aldavo v
	ON a.TrackingNumber = v.TrackNo
INNER JOIN TeamMaster t
	ON t.Team = r.HomeTeam
LEFT JOIN AudioDataView CQ
	ON A.TrackingNumber = CQ.TrackingNumber
LEFT JOIN vVCPatientData P
		ON P.TrackNo = a.TrackingNumber And a.TrackingNumber > 0
WHERE a.DateChanged <= @EndDate
	AND a.DateChanged >= @StartDate
	AND a.UserID IN ('{string.Join("','", userList)}')
ORDER BY r.LastName, r.FirstName, a.DateChanged, a.TrackingNumber";

            // Record Type falls back to the raw TranType code for types not listed. Each patient
            // column prefers the non-HL7 value and uses the HL7_ column only when that is null.
            // The patient view joins only for tracking numbers above zero, so rows with 0 or a
            // negative number get null patient fields. RHA and TeamMaster are inner joins, so rows
            // whose user or home team has no match are dropped.
            using (var con = new SqlConnection(ConnectionString))
            {
                // The fourth argument is Dapper's commandTimeout in seconds, so this query may run
                // for up to 360 seconds before it is cancelled.
                using (var reader = con.ExecuteReader(sql, new
                {
                    startDate,
                    endDate
                }, null, 360))
                {
                    var dt = new DataTable();
                    dt.Load(reader);

                    return dt;
                }
            }
        }
    }
}
