/*
 * Holds every member of IDocIndexingConfiguration plus connection strings and the current server,
 * but does not inherit from it, so a change to one interface is not picked up by the other.
 */
using LandaRen.Core.Servers;
using LandaRen.Core.Services;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface IDocIndexingConfigurationSettings
	{
		string AzureDocumentIndexingBaseUrl { get; }
		int AzureDocumentIndexingPollingIntervalInSeconds { get; }
		string ConnectionString { get; }
		string CredentialsDatabaseConnectionString { get; }
		Server CurrentServer { get; }
		int DeleteDelayInHours { get; }
		bool IsServiceActive { get; }
		string RabbitMqAddress { get; }
		double RequiredConfidence { get; }
		ServiceMonitor ServiceHeartbeat { get; set; }
	}
}
