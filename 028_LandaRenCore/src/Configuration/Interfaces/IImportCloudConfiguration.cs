/*
 * Read-only cloud import settings: polling, default team, download folder, store connection and
 * key material; only ServiceHeartbeat is settable.
 */
using LandaRen.Core.Services;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface IImportCloudConfiguration
	{
		string DefaultTeam { get; }
		bool IsServiceActive { get; }
		string Key { get; }
		/// <summary>
		/// A plain int limit; the type sets no range.
		/// </summary>
		int PatientFormsMaxDpi { get; }
		int PollingIntervalSeconds { get; }
		string Salt { get; }
		ServiceMonitor ServiceHeartbeat { get; set; }
		string SecureSendApiKey { get; }
		string SecureSendBaseServiceAddress { get; }
		string SecureSendSecretKey { get; }
		string StoreConnectionString { get; }
		string TempDownloadDirectory { get; }
	}
}
