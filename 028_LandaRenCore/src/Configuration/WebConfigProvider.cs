/*
 * Copies each appSettings key and value from the application's config file into the provider's
 * data when the configuration builder loads it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Microsoft.Extensions.Configuration;
using ConfigurationManager = System.Configuration.ConfigurationManager;

namespace LandaRen.Core.Configuration
{
    public class WebConfigProvider : ConfigurationProvider
    {
        /// <summary>
        /// Load the web.config.
        /// </summary>
        public override void Load()
        {
            // The case-insensitive comparer lets readers find a key in any casing; a key seen
            // twice in any casing throws below.
            Data = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var key in ConfigurationManager.AppSettings.AllKeys)
            {
                if (Data.ContainsKey(key))
                {
                    throw new InvalidOperationException("Setting '" + key + "' is being loaded twice from the web.config.");
                }
                Data.Add(key, ConfigurationManager.AppSettings[key]);
            }
        }
    }
}
