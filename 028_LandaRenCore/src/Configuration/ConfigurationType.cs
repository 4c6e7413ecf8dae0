/*
 * Lists the configuration categories, one per service or component, and pins each to an explicit
 * integer value.
 */
namespace LandaRen.Core.Configuration
{
    public enum ConfigurationType
    {
        /// <summary>
        /// The numbers are explicit and skip some integers, such as 3, 4 and 7; casting an unlisted
        /// integer gives an unnamed enum value rather than an error.
        /// </summary>
        ImageService = 1,
        PrintService = 2,
        DataExportService = 5,
        ImportService = 6,
        ArchiveService = 8,
        SecureSendUploader = 15,
        BackgroundTaskService = 18,
        ScheduledReportProcessorService = 20,
        TwilioTVAAPI = 21,
        TwilioF2FAPI = 22,
        AudioAnalyticsService = 23,
        TraceFaxService = 24,
        ClientReceiverService = 25,
        
        TrackerDevelopment = 26,
        TrackerProduction = 27,

        EventActionService = 29,
        TraceAudioService = 31,
        ScreenRecordingSystem = 32,
        PciAgentWeb = 33,
        TvodRestService = 34,
        Custom = 36,
        TraceOcrService = 37,
        DocumentIndexingService = 38,
        TraceApi = 39,
        TraceCommon = 40,

        /// <summary>
        /// AllServices sits at 9999, far above the per-service numbers.
        /// </summary>
        AllServices = 9999
    }
}
