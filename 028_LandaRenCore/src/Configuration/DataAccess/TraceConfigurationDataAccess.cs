using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Configuration.Models;
using LandaRen.Core.Utilities;

namespace LandaRen.Core.Configuration.DataAccess
{
    /// <summary>
    /// Handles the direct data access into the SQL Server database for reading and writing the application configuration settings.
    /// </summary>
    public class TraceConfigurationDataAccess
    {
        /// <summary>
        /// Each method opens its own connection from this string and disposes it before returning,
        /// so no connection outlives a call.
        /// </summary>
        public TraceConfigurationDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        private string ConnectionString { get; }
        
        /// <summary>
        /// Returns the unique setting value from the database using the application code and setting name to load the value in from. If a value
        /// is returned from the database then it has been found by defaults else we use the passed in value to set it with.
        /// </summary>
        /// <param name="applicationCode">Enum int that identifies the application and configuration file to get.</param>
        /// <param name="settingName">Setting name to load and query.</param>
        /// <param name="existingValue">Setting value to use if not set.</param>
        public string GetSettingValue(ConfigurationType applicationCode, string settingName, string existingValue)
        {
            using (var db = new SqlConnection(ConnectionString))
            {
                string result = db.Query<string>("ApplicationConfig_GetSettingValue", new { applicationCode, settingName }, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                // A null or empty result counts as unset. existingValue is written back and then
                // returned, so reading an unset key also performs an insert.
                if (string.IsNullOrEmpty(result))
                {
                    result = existingValue;
                    UpdateSettingValue(applicationCode, settingName, result);
                }

                return result;
            }
        }

        /// <summary>
        /// Passes defaultValue to the stored procedure and returns whatever first row comes back,
        /// or null when there is none.
        /// </summary>
        public string GetAndSetValue(ConfigurationType applicationCode, string settingName, string defaultValue)
        {
            using (var db = new SqlConnection(ConnectionString))
            {
                return db.Query<string>("ApplicationConfig_GetAndSetValue", new { applicationCode, settingName, defaultValue }, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        /// <summary>
        /// Calls the same procedure as GetSettingValue but never writes. Returns null when no row
        /// comes back.
        /// </summary>
        public string GetSettingValueWithoutUpdate(ConfigurationType applicationCode, string settingName)
        {
            using (var db = new SqlConnection(ConnectionString))
            {
                return db.Query<string>("ApplicationConfig_GetSettingValue", new { applicationCode, settingName }, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        /// <summary>
        /// Updates the Application Configuration setting value using the key name passed in.
        /// </summary>
        /// <param name="applicationCode">Enum int that identifies the application and configuration file to get.</param>
        /// <param name="settingName">Setting name to update.</param>
        /// <param name="settingValue">Setting value to update.</param>
        public void UpdateSettingValue(ConfigurationType applicationCode, string settingName, string settingValue)
        {
            using (var db = new SqlConnection(ConnectionString))
            {
                // Insert-or-update: an existing value for the same application and name is
                // overwritten.
                db.Execute("ApplicationConfig_InsertOrUpdate", new { applicationCode = (int)applicationCode, settingName, settingValue }, commandType: System.Data.CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Deletes a record from the application configuration setting database.
        /// </summary>
        /// <param name="applicationCode">Enum int that identifies the application and configuration file to get.</param>
        /// <param name="settingName">Setting name to remove from Database.</param>
        public void DeleteSetting(ConfigurationType applicationCode, string settingName)
        {
            using (var db = new SqlConnection(ConnectionString))
            {
                db.Execute("ApplicationConfig_DeleteSetting", new { applicationCode = (int)applicationCode, settingName }, commandType: System.Data.CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Returns all of the application configuration keys in the database specified by the conn. manager.
        /// </summary>
        /// <param name="applicationCode">Enum int that identifies the application and configuration file to get.</param>
        public List<ConfigurationSetting> GetAllSettingsForApplication(ConfigurationType applicationCode)
        {
            using (var db = new SqlConnection(ConnectionString))
            {
                // Returns an empty list when the application has no rows.
                return db.Query<ConfigurationSetting>("ApplicationConfig_GetAllSettingsForApplication", new { applicationCode }, commandType: System.Data.CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Returns an order - custom field mapping so that it may be configured on startup via the configuration merge.
        /// </summary>
        /// <param name="mappingId"></param>
        public int? GetCustomFieldMappingId(int mappingId)
        {
            using (var db = new SqlConnection(ConnectionString))
            {
                // SingleOrDefault gives null when there is no row and throws
                // InvalidOperationException when there is more than one.
                return db.Query<int?>("CustomFields_GetMapping", new { mappingId }, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        /// <summary>
        /// Returns a boolean indicating if the setting exists in that configuration database or not.
        /// </summary>
        /// <param name="applicationCode">Enum int that identifies the application and configuration file to get.</param>
        /// <param name="settingName">Setting name to check for value.</param>
        public bool SettingHasValue(ConfigurationType applicationCode, string settingName)
        {
            // Tests only whether the row exists, so a row holding an empty value still yields
            // true.
            const string sql = @"IF EXISTS (SELECT 1 FROM [aldavo].[dbo].[ApplicationConfig] WHERE ApplicationCode = @ApplicationCode AND SettingName = @SettingName)
	SELECT 1
ELSE
	SELECT 0";

            using (var db = new SqlConnection(ConnectionString))
            {
                // The IF/ELSE always produces exactly one row, which Single requires.
                return db.Query<bool>(sql, new { applicationCode, settingName }, commandType: System.Data.CommandType.Text).Single();
            }
        }

    }
}
