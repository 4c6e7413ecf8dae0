using System.Collections.Generic;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Services;

namespace LandaRen.Core.Configuration.Settings
{
    /// <summary>
    /// Settings of the audio import from call recorders.
    /// </summary>
    public class AudioImportConfiguration : TraceConfiguration, IAudioImportConfiguration
    {
        private static readonly IReadOnlyDictionary<string, string> DefaultValues = new Dictionary<string, string>
        {
            { nameof(IsServiceActive), "true" },
            { nameof(MaxRecordsPerPoll), "100" },
            { nameof(PollingFrequency), "60" },
            { nameof(TempDownloadDirectory), string.Empty }
        };

        protected override ConfigurationType Application => ConfigurationType.TraceAudioService;

        protected override IReadOnlyDictionary<string, string> Defaults => DefaultValues;

        public bool IsServiceActive => GetBool();
        public int MaxRecordsPerPoll => GetInt();
        public int PollingFrequency => GetInt();
        public string TempDownloadDirectory => GetString();
        public ServiceMonitor ServiceHeartbeat { get; set; }
    }
}
