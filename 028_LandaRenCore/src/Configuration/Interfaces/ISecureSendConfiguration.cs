/*
 * Secure send settings: service address, API key pair, database connection, poll frequency and
 * document storage path; all are read-only except ServiceHeartbeat.
 */
using LandaRen.Core.Servers;
using LandaRen.Core.Services;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface ISecureSendConfiguration
	{
		string ApiKey { get; }
		string BaseServiceAddress { get; }
		string ConnectionString { get; }
		Server CurrentServer { get; }
		bool IsServiceActive { get; }
		int PollFrequency { get; }
		string SecretKey { get; }
		ServiceMonitor ServiceHeartbeat { get; set; }
		string UserDocumentStoragePath { get; }
	}
}
