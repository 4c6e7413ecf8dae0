using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using LandaRen.Core.Configuration.DataAccess;

namespace LandaRen.Core.Configuration
{
    /// <summary>
    /// The base Microsoft.Extensions.Configuration interface inherit to call a custom database and return keys from the database instead.
    /// </summary>
    public class TraceConfigurationProvider : ConfigurationProvider
    {
        private readonly TraceConfigurationSource _config;
        public TraceConfigurationProvider(TraceConfigurationSource source)
        {
            _config = source;
        }

        /// <summary>
        /// Base load method that is overridden when reading all of the configuration; by default this method loads all of the weblink
        /// settings based on the application type that is passed in.
        /// </summary>
        public override void Load()
        {
            var dataAccess = new TraceConfigurationDataAccess(_config.Settings.CurrentServer.AldavoDb);
            // Each load starts from a new dictionary, so keys removed from the database disappear.
            // Its default comparer is ordinal and case-sensitive, so names that differ only by
            // case load as separate keys.
            Data = new Dictionary<string, string>();
            var list = dataAccess.GetAllSettingsForApplication(_config.Settings.Application);
            foreach (var setting in list)
            {
                if (Data.ContainsKey(setting.SettingName))
                {
                    // A name returned twice for one application aborts the whole load, rather than
                    // letting one value win.
                    throw new InvalidOperationException("Setting '" + setting.SettingName + "' is being loaded twice.");
                }
                Data.Add(setting.SettingName, setting.SettingValue);
            }
        }
    }
}
