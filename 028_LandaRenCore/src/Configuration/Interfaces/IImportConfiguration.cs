using LandaRen.Core.Services;


namespace LandaRen.Core.Configuration.Interfaces
{
	/// <summary>
	/// Settings for the import service.
	/// </summary>
	public interface IImportConfiguration
	{
		int AbortDocumentIndexingAfterSeconds { get; }
		string GenericImportFileFilter { get; }
		string GenericImportShareDirectory { get; }		// path to the directory to import.  The GenericImport service will move files found in that directory to TempDownloads and add to the Queue Table for the Import Service
		string GenericImportTeamId { get; }
		string GenericImportUserId { get; }
		bool IsGenericImportActive { get; }
		bool IsServiceActive { get; }
		/// <summary>
		/// This name does not state its unit.
		/// </summary>
		int PollingInterval { get; }
		/// <summary>
		/// Typed as object, so callers must cast it to the provider type named in the comment.
		/// </summary>
		object InternalTraceDatabaseQueueProvider { get; set; }		// InternalTraceQueueInsertRepository
		ServiceMonitor ServiceHeartbeat { get; set; }
	}
}
