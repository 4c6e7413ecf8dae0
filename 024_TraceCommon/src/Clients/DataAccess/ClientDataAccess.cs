/*
 * Reads user, team, flag, fax, favorites, field-metadata, patient-photo and updater-version data
 * from SQL Server through Dapper, with one static method per lookup; each call opens and disposes
 * its own SqlConnection. Most methods wrap their work in try/catch, log through Log.LogException
 * and return an empty value: null, an empty string, an empty list, an empty typed table or a
 * zero-length array. GetFlagUser, GetUserFlagByName, GetQuickIndexCustomFieldUserFlag,
 * GetExportFlag, the three address-book methods and IsUserEnabledToExportGaltatecData have no
 * outer catch, so their failures reach the caller. Some methods build on others: GetSystemFlag
 * calls GetHDTDataForUser, GetStandardFields calls GetHomeTeamForUser (which calls GetUser), and
 * GetUpdaterProductVersionDirectory calls GetUpdaterProductVersion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Dapper;
using Trace.Common.Clients.Fax;
using Trace.Common.Clients.Fax.Models;
using LandaRen.Core;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Common.Clients.DataAccess
{
    /// <summary>
    /// Holds no state; every method takes its connection string per call, so calls are independent
    /// and can run in any order.
    /// </summary>
    public static class ClientDataAccess
    {
        /// <summary>
        /// Fully qualified stored-procedure names, run with CommandType.StoredProcedure by the
        /// methods below. Because the database is part of the name, they resolve the same way
        /// whatever the connection's default database is.
        /// </summary>
        private const string GETTEAMDEPHOSPFORUSER = @"Aldavo.dbo.GetTeamDeptHospForUser";
        private const string GETPATIENTINSURANCEVALUES = @"Aldavo.dbo.getPatientInsuranceValues";
        private const string FC_BLACKLIST_RETRIEVEBYTYPE = @"Aldavo.dbo.FC_Blacklist_RetrieveByType";
        private const string GETTRACKNOBLOCK = @"Aldavo.dbo.GetTrackNoBlock";
        private const string FC_GETSPEEDDIALS = @"Aldavo.dbo.FC_GetSpeedDials";
        private const string CUSTOM_GETFIELDS = @"Aldavo.Custom.GetFields";
        private const string STANDARD_RETRIEVE = @"Aldavo.dbo.StandardFieldMetaData_Retrieve";

        /// <summary>
        /// Looks up one RHA row by RHA_ID. It returns the first row of a typed UserDataTable, or
        /// null when no row matches or the query fails.
        /// </summary>
        public static ClientDataSet.UserRow GetUser(string userId, string connectionString)
        {
            try
            {
                const string CALL = @"SELECT FirstName, LastName, HomeTeam, Active FROM Aldavo.dbo.RHA WHERE RHA_ID = @UserID";

                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                using (var dr = cn.ExecuteReader(CALL, new { UserID = userId }))
                {
                    // The reader is first loaded into an untyped DataTable. Merge then copies its
                    // rows into the typed table, matching columns by name, which gives the caller
                    // typed accessors such as IsHomeTeamNull.
                    var ds = new DataTable();
                    ds.Load(dr);
                    var dt = new ClientDataSet.UserDataTable();
                    dt.Merge(ds);
                    if (dt.Rows.Count == 0) return null;
                    return dt[0];
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetUser", "User ID: " + userId, exc);
                return null;
            }
        }

        /// <summary>
        /// Joins the user to TeamMaster on HomeTeam = Team to collect the user, team, department
        /// and hospital ids that the flag queries below filter on. The connection string is used as
        /// given, without SanitizeConnectionString, and errors are not caught.
        /// </summary>
        public static QuickIndexing.FlagUser GetFlagUser(string userId, string connectionString)
        {
            using (var cn = new SqlConnection(connectionString))
            {
                const string query = @"
SELECT RHA_ID AS [RhaId], HomeTeam AS [TeamId], DepartmentID AS [DepartmentId], HospitalID AS [HospitalId]
FROM aldavo.dbo.rha rha
INNER JOIN aldavo.dbo.TeamMaster tm
  ON HomeTeam = Team
WHERE rha.RHA_ID = @UserId
";
                // Single throws if the user is missing, or if the join yields more than one row,
                // for example when the home team matches two TeamMaster rows.
                return cn.Query<QuickIndexing.FlagUser>(query, new { UserId = userId }).Single();
            }
        }

        /// <summary>
        /// Resolves a TRUE/FALSE flag for the user from FlagMaster, where each of the four scope
        /// columns holds either a specific id or the wildcard '!ALL'.
        /// </summary>
        public static bool GetUserFlagByName(QuickIndexing.FlagUser user, string flagName, string connectionString)
        {
            using (var cn = new SqlConnection(connectionString))
            {
                // Sorting each scope column descending places a row with a specific value ahead of
                // '!ALL' whenever that value sorts after '!ALL'. UserID is the most significant
                // key, then Team, department and hospital, so a user-level row beats a team-level
                // one. The Value_1 filter skips rows that are not literally TRUE or FALSE.
                const string query = @"
SELECT TOP 1 Value_1
FROM aldavo.dbo.FlagMaster		
WHERE Flag = @FlagName
		AND (HospitalID = '!ALL' OR HospitalID = @HospitalID)
		AND (DepartmentID = '!ALL' OR DepartmentID = @DepartmentID)
		AND (Team = '!ALL' OR Team = @TeamID)
		AND (UserID = '!ALL' OR UserID = @UserID)
		AND Value_1 IN ('TRUE','FALSE')
		ORDER BY UserID DESC, Team DESC, DepartmentID DESC, HospitalID DESC
";
                // TOP 1 caps the result at one row, but Single still throws when no row matches,
                // so a missing flag surfaces as an exception, not as false.
                return cn.Query<string>(query, new { FlagName = flagName, user.HospitalId, user.DepartmentId, user.TeamId, UserID = user.RhaId }).Single().ToBool();
            }
        }

        /// <summary>
        /// Uses the same precedence query as GetUserFlagByName for the fixed flag
        /// QuickIndexing_CustomField. It does not restrict Value_1 and returns the raw value as a
        /// string.
        /// </summary>
        public static string GetQuickIndexCustomFieldUserFlag(QuickIndexing.FlagUser user, string connectionString)
        {
            using (var cn = new SqlConnection(connectionString))
            {
                const string query = @"
SELECT TOP 1 Value_1
FROM aldavo.dbo.FlagMaster		
WHERE Flag = @FlagName
		AND (HospitalID = '!ALL' OR HospitalID = @HospitalID)
		AND (DepartmentID = '!ALL' OR DepartmentID = @DepartmentID)
		AND (Team = '!ALL' OR Team = @TeamID)
		AND (UserID = '!ALL' OR UserID = @UserID)
		ORDER BY UserID DESC, Team DESC, DepartmentID DESC, HospitalID DESC
";
                // SingleOrDefault yields null when no row matches, so callers must handle null as
                // well as any stored string.
                return cn.Query<string>(query, new { FlagName = "QuickIndexing_CustomField", user.HospitalId, user.DepartmentId, user.TeamId, UserID = user.RhaId }).SingleOrDefault();
            }
        }

        /// <summary>
        /// Calls the VctWeb procedure that maps an email to a user id. It returns an empty string
        /// both when nothing matches and when the call fails.
        /// </summary>
        public static string GetUserIDFromEmail(string emailAddress, string connectionString)
        {
            try
            {
                const string PROC = @"VctWeb.dbo.User_GetIDFromEmail";

                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    // The fourth argument, true, asks Dapper to buffer the rows before the
                    // connection is disposed at the end of the using block.
                    var results = cn.Query<string>(PROC, new { Email = emailAddress }, null, true, null, CommandType.StoredProcedure);
                    return results.DefaultIfEmpty(string.Empty).First();
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetUserIDFromEmail", "Email: " + emailAddress, exc);
                return string.Empty;
            }
        }

        /// <summary>
        /// LEFT JOIN plus ISNULL gives '' for a user whose TeamMasterId has no TeamMaster row. When
        /// the user itself is missing, First throws and the catch also returns an empty string, so
        /// callers cannot tell the two cases apart.
        /// </summary>
        public static string GetHospitalIdForUser(string userId, string connectionString)
        {
            try
            {
                const string CALL = @"SELECT ISNULL(t.HospitalID, '') FROM Aldavo.dbo.RHA r LEFT JOIN Aldavo.dbo.TeamMaster t ON r.TeamMasterId = t.TeamMasterId WHERE r.RHA_ID = @UserID";

                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    return cn.Query<string>(CALL, new { UserID = userId }).First();
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetHospitalIdForUser", "UserId: " + userId, exc);
                return string.Empty;
            }
        }

        /// <summary>
        /// Treats any positive integer returned by the procedure as enabled. No row counts as 0 and
        /// yields false, while database errors propagate to the caller.
        /// </summary>
        public static bool GetExportFlag(string userId, string connectionString)
        {
            const string PROCEDURE = @"Aldavo.dbo.TransferGroupPermissions_IsUserEnabled";

            using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                var results = cn.Query<int>(PROCEDURE, new { UserID = userId }, null, true, null, CommandType.StoredProcedure);
                return (results.DefaultIfEmpty(0).First() > 0);
            }
        }

        /// <summary>
        /// userOnlyFlag chooses between two VCTWeb procedures with the same parameters. The result
        /// is read from the SettingValue column of the first row.
        /// </summary>
        public static string GetSKSettingValue(string userId, string settingName, string connectionString, bool userOnlyFlag)
        {
            var call = userOnlyFlag ? "VCTWeb.dbo.SKSettings_GetSettingValueForUserOnly" : "VCTWeb.dbo.SKSettings_GetSettingValue";
            try
            {
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                using (var dr = cn.ExecuteReader(call, new { UserID = userId, Setting = settingName }, null, null, CommandType.StoredProcedure))
                {
                    var ds = new DataTable();
                    ds.Load(dr);
                    // A DBNull SettingValue becomes an empty string through ToString, just like
                    // the no-row case.
                    return ds.Rows.Count > 0 ? ds.Rows[0]["SettingValue"].ToString() : string.Empty;
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetSKSettingValue", "User ID: " + userId, exc);
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns the first row of team, department and hospital data for the user from
        /// GETTEAMDEPHOSPFORUSER. It returns null when there is no row or the call fails.
        /// </summary>
        public static ClientDataSet.HDTDataRow GetHDTDataForUser(string userId, string connectionString)
        {
            try
            {
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                using (var dr = cn.ExecuteReader(GETTEAMDEPHOSPFORUSER, new { UserID = userId }, null, null, CommandType.StoredProcedure))
                {
                    var ds = new DataTable();
                    ds.Load(dr);
                    var dt = new ClientDataSet.HDTDataDataTable();
                    dt.Merge(ds);
                    return dt.Rows.Count == 0 ? null : dt[0];
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetHDTDataForUser", "User ID: " + userId, exc);
                return null;
            }
        }
        /// <summary>
        /// Resolves a flag through the same '!ALL' precedence as GetUserFlagByName. Here the scope
        /// ids come from GetHDTDataForUser, and the stored value is returned as a string with no
        /// TRUE/FALSE filter.
        /// </summary>
        public static string GetSystemFlag(string userId, string flagName, string connectionString)
        {
            try
            {
                var hdtData = GetHDTDataForUser(userId, connectionString);
                // With no HDT row for the user there are no scope ids, so the lookup stops with an
                // empty string instead of querying only '!ALL' rows.
                if (hdtData == null) return string.Empty;
                // A null Team, DepartmentID or HospitalID becomes an empty string. That column
                // then matches only '!ALL' rows, unless a stored id is itself empty.
                var teamId = hdtData.IsTeamNull() ? string.Empty : hdtData.Team;
                var departmentId = hdtData.IsDepartmentIDNull() ? string.Empty : hdtData.DepartmentID;
                var hospitalId = hdtData.IsHospitalIDNull() ? string.Empty : hdtData.HospitalID;
                var query = @"SELECT TOP 1 Value_1 FROM aldavo.dbo.FlagMaster WHERE Flag = @FlagName AND HospitalID IN ('!ALL', @HospitalID) AND DepartmentID IN ('!ALL', @DepartmentID) AND Team in ('!ALL', @TeamID) AND UserID IN ('!ALL', @UserID) ORDER BY UserID DESC, Team DESC, DepartmentID DESC, HospitalID DESC";
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    var results = cn.Query<string>(query, new { FlagName = flagName, UserID = userId, TeamID = teamId, HospitalID = hospitalId, DepartmentID = departmentId });
                    return results.DefaultIfEmpty(string.Empty).First();
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetSystemFlag", "User ID: " + userId + "; Flag Name: " + flagName, exc);
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns one string per row from the InsCompName column of the patient-insurance
        /// procedure, in the order the procedure returns them.
        /// </summary>
        public static List<string> GetPayerList(string userId, string connectionString)
        {
            try
            {
                var results = new List<string>();
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                using (var dr = cn.ExecuteReader(GETPATIENTINSURANCEVALUES, new { UserID = userId }, null, null, CommandType.StoredProcedure))
                {
                    var ds = new DataTable();
                    ds.Load(dr);
                    results.AddRange(ds.Rows.Cast<DataRow>().Select(row => row["InsCompName"].ToString()));
                }
                return results;
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetPayerList", "User ID: " + userId, exc);
                return new List<string>();
            }
        }
        /// <summary>
        /// The fixed TypeID = 1 selects which blacklist is read. userId is not sent to the
        /// procedure and appears only in the log message.
        /// </summary>
        public static List<string> GetBlacklistNumbers(string userId, string connectionString)
        {
            try
            {
                var results = new List<string>();
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                using (var dr = cn.ExecuteReader(FC_BLACKLIST_RETRIEVEBYTYPE, new { TypeID = 1 }, null, null, CommandType.StoredProcedure))
                {
                    var ds = new DataTable();
                    ds.Load(dr);
                    results.AddRange(ds.Rows.Cast<DataRow>().Select(row => row["FaxNumber"].ToString()));
                }
                return results;
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetBlacklistNumbers", "User ID: " + userId, exc);
                return new List<string>();
            }
        }
        /// <summary>
        /// Asks the procedure for a block of count tracking numbers for the user and returns the
        /// TrackNo column as ints.
        /// </summary>
        public static List<int> GetTrackingNumberBlock(string userId, int count, string connectionString)
        {
            try
            {
                var results = new List<int>();
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                using (var dr = cn.ExecuteReader(GETTRACKNOBLOCK, new { UserID = userId, Count = count }, null, null, CommandType.StoredProcedure))
                {
                    var ds = new DataTable();
                    ds.Load(dr);
                    // The (int) unbox throws if TrackNo is not stored as a 32-bit int. The catch
                    // then returns an empty list, and the partially built list is discarded.
                    results.AddRange(ds.Rows.Cast<DataRow>().Select(row => (int)row["TrackNo"]));
                }
                return results;
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetTrackingNumberBlock", "User ID: " + userId, exc);
                return new List<int>();
            }
        }
        /// <summary>
        /// Returns the product version string for an application code on one server, or an empty
        /// string when there is none or the call fails.
        /// </summary>
        public static string GetUpdaterProductVersion(string applicationCode, int serverId, string connectionString)
        {
            try
            {
                const string PROC = @"VCTWeb.dbo.GetProductVersion";

                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    var results = cn.Query<string>(PROC, new { AppCode = applicationCode, ServerId = serverId }, null, true, null, CommandType.StoredProcedure);
                    return results.DefaultIfEmpty(string.Empty).First();
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetUpdaterProductVersion", $"Application Code: {applicationCode}; Server ID: {serverId}", exc);
                return string.Empty;
            }
        }
        /// <summary>
        /// Builds the directory for the current product version in two steps: it reads a root path,
        /// then gets the version from GetUpdaterProductVersion on a second connection. For example,
        /// root "R" and version "V" combine to "R\V" on Windows.
        /// </summary>
        public static string GetUpdaterProductVersionDirectory(string applicationCode, int serverId, string connectionString)
        {
            try
            {
                const string PROC = @"VCTWeb.dbo.GetProductVersionDirectory";

                string root;
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    var results = cn.Query<string>(PROC, new { AppCode = applicationCode, ServerId = serverId }, null, true, null, CommandType.StoredProcedure);
                    root = results.DefaultIfEmpty(string.Empty).First();
                }
                // Any blank part ends the lookup with an empty string, so callers never receive a
                // bare root without a version segment.
                if (string.IsNullOrWhiteSpace(root)) return string.Empty;
                var prodVersion = GetUpdaterProductVersion(applicationCode, serverId, connectionString);
                if (string.IsNullOrWhiteSpace(prodVersion)) return string.Empty;
                return Path.Combine(root, prodVersion);
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetUpdaterProductVersionDirectory", $"Application Code: {applicationCode}; Server ID: {serverId}", exc);
                return string.Empty;
            }
        }
        /// <summary>
        /// Maps ContactType 2 rows to FaxFavorite through column aliases. FaxFavoriteID and
        /// ServerID are always 0 in the result, and rows are ordered by DestinationName.
        /// </summary>
        public static List<FaxFavorite> GetFaxFavoritesForUser(string userId, string connectionString)
        {
            try
            {
                const string query = @"SELECT Company AS DestinationName, 0 AS FaxFavoriteID, Fax AS PhoneNumber, 0 AS ServerID, TeamID, UserID FROM VCTWeb.dbo.UserTeamContacts WHERE ContactType = 2 AND UserID = @UserID ORDER BY DestinationName";
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    return cn.Query<FaxFavorite>(query, new { UserID = userId }).ToList();
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetFaxFavoritesForUser", "User ID: " + userId, exc);
                return new List<FaxFavorite>();
            }
        }
        /// <summary>
        /// Same mapping and fixed zeros as GetFaxFavoritesForUser, filtered by team instead of by
        /// user.
        /// </summary>
        public static List<FaxFavorite> GetFaxFavoritesForTeam(string teamId, string connectionString)
        {
            try
            {
                const string query = @"SELECT Company AS DestinationName, 0 AS FaxFavoriteID, Fax AS PhoneNumber, 0 AS ServerID, TeamID, UserID FROM VCTWeb.dbo.UserTeamContacts WHERE ContactType = 2 AND TeamID = @TeamID ORDER BY DestinationName";
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    return cn.Query<FaxFavorite>(query, new { TeamID = teamId }).ToList();
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetFaxFavoritesForTeam", "Team ID: " + teamId, exc);
                return new List<FaxFavorite>();
            }
        }
        /// <summary>
        /// Reads ContactType 1 rows that belong to either the user or the team, so a contact stored
        /// under both appears once per matching row. Rows are ordered by LastName.
        /// </summary>
        public static List<StandardEmailFavorite> GetStandardEmailFavorites(string userId, string teamId, string connectionString)
        {
            try
            {
                const string query = @"SELECT UserTeamContactID AS EmailFavoriteId, FirstName, LastName, EmailAddress, TeamID AS TeamId, UserID AS UserId FROM VCTWeb.dbo.UserTeamContacts WHERE ContactType = 1 AND (UserID = @UserID OR TeamID = @TeamID) ORDER BY LastName";
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    return cn.Query<StandardEmailFavorite>(query, new { UserID = userId, TeamID = teamId }).ToList();
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetStandardEmailFavorites", "User ID: " + userId, exc);
                return new List<StandardEmailFavorite>();
            }
        }
        /// <summary>
        /// The speed-dial procedure takes no parameters, so the result is the same for every user.
        /// userId is used only in the log message.
        /// </summary>
        public static ClientDataSet.FaxRecipientsDataTable GetFaxRecipients(string userId, string connectionString)
        {
            try
            {
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                using (var dr = cn.ExecuteReader(FC_GETSPEEDDIALS, null, null, null, CommandType.StoredProcedure))
                {
                    var ds = new DataTable();
                    ds.Load(dr);
                    var dt = new ClientDataSet.FaxRecipientsDataTable();
                    dt.Merge(ds);
                    return dt;
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetFaxRecipients", "User ID: " + userId, exc);
                return new ClientDataSet.FaxRecipientsDataTable();
            }
        }
        /// <summary>
        /// The procedure name has no database prefix, so it resolves in the connection's default
        /// database. Rows are re-sorted in memory by FaxDestination, and errors are not caught.
        /// </summary>
        public static List<AddressBookItem> GetFaxAddressBook(string hospitalId, string connectionString)
        {
            const string PROC = @"Fax_GetAddressBook";
            using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                return cn.Query<AddressBookItem>(PROC, new { HospitalId = hospitalId }, null, true, null, CommandType.StoredProcedure).OrderBy(e => e.FaxDestination).ToList();
            }
        }
        /// <summary>
        /// Same default-database resolution and FaxDestination ordering as GetFaxAddressBook, for
        /// the entries of the hospital's address book.
        /// </summary>
        public static List<AddressBookItemEntry> GetFaxAddressBookEntries(string hospitalId, string connectionString)
        {
            const string PROC = @"Fax_GetAddressBookEntries";
            using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                return cn.Query<AddressBookItemEntry>(PROC, new { HospitalId = hospitalId }, null, true, null, CommandType.StoredProcedure).OrderBy(e => e.FaxDestination).ToList();
            }
        }
        /// <summary>
        /// Overload that narrows the address-book entries to one dial id, passing it together with
        /// the hospital id.
        /// </summary>
        public static List<AddressBookItemEntry> GetFaxAddressBookEntries(int dialId, string hospitalId, string connectionString)
        {
            const string PROC = @"Fax_GetAddressBookEntriesByDialId";
            using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
            {
                return cn.Query<AddressBookItemEntry>(PROC, new { DialId = dialId, HospitalId = hospitalId }, null, true, null, CommandType.StoredProcedure).OrderBy(e => e.FaxDestination).ToList();
            }
        }
        /// <summary>
        /// Loads the custom field definitions for the user into a typed CustomFieldsDataTable. On
        /// failure it returns an empty table, not null.
        /// </summary>
        public static ClientDataSet.CustomFieldsDataTable GetCustomFields(string userId, string connectionString)
        {
            try
            {
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                using (var dr = cn.ExecuteReader(CUSTOM_GETFIELDS, new { UserID = userId }, null, null, CommandType.StoredProcedure))
                {
                    var ds = new DataTable();
                    ds.Load(dr);
                    var dt = new ClientDataSet.CustomFieldsDataTable();
                    dt.Merge(ds);
                    return dt;
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetCustomFields", "User ID: " + userId, exc);
                return new ClientDataSet.CustomFieldsDataTable();
            }
        }
        /// <summary>
        /// Looks up standard field metadata by the user's home team. When the team cannot be found,
        /// GetHomeTeamForUser returns an empty string, and the procedure is still called with that
        /// empty team.
        /// </summary>
        public static ClientDataSet.StandardFieldsDataTable GetStandardFields(string userId, string connectionString)
        {
            try
            {
                var team = GetHomeTeamForUser(userId, connectionString);
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                using (var dr = cn.ExecuteReader(STANDARD_RETRIEVE, new { Team = team }, null, null, CommandType.StoredProcedure))
                {
                    var ds = new DataTable();
                    ds.Load(dr);
                    var dt = new ClientDataSet.StandardFieldsDataTable();
                    dt.Merge(ds);
                    return dt;
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetStandardFields", "User ID: " + userId, exc);
                return new ClientDataSet.StandardFieldsDataTable();
            }
        }
        /// <summary>
        /// visitId takes precedence: hl7VisitId is used only when visitId is 0 or negative, and
        /// with neither positive no query runs and an empty array is returned.
        /// </summary>
        public static byte[] GetPatientPhoto(int hl7VisitId, int visitId, string connectionString)
        {
            try
            {
                const string CALL = "Aldavo.dbo.GetPatientPhoto";

                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    DataTable dt;
                    if (visitId > 0)
                    {
                        using (var dr = cn.ExecuteReader(CALL, new { VisitId = visitId }, null, null, CommandType.StoredProcedure))
                        {
                            dt = new DataTable();
                            dt.Load(dr);
                        }
                    }
                    else if (hl7VisitId > 0)
                    {
                        using (var dr = cn.ExecuteReader(CALL, new { Hl7VisitId = hl7VisitId }, null, null, CommandType.StoredProcedure))
                        {
                            dt = new DataTable();
                            dt.Load(dr);
                        }
                    }
                    else
                        return new byte[0];
                    // When no row comes back, Rows[0] throws and the catch returns an empty array.
                    // A DBNull Photo fails the byte[] cast and ends the same way.
                    return (byte[])dt.Rows[0]["Photo"];
                }
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetPatientPhoto", $"Visit ID: {visitId}; HL7 Visit ID: {hl7VisitId}", exc);
                return new byte[0];
            }
        }
        /// <summary>
        /// Runs two calls on one connection: first the user's home team, then the select values for
        /// the field within that team.
        /// </summary>
        public static List<string> GetSelectionFieldValues(string userId, int fieldId, string connectionString)
        {
            try
            {
                var results = new List<string>();
                using (var cn = new SqlConnection(connectionString.SanitizeConnectionString()))
                {
                    // Rha_GetUserHomeTeam has no database prefix and runs in the connection's
                    // default database. SingleOrDefault passes null when the user has no row, and
                    // throws when there is more than one, which ends in an empty list.
                    var homeTeam = cn.Query<string>("Rha_GetUserHomeTeam", new { UserID = userId }, null, true, null, CommandType.StoredProcedure).SingleOrDefault();
                    using (var dr = cn.ExecuteReader("Aldavo.Custom.GetSelectFieldValues",
                        new { FieldID = fieldId, HomeTeam = homeTeam }, null, null, CommandType.StoredProcedure))
                    {
                        var ds = new DataTable();
                        ds.Load(dr);
                        results.AddRange(ds.Rows.Cast<DataRow>().Select(row => row["SelectValue"].ToString()));
                    }
                }
                return results;
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetSelectionFieldValues", $"User ID: {userId}; Field ID: {fieldId}", exc);
                return new List<string>();
            }
        }
        /// <summary>
        /// When GetUser returns null, IsHomeTeamNull throws a NullReferenceException. The catch
        /// logs it and returns an empty string, the same result as a null HomeTeam.
        /// </summary>
        public static string GetHomeTeamForUser(string userId, string connectionString)
        {
            try
            {
                var user = GetUser(userId, connectionString);
                return user.IsHomeTeamNull() ? string.Empty : user.HomeTeam;
            }
            catch (Exception exc)
            {
                Log.LogException(ApplicationEnum.Common, "ClientDataAccess.GetHomeTeamForUser", "User ID: " + userId, exc);
                return string.Empty;
            }
        }
        /// <summary>
        /// Connects with server.AldavoDb and runs a fixed sequence of checks, returning false at
        /// the first one that fails: the team has an active transfer profile, the user is enabled,
        /// the team's profile id is not empty, the profile has settings, ProcessingMode is not 1,
        /// and IncludeTransactionTypes has bit 4 set.
        /// </summary>
        internal static bool IsUserEnabledToExportGaltatecData(string userId, string teamId, Server server)
        {
            using (var cn = new SqlConnection(server.AldavoDb))
            {
                bool profileForTeamExists;
                try
                {
                    // Only this first query is guarded; any failure here counts as no active
                    // profile. The later queries let their exceptions reach the caller.
                    profileForTeamExists = cn.Query<int>("TransferProfiles_TeamHasActiveProfile", new { TeamID = teamId }, null, true, null, CommandType.StoredProcedure).Single() > 0;
                }
                catch
                {
                    profileForTeamExists = false;
                }
                if (!profileForTeamExists) return false;
                var isEnabled = cn.Query<int>("TransferGroupPermissions_IsUserEnabled", new { UserID = userId }, null, true, null, CommandType.StoredProcedure).Single();
                if (isEnabled == 0) return false;

                // QuerySingleOrDefault returns a dynamic row or null, so TransferProfileID is read
                // by name at run time.
                var team = cn.QuerySingleOrDefault("TransferProfiles_RetrieveForTeam", new { TeamID = teamId }, null, null, CommandType.StoredProcedure);
                Guid profileId = team != null ? team.TransferProfileID : Guid.Empty;
                if (profileId == Guid.Empty) return false;

                var settings = cn.Query("TransferProfileSettings_Retrieve2", new { TransferProfileID = profileId }, null, true, null, CommandType.StoredProcedure).ToList();
                if (settings == null || !settings.Any()) return false;
                // Only the first settings row is checked, so if the procedure returns several
                // rows, only the first decides the result.
                var setting = settings.First();
                if (setting.ProcessingMode == 1) return false;
                // Tests a single bit of the mask. For example, 6 & 4 = 4 returns true, while 3 & 4
                // = 0 returns false.
                if (((int)setting.IncludeTransactionTypes & 4) == 4) return true;
                return false;
            }
        }
    }
}
