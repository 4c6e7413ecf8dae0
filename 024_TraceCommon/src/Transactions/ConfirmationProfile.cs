/*
 * Holds a team's confirmation profile and loads it through static helpers over
 * ConfirmationDataAccess. Each helper passes the connection string through
 * SanitizeConnectionString before every data call. Rows become objects in LoadFromRow, which fills
 * defaults for null columns, and each profile's custom field id list is then fetched with a second
 * query. The existence checks go from tracking number to team, then from team to profile.
 */
namespace Trace.Common.Transactions
{
    using System.Collections.Generic;
    using Trace.Common.Transactions.DataAccess;
    using LandaRen.Core.Utilities;

    public class ConfirmationProfile
    {
        public int ProfileID { get; set; }
        public string ProfileName { get; set; }
        public string TeamID { get; set; }
        public int DateScheduledFieldID { get; set; }
        public bool IsActive { get; set; }
        public List<int> CustomFieldList { get; set; }

        public static bool ConfirmationProfileExistsForTransaction(int trackingNumber, string connectionString)
        {
            var transactionTeam = Transaction.GetTransactionTeam(trackingNumber, connectionString.SanitizeConnectionString());
            // A transaction with no team, or a blank one, returns false without querying profiles
            // at all.
            if (string.IsNullOrWhiteSpace(transactionTeam)) { return false; }
            return ConfirmationProfileExistsForTeam(transactionTeam, connectionString);
        }

        public static bool ConfirmationProfileExistsForTeam(string teamId, string connectionString)
        {
            // The result is read as a nullable bool, so a null result counts as false.
            return ((bool?)ConfirmationDataAccess.ConfirmationProfileExistsForTeam(teamId, 
                    connectionString.SanitizeConnectionString())).GetValueOrDefault();
        }

        public static ConfirmationProfile GetConfirmationProfileForTeam(string teamId, string connectionString)
        {
            var row = ConfirmationDataAccess.GetConfirmationProfileForTeam(teamId, connectionString.SanitizeConnectionString())
                ?? null;
            // A null row gives a null profile, which skips the custom field lookup and is handed
            // back to the caller as null.
            var profile = LoadFromRow(row);
            if (profile != null)
            {
                // This lookup receives the connection string passed through
                // SanitizeConnectionString.
                profile.CustomFieldList = ConfirmationDataAccess.GetCustomFieldIDListForProfile(profile.ProfileID, connectionString.SanitizeConnectionString());
            }
            return profile;
        }

        public static List<ConfirmationProfile> GetAllConfirmationProfiles(string connectionString)
        {
            var result = new List<ConfirmationProfile>();
            var rows = ConfirmationDataAccess.GetAllConfirmationProfiles(connectionString.SanitizeConnectionString());
            // Each loaded profile costs one more query for its custom field ids, so N rows mean
            // N+1 data calls; rows that load as null are left out of the result.
            foreach (ConfirmationDataSet.ConfirmationProfilesRow row in rows)
            {
                var profile = LoadFromRow(row);
                if (profile != null)
                {
                    profile.CustomFieldList = ConfirmationDataAccess.GetCustomFieldIDListForProfile(profile.ProfileID, connectionString.SanitizeConnectionString());
                    result.Add(profile);
                }
            }
            return result;
        }

        /// <summary>
        /// Null columns get defaults: DateScheduledFieldID becomes -1, IsActive becomes true, and
        /// name and team become empty strings. CustomFieldList is not set here and stays null until
        /// the calling helper fills it.
        /// </summary>
        private static ConfirmationProfile LoadFromRow(ConfirmationDataSet.ConfirmationProfilesRow row)
        {
            if (row == null) {
                return null;
            }
            return new ConfirmationProfile
            {
                DateScheduledFieldID = row.IsDateScheduledFieldIDNull() ? -1 : row.DateScheduledFieldID,
                IsActive = row.IsIsActiveNull() || row.IsActive,
                ProfileID = row.ConfirmationProfileID,
                ProfileName = row.IsConfirmationProfileNameNull() ? string.Empty : row.ConfirmationProfileName,
                TeamID = row.IsTeamIDNull() ? string.Empty : row.TeamID
            };
        }
    }
}
