/*
 * Drains the transfer queue by exporting items in batches. StartProcess loops until cancelled and,
 * once per configured interval, runs ProcessTransferQueue. That method takes each enabled profile,
 * builds its ExportSettings from the profile's first settings row, fetches up to a batch of New
 * items and hands each to one FileExporter shared for that profile. ProcessTransferQueueItem sets
 * an item to Error at once when an indexed item has no patient or its export throws; a plain
 * export failure leaves it for a later pass until it is more than six hours old. Errors are caught
 * per item, per profile and per pass.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Trace.Common.Indexing;
using Trace.Common.Indexing.Models;
using Trace.Integration.Export.Admin.Profiles;
using Trace.Integration.Export.Admin.Profiles.DataAccess;
using Trace.Integration.Export.ExportTools;
using Trace.Integration.Export.Models;
using LandaRen.Core;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using Settings = Trace.Integration.Export.Admin.Profiles.Settings;

namespace Trace.Integration.Export.Transfer
{
    public class TransferQueueProcess
    {
        private IExportConfiguration Config { get; }
        public bool TestingEnabled { get; set; }
        private Server CurrentServer { get; set; }
        /// <summary>
        /// Read from configuration on every access and passed to each ExportSettings as its
        /// temporary folder.
        /// </summary>
        private string TemporaryPath
        {
            get { return this.Config.LocalCacheFilesDirectory; }
        }

        public TransferQueueProcess(Server currentServer, IExportConfiguration config)
        {
            CurrentServer = currentServer;
            Config = config;
        }

        public void StartProcess(CancellationToken cancellationToken)
        {
            try
            {
                // Beats once before the loop; after that, beats come only from
                // ProcessTransferQueue, per profile and per item.
                this.Config.ServiceHeartbeat.UpdateHeartbeat(false);

                while (!cancellationToken.IsCancellationRequested)
                {
                    if (IsTimeToProcess())
                    {
                        this.ProcessTransferQueue();
                        // Stamped after the pass, so the interval runs from the end of one pass.
                        // Because ProcessTransferQueue catches its own errors, a failed pass is
                        // stamped too.
                        this._lastProcessed = DateTime.Now;
                    }
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        // Thread.Sleep does not watch the token, so stopping can take up to three
                        // seconds after a pass.
                        Thread.Sleep(3000);
                    }
                }
            }
            catch
            {
                //ignored
            }
        }


        /// <summary>
        /// MinValue makes the first check pass, so processing starts on the first loop iteration.
        /// </summary>
        private DateTime _lastProcessed = DateTime.MinValue;
        private bool IsTimeToProcess()
        {
            // This shares the fill interval setting, and unlike the fill loop it has no fallback,
            // so a failed read is logged and the check is tried again on the next pass.
            Int32 configValueInMinutes;
            try
            {
                configValueInMinutes = Config.TransferQueueFillProcessingIntervalInMinutes;
            }
            catch (Exception e)
            {
                Log.LogException(ApplicationEnum.ExportService, "TransferQueueProcess.IsTimeToProcess", "Error reading the processing interval setting", e);
                return false;
            }
            var minutes = (DateTime.Now - this._lastProcessed).TotalMinutes;
            return minutes >= configValueInMinutes;
        }


        public void ProcessTransferQueue()
        {
            try
            {
                var transferProfile = new Profile(CurrentServer);
                // Disabled profiles are dropped here, so their New items stay queued untouched.
                var transferProfileDetails = transferProfile.GetProfiles().Where(e => e.IsEnabled).ToList();

                // Read once per pass and applied to each profile separately, so each enabled
                // profile can export up to this many items in one pass.
                var batchSize = Config.TransferProcessBatchSize;

                // Only logs; the loop below then runs zero times.
                if (!transferProfileDetails.Any())
                {
                    Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueProcess.ProcessTransferQueue", $"No profiles were found for export. No processing to do.");
                }

                foreach (var item in transferProfileDetails)
                {
                    Config.ServiceHeartbeat.UpdateHeartbeat(false);
                    Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueProcess.ProcessTransferQueue", $@"Enabled profile found; TransferProfileID [{item.TransferProfileID}]");

                    // A new TransferQueue is made per profile and also stored in that profile's
                    // ExportSettings.
                    var transferQueue = new TransferQueue(CurrentServer, Config);

                    // Per-profile try: a bad setting value or data error is logged, and the next
                    // profile still runs.
                    try
                    {
                        ExportSettings settings = GetExportSettings(item.TransferProfileID, transferQueue);
                        // Settings are invalid only when the profile has no settings rows; the
                        // profile is skipped without touching its items.
                        if (!settings.AreValid) continue;

                        var transferQueueRecords = transferQueue.GetTransferQueueRecordsByStatus(TransferQueueStatus.New, item.TransferProfileID, batchSize);
                        // One exporter per profile, reused for every item in the batch.
                        FileExporter exporter = new FileExporter(settings, Config);

                        foreach (var transferQueueItem in transferQueueRecords)
                        {
                            this.ProcessTransferQueueItem(transferQueueItem, exporter, settings, transferQueue);
                            Config.ServiceHeartbeat.UpdateHeartbeat(false);
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.LogException(ApplicationEnum.ExportService, "TransferQueue.ProcessTransferQueue", $"Error Processing TransferProfile: {item.TransferProfileID}", exception);
                    }
                }
            }
            catch (Exception e)
            {
                try
                {
                    Log.LogException(ApplicationEnum.ExportService, "TransferQueue.ProcessTransferQueue", "High level error in processing, see exception", e);
                }
                catch { }
            }
        }

        /// <summary>
        /// Builds the export settings from the profile's first settings row only; any further rows
        /// are ignored. The enum parses of processing mode, file type and field type throw on
        /// unrecognised values, and the per-profile catch in ProcessTransferQueue logs them.
        /// </summary>
        private ExportSettings GetExportSettings(Guid transferProfileId, TransferQueue transferQueue) 
        {
            var transferProfileSetting = new Settings(CurrentServer);
            var transferProfileSettings = transferProfileSetting.GetProfileSettings(transferProfileId);
            if (!transferProfileSettings.Any())
            {
                Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueProcess.GetExportSettings", $@"Settings could not be found for profile {transferProfileId}. Skipping this profile.");
                return new ExportSettings { AreValid = false };
            }

            var transferProfileSettingsRow = transferProfileSettings[0];
            var docTypeId = transferProfileSettingsRow.DocTypeFieldID;

            var processingMode = (ProcessingModeEnum)Enum.Parse(typeof(ProcessingModeEnum), Convert.ToString(transferProfileSettingsRow.ProcessingMode));
            var exportFileType = (ExportFileTypeEnum)Enum.Parse(typeof(ExportFileTypeEnum), Convert.ToString(transferProfileSettingsRow.ExportFileType));

            Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueProcess.GetExportSettings", $@"Profile processingMode [{Convert.ToString(transferProfileSettingsRow.ProcessingMode)}], Profile exportFileType [{Convert.ToString(transferProfileSettingsRow.ExportFileType)}], Profile docTypeID [{docTypeId}]");

            // A null DocTypeFieldType stays null instead of being parsed.
            var docTypeFieldType = transferProfileSettingsRow.DocTypeFieldType.HasValue ? (Common.CustomFields.FieldTypeEnum?)Enum.Parse(typeof(Common.CustomFields.FieldTypeEnum), Convert.ToString(transferProfileSettingsRow.DocTypeFieldType.Value)) : null;
            var isFaxConfirmationSheetRequired = transferProfileSettingsRow.IncludeOutboundFaxConfirmation;
            var isIncludeOutboundFaxConfirmationAndFirstPageOnly = transferProfileSettingsRow.IncludeOutboundFaxConfirmationAndFirstPageOnly;
            var includeTagFile = transferProfileSettingsRow.IncludeTagFile;

            var outputPath = transferProfileSettingsRow.OutputDirectory;
            var selectedStyleSheetName = transferProfileSettingsRow.ConversionCSS;
            var tagFileNamingPattern = transferProfileSettingsRow.TagFileNamePattern;
            var imageNamingPattern = transferProfileSettingsRow.ImageFileNamePattern;

            // Path.Combine throws when ConversionCSS is null, which also ends this profile for the
            // pass.
            var styleSheetPath = Path.Combine(Config.TransferQueueFillXsltPath, selectedStyleSheetName);

            Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueProcess.GetExportSettings", $@"Profile outputPath [{outputPath}], Profile selectedStyleSheetName [{selectedStyleSheetName}], Profile tagFileNamingPattern [{tagFileNamingPattern}], Profile imageNamingPattern [{imageNamingPattern}]");

            // Converted through Change.ToInt, with Folder's value given as its default argument.
            var transferMethod = (TransferMethodEnum)Change.ToInt(transferProfileSettingsRow.TransferMethod, (int)TransferMethodEnum.Folder);

            // An FtpParameters object is always created, so FtpParams is never null; its fields
            // are filled only for the Ftp method.
            var ftpParams = new FtpParameters();
            if (transferMethod == TransferMethodEnum.Ftp)
            {
                ftpParams.FtpAddress = transferProfileSettingsRow.FtpAddress;
                // Appending string.Empty turns a null directory into an empty string.
                ftpParams.FtpDirectory = transferProfileSettingsRow.FtpDirectory + string.Empty;
                ftpParams.FtpUserId = transferProfileSettingsRow.FtpUserID;
                ftpParams.FtpPassword = transferProfileSettingsRow.FtpPassword;
            }

            Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueProcess.GetExportSettings", $"Processing awaiting items");

            // OnDemand counts as indexed along with OnIndexing, so in both modes each item needs a
            // patient number.
            var isIndexedMode = (processingMode == ProcessingModeEnum.OnIndexing || processingMode == ProcessingModeEnum.OnDemand);

            return new ExportSettings()
            {
                TransferQueue = transferQueue,
                ExportFileType = exportFileType,
                TransferMethod = transferMethod,
                IsFaxConfirmationSheetRequired = isFaxConfirmationSheetRequired,
                IsIncludeOutboundFaxConfirmationAndFirstPageOnly = isIncludeOutboundFaxConfirmationAndFirstPageOnly,
                IncludeTagFile = includeTagFile,
                CurrentServer = this.CurrentServer,
                FtpParams = ftpParams,
                StyleSheetFullPath = styleSheetPath,
                TagFileNamingPattern = tagFileNamingPattern,
                ImageNamingPattern = imageNamingPattern,
                OutputFolder = outputPath,
                TemporaryFolder = this.TemporaryPath,
                IsIndexedMode = isIndexedMode,
                DocTypeId = docTypeId,
                FieldType = docTypeFieldType,
                AreValid = true,
                MarkFaxInDoneAfterExport = transferProfileSettingsRow.MarkFaxInDoneAfterExport
            };
        }

        private void ProcessTransferQueueItem(TransferQueueItem item, FileExporter exporter, ExportSettings settings, TransferQueue transferQueue)
        {
            var transferQueueId = item.TransferQueueID;
            // PatientNumber is nullable; a missing one stays null here.
            var patientNumber = item.PatientNumber?.ToString();
            var trackingNumber = Convert.ToString(item.TrackingNumber);
            // Other modes may pass a null patient number on to the exporter.
            if (settings.IsIndexedMode && string.IsNullOrWhiteSpace(patientNumber))
            {
                // OnIndexing should never have a null patient...
                Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueProcess.ProcessTransferQueueItem", $"Patient Number was null while trying to process in OnIndexing mode for tracking number:{trackingNumber}. Failing export. Failing TransferQueueID {item.TransferQueueID}", item.TrackingNumber, TraceEventType.Error);
                // Set to Error at once with no retry; the exporter is never called for this item.
                transferQueue.UpdateTransferQueueEntry(TransferQueueStatus.Error, transferQueueId, DateTime.Now, null, null, "Invalid patient number selected");
                return;
            }

            var exportData = new ExportData()
            {
                TransferQueueId = transferQueueId,
                TrackingNumber = trackingNumber,
                PatientNumber = patientNumber,
                TranType = item.TranType,
                MarkFaxInDoneAfterExport = settings.MarkFaxInDoneAfterExport
            };
            try
            {
                // A false result means the export did not succeed; this method then changes the
                // item's status only when the age check below applies.
                if (!exporter.ProcessExport(exportData))
                {
                    Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueProcess.ProcessTransferQueueItem", $"Failed to export {trackingNumber}.", trackingNumber.ToNullableInt(), TraceEventType.Warning);
                    // Retries stop once the item is more than six hours old. Example: for an item
                    // created at 08:00, a failure at 13:59 leaves it for another try, while a
                    // failure at 14:01 sets Error.
                    if(item.DateCreated < DateTime.Now.AddHours(-6))
                    {
                        Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueProcess.ProcessTransferQueueItem", "Setting TransferQueue status to Error.", trackingNumber.ToNullableInt(), TraceEventType.Error);
                        transferQueue.UpdateTransferQueueEntry(TransferQueueStatus.Error, transferQueueId, DateTime.Now, null, null, "Failed to export after retrying for 6 hours");
                    }
                }
            }
            catch (Exception exception)
            {
                Log.LogException(ApplicationEnum.ExportService, "TransferQueue.ProcessTransferQueueItem", $@"Error Processing TransferQueueID:{transferQueueId}; Tracking Number: {trackingNumber};", trackingNumber.ToNullableInt(), exception);
                // A thrown exception sets Error immediately, whatever the item's age.
                transferQueue.UpdateTransferQueueEntry(TransferQueueStatus.Error, transferQueueId, DateTime.Now, null, null, "Unexpected error");
            }
        }
    }
}
