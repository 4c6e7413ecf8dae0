using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Configuration;
using LandaRen.Core.Utilities;

namespace LandaRen.Core.Configuration
{
    /// <summary>
    /// Settings of one Trace program. Each setting is named after its property in upper case with
    /// underscores (PdfZoomPercent is PDF_ZOOM_PERCENT); its value comes from the ApplicationConfig
    /// rows of the program's configuration type, or else from the appSettings of the program's
    /// configuration file, or else from the default the class gives. Initialize stores the defaults
    /// of settings that have no row yet, so the table lists every setting of the program.
    /// </summary>
    public abstract class TraceConfiguration : TraceConfigurationBase
    {
        /// <summary>
        /// The configuration type whose rows are read when the options name none.
        /// </summary>
        protected abstract ConfigurationType Application { get; }

        /// <summary>
        /// Property name and default value of each setting.
        /// </summary>
        protected abstract IReadOnlyDictionary<string, string> Defaults { get; }

        public override void Initialize(ConfigurationOptions options)
        {
            if (!Enum.IsDefined(typeof(ConfigurationType), options.Application))
            {
                options.Application = Application;
            }

            Options = options;
            EnsureDefaultConfiguration();
            Config = new ConfigurationBuilder()
                .LoadWebConfiguration()
                .LoadTraceConfiguration(options)
                .Build();
        }

        protected override void EnsureDefaultConfiguration()
        {
            foreach (var setting in Defaults)
            {
                SetDefaultValue(GetSettingName(setting.Key), setting.Value);
            }
        }

        /// <summary>
        /// "TransferQueueFillXsltPath" gives "TRANSFER_QUEUE_FILL_XSLT_PATH".
        /// </summary>
        public static string GetSettingName(string propertyName)
        {
            return Regex.Replace(propertyName, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", "_").ToUpperInvariant();
        }

        protected string GetString([CallerMemberName] string propertyName = null)
        {
            var value = Config?[GetSettingName(propertyName)];
            if (value == null)
            {
                Defaults.TryGetValue(propertyName, out value);
            }

            return value ?? string.Empty;
        }

        protected int GetInt([CallerMemberName] string propertyName = null)
        {
            return Change.ToInt(GetString(propertyName), Change.ToInt(GetDefault(propertyName)));
        }

        protected bool GetBool([CallerMemberName] string propertyName = null)
        {
            return Change.ToBool(GetString(propertyName), Change.ToBool(GetDefault(propertyName)));
        }

        private string GetDefault(string propertyName)
        {
            return Defaults.TryGetValue(propertyName, out var value) ? value : null;
        }
    }
}
