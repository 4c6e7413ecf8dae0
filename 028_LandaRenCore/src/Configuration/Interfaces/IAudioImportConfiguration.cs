/*
 * Declares read-only audio import polling settings and a temporary download directory, plus an
 * assignable ServiceMonitor heartbeat.
 */
using LandaRen.Core.Services;

namespace LandaRen.Core.Configuration.Interfaces
{ 
    public interface IAudioImportConfiguration
    {
        bool IsServiceActive { get; }
        int MaxRecordsPerPoll { get; }
        int PollingFrequency { get; }
        string TempDownloadDirectory { get; }
        ServiceMonitor ServiceHeartbeat { get; set; }
    }
}
