/*
 * Periodically adds new work to the transfer queue. StartProcess loops until cancelled, and
 * whenever the configured interval has passed since the last fill it runs
 * FillTransferQueueProcess. That method walks every profile and each of its setting rows and,
 * depending on processing mode, asks TransferQueue to populate the queue from a start date a
 * configured number of days back. The only state between passes is lastProcessed, written by the
 * loop and read by IsTimeToProcess.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Trace.Integration.Export.Admin.Profiles;
using LandaRen.Core;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using Settings = Trace.Integration.Export.Admin.Profiles.Settings;

namespace Trace.Integration.Export.Transfer
{
    public class TransferQueueFill
    {
        private const Int32 DEFAULT_TIMER_MINUTES = 6;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first check always passes and the queue is filled as
        /// soon as StartProcess begins.
        /// </summary>
        private DateTime lastProcessed;

        public Server CurrentServer { get; set; }
        private IExportConfiguration Config { get; }

        public TransferQueueFill(Server currentServer, IExportConfiguration config)
        {
            CurrentServer = currentServer;
            Config = config;
        }

        /// <summary>
        /// this is the method which will build the transfer profile queue.  This method will 
        /// retrieve all profiles, and the profile specific information to build a profile specific query
        /// to pull new data (based on profile date span back) into the transfer queue table
        /// </summary>
        public void FillTransferQueueProcess()
        {
            try
            {
                // Computed once per pass, so every profile and settings row in the pass uses the
                // same start date.
                var searchBeginDate = Config.TransferQueueFillDaysBackToPullRecords.Days().Ago();
                Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueFill.FillTransferQueueProcess", $@"Filling queue searchBeginDate [{searchBeginDate}]");

                var transferProfile = new Profile(CurrentServer);
                // All profiles are taken, including disabled ones, whereas the processing side
                // keeps only enabled profiles.
                var transferProfiles = transferProfile.GetProfiles();

                foreach (var transferProfilesRow in transferProfiles)
                {
                    Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueFill.FillTransferQueueProcess", $@" transferProfilesRow found transferProfilesRow.TransferProfileID [{transferProfilesRow.TransferProfileID}]");

                    var transferProfileSetting = new Settings(CurrentServer);
                    var transferProfileSettings = transferProfileSetting.GetProfileSettings(transferProfilesRow.TransferProfileID);

                    foreach (var transferProfileSettingsRow in transferProfileSettings)
                    {
                        Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueFill.FillTransferQueueProcess", $@"transferProfileSettingsRow found transferProfileSettingsRow.TransferProfileSettingID [{transferProfileSettingsRow.TransferProfileSettingID}]");

                        // The stored value is parsed case-insensitively into TransactionTypes and
                        // turned back into its enum name, so the data layer gets that name rather
                        // than the raw column text. An unknown value throws and ends the whole
                        // pass.
                        var transactionQuery = (TransactionTypes)Enum.Parse(typeof(TransactionTypes), transferProfileSettingsRow.IncludeTransactionTypes.ToString(), true);
                        var transactionTypes = transactionQuery.ToString();
                        Log.LogDetail(ApplicationEnum.ExportService, "TransferQueueFill.FillTransferQueueProcess", $"Processing transactionTypes [{transactionTypes}]");
                        // Only OnCreation and OnIndexing fill the queue; any other mode, such as
                        // OnDemand, matches no case and the row adds nothing.
                        switch ((ProcessingModeEnum)Enum.Parse(typeof(ProcessingModeEnum), Convert.ToString(transferProfileSettingsRow.ProcessingMode)))
                        {
                            case ProcessingModeEnum.OnCreation:
                                FillTransferQueueOnCreationMode(transferProfileSettingsRow.TransferProfileID, searchBeginDate, transactionTypes);
                                break;
                            case ProcessingModeEnum.OnIndexing:
                                FillTransferQueueOnIndexingMode(transferProfileSettingsRow.TransferProfileID, searchBeginDate, (PatientDetailTypes)Enum.Parse(typeof(PatientDetailTypes), Convert.ToString(transferProfileSettingsRow.IncludePatientTypes)), transactionTypes);
                                break;
                        }
                        // Beats after each setting row, so a long fill across many profiles keeps
                        // the heartbeat fresh.
                        Config.ServiceHeartbeat.UpdateHeartbeat(false);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure stops the rest of this pass. Because it is caught here, StartProcess
                // still stamps lastProcessed, and the next attempt waits a full interval.
                Log.LogException(ApplicationEnum.ExportService, "TransferQueue.FillTransferQueueProcess", "Error processing, see exception", exception);
            }
        }



        public void StartProcess(CancellationToken cancellationToken)
        {
            try
            {
                // Cancellation is checked only between passes and sleeps, so a fill already in
                // progress runs to its end.
                while (!cancellationToken.IsCancellationRequested)
                {
                    Config.ServiceHeartbeat.UpdateHeartbeat(false);

                    if (IsTimeToProcess())
                    {
                        FillTransferQueueProcess();
                        // Stamped after the fill returns, so the interval is measured from the end
                        // of one pass to the start of the next.
                        this.lastProcessed = DateTime.Now;
                    }
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        // Thread.Sleep ignores the token, so a stop request can wait up to three
                        // seconds.
                        Thread.Sleep(3000);
                    }
                }
            }
            catch
            {
            }
        }


        private void FillTransferQueueOnCreationMode(Guid transferProfileId, DateTime searchBeginDate, string transactionTypes)
        {
            var transferQueue = new TransferQueue(CurrentServer, Config);
            transferQueue.PopulateQueueOnCreate(transferProfileId, searchBeginDate, transactionTypes);
        }

        private void FillTransferQueueOnIndexingMode(Guid transferProfileId, DateTime searchBeginDate, PatientDetailTypes searchType, string transactionTypes)
        {
            var transferQueue = new TransferQueue(CurrentServer, Config);
            transferQueue.PopulateQueueOnIndex(transferProfileId, searchBeginDate, searchType, transactionTypes);
        }

        private bool IsTimeToProcess()
        {
            Int32 configValue;
            try
            {
                configValue = Config.TransferQueueFillProcessingIntervalInMinutes;
            }
            catch
            {
                // Any error reading the setting falls back to six minutes.
                configValue = DEFAULT_TIMER_MINUTES;
            }
            var minutes = (DateTime.Now - this.lastProcessed).TotalMinutes;
            // Example: with an interval of 6 and the last fill at 10:00:00, the check at 10:05:59
            // sees 5.98 minutes and returns false; from 10:06:00 on it returns true.
            return minutes >= configValue;
        }
    }
}
