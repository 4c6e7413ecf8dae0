using System.Collections.Generic;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Services;

namespace LandaRen.Core.Configuration.Settings
{
    /// <summary>
    /// Settings of the data export service (transfer queue fill and processing).
    /// </summary>
    public class ExportConfiguration : TraceConfiguration, IExportConfiguration
    {
        private static readonly IReadOnlyDictionary<string, string> DefaultValues = new Dictionary<string, string>
        {
            { nameof(CustomFooterFormat), string.Empty },
            { nameof(ExportAudioFile), "false" },
            { nameof(IncludeFailedFaxes), "false" },
            { nameof(IncludeUnassignedPatients), "false" },
            { nameof(IsDiagnosticsEnabled), "false" },
            { nameof(IsOutputXmlFileOnly), "false" },
            { nameof(IsServiceActive), "true" },
            { nameof(LocalCacheFilesDirectory), string.Empty },
            { nameof(PdfZoomPercent), "100" },
            { nameof(StatusAfterExport), "PendingIguana" },
            { nameof(TrackerHostName), string.Empty },
            { nameof(TransferProcessBatchSize), "100" },
            { nameof(TransferQueueFillDaysBackToPullRecords), "30" },
            { nameof(TransferQueueFillProcessingIntervalInMinutes), "5" },
            { nameof(TransferQueueFillXsltPath), string.Empty }
        };

        protected override ConfigurationType Application => ConfigurationType.DataExportService;

        protected override IReadOnlyDictionary<string, string> Defaults => DefaultValues;

        public string CustomFooterFormat => GetString();
        public bool ExportAudioFile => GetBool();
        public bool IncludeFailedFaxes => GetBool();
        public bool IncludeUnassignedPatients => GetBool();
        public bool IsDiagnosticsEnabled => GetBool();
        public bool IsOutputXmlFileOnly => GetBool();
        public bool IsServiceActive => GetBool();
        public string LocalCacheFilesDirectory => GetString();
        public int PdfZoomPercent => GetInt();
        public ServiceMonitor ServiceHeartbeat { get; set; }
        public string StatusAfterExport => GetString();
        public string TrackerHostName => GetString();
        public int TransferProcessBatchSize => GetInt();
        public int TransferQueueFillDaysBackToPullRecords => GetInt();
        public int TransferQueueFillProcessingIntervalInMinutes => GetInt();
        public string TransferQueueFillXsltPath => GetString();
    }
}
