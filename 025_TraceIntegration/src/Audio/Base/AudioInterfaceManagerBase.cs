namespace Trace.Integration.Audio.Base {
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading;

    using Trace.Integration.Audio.DataAccess;

    using LandaRen.Core;
    using LandaRen.Core.Audio;
    using LandaRen.Core.Configuration.Interfaces;
    using LandaRen.Core.Servers;
    using LandaRen.Core.Services;
    using LandaRen.Core.Utilities;

    /// <summary>
    /// This class provides the basic functionality of a audio manager instance. A 'manager' is a class that loops
    /// on a given interface source periodically (in our case a 'polling frequency') to discover audio to import into
    /// Trace.  This base class expects a corresponding derived class that creates a <see cref="System.Threading.Tasks.Task"/>
    /// object from the service.
    /// </summary>
    /// <remarks>All deriving classes are REQUIRED to be constructed with the base constructor.</remarks>
    public abstract class AudioInterfaceManagerBase {

        /* Constructor */
        
        /// <summary>
        /// Protected constructor for the class. The base constructor supplies key data that drives the various dictation audio interface manager instances.
        /// </summary>
        /// <param name="monitor"></param>
        /// <param name="server"></param>
        /// <param name="config"></param>
        /// <remarks>All deriving classes are REQUIRED to be constructed with the base constructor.</remarks>
        protected AudioInterfaceManagerBase(ServiceMonitor monitor, Server server, IAudioImportConfiguration config) {
            this.CurrentServer = server;
            this.Config = config;
            this.ServiceHealth = monitor;
        }


        #region Protected Properties

        /// <summary>
        /// The object representing the current Trace <see cref="Server"/>.
        /// </summary>
        protected Server CurrentServer { get; }

        /// <summary>
        /// The object that stores values from the application's configuration file.
        /// </summary>
        protected IAudioImportConfiguration Config { get; }

        /// <summary>
        /// A <see cref="ServiceMonitor"/> object that allows for communicating to the service during ongoing processing.
        /// </summary>
        protected ServiceMonitor ServiceHealth { get; }
        #endregion Protected Properties


        #region Public Properties

        /// <summary>
        /// The current <see cref="AudioInterfaceProfile"/>.
        /// </summary>
        public AudioInterfaceProfile AudioProfile { get; set; }

        /// <summary>
        /// List of interface settings for a given <see cref="AudioInterfaceProfile"/>.
        /// </summary>
        public List<AudioInterfaceSetting> AudioInterfaceSettings { get; set; }

        /// <summary>
        /// List of audio import job objects.
        /// </summary>
        public List<AudioInterfaceJobBase> AudioJobs { get; set; }

        /// <summary>
        /// Indicates that cancellation has been requested for this service.
        /// </summary>
        public CancellationToken CancellationTrigger { get; set; }
        #endregion Public Properties


        #region Public Methods

        /// <summary>
        /// Indicates the type of audio interface THIS WraperService uses.
        /// </summary>
        public abstract AudioInterfaceTypes AudioInterfaceType { get; }

        /// <summary>
        /// Loads an <see cref="AudioInterfaceProfile"/>'s settings into the AudioInterfaceSettings property.
        /// </summary>
        public void LoadInterfaceSettings(AudioInterfaceProfile audioProfile) {
            // The profile must be loaded before IsAudioInterfaceConfigured or LoadAudioJobs is
            // called, because both read AudioInterfaceSettings.
            this.AudioProfile = audioProfile;
            this.AudioInterfaceSettings = LandaRen.Core.Audio.DataAccess.AudioDataAccess.GetAllSettingsForAudioProfile(AudioProfile.ProfileID, this.CurrentServer.AldavoDb);
        }

        /// <summary>
        /// Indicates whether all the necessary variables are present to be able to poll this ecosystem of audio jobs. 
        /// If the interface settings we load into AudioInterfaceSettings are incomplete, then we can't start.
        /// </summary>
        public abstract bool IsAudioInterfaceConfigured { get; }

        /// <summary>
        /// This is the main method of the class, and handles querying the source for new audio records and then iterating them, 
        /// processing them into Trace transactions.
        /// </summary>
        /// <param name="cancellationToken"></param>
        public void StartProcess(CancellationToken cancellationToken) {
            this.CancellationTrigger = cancellationToken;
            // The counter counts seconds in steps of 3; a value of zero makes the first pass run
            // at once instead of waiting one full interval.
            int poll = 0;

            Log.LogDetail(ApplicationEnum.Integration, "AudioInterfaceManagerBase.StartProcess", "The " + this.AudioInterfaceType.ToString() + " audio interface was started.", null, System.Diagnostics.TraceEventType.Information);

            while (!this.CancellationTrigger.IsCancellationRequested) {
                // Polls happen only on whole 3-second steps, so the real interval rounds up to a
                // multiple of 3; for example a PollingFrequency of 10 gives a poll every 12
                // seconds.
                if (poll >= Config.PollingFrequency || poll == 0) {
                    poll = 0;

                    this.LoadAudioJobs();

                    // Jobs run one after another on this thread; cancellation is checked only
                    // between polls, so a batch already started always finishes.
                    foreach (AudioInterfaceJobBase job in this.AudioJobs) {
                        job.Process(this.AudioInterfaceSettings);

                        // Update watchdog timer
                        this.ServiceHealth.UpdateHeartbeat(false);
                    }
                }
                // Skipping the sleep once cancellation is requested lets the loop exit without
                // waiting another 3 seconds.
                if (!this.CancellationTrigger.IsCancellationRequested) {
                    Thread.Sleep(3 * 1000);
                }
                poll += 3;
            }
        }


        /// <summary>
        /// Loads the list of jobs to be processed by the interface.
        /// </summary>
        public abstract void LoadAudioJobs();
        #endregion Public Methods
    }
}
