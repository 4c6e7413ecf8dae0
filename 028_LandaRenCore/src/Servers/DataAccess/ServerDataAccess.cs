using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Utilities;

namespace LandaRen.Core.Servers.DataAccess
{
    /// <summary>
    /// Reads the server list of the users database.
    /// </summary>
    internal class ServerDataAccess
    {
        public ServerDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        private string ConnectionString { get; }

        /// <summary>
        /// Columns that the procedure returns overwrite the configured values of each instance.
        /// </summary>
        public List<Server> GetUserAccessibleServers(string userId)
        {
            using var connection = new SqlConnection(ConnectionString);
            return connection.Query<Server>("Servers_GetUserAccessibleServers",
                new
                {
                    UserID = userId
                }, commandType: CommandType.StoredProcedure).ToList();
        }
    }
}
