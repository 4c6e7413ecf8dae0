using System.Data;
using System.Data.SqlClient;
using Dapper;
using LandaRen.Core.Utilities;
using CoreFlagDataSet = LandaRen.Core.Flags.DataAccess.FlagDataSet;

namespace Trace.Common.Setup.DataAccess
{
    /// <summary>
    /// Reads and writes the rows of FlagMaster. A flag row is set for one user, team, department
    /// and hospital, where '!ALL' stands for every one; the most specific row wins when flags are
    /// read for a user.
    /// </summary>
    public class FlagDataAccess
    {
        private const string ALL = "!ALL";

        private const string SELECT_FLAGS = @"SELECT Flag AS FlagName, Value_1, Value_2, Value_3, UserID, Team, DepartmentID, HospitalID FROM aldavo.dbo.FlagMaster";

        // Rows that apply to the user: set for the user, the user's home team, its department or
        // hospital, or for all of them; the most specific row of each flag comes first.
        private const string SELECT_USER_HDT_FLAGS = @"SELECT f.Flag AS FlagName, f.Value_1, f.Value_2, f.Value_3, f.UserID, f.Team, f.DepartmentID, f.HospitalID
FROM aldavo.dbo.RHA r
LEFT JOIN aldavo.dbo.TeamMaster t ON t.Team = r.HomeTeam
INNER JOIN aldavo.dbo.FlagMaster f
    ON f.UserID IN ('!ALL', r.RHA_ID) AND f.Team IN ('!ALL', r.HomeTeam)
    AND f.DepartmentID IN ('!ALL', t.DepartmentID) AND f.HospitalID IN ('!ALL', t.HospitalID)
WHERE r.RHA_ID = @UserID";

        private const string ORDER_USER_HDT_FLAGS = " ORDER BY f.Flag, f.UserID DESC, f.Team DESC, f.DepartmentID DESC, f.HospitalID DESC";

        public FlagDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        private string ConnectionString { get; }

        public FlagDataSet.ApplicationFlagsDataTable GetAllFlags()
        {
            return Fill(new FlagDataSet.ApplicationFlagsDataTable(), SELECT_FLAGS + " ORDER BY Flag", null);
        }

        public FlagDataSet.ApplicationFlagsDataTable GetFlagsByFlagName(string flagName)
        {
            return Fill(new FlagDataSet.ApplicationFlagsDataTable(), SELECT_FLAGS + " WHERE Flag = @FlagName", new { FlagName = flagName });
        }

        public FlagDataSet.ApplicationFlagsDataTable GetFlagsAssignedDirectlyToUser(string userId)
        {
            return Fill(new FlagDataSet.ApplicationFlagsDataTable(), SELECT_FLAGS + " WHERE UserID = @UserID ORDER BY Flag", new { UserID = userId });
        }

        public FlagDataSet.ApplicationFlagsDataTable GetFlagsAssignedDirectlyToTeam(string teamId)
        {
            return Fill(new FlagDataSet.ApplicationFlagsDataTable(), SELECT_FLAGS + " WHERE Team = @TeamID ORDER BY Flag", new { TeamID = teamId });
        }

        /// <summary>
        /// The Trace Voice flags (named "TV-...") set for the user, in the table type the voice
        /// client reads.
        /// </summary>
        public CoreFlagDataSet.ApplicationFlagsDataTable GetTvodFlagsAssignedDirectlyToUser(string userId)
        {
            return Fill(new CoreFlagDataSet.ApplicationFlagsDataTable(), SELECT_FLAGS + " WHERE UserID = @UserID AND Flag LIKE 'TV-%' ORDER BY Flag", new { UserID = userId });
        }

        public CoreFlagDataSet.ApplicationFlagsDataTable GetTvodFlagsAssignedDirectlyToTeam(string teamId)
        {
            return Fill(new CoreFlagDataSet.ApplicationFlagsDataTable(), SELECT_FLAGS + " WHERE Team = @TeamID AND Flag LIKE 'TV-%' ORDER BY Flag", new { TeamID = teamId });
        }

        public FlagDataSet.UserHDTFlagsDataTable GetAllHDTFlagsForUser(string userId)
        {
            return Fill(new FlagDataSet.UserHDTFlagsDataTable(), SELECT_USER_HDT_FLAGS + ORDER_USER_HDT_FLAGS, new { UserID = userId });
        }

        public FlagDataSet.UserHDTFlagsDataTable RetrieveUserFlag(string userId, string flagName)
        {
            return Fill(new FlagDataSet.UserHDTFlagsDataTable(), SELECT_USER_HDT_FLAGS + " AND f.Flag = @FlagName" + ORDER_USER_HDT_FLAGS, new { UserID = userId, FlagName = flagName });
        }

        /// <summary>
        /// The system-wide value of the IsDisplayingStandardFields flag, or an empty string when it
        /// is not set.
        /// </summary>
        public string GetStandardFieldDisplayMode()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<string>(
                    "SELECT TOP 1 Value_1 FROM aldavo.dbo.FlagMaster WHERE Flag = @FlagName AND UserID = '!ALL' AND Team = '!ALL' AND DepartmentID = '!ALL' AND HospitalID = '!ALL'",
                    new { FlagName = "IsDisplayingStandardFields" }) ?? string.Empty;
            }
        }

        public void InsertUserSpecificFlag(string userId, string flagName, string value1, string value2, string value3)
        {
            InsertUserSpecificFlag(userId, ALL, ALL, ALL, flagName, value1, value2, value3);
        }

        public void InsertUserSpecificFlag(string userId, string teamId, string departmentId, string hospitalId, string flagName, string value1, string value2, string value3)
        {
            Execute(@"INSERT INTO aldavo.dbo.FlagMaster (Flag, UserID, Team, DepartmentID, HospitalID, Value_1, Value_2, Value_3, LastUpdate)
VALUES (@Flag, @UserID, @TeamID, @DepartmentID, @HospitalID, @Value1, @Value2, @Value3, GETDATE())",
                new { Flag = flagName, UserID = userId, TeamID = teamId, DepartmentID = departmentId, HospitalID = hospitalId, Value1 = value1, Value2 = value2, Value3 = value3 });
        }

        public void UpdateUserSpecificFlag(string userId, string flagName, string value1, string value2, string value3)
        {
            Update(flagName, userId, ALL, ALL, ALL, value1, value2, value3);
        }

        public void Update(string flag, string userId, string teamId, string departmentId, string hospitalId, string value1, string value2, string value3)
        {
            Execute(@"UPDATE aldavo.dbo.FlagMaster SET Value_1 = @Value1, Value_2 = @Value2, Value_3 = @Value3, LastUpdate = GETDATE()
WHERE Flag = @Flag AND UserID = @UserID AND Team = @TeamID AND DepartmentID = @DepartmentID AND HospitalID = @HospitalID",
                new { Flag = flag, UserID = userId, TeamID = teamId, DepartmentID = departmentId, HospitalID = hospitalId, Value1 = value1, Value2 = value2, Value3 = value3 });
        }

        public void Delete(string flag, string userId, string teamId, string departmentId, string hospitalId)
        {
            Execute(@"DELETE FROM aldavo.dbo.FlagMaster WHERE Flag = @Flag AND UserID = @UserID AND Team = @TeamID AND DepartmentID = @DepartmentID AND HospitalID = @HospitalID",
                new { Flag = flag, UserID = userId, TeamID = teamId, DepartmentID = departmentId, HospitalID = hospitalId });
        }

        /// <summary>
        /// Gives the target user a copy of every flag set for the source user.
        /// </summary>
        public void CopyUserFlags(string fromUserId, string toUserId)
        {
            Execute(@"INSERT INTO aldavo.dbo.FlagMaster (Flag, UserID, Team, DepartmentID, HospitalID, Value_1, Value_2, Value_3, LastUpdate)
SELECT Flag, @ToUserID, Team, DepartmentID, HospitalID, Value_1, Value_2, Value_3, GETDATE() FROM aldavo.dbo.FlagMaster WHERE UserID = @FromUserID",
                new { FromUserID = fromUserId, ToUserID = toUserId });
        }

        private T Fill<T>(T table, string sql, object parameters) where T : DataTable
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var reader = connection.ExecuteReader(sql, parameters, commandType: CommandType.Text))
            {
                var data = new DataTable();
                data.Load(reader);
                table.Merge(data);
                return table;
            }
        }

        private void Execute(string sql, object parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute(sql, parameters, commandType: CommandType.Text);
            }
        }
    }
}
