/*
 * Print service settings: event log source, polling frequency with no stated unit, and heartbeat.
 */
using LandaRen.Core.Services;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface IPrintConfiguration
	{
		string EventLogSource { get; }
		bool IsServiceActive { get; }
		int PollingFrequency { get; }
		ServiceMonitor ServiceHeartbeat { get; set; }
	}
}
