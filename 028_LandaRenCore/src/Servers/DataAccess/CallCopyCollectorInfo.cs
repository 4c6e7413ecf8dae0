using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Audio.CallCopy;
using LandaRen.Core.Utilities;

namespace LandaRen.Core.Servers.DataAccess
{
    /// <summary>
    /// The call recorder collectors known to the main database.
    /// </summary>
    public class CallCopyCollectorInfo
    {
        public CallCopyCollectorInfo(string aldavoConnectionString)
        {
            ConnectionString = aldavoConnectionString.SanitizeConnectionString();
        }

        private string ConnectionString { get; }

        /// <summary>
        /// The connection string of a collector's own database: the program's "CallCopyDb"
        /// connection string with the collector's inside address as its data source.
        /// </summary>
        public static string BuildConnectionString(CallCopyCollector collector)
        {
            var template = ConfigurationManager.ConnectionStrings["CallCopyDb"]?.ConnectionString;
            var builder = new SqlConnectionStringBuilder(template.SanitizeConnectionString())
            {
                DataSource = collector.NonNatdIp
            };
            return builder.ConnectionString;
        }

        public List<CallCopyCollector> GetCollectors()
        {
            using var connection = new SqlConnection(ConnectionString);
            return connection.Query<CallCopyCollector>("CallCopyCollectors_GetAll",
                commandType: CommandType.StoredProcedure).ToList();
        }

        /// <summary>
        /// Device id and collector id of each Numonix device that is active for the user.
        /// </summary>
        public List<(string, int)> GetActiveNumonixDevicesForUser(string userId)
        {
            using var connection = new SqlConnection(ConnectionString);
            return connection.Query<(string, int)>("NumonixDevices_GetActiveForUser",
                new { UserID = userId }, commandType: CommandType.StoredProcedure).ToList();
        }
    }
}
