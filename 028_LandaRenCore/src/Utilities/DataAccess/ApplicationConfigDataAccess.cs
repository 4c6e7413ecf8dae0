using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LandaRen.Core.Utilities.DataAccess
{
	/// <summary>
	/// Each instance method opens its own connection per call, while the static overloads run on
	/// the caller's transaction instead.
	/// </summary>
	internal class ApplicationConfigDataAccess
	{
		public ApplicationConfigDataAccess(string connectionString)
		{
			ConnectionString = connectionString.SanitizeConnectionString();
		}

		private string ConnectionString { get; }

		public string GetSettingValue(ApplicationConfigTypes applicationCode, string settingName, string existingValue)
		{
			using var connection = new SqlConnection(ConnectionString);
			var result = connection.Query<string>("ApplicationConfig_GetSettingValue",
				new
				{
					ApplicationCode = applicationCode,
					SettingName = settingName
				}, commandType: CommandType.StoredProcedure).FirstOrDefault();

			// An empty stored value is treated like a missing one: the caller's value is returned
			// and written back over it, through a second connection that UpdateSettingValue opens.
			if (string.IsNullOrEmpty(result))
			{
				result = existingValue;
				// if the setting name doesn't exist in the database set setting value to existing 
				// value which may have been defined by the client and in potentially set defaulted values
				UpdateSettingValue(applicationCode, settingName, result);
			}
			return result;
		}

		public static string GetSettingValue(ApplicationConfigTypes applicationCode, string settingName, string existingValue, SqlTransaction transaction)
		{
			// The read and the write-back both use the transaction's connection, so a seeded value
			// commits or rolls back together with the caller's work.
			var setting = transaction.Connection
				.Query<string>("ApplicationConfig_GetSettingValue",
					new
					{
						ApplicationCode = applicationCode,
						SettingName = settingName
					}, transaction: transaction, commandType: CommandType.StoredProcedure).FirstOrDefault();

			if (string.IsNullOrEmpty(setting))
			{
				setting = existingValue;
				// if the setting name doesn't exist in the database set setting value to existing 
				// value which may have been defined by the client
				UpdateSettingValue(applicationCode, settingName, setting, transaction);
			}
			return setting;
		}


		public string GetAndSetValue(ApplicationConfigTypes applicationCode, string settingName, string defaultValue)
		{
			using var connection = new SqlConnection(ConnectionString);
			// Only the first value returned is used, and if the procedure returns no rows the
			// result is null.
			var results = connection.Query<string>("ApplicationConfig_GetAndSetValue",
				new
				{
					ApplicationCode = applicationCode,
					SettingName = settingName,
					SettingValue = defaultValue
				}, commandType: CommandType.StoredProcedure).FirstOrDefault();

			return results;
		}

		/// <summary>
		/// If there is no setting it will return <see langword="null"/>. This will NOT set the 
		/// config in the database it will solely get the value if one exists in the database.
		/// </summary>
		public string GetSettingValueWithoutUpdate(ApplicationConfigTypes applicationCode, string settingName)
		{
			using var connection = new SqlConnection(ConnectionString);
			var setting = connection.Query<string>("ApplicationConfig_GetSettingValue",
				new
				{
					ApplicationCode = applicationCode,
					SettingName = settingName
				}, commandType: CommandType.StoredProcedure).FirstOrDefault();

			return setting;
		}

		/// <summary>
		/// Both overloads call the same procedure, so values seeded by GetSettingValue and explicit
		/// updates are written through one path.
		/// </summary>
		public void UpdateSettingValue(ApplicationConfigTypes applicationCode, string settingName, string settingValue)
		{
			using var connection = new SqlConnection(ConnectionString);
			connection.Execute("ApplicationConfig_InsertOrUpdate",
					new
					{
						ApplicationCode = (int)applicationCode,
						SettingName = settingName,
						SettingValue = settingValue
					}, commandType: CommandType.StoredProcedure);
		}

		public static void UpdateSettingValue(ApplicationConfigTypes applicationCode, string settingName, string settingValue, SqlTransaction transaction)
		{
			transaction.Connection
				.Execute("ApplicationConfig_InsertOrUpdate",
					new
					{
						ApplicationCode = (int)applicationCode,
						SettingName = settingName,
						SettingValue = settingValue
					}, transaction: transaction, commandType: CommandType.StoredProcedure);
		}

		public void DeleteSetting(ApplicationConfigTypes applicationCode, string settingName)
		{
			using var connection = new SqlConnection(ConnectionString);
			connection.Execute("ApplicationConfig_DeleteSetting",
				new
				{
					ApplicationCode = (int)applicationCode,
					SettingName = settingName
				}, commandType: CommandType.StoredProcedure);
		}

		public List<ApplicationConfigSetting> GetAllSettingsForApplication(ApplicationConfigTypes applicationCode)
		{
			using var connection = new SqlConnection(ConnectionString);
			connection.Open();
			return connection.Query<ApplicationConfigSetting>("ApplicationConfig_GetAllSettingsForApplication",
				new
				{
					ApplicationCode = applicationCode
				}, commandType: CommandType.StoredProcedure)
				.ToList();
		}

		internal int? GetCustomFieldMappingId(int mappingId)
		{
			int? result;
			using (var connection = new SqlConnection(ConnectionString))
			{
				// With no row this yields 0, not null, and more than one row throws
				// InvalidOperationException.
				result = connection.Query<int>("CustomFields_GetMapping",
					new
					{
						Id = mappingId
					}, commandType: CommandType.StoredProcedure)
					.SingleOrDefault();
			}

			return result;
		}
	}
}
