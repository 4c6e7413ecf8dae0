using System.Data.SqlClient;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities.DataAccess;

namespace LandaRen.Core.Utilities
{
    /// <summary>
    /// Settings of the ApplicationConfig table of the main database, grouped by
    /// ApplicationConfigTypes. A setting that has no stored value is written with the default the
    /// caller gives, so the table lists every setting a program reads.
    /// </summary>
    public class ApplicationConfig
    {
        private readonly ApplicationConfigDataAccess dataAccess;

        public ApplicationConfig(Server server) : this(server.AldavoDb)
        {
        }

        public ApplicationConfig(string connectionString)
        {
            dataAccess = new ApplicationConfigDataAccess(connectionString);
        }

        public string GetSettingValue(ApplicationConfigTypes applicationCode, string settingName, string defaultValue)
        {
            return dataAccess.GetSettingValue(applicationCode, settingName, defaultValue);
        }

        /// <summary>
        /// Reads (and, when missing, seeds) the setting inside the caller's transaction.
        /// </summary>
        public static string GetSettingValue(ApplicationConfigTypes applicationCode, string settingName, string defaultValue, SqlTransaction transaction)
        {
            return ApplicationConfigDataAccess.GetSettingValue(applicationCode, settingName, defaultValue, transaction);
        }
    }

    public class ApplicationConfigSetting
    {
        public int ApplicationConfigId { get; set; }
        public ApplicationConfigTypes ApplicationCode { get; set; }
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }
}
