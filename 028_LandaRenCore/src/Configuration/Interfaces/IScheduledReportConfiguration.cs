/*
 * Scheduled report settings: service addresses, an API key pair, sender address and run interval.
 */
using LandaRen.Core.Servers;
using LandaRen.Core.Services;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface IScheduledReportConfiguration
	{
		string ApiKey { get; }
		string BaseServiceAddress { get; }
		string BaseTrackerServiceAddress { get; }
		Server CurrentServer { get; }
		/// <summary>
		/// Settable, unlike the other flags here, so callers can flip it at runtime.
		/// </summary>
		bool IsProcessingReports { get; set; }
		bool IsServiceActive { get; }
		int RunIntervalMinutes { get; }
		string SecretKey { get; }
		string SendingEmailAddress { get; }
		ServiceMonitor ServiceHeartbeat { get; set; }
	}
}
