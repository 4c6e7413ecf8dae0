using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using Trace.Clients.Tracker.Users.Models;

namespace Trace.Clients.Tracker.Users
{
    /// <summary>
    /// The Tracker permissions that apply to a user in a hospital, department and team, as the
    /// columns of PermissionsData. A user with no permission row gets an empty set.
    /// </summary>
    [Serializable]
    public class Permissions
    {
        private Permissions(PermissionsData data)
        {
            Data = data ?? new PermissionsData();
        }

        internal PermissionsData Data { get; }

        public static Permissions GetUserPermissions(Server currentServer, string hospital, string department, string team, string userId)
        {
            using (var conn = new SqlConnection(currentServer.AldavoDb.SanitizeConnectionString()))
            {
                return new Permissions(conn.Query<PermissionsData>("Tracker_GetUserPermissions",
                    new { HospitalId = hospital, DepartmentId = department, TeamId = team, UserId = userId },
                    commandType: CommandType.StoredProcedure).FirstOrDefault());
            }
        }

        public static async Task<Permissions> GetUserPermissionsAsync(Server currentServer, string hospital, string department, string team, string userId)
        {
            using (var conn = new SqlConnection(currentServer.AldavoDb.SanitizeConnectionString()))
            {
                return new Permissions((await conn.QueryAsync<PermissionsData>("Tracker_GetUserPermissions",
                    new { HospitalId = hospital, DepartmentId = department, TeamId = team, UserId = userId },
                    commandType: CommandType.StoredProcedure)).FirstOrDefault());
            }
        }
    }
}
