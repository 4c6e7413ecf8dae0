namespace LandaRen.Core
{
    /// <summary>
    /// Every member has an explicit number and several are skipped, so a new member needs an unused
    /// number, and reordering members changes no value.
    /// </summary>
    public enum ApplicationEnum
    {
        /// <summary>
        /// Zero is the default of the enum, so an unset field of this type reads as Unknown.
        /// </summary>
        Unknown = 0,
        Tracker = 1,
        GaltaTec = 2,
        VoiceOnDemand = 3,
        FaxCertInbound = 4,
        FaxCertArchive = 6,
        FaxCert = 7,
        AutomatedCall = 8,
        MonitoredCall = 9,
        AllCallMonitoring = 10,
        AllCallOnDemand = 11,
        Forms = 12,
        VoiCentral = 13,
        Document = 14,
        QualityManager = 15,
        AudioImport = 16,
        AudioDischarge = 17,
        AudioFaceToFace = 18,
        BackgroundTaskService = 20,
        PciAgent = 21,
        AudioSearch = 22,
        ArchiveService = 24,
        ExportService = 25,
        TraceVoiceOnDemandApi = 26,
        ImportService = 27,
        ImagingService = 28,
        CoreLibrary = 30,
        ScheduledReportService = 31,
        EventActionService = 32,
        ClientApiWebService = 33,
        ClientReceiverService = 34,
        ImportServiceCloud = 35,
        SecureSendUploaderService = 37,
        OcrService = 38,
        AdminTool = 40,
        Custom = 41,
        TraceVoiceAutoRecord = 42,
        CommonLibrary = 44,
        ClientsLibrary = 45,
        ServicesLibrary = 46,
        SalesforceLibrary = 47,
        ScreenRecordingLibrary = 48,
        ScreenRecordingService = 49,
        TranscriptionService = 50,
        TraceVoiceAnywhere = 51,
        AutoUpdater = 52,
        FaxCoversheetManager = 53,
        RightFaxLocalProcessorService = 55,
        TracePrintService = 56,
        DocumentIndexingService = 57,
        TraceIntegrationApi = 58,
        DocumentIndexingServiceHl7Index = 59,
        RemovedInboundFaxDocument = 60,
        TraceAdministrationSetupService = 61,
        OrderRequestService = 62,

        /// <summary>
        /// Placed well above the per-application numbers.
        /// </summary>
        All = 1000
    }
}
