/*
 * Declares read-only archive settings for schedule, test mode and on-demand polling and workers,
 * plus a ServiceMonitor heartbeat that, unlike the rest, can be assigned.
 */
using LandaRen.Core.Services;

namespace LandaRen.Core.Configuration.Interfaces
{
    public interface IArchiveConfiguration
    {
        string ArchiveTime { get; }
        bool IsServiceActive { get; }
        bool IsTestModeEnabled { get; }
        int OnDemandPollingInterval { get; }
        int OnDemandWorkerCount { get; }
        int WakeupInterval { get; }
        ServiceMonitor ServiceHeartbeat { get; set; }
    }
}
