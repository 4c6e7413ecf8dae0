/*
 * Read-only export settings: output format, which records to include, batching and transfer queue
 * filling.
 */
using LandaRen.Core.Services;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface IExportConfiguration
	{
		string CustomFooterFormat { get; }
		bool ExportAudioFile { get; }
		bool IncludeFailedFaxes { get; }
		bool IncludeUnassignedPatients { get; }
		bool IsDiagnosticsEnabled { get; }
		bool IsOutputXmlFileOnly { get; }
		bool IsServiceActive { get; }
		string LocalCacheFilesDirectory { get; }
		int PdfZoomPercent { get; }
		ServiceMonitor ServiceHeartbeat { get; set; }
		string StatusAfterExport { get; }
		string TrackerHostName { get; }
		int TransferProcessBatchSize { get; }
		/// <summary>
		/// Queue filling uses a days-back window and a minute interval, while the batch size is a
		/// count; units appear only in the names.
		/// </summary>
		int TransferQueueFillDaysBackToPullRecords { get; }
		int TransferQueueFillProcessingIntervalInMinutes { get; }
		string TransferQueueFillXsltPath { get; }
	}
}
