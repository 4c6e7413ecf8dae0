/*
 * Image conversion settings: a worker count, an on switch and the heartbeat.
 */
using LandaRen.Core.Services;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface IImageConversionConfiguration
	{
		int DocumentConversionWorkerCount { get; }
		bool IsServiceActive { get; }
		ServiceMonitor ServiceHeartbeat { get; set; }
	}
}
