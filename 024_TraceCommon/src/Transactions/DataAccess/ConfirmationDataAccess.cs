/*
 * Static helpers for confirmation profiles that take the connection string on every call, sanitize
 * it, and run one stored procedure per method. Existence checks turn a returned integer into a
 * bool. Profile reads copy a data reader into a ConfirmationProfilesDataTable. Save, delete and
 * custom-field lookups pass ids or profile fields as named parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions.DataAccess
{
	public static class ConfirmationDataAccess
	{
		public static bool ConfirmationProfileExistsForTeam(string teamId, string connectionString)
		{
			using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
			{
				// The procedure must return exactly one integer row, or Single throws. A value of
				// 0 gives false and 3 gives true.
				return conn.Query<int>(
					"Confirmation_ProfileExistsForTeam",
					new { teamId },
					commandType: CommandType.StoredProcedure)
					.Single() > 0;
			}
        }

		public static async Task<bool> ConfirmationProfileExistsForTeamAsync(string teamId, string connectionString)
		{
			using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
			{
                var result = await conn.QueryAsync<int>(
                    "Confirmation_ProfileExistsForTeam",
                    new { teamId },
                    commandType: CommandType.StoredProcedure);
                // The connection stays open until the awaited query completes, because the using
                // block ends only after this return.
                return result.Single() > 0;
            }
		}

		public static ConfirmationDataSet.ConfirmationProfilesRow GetConfirmationProfileForTeam(string teamId, string connectionString)
		{
			using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
			{
				using (var reader = conn.ExecuteReader(
					"Confirmation_GetProfileForTeam",
					new { teamId },
					commandType: CommandType.StoredProcedure))
				{
					// DataTable.Load reads every row and column from the reader into an untyped
					// table, and Merge then copies those rows by column name into the profile
					// table.
					var tempTable = new DataTable();
					tempTable.Load(reader);
                    var tempDs = new ConfirmationDataSet.ConfirmationProfilesDataTable();
                    tempDs.Merge(tempTable);
					// Only the first row is returned, and an empty result makes this index fail
					// rather than return null.
					return tempDs[0];
				}
			}
		}

		public static ConfirmationDataSet.ConfirmationProfilesDataTable GetAllConfirmationProfiles(string connectionString)
		{
			using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
			{
				using (var reader = conn.ExecuteReader(
					"Confirmation_GetAllProfiles",
					commandType: CommandType.StoredProcedure))
				{
                    var tempTable = new DataTable();
                    tempTable.Load(reader);
                    var tempDs = new ConfirmationDataSet.ConfirmationProfilesDataTable();
                    tempDs.Merge(tempTable);
                    return tempDs;
                }
            }
		}

		/// <summary>
		/// Sends the five profile properties as parameters named after them. Nothing here decides
		/// what the procedure does with ProfileID.
		/// </summary>
		public static void SaveConfirmationProfile(ConfirmationProfile profile, string connectionString)
		{
			using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
			{
				conn.Execute(
					"Confirmation_SaveProfile",
                    new {profile.ProfileID, profile.ProfileName, profile.TeamID, profile.DateScheduledFieldID, profile.IsActive},
					commandType: CommandType.StoredProcedure);
			}
		}

		public static void DeleteConfirmationProfile(int profileId, string connectionString)
		{
			using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
			{
				conn.Execute(
					"Confirmation_DeleteProfile",
					new { profileId },
					commandType: CommandType.StoredProcedure);
			}
		}

        /// <summary>
        /// Returns one integer per row of the procedure's result, as a list built before the
        /// connection closes.
        /// </summary>
        public static List<int> GetCustomFieldIDListForProfile(int profileId, string connectionString)
        {
			using (var conn = new SqlConnection(connectionString.SanitizeConnectionString()))
			{
				return conn.Query<int>(
					"Confirmation_GetCustomFieldIDListForProfile",
					new { profileId },
					commandType: CommandType.StoredProcedure).ToList();
			}
        }
	}
}
