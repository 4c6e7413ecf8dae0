using System.Collections.Generic;
using Newtonsoft.Json;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Configuration.Models;

namespace LandaRen.Core.Configuration.Settings
{
    /// <summary>
    /// Settings of the Tracker web application. The standard field names and the enabled API
    /// endpoints are read from their JSON settings when initialized; JSON that does not parse
    /// leaves the built-in names and no endpoint enabled.
    /// </summary>
    public class TrackerConfiguration : TraceConfiguration, ITrackerConfiguration
    {
        private static readonly IReadOnlyDictionary<string, string> DefaultValues = new Dictionary<string, string>
        {
            { nameof(AudioEncryptionPassword), string.Empty },
            { nameof(CallQualityManagerDetailUrl), string.Empty },
            { nameof(DisabledQuickSearchRanges), string.Empty },
            { nameof(DisabledQuickSearchTypes), string.Empty },
            { nameof(DownloadFormsDirectory), string.Empty },
            { nameof(EmailServer), string.Empty },
            { nameof(EnableSavedPatientSearch), "false" },
            { nameof(EpicIntegrationIpAddressList), string.Empty },
            { nameof(FailedFaxCheckDaysBack), "3" },
            { nameof(ForceSecureSessionToken), "false" },
            { nameof(FormsDocubeeAccessToken), string.Empty },
            { nameof(IndexingRulesAndValidationJson), string.Empty },
            { nameof(InitialImageDefaultZoomPercentage), "100" },
            { nameof(IsAdvancedSearchSingleQueryModeEnabled), "false" },
            { nameof(IsAdvancedSearchUsingMerge), "false" },
            { nameof(IsCookieInvalidationEnabled), "false" },
            { nameof(IsDisplayingFeedbackButton), "false" },
            { nameof(IsDisplayingInboundFaxDisplayConfirmation), "false" },
            { nameof(IsDocumentIndexingTrainingEnabled), "false" },
            { nameof(IsEnableEpicHarSearchOption), "false" },
            { nameof(IsEnableFaxMustBeIndexedToComplete), "false" },
            { nameof(IsEnableFaxProcessingTimesReport), "false" },
            { nameof(IsEnableSinglePageDocFormat), "false" },
            { nameof(IsEpicIntegrationUsingIpAddress), "false" },
            { nameof(IsImageSearchEnabled), "false" },
            { nameof(IsLoginScreenResetPasswordLinkDisplayed), "false" },
            { nameof(IsPatientManualUnassignedEnabled), "false" },
            { nameof(IsPatientUnassignedExportEnabled), "false" },
            { nameof(IsScorecardEmailEnabled), "false" },
            { nameof(IsShowingTrackerMessage), "false" },
            { nameof(IsUsingLegacyViewer), "false" },
            { nameof(LocalCacheFilesDirectory), string.Empty },
            { nameof(LoginCookieLifetimeMinutes), "480" },
            { nameof(LoginScreenHelpText), string.Empty },
            { nameof(MaxDaysOldAudioFiles), "30" },
            { nameof(NexidiaBaseApiUrl), string.Empty },
            { nameof(QualityDataStoragePath), string.Empty },
            { nameof(ScreenRecordingApiBaseUrl), string.Empty },
            { nameof(StandardFieldNamesJson), "{}" },
            { nameof(TimeZoneOffsetHours), "0" },
            { nameof(TraceApiEndpointsJson), "{}" },
            { nameof(TraceHelpLink), string.Empty },
            { nameof(TraceTellUsLink), string.Empty },
            { nameof(TrackerUserProfileCacheTimeoutMinutes), "20" },
            { nameof(TrackerSamlEmailAttributeName), string.Empty },
            { nameof(TrackerSamlMode), "Off" },
            { nameof(TrackerSessionTimeoutSeconds), "1200" },
            { nameof(TranscriptionMode), "Off" },
            { nameof(UserDocumentStoragePath), string.Empty },
            { nameof(WorklistRefreshCycle), "60" },
            { nameof(ResetFieldsOnIndexCancellation), "false" },
            { nameof(SendToPatientOrderNotificationText), string.Empty },
            { nameof(OrmStatusUpdatesEnabled), "false" }
        };

        protected override ConfigurationType Application => ConfigurationType.TrackerProduction;

        protected override IReadOnlyDictionary<string, string> Defaults => DefaultValues;

        public override void Initialize(ConfigurationOptions options)
        {
            base.Initialize(options);
            StandardFieldNames = ParseJson<StandardFieldCustomization>(StandardFieldNamesJson);
            TraceApiEndpoints = ParseJson<TraceApiEndpointsEnabled>(TraceApiEndpointsJson);
        }

        public string AudioEncryptionPassword => GetString();
        public string CallQualityManagerDetailUrl => GetString();
        public string DisabledQuickSearchRanges => GetString();
        public string DisabledQuickSearchTypes => GetString();
        public string DownloadFormsDirectory => GetString();
        public string EmailServer => GetString();
        public string EnableSavedPatientSearch => GetString();
        public string EpicIntegrationIpAddressList => GetString();
        public int FailedFaxCheckDaysBack => GetInt();
        public bool ForceSecureSessionToken => GetBool();
        public string FormsDocubeeAccessToken => GetString();
        public string IndexingRulesAndValidationJson => GetString();
        public string InitialImageDefaultZoomPercentage => GetString();
        public bool IsAdvancedSearchSingleQueryModeEnabled => GetBool();
        public bool IsAdvancedSearchUsingMerge => GetBool();
        public bool IsCookieInvalidationEnabled => GetBool();
        public bool IsDisplayingFeedbackButton => GetBool();
        public bool IsDisplayingInboundFaxDisplayConfirmation => GetBool();
        public bool IsDocumentIndexingTrainingEnabled => GetBool();
        public bool IsEnableEpicHarSearchOption => GetBool();
        public bool IsEnableFaxMustBeIndexedToComplete => GetBool();
        public bool IsEnableFaxProcessingTimesReport => GetBool();
        public bool IsEnableSinglePageDocFormat => GetBool();
        public bool IsEpicIntegrationUsingIpAddress => GetBool();
        public bool IsImageSearchEnabled => GetBool();
        public bool IsLoginScreenResetPasswordLinkDisplayed => GetBool();
        public bool IsPatientManualUnassignedEnabled => GetBool();
        public bool IsPatientUnassignedExportEnabled => GetBool();
        public bool IsScorecardEmailEnabled => GetBool();
        public bool IsShowingTrackerMessage => GetBool();
        public bool IsUsingLegacyViewer => GetBool();
        public string LocalCacheFilesDirectory => GetString();
        public int LoginCookieLifetimeMinutes => GetInt();
        public string LoginScreenHelpText => GetString();
        public int MaxDaysOldAudioFiles => GetInt();
        public string NexidiaBaseApiUrl => GetString();
        public string QualityDataStoragePath => GetString();
        public string ScreenRecordingApiBaseUrl => GetString();
        public string StandardFieldNamesJson => GetString();
        public int TimeZoneOffsetHours => GetInt();
        public string TraceApiEndpointsJson => GetString();
        public string TraceHelpLink => GetString();
        public string TraceTellUsLink => GetString();
        public int TrackerUserProfileCacheTimeoutMinutes => GetInt();
        public string TrackerSamlEmailAttributeName => GetString();
        public string TrackerSamlMode => GetString();
        public string TrackerSessionTimeoutSeconds => GetString();
        public string TranscriptionMode => GetString();
        public string UserDocumentStoragePath => GetString();
        public int WorklistRefreshCycle => GetInt();
        public StandardFieldCustomization StandardFieldNames { get; set; }
        public TraceApiEndpointsEnabled TraceApiEndpoints { get; set; }
        public bool ResetFieldsOnIndexCancellation => GetBool();
        public string SendToPatientOrderNotificationText => GetString();
        public bool OrmStatusUpdatesEnabled => GetBool();

        private static T ParseJson<T>(string json) where T : new()
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json) ?? new T();
            }
            catch (JsonException)
            {
                return new T();
            }
        }
    }
}
