/*
 * Settings for a tracker web application: feature switches, search options, login and session
 * behaviour, storage folders, external endpoints and UI text. Almost all members are read-only.
 * StandardFieldNames and TraceApiEndpoints have setters and sit beside matching ...Json string
 * members, so a typed object can be held next to its raw JSON text.
 */
using LandaRen.Core.Configuration.Models;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface ITrackerConfiguration
	{
		string AudioEncryptionPassword { get; }
		string CallQualityManagerDetailUrl { get; }
		/// <summary>
		/// Both disabled quick-search lists are single strings; their format is left to the
		/// consumer.
		/// </summary>
		string DisabledQuickSearchRanges { get; }
		string DisabledQuickSearchTypes { get; }
		string DownloadFormsDirectory { get; }
		string EmailServer { get; }
		/// <summary>
		/// Some values that read as flags or numbers, such as this one,
		/// InitialImageDefaultZoomPercentage and TrackerSessionTimeoutSeconds, are typed as strings
		/// and must be parsed by the caller.
		/// </summary>
		string EnableSavedPatientSearch { get; }
		string EpicIntegrationIpAddressList { get; }
		int FailedFaxCheckDaysBack { get; }
		bool ForceSecureSessionToken { get; }
		string FormsDocubeeAccessToken { get; }
		string IndexingRulesAndValidationJson { get; }
		string InitialImageDefaultZoomPercentage { get; }
		bool IsAdvancedSearchSingleQueryModeEnabled { get; }
		bool IsAdvancedSearchUsingMerge { get; }
		bool IsCookieInvalidationEnabled { get; }
		bool IsDisplayingFeedbackButton { get; }
		bool IsDisplayingInboundFaxDisplayConfirmation { get; }
		bool IsDocumentIndexingTrainingEnabled { get; }
		bool IsEnableEpicHarSearchOption { get; }
		bool IsEnableFaxMustBeIndexedToComplete { get; }
		bool IsEnableFaxProcessingTimesReport { get; }
		bool IsEnableSinglePageDocFormat { get; }
		bool IsEpicIntegrationUsingIpAddress { get; }
		bool IsImageSearchEnabled { get; }
		bool IsLoginScreenResetPasswordLinkDisplayed { get; }
		bool IsPatientManualUnassignedEnabled { get; }
		bool IsPatientUnassignedExportEnabled { get; }
		bool IsScorecardEmailEnabled { get; }
		bool IsShowingTrackerMessage { get; }
		bool IsUsingLegacyViewer { get; }
		string LocalCacheFilesDirectory { get; }
		/// <summary>
		/// Cookie lifetime is an int in minutes, while the session timeout is a string in seconds.
		/// </summary>
		int LoginCookieLifetimeMinutes { get; }
		string LoginScreenHelpText { get; }
		int MaxDaysOldAudioFiles { get; }
		string NexidiaBaseApiUrl { get; }
		string QualityDataStoragePath { get; }
		string ScreenRecordingApiBaseUrl { get; }
		string StandardFieldNamesJson { get; }
		/// <summary>
		/// Whole hours only, so half-hour offsets cannot be expressed.
		/// </summary>
		int TimeZoneOffsetHours { get; }
		string TraceApiEndpointsJson { get; }
		string TraceHelpLink { get; }
		string TraceTellUsLink { get; }
		int TrackerUserProfileCacheTimeoutMinutes { get; }
		string TrackerSamlEmailAttributeName { get; }
		string TrackerSamlMode { get; }
		string TrackerSessionTimeoutSeconds { get; }
		string TranscriptionMode { get; }
		string UserDocumentStoragePath { get; }
		int WorklistRefreshCycle { get; }
		StandardFieldCustomization StandardFieldNames { get; set; }
		TraceApiEndpointsEnabled TraceApiEndpoints { get; set; }
		bool ResetFieldsOnIndexCancellation { get; }
		string SendToPatientOrderNotificationText { get; }

        bool OrmStatusUpdatesEnabled { get; }
	}
}
