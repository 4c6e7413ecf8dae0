/*
 * Reads the open interproc jobs for a command and writes back each job's outcome. Both operations
 * use stored procedures on a connection that is opened for each call.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using Dapper;
using Trace.Common;
using LandaRen.Core.Utilities;

namespace Trace.Common.Queues.DataAccess
{
    public static class InterprocDataAccess
    {
        public static List<InterprocDetails> GetInterprocsByCommand(string command, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                return connection.Query<InterprocDetails>("Aldavo.dbo.Interproc_GetOpenInterprocsByCommand",
                    new { Command = command }, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        public static void CloseInterprocJob(int interprocid, bool success, string connectionString,
            string result = "", bool isClosed = true)
        {
            // The outcome is sent as text: Status is DONE or FAIL, and IsClosed is Y or N.
            var status = success ? "DONE" : "FAIL";

            var resultMessage = result;
            // A blank or whitespace result is replaced by a default word. For example, a failed
            // call with no result text sends Result FAIL, Status FAIL and IsClosed Y.
            if (string.IsNullOrWhiteSpace(resultMessage))
                resultMessage = success ? "SUCCESS" : "FAIL";

            var closeStatus = isClosed ? "Y" : "N";

            using (var connection = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                connection.Execute("Interproc_UpdateResult",
                    new {InterprocId = interprocid, Result = resultMessage, Status = status, IsClosed = closeStatus},
                    commandType: CommandType.StoredProcedure);
            }
        }
    }
}
