namespace LandaRen.Core.Utilities
{
	/// <summary>
	/// Values are fixed identifiers, and the gaps are numbers that are retired. Never reuse a gap
	/// for a new service, because stored records may still hold the old number.
	/// </summary>
	public enum ApplicationConfigTypes
	{
		ImageService = 1,
		PrintService = 2,
		// 3 is deprecated (Legacy Tracker App - DefaultParm)
		DataExportService = 5,
		ImportService = 6,
		// 7 is deprecated (Fax Through App)
		ArchiveService = 8,
		// 9 is removed and assigned to AllServices
		// 10 was only used for GammaUploadService which is deprecated
		SecureSendUploader = 15,
		// 16 is deprecated (Admin SpecialCommands)
		// 17 is deprecated (TvA Phase 1 API)
		BackgroundTaskService = 18,
		// 19 is deprecated (Universal Health Services)
		ScheduledReportProcessorService = 20,
		TwilioTVAAPI = 21,
		TwilioF2FAPI = 22,
		AudioAnalyticsService = 23,
		TraceFaxService = 24,
		ClientReceiverService = 25,
		TrackerDevelopment = 26,
		TrackerProduction = 27,
		// 28 is deprecated (DRS_API)
		EventActionService = 29,
		// 30 is deprecated (Hospital Portal Callback)
		TraceAudioService = 31,
		ScreenRecordingSystem = 32,
		PciAgentWeb = 33,
		TvodRestService = 34,
		// 35 is deprecated (Merge Service)
		Custom = 36,		// an indicator that this application is NOT a Trace service and will not be supporting it
		TraceOcrService = 37,
		DocumentIndexingService = 38,
		TraceApi = 39,
		/// <summary>
		/// Numbering jumps from 39 to 50 here.
		/// </summary>
		TvarUi = 50,
		OrderRequestService = 51,
		FAX = 52,
		General = 53,
		Patients = 54,
		SystemHidden = 55,
		TaskEmail = 56,
		
		/// <summary>
		/// A sentinel set well above every real service value, to stand for all services at once.
		/// </summary>
		AllServices = 9999,
	}
}
