using Dapper;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LandaRen.Core.Utilities;

namespace LandaRen.Core.Services.DataAccess
{
    public static class ServicesDataAccess
    {
        public static bool IsServiceAlive(int serviceId, string serviceName, string machineName, string connectionString)
        {
            using var connection = new SqlConnection(connectionString.SanitizeConnectionString());
            // No row reads as false, and more than one row throws InvalidOperationException.
            return connection.Query<bool>("Services_IsServiceAlive",
                new
                {
                    ServiceId = serviceId,
                    ServiceName = serviceName,
                    MachineName = machineName
                }, commandType: CommandType.StoredProcedure).SingleOrDefault();
        }

        public static void UpdateHeartbeat(int serviceId, string machineName, string connectionString)
        {
            // Each heartbeat opens a new connection, and a database failure reaches the caller as
            // an exception with no retry.
            using var connection = new SqlConnection(connectionString.SanitizeConnectionString());
            connection.Execute("Services_UpdateHeartbeat",
                new
                {
                    ServiceId = serviceId,
                    MachineName = machineName
                }, commandType: CommandType.StoredProcedure);
        }
    }
}
