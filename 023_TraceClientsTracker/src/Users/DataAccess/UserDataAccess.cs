using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using LandaRen.Core.Utilities;
using Trace.Clients.Tracker.Users.Models;
using Trace.Common.Printers.DataAccess;
using Trace.Common.Setup.DataAccess;

namespace Trace.Clients.Tracker.Users.DataAccess
{
    /// <summary>
    /// Tracker user data. The caller chooses the database: the user lists, preferences, flags and
    /// permissions live in Aldavo, the Tracker access check and session in VCTWeb. Every call
    /// opens and disposes its own connection.
    /// </summary>
    public class UserDataAccess
    {
        public UserDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        private string ConnectionString { get; }

        /// <summary>
        /// Starts a new session period for the user (VCTWeb).
        /// </summary>
        public async Task UpdateSessionExpirationAsync(string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                await conn.ExecuteAsync("Tracker_RHA_UpdateSessionExpiration", new { UserId = userId },
                    commandType: CommandType.StoredProcedure);
            }
        }

        public bool HasPermissionsForTransaction(string userId, int trackingNumber)
        {
            return QuerySingle<bool>("Tracker_HasPermissionsForTransaction",
                new { UserId = userId, TrackingNumber = trackingNumber });
        }

        public bool HasPermissionsForTransaction(int traceUserId, int trackingNumber)
        {
            return QuerySingle<bool>("Tracker_HasPermissionsForTransactionByTraceUserId",
                new { TraceUserId = traceUserId, TrackingNumber = trackingNumber });
        }

        /// <summary>
        /// The date is sent as yyyyMMdd of the local date.
        /// </summary>
        public void UpdateLastLoggedInDate(string userId)
        {
            Execute("Aldavo_UpdateLastLoggedIn", new { UserId = userId, LastLoggedInDate = DateTime.Today.ToString("yyyyMMdd") });
        }

        /// <summary>
        /// Active Tracker users of the teams matching the filter (VCTWeb).
        /// </summary>
        public List<TrackerUserItem> GetActiveTrackerUsersByTeam(string teamFilter)
        {
            return QueryList<TrackerUserItem>("Tracker_RHA_GetActiveUsersByTeam", new { TeamFilter = teamFilter });
        }

        /// <summary>
        /// The printers of the team that are not retired.
        /// </summary>
        public DataTable GetTeamPrinters(string teamId)
        {
            return PrintDataAccess.GetActivePrinters(ConnectionString, teamId);
        }

        /// <summary>
        /// True when the VCTWeb account of the user exists, is active ("Y") and has Tracker access.
        /// </summary>
        public bool VerifyTrackerUserAccess(string userId)
        {
            var account = new AccountDetailsDataAccess(ConnectionString).GetVctUserAccountDetails(userId);
            return account != null && account.IsTrackerActive && account.Active == "Y";
        }

        /// <summary>
        /// Insurance provider names visible to the user that contain searchText, at most maxRows.
        /// </summary>
        public Collection<string> GetInsuranceProviders(string userId, string searchText, int maxRows)
        {
            return new Collection<string>(QueryList<string>("Tracker_GetInsuranceProviders",
                new { UserId = userId, SearchText = searchText, MaxRows = maxRows }));
        }

        /// <summary>
        /// The stored value, or null when the user has not set the preference.
        /// </summary>
        public string RetrieveUserPreference(TrackerUserPreference preference, string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<string>("TrackerUserPreferences_Retrieve",
                    new { UserId = userId, PreferenceName = preference.ToString() },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        public async Task<string> RetrieveUserPreferenceAsync(TrackerUserPreference preference, string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return (await conn.QueryAsync<string>("TrackerUserPreferences_Retrieve",
                    new { UserId = userId, PreferenceName = preference.ToString() },
                    commandType: CommandType.StoredProcedure)).FirstOrDefault();
            }
        }

        public void InsertUserPreference(TrackerUserPreference preference, string userId, string preferenceValue)
        {
            Execute("TrackerUserPreferences_Insert",
                new { UserId = userId, PreferenceName = preference.ToString(), PreferenceValue = preferenceValue });
        }

        public void UpdateUserPreference(TrackerUserPreference preference, string userId, string preferenceValue)
        {
            Execute("TrackerUserPreferences_Update",
                new { UserId = userId, PreferenceName = preference.ToString(), PreferenceValue = preferenceValue });
        }

        /// <summary>
        /// The value of the flag that applies to the user (the most specific row first), or null
        /// when none is set.
        /// </summary>
        public string RetrieveUserFlag(string userId, string flag)
        {
            return GetUserFlagRow(userId, flag)?["Value_1"] as string;
        }

        /// <summary>
        /// The value, description and onclick() text of the flag that applies to the user; marked
        /// tells whether a flag row applies at all. With none, the texts are empty.
        /// </summary>
        public (string value, string description, string onclick, bool marked) RetrieveUserFlagValues(string userId, string flag)
        {
            var row = GetUserFlagRow(userId, flag);
            return row == null
                ? (string.Empty, string.Empty, string.Empty, false)
                : (row["Value_1"] as string ?? string.Empty, row["Value_2"] as string ?? string.Empty, row["Value_3"] as string ?? string.Empty, true);
        }

        public List<UserListItem> GetUserList(string selectedHospital)
        {
            return QueryList<UserListItem>("Tracker_RHA_GetUserList", new { HospitalId = selectedHospital });
        }

        /// <summary>
        /// Active Tracker users of the user's hospital.
        /// </summary>
        public List<TrackerUserItem> GetActiveTrackerUsers(string userId)
        {
            return QueryList<TrackerUserItem>("Tracker_RHA_GetActiveUsersForSameHospital", new { UserId = userId });
        }

        public List<TrackerUserItem> GetActiveTrackerUsersForHospital(string hospitalId)
        {
            return QueryList<TrackerUserItem>("Tracker_RHA_GetActiveUsersForHospital", new { HospitalId = hospitalId });
        }

        public List<TrackerUserItem> GetActiveTrackerUsersForSameTeam(string userId)
        {
            return QueryList<TrackerUserItem>("Tracker_RHA_GetActiveUsersForSameTeam", new { UserId = userId });
        }

        /// <summary>
        /// First and last name of the user; both null when the user is unknown.
        /// </summary>
        public (string firstName, string lastName) GetUserName(string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                var name = conn.Query("SELECT FirstName, LastName FROM Aldavo.dbo.RHA WHERE RHA_ID = @UserID",
                    new { UserID = userId }, commandType: CommandType.Text).FirstOrDefault();
                return name == null ? (null, null) : ((string)name.FirstName, (string)name.LastName);
            }
        }

        /// <summary>
        /// 0 when the user is unknown.
        /// </summary>
        public int GetTraceUserId(string userId)
        {
            return new AccountDetailsDataAccess(ConnectionString).GetTraceUserId(userId);
        }

        /// <summary>
        /// The name and ID of the user's home team and of its hospital; empty names and 0 IDs
        /// when the user is unknown.
        /// </summary>
        public (string teamName, string hospital, int teamId, int hospitalId) GetUserTeamAndHospital(string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                var row = conn.Query<TeamAndHospital>("User_GetTeamAndHospital", new { UserId = userId },
                    commandType: CommandType.StoredProcedure).FirstOrDefault() ?? new TeamAndHospital();
                return (row.TeamName ?? string.Empty, row.Hospital ?? string.Empty, row.TeamId, row.HospitalId);
            }
        }

        public async Task<(string teamName, string hospital)> GetUserTeamAndHospitalAsync(string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                var row = (await conn.QueryAsync<TeamAndHospital>("User_GetTeamAndHospital", new { UserId = userId },
                    commandType: CommandType.StoredProcedure)).FirstOrDefault() ?? new TeamAndHospital();
                return (row.TeamName ?? string.Empty, row.Hospital ?? string.Empty);
            }
        }

        public string GetUserAccountNumber(string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<string>("User_GetAccountNumber", new { UserId = userId },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        /// <summary>
        /// The security groups of the user; empty when there are none.
        /// </summary>
        public string[] GetUserSecurityGroups(string userId)
        {
            return new AccountDetailsDataAccess(ConnectionString).GetUserSecurityGroups(userId).ToArray();
        }

        /// <summary>
        /// True when any team has an urgent field rule.
        /// </summary>
        public bool IsUrgentRulesSetup()
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.ExecuteScalar<bool>("SELECT CASE WHEN EXISTS (SELECT 1 FROM [aldavo].[dbo].[UrgentMapping]) THEN 1 ELSE 0 END",
                    commandType: CommandType.Text);
            }
        }

        /// <summary>
        /// The user with this e-mail address, or null when there is none.
        /// </summary>
        public BaseUserInfo GetBaseUserInfo(string email)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<BaseUserInfo>("User_GetBaseInfoByEmail", new { Email = email },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        private DataRow GetUserFlagRow(string userId, string flag)
        {
            var rows = new FlagDataAccess(ConnectionString).RetrieveUserFlag(userId, flag);
            return rows.Count == 0 ? null : rows[0];
        }

        private T QuerySingle<T>(string procedure, object parameters)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<T>(procedure, parameters, commandType: CommandType.StoredProcedure).Single();
            }
        }

        private List<T> QueryList<T>(string procedure, object parameters)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<T>(procedure, parameters, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        private void Execute(string procedure, object parameters)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Execute(procedure, parameters, commandType: CommandType.StoredProcedure);
            }
        }

        private class TeamAndHospital
        {
            public string TeamName { get; set; }
            public string Hospital { get; set; }
            public int TeamId { get; set; }
            public int HospitalId { get; set; }
        }
    }
}
