/*
 * Wraps the TransferQueue_Resubmit stored procedure: each ResubmitItem call opens its own
 * SqlConnection from the sanitized connection string, runs the procedure through Dapper, and
 * disposes the connection.
 */
using System.Data;
using System.Data.SqlClient;
using Dapper;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Export.Admin.Profiles.DataAccess
{
    public class AdminDataAccess
    {
        public AdminDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        public string ConnectionString { get; set; }

        #region Resubmit
        public void ResubmitItem(int transferQueueId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // The affected-row count that Execute returns is discarded, so the caller cannot
                // tell how many rows the procedure changed.
                connection.Execute("TransferQueue_Resubmit", new { TransferQueueID = transferQueueId}, commandType: CommandType.StoredProcedure);
            }
        }
        #endregion

    }
}
