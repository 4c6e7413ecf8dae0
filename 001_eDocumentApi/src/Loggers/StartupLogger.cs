using System;
using System.Linq;
using System.Reflection;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Core.Web.Token;

namespace eDocument.Api.Loggers
{
    /// <summary>Writes the start of the API to the log: its version, its settings and what is missing in them.</summary>
    public static class StartupLogger
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(StartupLogger).FullName);
        private static readonly string[] SecretSettings = { nameof(IConfigurationSettings.JwtTokenKey), nameof(IConfigurationSettings.CaseImapPassword), nameof(IConfigurationSettings.DatabaseConnectionString) };
        private static readonly string[] RequiredSettings = { nameof(IConfigurationSettings.BaseFolder), nameof(IConfigurationSettings.JwtTokenKey), nameof(IConfigurationSettings.JwtCookieName) };

        private static IConfigurationSettings _settings;

        public static void Init()
        {
            Assembly assembly = typeof(StartupLogger).Assembly;
            string version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                             ?? assembly.GetName().Version.ToString();
            Log.Info($"Starting {assembly.GetName().Name} {version}.");
        }

        /// <summary>Logs an error for each required setting that is empty.</summary>
        public static void VerifyConfigurationSettings(IConfigurationSettings configurationSettings)
        {
            _settings = configurationSettings ?? throw new ArgumentNullException(nameof(configurationSettings));
            foreach (string name in RequiredSettings.Where(n => string.IsNullOrWhiteSpace(Value(n))))
                Log.Error($"Missing setting: {name}.");
        }

        /// <summary>Logs every setting; secrets only as set or not set.</summary>
        public static void LogConfigurationProperties()
        {
            if (_settings == null) return;
            foreach (PropertyInfo property in typeof(IConfigurationSettings).GetProperties().Concat(typeof(IJwtConfigurationSettings).GetProperties()))
            {
                string value = Value(property.Name);
                if (SecretSettings.Contains(property.Name)) value = string.IsNullOrEmpty(value) ? "(not set)" : "(set)";
                Log.Info($"Setting {property.Name} = {value}");
            }
        }

        public static void LogSuccessfullStart()
        {
            Log.Info("Configuration read; starting services.");
        }

        private static string Value(string settingName)
        {
            PropertyInfo property = typeof(IConfigurationSettings).GetProperty(settingName)
                                    ?? typeof(IJwtConfigurationSettings).GetProperty(settingName);
            return property?.GetValue(_settings)?.ToString();
        }
    }
}
