using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Trace.Common.Queues.DataAccess;
using Trace.Common.Transactions.Faxes.DataAccess;
using Trace.Integration.Lib.Api.Models;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Export.Transactions.DataAccess
{
    /// <summary>
    /// Transaction records the integration API creates and reads.
    /// </summary>
    public class TransactionsDataAccess
    {
        private const string ROTATE_COMMAND = "Flip";
        private const string ROTATE_SOURCE = "TraceApi";

        public TransactionsDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        public string ConnectionString { get; set; }

        /// <summary>
        /// Writes the transaction row and its team permission, as the file import does; types other
        /// than a document also get their recording duration.
        /// </summary>
        public void CreateTransaction(int trackingNumber, TransactionCreationInformation transInfo, int serverId)
        {
            var dateTime = DateTime.Now;
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("Aldavo.dbo.Import_CreateDocumentTransaction",
                    new
                    {
                        tracking_number = trackingNumber,
                        transaction_type = transInfo.TransactionType,
                        transaction_subtype = transInfo.TransactionSubType,
                        assigned = "Y",
                        transaction_status = transInfo.TransactionStatus,
                        assigned_userid = transInfo.AssignedUserId,
                        serverid = serverId,
                        create_date_and_time = dateTime,
                        create_date = dateTime.ToString("yyyyMMdd"),
                        create_time = dateTime.ToString("HHmmss"),
                        app = transInfo.TraceApplicationCode,
                        assigned_teamid = transInfo.AssignedTeamId,
                        date_assigned = dateTime,
                        transaction_date = transInfo.TransactionDate.Year > 1900 ? transInfo.TransactionDate : dateTime,
                        related = transInfo.RelatedTrackingNumber
                    },
                    commandType: CommandType.StoredProcedure);

                conn.Execute("Aldavo.dbo.AssignPermissions",
                    new { trackno = trackingNumber, teamid = transInfo.AssignedTeamId, app = "DX" },
                    commandType: CommandType.StoredProcedure);

                if (!string.Equals(transInfo.TransactionType, "DOC", StringComparison.OrdinalIgnoreCase))
                {
                    conn.Execute("TVA_CreateDurationRecord",
                        new { tracking_number = trackingNumber, duration = transInfo.RecordingDuration.ToString() },
                        commandType: CommandType.StoredProcedure);
                }
            }
        }

        /// <summary>
        /// The page range assigned to the patient; null gives the whole file.
        /// </summary>
        public string GetPatientPages(int trackingNumber, int patientNumber)
        {
            return new Common.Patients.DataAccess.PatientDataAccess(ConnectionString).GetPatientPageAssignment(trackingNumber, patientNumber);
        }

        public BasicTransactionInfo GetTransactionInfo(int trackingNumber)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<BasicTransactionInfo>("Aldavo_GetBasicTransactionInfo",
                    new { trackingNumber },
                    commandType: CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        /// <summary>
        /// Queues the rotation for the image agent, the same request a fax rotation makes.
        /// </summary>
        public void RotateImage(string userId, int trackingNumber, int degrees)
        {
            new FaxDataAccess(ConnectionString).RotateFax(userId, ROTATE_SOURCE, trackingNumber, degrees);
        }

        /// <summary>
        /// True once the image agent has no open rotation request left for the transaction.
        /// </summary>
        public bool IsRotationActionComplete(int trackingNumber)
        {
            return InterprocDataAccess.GetInterprocsByCommand(ROTATE_COMMAND, ConnectionString)
                .All(item => item.CmdTrackNo != trackingNumber);
        }
    }
}
