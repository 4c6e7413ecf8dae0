using System.Collections.Generic;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Services;

namespace LandaRen.Core.Configuration.Settings
{
    /// <summary>
    /// Settings of the import service and of its generic folder import.
    /// </summary>
    public class ImportConfiguration : TraceConfiguration, IImportConfiguration
    {
        private static readonly IReadOnlyDictionary<string, string> DefaultValues = new Dictionary<string, string>
        {
            { nameof(AbortDocumentIndexingAfterSeconds), "300" },
            { nameof(GenericImportFileFilter), "*.*" },
            { nameof(GenericImportShareDirectory), string.Empty },
            { nameof(GenericImportTeamId), string.Empty },
            { nameof(GenericImportUserId), string.Empty },
            { nameof(IsGenericImportActive), "false" },
            { nameof(IsServiceActive), "true" },
            { nameof(PollingInterval), "60" }
        };

        protected override ConfigurationType Application => ConfigurationType.ImportService;

        protected override IReadOnlyDictionary<string, string> Defaults => DefaultValues;

        public int AbortDocumentIndexingAfterSeconds => GetInt();
        public string GenericImportFileFilter => GetString();
        public string GenericImportShareDirectory => GetString();
        public string GenericImportTeamId => GetString();
        public string GenericImportUserId => GetString();
        public bool IsGenericImportActive => GetBool();
        public bool IsServiceActive => GetBool();
        public int PollingInterval => GetInt();
        public object InternalTraceDatabaseQueueProvider { get; set; }
        public ServiceMonitor ServiceHeartbeat { get; set; }
    }
}
