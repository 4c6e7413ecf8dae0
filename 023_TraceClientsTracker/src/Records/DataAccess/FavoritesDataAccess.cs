using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Trace.Clients.Tracker.Records.Models;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Records.DataAccess
{
    /// <summary>
    /// Saved searches and worklists (user and team) in the VCTWeb database. A search entry is the
    /// encoded SearchQuery (Favorites.EncodeQuery). Every call opens and disposes its own
    /// connection.
    /// </summary>
    public class FavoritesDataAccess
    {
        public FavoritesDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        private string ConnectionString { get; }

        /// <summary>
        /// Saved searches and worklists of the user in their list order.
        /// </summary>
        public List<SavedSearchItem> GetSearchListing(string userId)
        {
            return QueryList<SavedSearchItem>("TrackerSavedSearches_RetrieveListing", new { UserID = userId });
        }

        public List<SavedSearchItem> GetSavedSearchListing(string userId)
        {
            return QueryList<SavedSearchItem>("TrackerSavedSearches_RetrieveSavedSearchListing", new { UserID = userId });
        }

        /// <summary>
        /// The user's own worklists and those of the team.
        /// </summary>
        public List<SavedSearchItem> GetWorklists(string userId, string teamId)
        {
            return QueryList<SavedSearchItem>("TrackerSavedSearches_RetrieveWorklists", new { UserID = userId, TeamID = teamId });
        }

        /// <summary>
        /// The user's own worklists only (no team is sent).
        /// </summary>
        public List<SavedSearchItem> GetWorklists(string userId)
        {
            return GetWorklists(userId, null);
        }

        /// <summary>
        /// The stored search entry, or null when there is no such search.
        /// </summary>
        public byte[] GetSearchItem(Guid trackerSavedSearchId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<byte[]>("TrackerSavedSearches_RetrieveItem",
                    new { TrackerSavedSearchID = trackerSavedSearchId },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        public List<SavedSearchItem> GetSavedSearches(string userId)
        {
            return QueryList<SavedSearchItem>("TrackerSavedSearches_RetrieveSavedSearches", new { UserID = userId });
        }

        public List<SavedSearchItem> GetUserWorklistsForRearranging(string userId)
        {
            return QueryList<SavedSearchItem>("TrackerSavedSearches_RetrieveUserWorklistsForRearranging", new { UserID = userId });
        }

        public List<SavedSearchItem> GetTeamWorklistsForRearranging(string teamId)
        {
            return QueryList<SavedSearchItem>("TrackerSavedSearches_RetrieveTeamWorklistsForRearranging", new { TeamID = teamId });
        }

        public void DeleteSavedSearch(Guid trackerSavedSearchId)
        {
            Execute("TrackerSavedSearches_DeleteSavedSearch", new { TrackerSavedSearchID = trackerSavedSearchId });
        }

        public void DeleteUserWorklist(Guid trackerSavedSearchId)
        {
            Execute("TrackerSavedSearches_DeleteUserWorklist", new { TrackerSavedSearchID = trackerSavedSearchId });
        }

        public void DeleteTeamWorklist(Guid trackerSavedSearchId)
        {
            Execute("TrackerSavedSearches_DeleteTeamWorklist", new { TrackerSavedSearchID = trackerSavedSearchId });
        }

        public void CreateSavedSearch(string userId, short position, string label, byte[] searchEntry)
        {
            Execute("TrackerSavedSearches_InsertSavedSearch",
                new { UserID = userId, Position = position, SearchLabel = label, SearchEntry = searchEntry });
        }

        public void CreateUserWorklist(string userId, string label, byte[] searchEntry)
        {
            Execute("TrackerSavedSearches_InsertUserWorklist",
                new { UserID = userId, SearchLabel = label, SearchEntry = searchEntry });
        }

        /// <summary>
        /// Assigns the worklist trackerSavedSearchId to the user; the new entry keeps the label of
        /// that worklist.
        /// </summary>
        public void CreateUserWorklist(Guid trackerSavedSearchId, string userId, byte[] searchEntry)
        {
            Execute("TrackerSavedSearches_AssignUserWorklist",
                new { TrackerSavedSearchID = trackerSavedSearchId, UserID = userId, SearchEntry = searchEntry });
        }

        /// <summary>
        /// Assigns the worklist trackerSavedSearchId to the team; the new entry keeps the label of
        /// that worklist.
        /// </summary>
        public void CreateTeamWorklist(Guid trackerSavedSearchId, string teamId, byte[] searchEntry)
        {
            Execute("TrackerSavedSearches_AssignTeamWorklist",
                new { TrackerSavedSearchID = trackerSavedSearchId, TeamID = teamId, SearchEntry = searchEntry });
        }

        public void UpdateSavedSearch(Guid trackerSavedSearchId, string userId, short position, string label, byte[] searchEntry)
        {
            Execute("TrackerSavedSearches_UpdateSavedSearch",
                new { TrackerSavedSearchID = trackerSavedSearchId, UserID = userId, Position = position, SearchLabel = label, SearchEntry = searchEntry });
        }

        public void UpdateUserWorklist(Guid trackerSavedSearchId, string userId, short position, string label, byte[] searchEntry)
        {
            Execute("TrackerSavedSearches_UpdateUserWorklist",
                new { TrackerSavedSearchID = trackerSavedSearchId, UserID = userId, Position = position, SearchLabel = label, SearchEntry = searchEntry });
        }

        public void UpdateTeamWorklist(Guid trackerSavedSearchId, string teamId, short position, string label, byte[] searchEntry)
        {
            Execute("TrackerSavedSearches_UpdateTeamWorklist",
                new { TrackerSavedSearchID = trackerSavedSearchId, TeamID = teamId, Position = position, SearchLabel = label, SearchEntry = searchEntry });
        }

        /// <summary>
        /// Every saved search and worklist of every user and team, with owner, team and hospital.
        /// </summary>
        public List<AdminSavedSearchItem> AdminGetAllWorklistSearchListing()
        {
            return QueryList<AdminSavedSearchItem>("TrackerSavedSearches_RetrieveAll", null);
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
    }
}
