/*
 * Read-only settings for a background service that runs many separate periodic tasks, grouped by
 * each task's name prefix. Most tasks follow one shape: an Is...Active flag that gates the task,
 * an integer polling or run interval, then task-specific values such as endpoints, credentials,
 * folders and filters. Only ServiceHeartbeat has a setter, so it is the one member a consumer can
 * assign through this interface; every other value comes from the implementing class.
 */
using System;
using LandaRen.Core.Servers;
using LandaRen.Core.Services;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface IBackgroundTaskConfiguration
	{
		/// <summary>
		/// Service-wide switch, distinct from the per-task Is...Active flags below.
		/// </summary>
		bool IsServiceActive { get; }
		string UserDocumentStoragePath { get; }
		string AwsAccessKey { get; }
		string AwsSecretKey { get; }
		string TraceApiUrl { get; }
		bool IsTraceApiCleanupActive { get; }
		string TaskTraceApiWorkingFolder { get; }
		/// <summary>
		/// Interval and age units appear only in the names and differ from task to task (seconds,
		/// minutes, hours, days), and nothing in these plain ints rules out zero or negative
		/// values.
		/// </summary>
		int TaskTraceApiMaxOldDaysCleanup { get; }
		int TaskTraceApiCleanupIntervalMinutes { get; }
		bool IsTaskUrgentActive { get; }
		int TaskUrgentPollingInterval { get; }
		int TaskUrgentCheckDaysBack { get; }
		bool IsTaskTextReminderActive { get; }
		int TaskTextReminderPollingIntervalSeconds { get; }
		string TaskTextReminderContactPhoneNumber { get; }
		string TaskTextReminderTwilioAccountSid { get; }
		string TaskTextReminderTwilioAuthToken { get; }
		string TaskTextReminderTwilioPhoneNumber { get; }
		string TaskTextReminderHospitalPortalUrl { get; }
		string TaskTextReminderClaraLinkPatientPhoneNumber { get; }
		bool IsTaskPatientOrderNotificationTextActive { get; }
		int TaskPatientOrderNotificationTextIntervalSeconds { get; }
		string TaskPatientOrderNotificationTextTwilioAccountSid { get; }
		string TaskPatientOrderNotificationTextTwilioAuthToken { get; }
		string TaskPatientOrderNotificationTextTwilioPhoneNumber { get; }
		bool IsOcrProcessingActive { get; }
		int TaskOcrProcessingPollingIntervalSeconds { get; }
		int TaskOcrProcessingRecordLimitPerPoll { get; }
		/// <summary>
		/// These three filter lists are single strings; their separator and parsing are left to the
		/// consumer.
		/// </summary>
		string TaskOcrIncludedTransactionTypes { get; }
		string TaskOcrExcludeTeamList { get; }
		string TaskOcrExcludeHospitalList { get; }
		int TaskOcrMaxPagesToProcess { get; }
		bool IsTaskOrderExceptionReconcileActive { get; }
		int TaskOrderExceptionReconcileIntervalSeconds { get; }
		/// <summary>
		/// The order-exception and incomplete-order reconcile tasks each take two matching triples
		/// of Id, Type and value, one for a general custom-field trigger and one for an audio
		/// trigger.
		/// </summary>
		int TaskOrderExceptionReconcileCustomFieldTriggerId { get; }
		string TaskOrderExceptionReconcileCustomFieldTriggerType { get; }
		string TaskOrderExceptionReconcileCustomFieldTrigger { get; }
		int TaskOrderExceptionReconcileCustomFieldAudioTriggerId { get; }
		string TaskOrderExceptionReconcileCustomFieldAudioTriggerType { get; }
		string TaskOrderExceptionReconcileCustomFieldAudioTrigger { get; }
		bool IsTaskIncompleteOrderReconcileActive { get; }
		int TaskIncompleteOrderReconcileIntervalSeconds { get; }
		int TaskIncompleteOrderReconcileCustomFieldTriggerId { get; }
		string TaskIncompleteOrderReconcileCustomFieldTriggerType { get; }
		string TaskIncompleteOrderReconcileCustomFieldTrigger { get; }
		int TaskIncompleteOrderReconcileCustomFieldAudioTriggerId { get; }
		string TaskIncompleteOrderReconcileCustomFieldAudioTriggerType { get; }
		string TaskIncompleteOrderReconcileCustomFieldAudioTrigger { get; }
		bool IsAutoIndexReconcileActive { get; }
		int TaskAutoIndexReconcilePollingIntervalSeconds { get; }
		int TaskAutoIndexReconcileEventExpirationIntervalHours { get; }
		string TaskAutoIndexReconcileMode { get; }
		bool IsEmailTransactionActive { get; }
		int TaskEmailTransactionPollingIntervalSeconds { get; }
		string TaskEmailTransactionLocalSmtp { get; }
		string TaskEmailEncryptionKeyword { get; }
		bool IsSimpleEmailActive { get; }
		int TaskSimpleEmailPollingIntervalSeconds { get; }
		bool IsDataReportingActive { get; }
		/// <summary>
		/// A plain int; nothing here bounds it to a valid hour.
		/// </summary>
		int TaskDataReportingHourToRun { get; }
		bool TaskDataReportingDisableMergeMode { get; }
		bool IsAudioAnalyticsActive { get; }
		int TaskAudioAnalyticsPollingIntervalInMinutes { get; }
		int TaskAudioAnalyticsNotificationIntervalInMinutes { get; }
		int TaskAudioAnalyticsMonthsBackToIndex { get; }
		int TaskAudioAnalyticsMaxBatchSize { get; }
		/// <summary>
		/// The only endpoint typed as Uri; the other URLs in this interface are plain strings and
		/// get no format check from their type.
		/// </summary>
		Uri TaskAudioAnalyticsApiUrl { get; }
		string TaskAudioAnalyticsTenantId { get; }
		bool IsAudioTranscriptionActive { get; }
		int TaskAudioTranscriptionPollingSeconds { get; }
		string TaskAudioTranscriptionS3BucketAudioInbox { get; }
		string TaskAudioTranscriptionS3BucketTranscriptionOutbox { get; }
		bool IsAudioConversionActive{ get; }
		int TaskAudioConversionPollIntervalInSeconds { get; }
		bool IsCallCopyExportActive { get; }
		int TaskCallCopyExportPollIntervalInSeconds { get; }
		/// <summary>
		/// Settable, unlike its neighbours, so a heartbeat object can be assigned or replaced after
		/// the configuration object exists.
		/// </summary>
		ServiceMonitor ServiceHeartbeat { get; set; }
		bool IsAutoIndexTrainingRequestActive { get; }
		int TaskAutoIndexTrainingRequestPollIntervalInSeconds { get; }
		string TaskAutoIndexManagementApiUrl { get; }
		string TaskAutoIndexManagementApiClientId { get; }
		string TaskAutoIndexManagementApiClientSecret { get; }
		string TaskAutoIndexManagementApiScope { get; }
		string TaskAutoIndexManagementAuthenticationUrl { get; }
		string TaskAutoIndexManagementLocalCacheDirectory { get; }
		string TaskAutoIndexManagementAccountId { get; }
		bool IsFormSignatureProcessesSyncActive { get; }
		int FormSignatureProcessesSyncPollingIntervalInSeconds { get; }
		string DocubeeAccessToken { get; }

		/// <summary>
		/// Separate from TaskAutoIndexManagementLocalCacheDirectory, so the two can point to
		/// different folders.
		/// </summary>
		string LocalCacheDirectory { get; }
	}
}
