/*
 * Reads and writes fax records in SQL Server through Dapper, mostly by calling stored procedures
 * and in a few places by running inline SQL. The static methods take a connection string on each
 * call and sanitize it first. The instance methods use the ConnectionString property, which the
 * constructor sanitizes once. Every method opens its own connection and disposes it before
 * returning. None of them wraps its statements in a transaction, so a method that makes several
 * calls can leave earlier writes in place if a later call fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using Dapper;
using LandaRen.Core;
using LandaRen.Core.Utilities;
using Trace.Common.Transactions.Faxes.Models;

namespace Trace.Common.Transactions.Faxes.DataAccess
{
    public class FaxDataAccess
    {
        public FaxDataAccess(string connectionString)
        {
            // Only this assignment sanitizes the string; a value assigned later through the public
            // setter reaches the instance methods unchanged.
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        public string ConnectionString { get; set; }

        public static List<CoversheetDataElement> GetCoversheetDataElements(string team, string userid, string connectionString)
        {
            using var connection = new SqlConnection(connectionString.SanitizeConnectionString());
            // Dapper maps each result column onto a CoversheetDataElement property by name, and
            // ToList buffers all rows before the connection is disposed.
            return connection.Query<CoversheetDataElement>(
                "Fax_GetCoversheetDataElements",
                new { team },
                commandType: CommandType.StoredProcedure)
            .ToList();
        }

        #region faxInterface

        /// <summary>
        /// Get the Interface Settings for a Specific Interface
        /// </summary>
        public static List<FaxInterfaceSettingData> GetAllSettingForFaxInterface(int faxInterfaceId, string connectionString)
        {            
            using var connection = new SqlConnection(connectionString.SanitizeConnectionString());
            return connection.Query<FaxInterfaceSettingData>(
                "FaxInterfaceSettings_GetAllSettingsForInterface",
                new { InterfaceId = faxInterfaceId },
                commandType: CommandType.StoredProcedure)
            .ToList();
        }

        public static void SaveFaxInterfaceSetting(FaxInterfaceSetting interfaceSetting, string connectionString)
        {
            using var connection = new SqlConnection(connectionString.SanitizeConnectionString());
            connection.Execute(
                "FaxInterfaceSettings_SaveSetting",
                new
                {
                    interfaceSetting.SettingID,
                    InterfaceID = interfaceSetting.InterfaceID,
                    interfaceSetting.SettingName,
                    interfaceSetting.SettingValue,
                },
                commandType: CommandType.StoredProcedure);
        }

        public static bool FaxInterfaceSettingExists(Guid settingId, string connectionString)
        {
            using var connection = new SqlConnection(connectionString.SanitizeConnectionString());
            // The procedure's first column is read as an int. No rows gives 0, so the result is
            // false; more than one row makes SingleOrDefault throw.
            return connection.Query<int>(
                "FaxInterfaceSettings_SettingExists",
                new { SettingID = settingId },
                commandType: CommandType.StoredProcedure)
            .SingleOrDefault() > 0;
        }
        #endregion faxInterface


        /// <summary>
        /// Sends a separate row per recipient number, each under a freshly requested tracking
        /// number, and returns a map from number to its new tracking number. For numbers "555" and
        /// "777" with new tracking numbers 1001 and 1002, the result is {555: 1001, 777: 1002}, and
        /// the RecipientId values are "user#555" and "user#777" for userId "user".
        /// </summary>
        public Dictionary<string, int> SubmitFax(int trackingNumber, Collection<string> numbers, string source, string userId, string pageCount, FaxCoverSheet coverSheet, string faxCommand = "FC-FORWARD")
        {
            // now validate the fax cover sheet
            var isCoverSheetSelected = false;
            // A null cover sheet is replaced with an empty one, so the parameter block below can
            // read its properties. Checked is true only when a cover sheet was passed in and
            // marked as selected.
            if (coverSheet != null)
            {
                if (coverSheet.IsCoversheetSelected)
                {
                    isCoverSheetSelected = true;
                }
            }
            else
            {
                coverSheet = new FaxCoverSheet();
            }

            var result = new Dictionary<string, int>();
            foreach (string number in numbers)
            {
                // request the tracking number
                int trackingNo = Transaction.GetTrackingNumber(userId, ConnectionString);

                // ensure new tracking number
                if (trackingNo == -1)
                {
                    // Throwing here stops the loop, but rows already submitted for earlier numbers
                    // stay in the database.
                    throw new InvalidOperationException("Could not get a new tracking number!");
                }

                // Dictionary.Add throws on a repeated number after a tracking number has already
                // been taken for it, so callers should pass distinct numbers.
                result.Add(number, trackingNo);

                // Because the using declaration sits inside the loop body, each connection is
                // disposed at the end of its iteration rather than held for the whole batch.
                using var connection = new SqlConnection(ConnectionString);
                // The caller's trackingNumber and the new per-recipient tracking number are both
                // passed to the procedure. DateReceived is the local server time at the moment of
                // the call.
                connection.Execute(
                    "Fax_SubmitFax",
                    new
                    {
                        Source = source,
                        UserId = userId,
                        TrackingNumber = trackingNumber,
                        NewTrackingNumber = trackingNo,
                        RecipientId = $"{userId}#{number}",
                        PageCount = pageCount,
                        ToLocation = coverSheet.FaxDestination,
                        CustName = coverSheet.ToLocation,
                        CustomerID = coverSheet.FaxSender,
                        JobID = coverSheet.Subject,
                        CustAddr = coverSheet.Company,
                        DateReceived = DateTime.Now,
                        WorkOrderID = coverSheet.Notes,
                        Checked = isCoverSheetSelected,
                        FaxCommand = faxCommand
                    },
                    commandType: CommandType.StoredProcedure);
            }
            return result;
        }

        /// <summary>
        /// Queues a rotation request for another process and then writes an audit entry. Both
        /// statements share one connection but run as separate calls.
        /// </summary>
        public void RotateFax(
            string userId,
            string source,
            int trackingNumber,
            int degrees)
        {
            // Dapper opens the closed connection for each Execute and closes it again afterwards.
            using var connection = new SqlConnection(ConnectionString);

            // insert the rotate task
            connection.Execute(
                "InsertInterprocRecord",
                new
                {
                    Source = source,
                    Destination = "ImageAgent",
                    ControlKey = "Flip",
                    ControlValue = string.Empty,
                    TrackingNumber = trackingNumber,
                    Flip = degrees,
                    OriginalItem = "N"
                },
                commandType: CommandType.StoredProcedure);

            // tell on ourselves
            connection.Execute(
                "Auditing_Insert",
                new
                {
                    DataElementId = (short)DataElement.TranStatus,
                    IsRecon = false,
                    AuditUserId = userId,
                    TrackingNumber = trackingNumber,
                    ChangeSet = "<Changes><Change group=\"Transaction\"/><Notes>Rotated transaction</Notes></Changes>"
                },
                commandType: CommandType.StoredProcedure);
        }


        /// <summary>
        /// Concatenating string.Empty turns a null result into "", so callers get an empty string
        /// rather than null when no row matches. More than one matching row makes SingleOrDefault
        /// throw.
        /// </summary>
        public string GetPreviousFaxDestination(int trackingNumber)
        {
            const string sql = @"SELECT [DestFaxNo] FROM [Aldavo].[dbo].[FC_FaxItems] WHERE TrackNo=@TrackingNumber";

            using var connection = new SqlConnection(ConnectionString);
            return connection.Query<string>(sql, new { TrackingNumber = trackingNumber }).SingleOrDefault() + string.Empty;
        }


        public void UpdateFailoverFlag(int trackingNumber, bool processedByFailoverSystem)
        {
            using var connection = new SqlConnection(ConnectionString);
            connection.Execute(
                "OutgoingFaxAttempts_UpdateFailoverFlag",
                new { TrackingNumber = trackingNumber, IsProcessedByFailoverSystem = processedByFailoverSystem },
                commandType: CommandType.StoredProcedure);
        }

        public DataTable GetFailedFaxesToRetry()
        {
            using var connection = new SqlConnection(ConnectionString);
            // The reader is read fully into the DataTable before the using declarations dispose it
            // and the connection, so the returned table works without an open connection.
            using var reader = connection.ExecuteReader("FCU_GetFailedFaxesToRetry", commandType: CommandType.StoredProcedure);
            var results = new DataTable();
            results.Load(reader);
            return results;
        }

        public DataTable GetFaxesReadyToSend()
        {
            using var connection = new SqlConnection(ConnectionString);
            // The same load-then-dispose pattern as the retry query; column names and types come
            // from whatever the procedure returns.
            using var reader = connection.ExecuteReader("FCU_GetFaxesReadyToSend", commandType: CommandType.StoredProcedure);
            var results = new DataTable();
            results.Load(reader);
            return results;
        }

        public DataTable GetFaxcertForwardsInterproc()
        {
            using var connection = new SqlConnection(ConnectionString);
            using var reader = connection.ExecuteReader("FCU_GetFaxcertForwardsInterproc", commandType: CommandType.StoredProcedure);
            var results = new DataTable();
            results.Load(reader);
            return results;
        }

        /// <summary>
        /// Returns the first row of the procedure's result, or null when it returns none. Any extra
        /// rows are dropped.
        /// </summary>
        public DataRow GetAldavoInfo(int trackingNumber)
        {
            using var connection = new SqlConnection(ConnectionString);
            using IDataReader reader = connection.ExecuteReader(
                "VC_GetAldavoStatus",
                new { TrackingNumber = trackingNumber },
                commandType: CommandType.StoredProcedure);
            var result = new DataTable();
            result.Load(reader);
            return result.Rows.Count == 0 ? null : result.Rows[0];
        }

        /// <summary>
        /// The procedure receives both the expected current status and the new status, keyed by
        /// tracking number.
        /// </summary>
        public void FC_UpdateAldavo(int trackNo, string oldStatus, string newStatus)
        {
            using var connection = new SqlConnection(ConnectionString);
            connection.Execute(
                "Aldavo_UpdateByTrackingNumberAndStatus",
                new
                {
                    TrackNo = trackNo,
                    TranStatus = newStatus,
                    OldStatus = oldStatus
                },
                commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Static counterpart that sets the status by tracking number alone, with no old status
        /// passed, and sanitizes the connection string it is given.
        /// </summary>
        public static void UpdateTransactionStatus(int trackNo, string newStatus, string connectionString)
        {
            using var connection = new SqlConnection(connectionString.SanitizeConnectionString());
            connection.Execute(
                "Aldavo_UpdateStatus",
                new
                {
                    TrackNo = trackNo,
                    TranStatus = newStatus,
                },
                commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Any exception is logged and swallowed, so callers cannot tell whether the sent date was
        /// stored.
        /// </summary>
        public void UpdateDateSent(int trackingnumber, DateTime dateSent)
        {
            try
            {
                var sql = "UPDATE FC_FaxItems SET DateSent = @DateSent WHERE TrackNo = @TrackingNumber";
                using var connection = new SqlConnection(ConnectionString);
                connection.Execute(
                    sql,
                    new
                    {
                        TrackingNumber = trackingnumber,
                        DateSent = dateSent
                    });
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.TraceServices, "FaxDataAccess.UpdatePageCountAndDateSent", "SQL Error", e, TraceEventType.Error);
                // continue on.. we just can't get stats.
            }
        }

        public void CopyIndexingData(int oldTrackingNumber, int newTrackingNumber)
        {
            using var connection = new SqlConnection(ConnectionString);
            // Both copy methods pass the old and new tracking numbers straight to their
            // procedures. The caller must supply a new tracking number that already exists.
            connection.Execute(
                "VCCopyIndexingData",
                new
                {
                    OldTrackingNumber = oldTrackingNumber,
                    NewTrackingNumber = newTrackingNumber
                },
                commandType: CommandType.StoredProcedure);
        }
        
        public void CopyPatientNotes(int oldTrackingNumber, int newTrackingNumber)
        {
            using var connection = new SqlConnection(ConnectionString);
            connection.Execute(
                "VCNotes_Copy",
                new
                {
                    OldTrackingNumber = oldTrackingNumber,
                    NewTrackingNumber = newTrackingNumber
                },
                commandType: CommandType.StoredProcedure);
        }
        
        /// <summary>
        /// Copies the BundledWith value from the source row onto the inbound row.
        /// </summary>
        public void SetInboundMagicFaxBundledWithValue(int inboundFaxTrackingNumber, int sourceFaxTrackingNumber)
        {
            // If no row matches the source tracking number, the subquery yields NULL and
            // BundledWith is set to NULL. If several rows match, SQL Server raises an error
            // because the subquery must return at most one value.
            var sql = "UPDATE Aldavo.dbo.Aldavo SET BundledWith = (SELECT BundledWith FROM Aldavo.dbo.Aldavo WHERE TrackNo = @SourceFaxTrackingNumber) WHERE TrackNo = @InboundFaxTrackingNumber";
            
            using var connection = new SqlConnection(ConnectionString);
            connection.Execute(
                sql,
                new
                {
                    InboundFaxTrackingNumber = inboundFaxTrackingNumber,
                    SourceFaxTrackingNumber = sourceFaxTrackingNumber
                });
        }
        
        public void AssignPermissions(int trackingNumber, string tranTeam, string twsgApp)
        {
            using var connection = new SqlConnection(ConnectionString);
            connection.Execute(
                "AssignPermissions",
                new
                {
                    TrackingNo = trackingNumber,
                    NewTransactionTeam = tranTeam,
                    NewTransactionWorkGroupApp = twsgApp
                },
                commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// With the defaults, ReasonCode is sent as 0 and ReasonDescription as NULL, because Dapper
        /// sends a null string as DBNull.
        /// </summary>
        public void FailedFaxListCreate(int trackingNumber, DateTime dateFailed, string sendingUserId, string sendingTeamId, string recipientId, int reasonCode = 0, string reasonDescription = null)
        {
            using var connection = new SqlConnection(ConnectionString);
            connection.Execute(
                "FailedFaxList_Create",
                new
                {
                    TrackingNumber = trackingNumber,
                    DateFailed = dateFailed,
                    SendingUserId = sendingUserId,
                    SendingTeamId = sendingTeamId,
                    RecipientId = recipientId,
                    ReasonCode = reasonCode,
                    ReasonDescription = reasonDescription
                },
                commandType: CommandType.StoredProcedure);
        }

        public void MarkFaxCertDone(int trackingNumber)
        {
            using var connection = new SqlConnection(ConnectionString);
            connection.Execute(
                "Fax_MarkComplete",
                new { TrackingNumber = trackingNumber },
                commandType: CommandType.StoredProcedure);
        }

        public bool IsMagicFaxNumber(string phoneNumber)
        {
            // COUNT always returns exactly one row, so SingleOrDefault cannot throw here, and any
            // count above zero means the number is present.
            var sql = "SELECT COUNT(1) FROM DNISFaxSettings WHERE Dnis = @DestFaxNo";
            using var connection = new SqlConnection(ConnectionString);
            return connection.Query<int>(
                sql,
                new { DestFaxNo = phoneNumber }).SingleOrDefault() > 0;
        }

        public bool IsBlacklistedFaxNumber(string phoneNumber)
        {
            // Only rows with BlacklistTypeID 1 are counted, so entries of other types do not block
            // a number.
            string sql = "SELECT COUNT(1) FROM [Aldavo].[dbo].[FC_Blacklist] WHERE BlacklistTypeID = 1 AND FaxNumber = @DestFaxNo";
            using var connection = new SqlConnection(ConnectionString);

            return connection.Query<int>(
                sql,
                new { DestFaxNo = phoneNumber }).SingleOrDefault() > 0;
        }

        /// <summary>
        /// GetRemoteId, GetDid and GetDnis all return null when no row matches and throw when more
        /// than one row matches.
        /// </summary>
        public string GetRemoteId(int trackingNumber)
        {
            using var connection = new SqlConnection(ConnectionString);
            return connection.Query<string>(
                "Fax_GetRemoteId",
                new { TrackingNumber = trackingNumber },
                commandType: CommandType.StoredProcedure)
            .SingleOrDefault();
        }

        public string GetDid(int trackingNumber)
        {
            string sql = "SELECT DID FROM FC_FaxItems WHERE TrackNo = @TrackingNumber";
            using var connection = new SqlConnection(ConnectionString);
            return connection.Query<string>(
                sql,
                new { TrackingNumber = trackingNumber }).SingleOrDefault();
        }

        public string GetDnis(int trackingNumber)
        {
            string sql = "SELECT DNISReceived FROM FC_FaxItems WHERE TrackNo = @TrackingNumber";
            using var connection = new SqlConnection(ConnectionString);
            return connection.Query<string>(
                sql,
                new { TrackingNumber = trackingNumber }).SingleOrDefault();
        }

        internal string GetFaxSenderName(int trackingNumber)
        {
            // The remote ID is trimmed before it is matched against FC_RemoteID. When no
            // description is found, the left join and ISNULL fall back to CalcRemoteID. The
            // embedded \r\n and \t only lay out the SQL text.
            var sql = "select isnull(r.Description, f.CalcRemoteID) as FaxSender from dbo.FC_FaxItems f\r\nleft join dbo.FC_RemoteID r\r\n\ton r.CalcRemoteID = RTRIM(LTRIM(f.RemoteID))\r\nwhere TrackNo = @TrackingNumber";
            using var connection = new SqlConnection(ConnectionString);
            return connection.Query<string>(
                sql,
                new { TrackingNumber = trackingNumber }).SingleOrDefault();
        }
    }
}
