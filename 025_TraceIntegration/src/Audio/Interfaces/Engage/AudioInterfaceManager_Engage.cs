namespace Trace.Integration.Audio.Interfaces.Engage {
    using System.Linq;
    using System.Collections.Generic;

    using Trace.Integration.Audio.Base;
    using Trace.Integration.Audio.Interfaces.Engage.DataAccess;

    using LandaRen.Core;
    using LandaRen.Core.Audio;
    using LandaRen.Core.Servers;
    using LandaRen.Core.Services;
    using LandaRen.Core.Utilities;
    using LandaRen.Core.Configuration.Interfaces;

    /// <summary>
    /// Engage manager: the job list comes from agent IDs mapped in the Trace database, matched
    /// against unclosed records in the Engage database.
    /// </summary>
    public class AudioInterfaceManager_Engage : AudioInterfaceManagerBase {

        /* Constructor */

        /// <summary>
        /// Creates a new instance of THIS service, that handles audio imports from Engage.
        /// </summary>
        /// <param name="monitor"></param>
        /// <param name="server"></param>
        /// <param name="config"></param>
        public AudioInterfaceManager_Engage(ServiceMonitor monitor, Server server, IAudioImportConfiguration config) : base(monitor, server, config) { }

        /* Public */
        
        /// <summary>
        /// Returns the type of audio interface this object supports.
        /// </summary>
        public override AudioInterfaceTypes AudioInterfaceType { get { return AudioInterfaceTypes.Engage; } }

        /// <summary>
        /// Verifies that the settings related to Engage are defined.
        /// </summary>
        public override bool IsAudioInterfaceConfigured {
            get {
                // Both settings are required, and a missing row or a blank value counts as not
                // configured.
                var connectionString = this.AudioInterfaceSettings.FirstOrDefault(e => e.SettingName == "ENGAGE_CONNECTION_STRING")?.SettingValue;
                if (string.IsNullOrWhiteSpace(connectionString)) { return false; }

                var engageUrl = this.AudioInterfaceSettings.FirstOrDefault(e => e.SettingName == "ENGAGE_URL")?.SettingValue;
                if (string.IsNullOrWhiteSpace(engageUrl)) { return false; }

                return true;
            }
        }

        /// <summary>
        /// Populates the service with a list of AudioInterfaceJobBase jobs to process.
        /// </summary>
        public override void LoadAudioJobs() {
            this.AudioJobs = new List<AudioInterfaceJobBase>();

            // This call has no null check, so it relies on IsAudioInterfaceConfigured having
            // already been checked; a missing setting would throw here.
            var connectionString = this.AudioInterfaceSettings.FirstOrDefault(e => e.SettingName == "ENGAGE_CONNECTION_STRING").SettingValue;
            var agentList = EngageDataAccess.GetEngageAgentIdList(this.CurrentServer.AldavoDb);

            // With no mapped agents the job list stays empty, so the Engage database is not
            // queried.
            if(agentList.Count == 0) { return; }

            // MaxRecordsPerPoll caps the batch size, and the rest are picked up on later polls
            // once these have been closed.
            var engageRecords = EngageDataAccess.GetEngageRecordsToProcess(agentList, connectionString, this.Config.MaxRecordsPerPoll);

            foreach(var audioRecord in engageRecords) {
                this.AudioJobs.Add(new AudioInterfaceJob_Engage(this.CurrentServer, this.Config) {
                    EngageAudioData = audioRecord,
                    InterfaceSettings = this.AudioInterfaceSettings
                });
            }
        }
    }
}
