using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;

namespace LandaRen.Core.CallCopy.DataAccess
{
    /// <summary>
    /// Reads a call recorder collector's own database.
    /// </summary>
    public class CallCopyDataAccess
    {
        public CallCopyDataAccess(string connectionString)
        {
            ConnectionString = connectionString;
        }

        private string ConnectionString { get; }

        /// <summary>
        /// The distinct phone device ids the collector has on record for the user.
        /// </summary>
        public IEnumerable<string> GetDeviceIdListByUserId(string userId)
        {
            using var connection = new SqlConnection(ConnectionString);
            return connection.Query<string>("CallCopy_GetDeviceIdListByUserId",
                new { UserID = userId }, commandType: CommandType.StoredProcedure).Distinct().ToList();
        }
    }
}
