/*
 * Read-only document-indexing settings; only ServiceHeartbeat can be assigned.
 */
using LandaRen.Core.Services;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface IDocIndexingConfiguration
	{
		string AzureDocumentIndexingBaseUrl { get; }
		int AzureDocumentIndexingPollingIntervalInSeconds { get; }
		int DeleteDelayInHours { get; }
		bool IsServiceActive { get; }
		string RabbitMqAddress { get; }
		/// <summary>
		/// A double; its scale is set by whatever compares against it.
		/// </summary>
		double RequiredConfidence { get; }
		ServiceMonitor ServiceHeartbeat { get; set; }
	}
}
