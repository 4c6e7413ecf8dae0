using System.Collections.Generic;

namespace Trace.Integration.Audio.Base {
    using System;
    using System.IO;

    using Trace.Common.Setup;
    using Trace.Common.Transactions;
    using Trace.Common.Transactions.Models;
    using Trace.Common.Media;

    using Trace.Integration.Audio.DataAccess;

    using LandaRen.Core.Audio;
    using LandaRen.Core.Servers;
    using LandaRen.Core.Configuration.Interfaces;
    using LandaRen.Core.Utilities;

    /// <summary>
    /// This class represents the functionality of adding a transaction to the Trace database for
    /// audio files from external systems.
    /// </summary>
    public abstract class AudioInterfaceJobBase {

        /// <summary>
        /// Each backing field holds only a value a derived job set through SetInterfaceOverrides; a
        /// null, empty or whitespace value makes the matching property fall back to its default.
        /// </summary>
        private string transactionType;
        private string transactionSubType;
        private string status;
        private string complete;

        /* Constructor */

        /// <summary>
        /// Base class constructor.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="config"></param>
        protected AudioInterfaceJobBase(Server server, IAudioImportConfiguration config) {
            this.Configuration = config;
            this.CurrentServer = server;
        }

        /* Protected Properties */

        /// <summary>
        /// Used to pass the loaded configuration file to the service.
        /// </summary>
        protected IAudioImportConfiguration Configuration { get;  }

        /// <summary>
        /// Used to pass the current Trace server to the service.
        /// </summary>
        protected Server CurrentServer { get; }

        /// <summary>
        /// List of <see cref="AudioInterfaceSetting"/> items for the interface profile.
        /// </summary>
        public List<AudioInterfaceSetting> InterfaceSettings { get; set; }

        /// <summary>
        /// The job's Tracking Number.
        /// </summary>
        public int TrackingNumber { get; set; }

        /// <summary>
        /// The job's transaction type.
        /// </summary>
        public string TransactionType {
            get {
                if(!string.IsNullOrWhiteSpace(this.transactionType)) {
                    return this.transactionType;
                }

                // Only a null, empty or whitespace value reaches this default, so a derived job
                // cannot set the type to blank on purpose.
                return "CCM";
            }
            set {
                this.transactionType = value;
            }
        }

        /// <summary>
        /// The job's transaction sub-type
        /// </summary>
        public string TransactionSubType {
            get {
                if(!string.IsNullOrWhiteSpace(this.transactionSubType)) {
                    return this.transactionSubType;
                }

                return "IMP";
            }
            set {
                this.transactionSubType = value;
            }
        }

        /// <summary>
        /// The status of the new job.
        /// </summary>
        public string Status {
            get {
                if (!string.IsNullOrWhiteSpace(this.status)) {
                    return this.status;
                }

                // With no override set, a new transaction is always created as "Complete" with
                // Complete "Y", so it is filed as finished rather than queued for work.
                return "Complete";
            }
            set {
                this.status = value;
            }
        }

        /// <summary>
        /// The complete flag value of the new job.
        /// </summary>
        public string Complete {
            get {
                if (!string.IsNullOrWhiteSpace(this.complete)) {
                    return this.complete;
                }

                return "Y";
            }
            set {
                this.complete = value;
            }
        }

        /// <summary>
        /// The RHA_ID of the Trace user; resolved when the job is processed.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// The HospCode_ID of the Trace user's default team; resolved when the job is processed.
        /// </summary>
        public string TeamId { get; set; }

        /// <summary>
        /// The TWSG_ID for the iQueue Job's system.
        /// </summary>
        public int ServerId { get; set; }

        /// <summary>
        /// The TWSG APPCODE for the iQueue Job's system.
        /// </summary>
        public string TWSGApp { get => "DX"; }

        /// <summary>
        /// Create a Trace transaction from the audio job.
        /// </summary>
        /// <param name="interfaceSettings"></param>
        public void Process(List<AudioInterfaceSetting> interfaceSettings) {
            // Settings are stored before SetInterfaceOverrides runs, so an override can read them;
            // the manager sets them on each pass as well.
            this.InterfaceSettings = interfaceSettings;

            // Overrides must be applied before any value is read, because the transaction type,
            // sub-type, status and complete flag all feed the insert below.
            this.SetInterfaceOverrides();
            
            // A job with no mapped user is still closed at the source with a failure status, which
            // keeps the source query from returning it again on the next poll.
            if(!this.ResolveTraceUser()) {
                Log.LogDetail(LandaRen.Core.ApplicationEnum.Integration, "AudioInterfaceJobBase.Process", "Could not find Trace user mapping for " + this.AgentID + ".", null, System.Diagnostics.TraceEventType.Warning);
                this.CloseAudioRecordSource(false, "No user mapping");
                return;
            }

            // A derived job may have resolved the team already; only a blank TeamId falls back to
            // the user's home team.
            if (string.IsNullOrWhiteSpace(this.TeamId)) {
                this.TeamId = Common.Setup.Team.GetHomeTeamIDForUser(this.UserId, this.CurrentServer.AldavoDb);
            }

            // DownloadAudioFile may return an empty string on failure; File.Exists returns false
            // for an empty path, so one check covers both a failed call and a missing file.
            var audioFile = this.DownloadAudioFile();

            if(!File.Exists(audioFile)) {
                Log.LogDetail(LandaRen.Core.ApplicationEnum.Integration, "AudioInterfaceJobBase.Process", "Failed to download audio file for " + this.RecordID + ".", null, System.Diagnostics.TraceEventType.Warning);
                this.CloseAudioRecordSource(false, "File download failed");
                return;
            }

            // The three inserts run on separate connections with no shared transaction, so a
            // failure partway leaves the rows already written; the source record is still closed
            // as failed.
            try {
                // Set ServerId
                this.ServerId = this.CurrentServer.ServerID;

                // Create AldavoDB records for this audio file
                if (this.TrackingNumber == 0) {
                    this.AssignTrackingNumber();
                }
                
                // The transaction row is written first, and the queue and permission rows then
                // reference the same TrackingNumber.
                AudioDataAccess.CreateAldavoTransaction(this, this.CurrentServer.AldavoDb); // Add a new row to TransactionGeneral
                AudioDataAccess.CreateAudioRecords(this, this.CurrentServer.AldavoDb); // Add a new row to CallCopyQueue
                AudioDataAccess.AssignPermissions(this.TrackingNumber, this.TeamId, this.TWSGApp, this.CurrentServer.AldavoDb); // Add new rows to TransactionTeams and TransactionTWSG
                                                                                                                         
                // The file is copied into the transaction store only after the database rows
                // exist, so a failed write is caught here and the source is closed as failed.
                this.MoveAudioFileToTransactionLocation(audioFile);

            }
            catch (Exception e) {
                Log.LogException(LandaRen.Core.ApplicationEnum.Integration, "AudioInterfaceJobBase.Process", "Error processing", e, System.Diagnostics.TraceEventType.Error);
                this.CloseAudioRecordSource(false, "Unexpected error");
                return;
            }
            
            // The source is closed as successful only once every step above has finished without
            // an exception.
            this.CloseAudioRecordSource(true, "SUCCESS");
            return;
        }

        /// <summary>
        /// Assigns the job's TrackingNumber.
        /// </summary>
        private void AssignTrackingNumber() {
            var transactionAccess = new Common.Transactions.Transaction(this.CurrentServer);
            // The tracking number is always drawn with the fixed code "DX", which matches TWSGApp.
            this.TrackingNumber = transactionAccess.GetTrackingNumber("DX");
        }

        /// <summary>
        /// This method handles moving the downloaded audio clip to the Audio share.
        /// </summary>
        /// <param name="downloadedAudioFile"></param>
        private void MoveAudioFileToTransactionLocation(string downloadedAudioFile) {
            var extension = Path.GetExtension(downloadedAudioFile);
            var data = File.ReadAllBytes(downloadedAudioFile);

            var mediaManager = new MediaManager(this.CurrentServer, null);
            mediaManager.WriteTransactionFile(data, this.TrackingNumber, extension);
        }

        /// <summary>
        /// Implement override logic (selected via job type) to set the transaction parameters.
        /// </summary>
        public abstract void SetInterfaceOverrides();

        /// <summary>
        /// Implement job-specific logic to resolve the job's user to a Trace user.
        /// </summary>
        /// <returns></returns>
        public abstract bool ResolveTraceUser();

        /// <summary>
        /// Provides the job its absolute audio from the source repository.
        /// </summary>
        /// <returns></returns>
        public abstract string DownloadAudioFile();

        /// <summary>
        /// After the job processes, this function will execute, enabling the source record of the job 
        /// to be closed, regardless of the job type.
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="statusDescription"></param>
        public abstract void CloseAudioRecordSource(bool isSuccess, string statusDescription);

        /// <summary>
        /// Implement job-specific criterea to indicate whether the audio recording currently occurs.
        /// </summary>
        public abstract bool IsRecording { get; }

        /// <summary>
        /// Implement job-specific logic to set the UI path of where the audio file will be download.
        /// </summary>
        public abstract string RecordingPath { get; }

        /// <summary>
        /// Implement job-specific property to return the job record's error status.
        /// </summary>
        public abstract string RecordingError { get; }

        /// <summary>
        /// Implement job-specific property to return the start time of the job's recording.
        /// </summary>
        public abstract DateTime RecordingStart { get; }

        /// <summary>
        /// Implement job-specific property to return the end time of the job's recording.
        /// </summary>
        public abstract DateTime RecordingEnd { get; }

        /// <summary>
        /// Implement job-specific property to return the duration of the job's recording.
        /// </summary>
        public abstract int RecordingDuration { get; }

        /// <summary>
        /// Implement job-specific property to return the start time of the job's call.
        /// </summary>
        public abstract DateTime CallStart { get; }

        /// <summary>
        /// Implement job-specific property to return the end time of the job's call.
        /// </summary>
        public abstract DateTime CallEnd { get; }

        /// <summary>
        /// Implement job-specific property to return the call duration of the job.
        /// </summary>
        public abstract int CallDuration { get; }

        /// <summary>
        /// Implement job-specific property to return the device id of the job's device.
        /// </summary>
        public abstract string DeviceID { get; }

        /// <summary>
        /// Implement job-specific property to return the device alias of the job's device.
        /// </summary>
        public abstract string DeviceAlias { get; }

        /// <summary>
        /// Implement job-specific property to return the id of the job.
        /// </summary>
        public abstract string RecordID { get; }

        /// <summary>
        /// Implement job-specific property to return the trace agent ID.
        /// </summary>
        public abstract string AgentID { get; }
    }
}
