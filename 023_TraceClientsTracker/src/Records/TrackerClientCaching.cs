using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Caching;
using Dapper;
using Trace.Clients.Tracker.Records.Models;
using LandaRen.Core.Utilities;

namespace Trace.Clients.Tracker.Records
{
    /// <summary>
    /// Keeps the lookups that every search repeats (the user's team and hospital, the custom field
    /// columns, the saved searches) in memory for a few minutes. Saved searches are kept encoded,
    /// so every read hands out its own copy.
    /// </summary>
    public static class TrackerClientCaching
    {
        private static readonly TimeSpan CacheLifetime = TimeSpan.FromMinutes(10);
        private static readonly MemoryCache Cache = MemoryCache.Default;

        public static (bool found, SearchQuery value) GetSavedTrackerSearch(Guid trackerSavedSearchId)
        {
            var encoded = Cache.Get(SavedSearchKey(trackerSavedSearchId)) as byte[];
            return encoded == null ? (false, null) : (true, Favorites.DecodeQuery(encoded));
        }

        public static void SetSavedTrackerSearch(Guid trackerSavedSearchId, SearchQuery query)
        {
            Cache.Set(SavedSearchKey(trackerSavedSearchId), Favorites.EncodeQuery(query), DateTimeOffset.Now.Add(CacheLifetime));
        }

        /// <summary>
        /// The home team ID of the user; empty when the user has none.
        /// </summary>
        public static string GetUserTeam(string userId, string connectionString)
        {
            return GetOrAdd("UserTeam|" + userId + "|" + connectionString, () =>
            {
                using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    return conn.Query<string>("SELECT HomeTeam FROM Aldavo.dbo.RHA WHERE RHA_ID = @UserId",
                        new { UserId = userId }, commandType: CommandType.Text).FirstOrDefault() ?? string.Empty;
                }
            });
        }

        /// <summary>
        /// The hospital ID of the user's home team; empty when there is none.
        /// </summary>
        public static string GetUserHospital(string userId, string connectionString)
        {
            return GetOrAdd("UserHospital|" + userId + "|" + connectionString, () =>
            {
                using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    return conn.Query<string>(@"SELECT t.HospitalID FROM Aldavo.dbo.RHA r
INNER JOIN Aldavo.dbo.TeamMaster t ON r.HomeTeam = t.Team
WHERE r.RHA_ID = @UserId", new { UserId = userId }, commandType: CommandType.Text).FirstOrDefault() ?? string.Empty;
                }
            });
        }

        /// <summary>
        /// The custom fields shown as columns of the search results for the user, team and
        /// hospital.
        /// </summary>
        public static List<CustomFieldItem> GetQueriedCustomFields(string userId, string teamId, string hospitalId, string connectionString)
        {
            return GetOrAdd("QueriedCustomFields|" + userId + "|" + teamId + "|" + hospitalId + "|" + connectionString, () =>
            {
                using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    return conn.Query<CustomFieldItem>("Custom.GetQueriedFields",
                        new { UserID = userId, TeamID = teamId, HospitalID = hospitalId },
                        commandType: CommandType.StoredProcedure).ToList();
                }
            });
        }

        /// <summary>
        /// The custom fields assigned to the user.
        /// </summary>
        public static List<CustomFieldItem> GetCustomFields(string userId, string connectionString)
        {
            return GetOrAdd("CustomFields|" + userId + "|" + connectionString, () =>
            {
                using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    return conn.Query<CustomFieldItem>("Custom.GetFields",
                        new { UserID = userId }, commandType: CommandType.StoredProcedure).ToList();
                }
            });
        }

        private static string SavedSearchKey(Guid trackerSavedSearchId)
        {
            return "SavedTrackerSearch|" + trackerSavedSearchId;
        }

        private static T GetOrAdd<T>(string key, Func<T> load) where T : class
        {
            if (Cache.Get(key) is T cached)
            {
                return cached;
            }

            var value = load();
            Cache.Set(key, value, DateTimeOffset.Now.Add(CacheLifetime));
            return value;
        }
    }
}
