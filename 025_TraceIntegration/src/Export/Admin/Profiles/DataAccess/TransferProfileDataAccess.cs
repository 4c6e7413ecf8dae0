/*
 * Reads, creates and updates transfer profiles and answers team-level questions about them by
 * calling stored procedures through Dapper. Each method opens a new SqlConnection from the
 * connection string sanitized in the constructor and disposes it when the call ends. Count-style
 * queries turn a single integer row into a bool, and row queries map columns onto
 * TransferProfileItem by name.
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
    /// HospitalName is filled only when a procedure returns that column, and
    /// Profile.LoadProfileFromRow does not copy it.
    /// </summary>
    public class TransferProfileItem
    {
        public Guid TransferProfileID { get; set; }
        public string TransferProfileName { get; set; }
        public bool IsEnabled { get; set; }
        public string HospitalName { get; set; }
    }

    public class TransferProfileDataAccess
    {
        public TransferProfileDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        public string ConnectionString { get; set; }

        #region TeamHasActiveProfile
        public bool TeamHasActiveProfile(string teamId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // Single throws if the procedure returns no row or several; only a count above
                // zero gives true, so zero or a negative value gives false.
                return connection.Query<int>("TransferProfiles_TeamHasActiveProfile", new {TeamId = teamId}, commandType: CommandType.StoredProcedure, buffered: true).Single() > 0;
            }
        }

        public bool ProfileExistsForTeam(string teamId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int>("TransferProfiles_ExistsForTeam", new {TeamId = teamId}, commandType: CommandType.StoredProcedure, buffered: true).Single() > 0;
            }
        }

        #endregion

        #region Retrieve
        public TransferProfileItem GetProfileForTeam(string teamId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // SingleOrDefault gives null when the team has no profile and throws when the
                // procedure returns more than one row.
                return connection.Query<TransferProfileItem>("TransferProfiles_RetrieveForTeam", new { TeamId = teamId }, commandType: CommandType.StoredProcedure, buffered: true).SingleOrDefault();
            }
        }

        public List<TransferProfileItem> GetProfiles()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransferProfileItem>("TransferProfiles_Retrieve", commandType: CommandType.StoredProcedure, buffered: true).ToList();
            }
        }
        /// <summary>
        /// Uses the same procedure as GetProfiles but passes an id, and still returns a list, so a
        /// missing profile comes back as an empty list rather than null.
        /// </summary>
        public List<TransferProfileItem> GetProfile(Guid transferProfileId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransferProfileItem>("TransferProfiles_Retrieve", new {TransferProfileID = transferProfileId}, commandType: CommandType.StoredProcedure, buffered: true).ToList();
            }
        }

        public List<TransferProfileItem> GetProfilesAdmin()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransferProfileItem>("TransferProfiles_RetrieveEx", commandType: CommandType.StoredProcedure, buffered: true).ToList();
            }
        }
        #endregion

        #region Create

        public void CreateProfile(string transferProfileName, bool isEnabled)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // The id is generated here and not returned, so a caller that needs it later must
                // use the overload that takes an id or look the profile up.
                connection.Execute("TransferProfiles_Create", new {TransferProfileID = Guid.NewGuid(), TransferProfileName = transferProfileName, IsEnabled = isEnabled}, commandType: CommandType.StoredProcedure);
            }
        }

        public void CreateProfile(Guid transferProfileId, string transferProfileName, bool isEnabled)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("TransferProfiles_Create", new {TransferProfileID = transferProfileId, TransferProfileName = transferProfileName, IsEnabled = isEnabled}, commandType: CommandType.StoredProcedure);
            }
        }

        #endregion

        #region Update

        public void UpdateProfile(Guid transferProfileId, string transferProfileName, bool isEnabled)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // The name and the enabled flag are both always sent, so a caller changing one
                // must pass the current value of the other.
                connection.Execute("TransferProfiles_Update", new {TransferProfileID = transferProfileId, TransferProfileName = transferProfileName, IsEnabled = isEnabled}, commandType: CommandType.StoredProcedure);
            }
        }

        #endregion
    }

}
