/*
 * Client API service settings: current server, folders, email server, LDAP configuration and
 * heartbeat.
 */
using LandaRen.Core.Configuration.Models.Authentication;
using LandaRen.Core.Servers;
using LandaRen.Core.Services;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface IClientApiConfiguration
	{
		bool ConvertAutoIndexTimestampToServerTimezone { get; }
		Server CurrentServer { get; }
		string EmailServer { get; }
		string EpicDecryptionKey { get; }
		string FailoverFolder { get; }
		/// <summary>
		/// LDAP is exposed both as a typed object and as a JSON string; only the typed one has a
		/// setter.
		/// </summary>
		LdapConfig GlobalLdapConfig { get; set; }
		string GlobalLdapConfigJson { get; }
		bool IsServiceActive { get; }
		bool ProcessInParallel { get; }
		ServiceMonitor ServiceHeartbeat { get; set; }
		string UploadFolder { get; }
	}
}
