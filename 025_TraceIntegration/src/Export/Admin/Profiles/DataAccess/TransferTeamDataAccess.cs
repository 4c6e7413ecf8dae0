/*
 * Links teams to transfer profiles: it lists a profile's teams in two forms, adds and removes
 * links, and checks whether a team is linked to any profile. Each call uses a fresh SqlConnection
 * from the sanitized connection string and makes Dapper stored procedure calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Export.Admin.Profiles.DataAccess
{
    /// <summary>
    /// TransferProfileSettingID is nullable, so a team link without a settings row reads as null.
    /// </summary>
    public class TransferProfileTeamItem
    {
        public Guid TransferProfileTeamID { get; set; }
        public Guid TransferProfileID { get; set; }
        public string TeamID { get; set; }
        public string TeamName { get; set; }
        public Guid? TransferProfileSettingID { get; set; }
    }

    public class TransferTeamDataAccess
    {
        public TransferTeamDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        public string ConnectionString { get; set; }

        #region Retrieve
        public List<TransferProfileTeamItem> GetTeams(Guid transferProfileId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransferProfileTeamItem>("TransferProfileTeams_Retrieve", new { TransferProfileID = transferProfileId }, commandType: CommandType.StoredProcedure, buffered: true).ToList();
            }
        }

        /// <summary>
        /// Takes the same parameter as GetTeams but calls a different procedure; both map onto
        /// TransferProfileTeamItem, so any column a procedure omits leaves its property at the
        /// default.
        /// </summary>
        public List<TransferProfileTeamItem> GetTeamsEx(Guid transferProfileId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransferProfileTeamItem>("TransferProfileTeams_RetrieveEx", new { TransferProfileID = transferProfileId }, commandType: CommandType.StoredProcedure, buffered: true).ToList();
            }
        }

        #endregion

        #region Create
        public Guid Create(Guid transferProfileID, string teamID)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // The new link id is generated here, but the method returns whatever single Guid
                // the procedure selects, and Single throws if the procedure selects no row or
                // several.
                return connection.Query<Guid>("TransferProfileTeams_Create", new { TransferProfileTeamID = Guid.NewGuid(), TransferProfileID = transferProfileID, TeamID = teamID }, commandType: CommandType.StoredProcedure).Single();
            }
        }

        #endregion

        #region Delete

        public void Delete(Guid transferProfileTeamId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("TransferProfileTeams_Delete", new { TransferProfileTeamID = transferProfileTeamId }, commandType: CommandType.StoredProcedure);
            }
        }

        #endregion
        #region IsInUseOnAnyProfile

        public bool IsInUseOnAnyProfile(string teamId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // A count above zero means the team is linked; Single throws unless exactly one
                // row comes back.
                return connection.Query<int>("TransferProfileTeams_IsInUseOnAnyProfile", new { TeamID = teamId }, commandType: CommandType.StoredProcedure, buffered: true).Single() > 0;
            }
        }

        #endregion
    }
}
