using Microsoft.Extensions.Configuration;
using LandaRen.Core.Configuration.DataAccess;

namespace LandaRen.Core.Configuration
{
    /// <summary>
    /// Base class for constructing the Configuration app manager class.
    /// </summary>
    public abstract class TraceConfigurationBase
    {
        /// <summary>
        /// Contains the IConfiguration instance; this is based on Microsoft.Extensions.Configuration framework.
        /// </summary>
        public IConfiguration Config { get; protected set; }

        /// <summary>
        /// Contains the configuration options for startup and this information is required on startup.
        /// </summary>
        public ConfigurationOptions Options { get; protected set; }

        /// <summary>
        /// This is the method used to setup the configuration from a app settings configuration.
        /// </summary>
        /// <param name="options"></param>
        public abstract void Initialize(ConfigurationOptions options);

        /// <summary>
        /// Ensures that the configuration table is in sync and has all of the keys needed for the application.
        /// </summary>
        protected abstract void EnsureDefaultConfiguration();

        /// <summary>
        /// Looks for the configuration value that is non existing, and sets it to the default value if one exists.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected void SetDefaultValue(string key, string value)
        {
            // Every helper builds a new data access object from Options. A null Options or
            // CurrentServer throws NullReferenceException.
            var dataAccess = new TraceConfigurationDataAccess(Options.CurrentServer.AldavoDb);
            var hasValue = dataAccess.SettingHasValue(Options.Application, key);
            // An existing row is left untouched even if its value is empty, because
            // SettingHasValue checks existence only.
            if (!hasValue)
            {
                dataAccess.UpdateSettingValue(Options.Application, key, value);
            }
        }

        /// <summary>
        /// Returns the setting value from the database using the app setting key name.
        /// </summary>
        /// <param name="key"></param>
        protected string Get(string key)
        {
            var dataAccess = new TraceConfigurationDataAccess(Options.CurrentServer.AldavoDb);
            // Passing string.Empty means a missing key is stored with an empty value, and that
            // empty value is returned.
            return dataAccess.GetSettingValue(Options.Application, key, string.Empty);
        }

        /// <summary>
        /// Updates the configuration setting and key pair with the value specified.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected void Update(string key, string value)
        {
            var dataAccess = new TraceConfigurationDataAccess(Options.CurrentServer.AldavoDb);
            // Overwrites unconditionally, unlike SetDefaultValue.
            dataAccess.UpdateSettingValue(Options.Application, key, value);
        }

        /// <summary>
        /// Returns the mapping Id for the custom fields in a specified application selected.
        /// </summary>
        /// <param name="mappingId"></param>
        protected int GetCustomFieldMapping(int mappingId)
        {
            var dataAccess = new TraceConfigurationDataAccess(Options.CurrentServer.AldavoDb);
            var appConfigId = dataAccess.GetCustomFieldMappingId(mappingId);
            // -1 stands for "no mapping found", so callers must test for it rather than for null.
            return appConfigId ?? -1;
        }

        /// <summary>
        /// Ensures that the specific configuration setting passed exists or sets a default value
        /// if not configuration value is found.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected void EnsureConfigurationDefaultExists(ConfigurationType configuration, string key, string value)
        {
            var dataAccess = new TraceConfigurationDataAccess(Options.CurrentServer.AldavoDb);
            // Same as SetDefaultValue, but for any configuration type rather than only
            // Options.Application.
            if (!dataAccess.SettingHasValue(configuration, key))
            {
                dataAccess.UpdateSettingValue(configuration, key, value);
            }
        }
    }
}
