/*
 * Reads and updates user account data through stored procedures, opening a new SqlConnection from
 * ConnectionString for each call and disposing it when the call returns. One procedure,
 * Tracker_RHA_GetAccountDetails, serves two databases: the Vct methods map its single result set
 * to VctwebUserAccountData, and the Aldavo methods read a user row and then a list of security
 * group names from two result sets. Calls share only the connection string and need no set order.
 * User builds this class with its VCTWeb connection to clear the password change flag.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using LandaRen.Core.Utilities;
using Trace.Clients.Tracker.Users.Models;

namespace Trace.Clients.Tracker.Users.DataAccess {
    public class AccountDetailsDataAccess {
        /// <summary>
        /// The connection string is passed through SanitizeConnectionString once, here. Later
        /// assignments to ConnectionString skip that step and take effect on the next call.
        /// </summary>
        public AccountDetailsDataAccess(string connString) => ConnectionString = connString.SanitizeConnectionString();
        public string ConnectionString { get; set; }

        internal VctwebUserAccountData GetVctUserAccountDetails(string userId) {
            using SqlConnection conn = new(ConnectionString);
            // SingleOrDefault gives null when the procedure returns no row and throws when it
            // returns more than one. This method catches nothing, unlike the Aldavo variant.
            return conn.Query<VctwebUserAccountData>("Tracker_RHA_GetAccountDetails",
                new { UserId = userId }, commandType: CommandType.StoredProcedure).SingleOrDefault();
        }
        internal AldavoUserAccountData GetAldavoUserAccountDetails(string userId) {
            using (SqlConnection conn = new(ConnectionString)) {
                try {
                    // The grids must be read in order: first the account row, then the group
                    // names.
                    var multi = conn.QueryMultiple("Tracker_RHA_GetAccountDetails", new { UserId = userId }, commandType: CommandType.StoredProcedure);
                    var userData = multi.Read<AldavoUserAccountData>(true).SingleOrDefault();
                    // When no user row comes back, the second result set is never read.
                    if (userData == null) 
                        return null;
                    userData.SecurityGroups = multi.Read<string>(true).ToList();
                    return userData;
                } catch {
                    return null;
                }
            }
        }

        internal async Task<VctwebUserAccountData> GetVctUserAccountDetailsAsync(string userId) {
            using SqlConnection conn = new(ConnectionString);
            return (await conn.QueryAsync<VctwebUserAccountData>("Tracker_RHA_GetAccountDetails",
                new { UserId = userId }, commandType: CommandType.StoredProcedure)).SingleOrDefault();
        }

        internal async Task<AldavoUserAccountData> GetAldavoUserAccountDetailsAsync(string userId) {
            using (SqlConnection conn = new(ConnectionString)) {
                try {
                    var multi = await conn.QueryMultipleAsync("Tracker_RHA_GetAccountDetails",
                        new { UserId = userId }, commandType: CommandType.StoredProcedure);
                    // QueryMultipleAsync is awaited, but the grids are then read with the
                    // synchronous Read.
                    var userData = multi.Read<AldavoUserAccountData>(true).SingleOrDefault();
                    if (userData == null)
                        return null;
                    userData.SecurityGroups = multi.Read<string>(true).ToList();
                    return userData;
                } catch {
                    return null;
                }
            }
        }

        #region Update
        public List<string> GetUserSecurityGroups(string userId) {
            using SqlConnection conn = new(ConnectionString);
            // The collection expression copies the rows into a new list, so a user with no groups
            // gives an empty list.
            return [.. conn.Query<string>("SecGroupMembers_RetrieveUser",
                new { UserId = userId }, commandType: CommandType.StoredProcedure)];
        }

        public void ClearPasswordChangeFlag(string userId) {
            using SqlConnection conn = new(ConnectionString);
            // The affected row count from Execute is discarded, so callers cannot tell whether a
            // user matched.
            conn.Execute("User_ClearPasswordChange", new { UserId = userId }, commandType: CommandType.StoredProcedure);
        }
        #endregion

        public int GetTraceUserId(string userId) {
            using SqlConnection conn = new(ConnectionString);
            // An unknown user gives 0, the int default from SingleOrDefault, so 0 is the "not
            // found" value.
            return conn.Query<int>("User_GetTraceUserId",
                new { UserId = userId }, commandType: CommandType.StoredProcedure).SingleOrDefault();
        }
    }
}
