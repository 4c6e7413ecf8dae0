/*
 * Reads and writes user and application settings through a settings manager, falling back to a
 * default value whenever a key is unset, and seeds a set of defaults when the ProgramData settings
 * file does not exist yet. It also derives the auto-record and PCI-pause values from the signed-in
 * user's flag rows. Those four values are plain in-memory properties that only LoadServerSettings
 * fills, so they read false or 0 until it runs. Every other property goes to the settings manager
 * on each access rather than caching, so a value saved through a setter is what the next read
 * returns.
 */
using System;
using System.Configuration;
using System.Linq;
using LandaRen.Core.Flags.DataAccess;
using LandaRen.Core.Utilities;
using LandaRen.TraceVoice.Lib;
using static LandaRen.TraceVoice.Lib.Utilities.Logging;

namespace Trace.VoiceOnDemand.Windows.AppCode
{
    public class AppSettings
    {
        /// <summary>
        /// Every settings read and write in this class goes through this one instance.
        /// </summary>
        private readonly SettingsManager5 _settingsManager = new SettingsManager5();

        public bool IsAutoRecordEnabled { get; set; }
        public bool IsAutoRecordAutoSaveEnabled { get; set; }
        public bool AutoRecordAllowCloseEnabled { get; set; }
        /// <summary>
        /// Filled from the "TV-PauseTimeoutSeconds" flag in LoadServerSettings.
        /// </summary>
        public int PciPauseTimeoutTimer { get; set; }
        /// <summary>
        /// Any positive timeout turns PCI mode on. A missing flag gives 0, and 0 or a negative
        /// value leaves it off.
        /// </summary>
        public bool IsPciMode => PciPauseTimeoutTimer > 0;

        /// <summary>
        /// Gets a value indicating whether TraceVoice should appear as a topmost application.
        /// </summary>
        public bool DisplayApplicationTopMost => _settingsManager.GetUserSetting( UserSettingsEnum.ShouldDisplayApplicationAsTopMost, false );

        /// <summary>
        /// Defaults to 60 when unset and is returned as stored, without the seconds-to-milliseconds
        /// scaling the next property applies.
        /// </summary>
        public int RecordingSilenceDetectionThreshold => _settingsManager.GetUserSetting( UserSettingsEnum.RecordingSilenceDetectionThreshold, 60 );

        /// <summary>
        /// The timeout is stored in the setting file in seconds, but the function uses milliseconds.
        /// </summary>
        public int SilenceTimeoutThresholdSeconds => _settingsManager.GetUserSetting(UserSettingsEnum.SilenceTimeoutThreshold, 15)*1000;

        /// <summary>
        /// Convert.ToInt16 throws an OverflowException if the stored number falls outside the short
        /// range (-32768 to 32767). The default 6000 fits.
        /// </summary>
        public short SilenceThresholdLevel => Convert.ToInt16(_settingsManager.GetUserSetting(UserSettingsEnum.SilenceThresholdLevel, 6000));

        /// <summary>
        /// Gets the name of the internal microphone.
        /// </summary>
        public string InternalMicrophoneName
        {
            get
            {
                // An unset name comes back as an empty string, not null.
                return _settingsManager.GetUserSetting( UserSettingsEnum.InternalMicrophoneName, string.Empty );
            }
        }

        #region Web service section
        
        /// <summary>
        /// The stored integer is cast straight to ProxyEnum. When nothing is stored, the numeric
        /// value of ProxyEnum.None is used.
        /// </summary>
        public ProxyEnum WebServiceProxy => (ProxyEnum)_settingsManager.GetApplicationSetting( ApplicationSettingsEnum.ProxyAvailability, (int)ProxyEnum.None );

        public string WebServiceProxyName => _settingsManager.GetApplicationSetting( ApplicationSettingsEnum.ProxyName, string.Empty );

        public string WebServiceProxyUserName => _settingsManager.GetApplicationSetting( ApplicationSettingsEnum.ProxyUserName, string.Empty );

        public string WebServiceProxyPassword => _settingsManager.GetApplicationSetting( ApplicationSettingsEnum.ProxyPassword, string.Empty );
        #endregion Web service section

        #region Audio settings section
        public bool PlayDisclaimerAutomatically => _settingsManager.GetUserSetting( UserSettingsEnum.PlayDisclaimerAutomatically, false );

        /// <summary>
        /// Narrowed to short like SilenceThresholdLevel, with a default of 10.
        /// </summary>
        public short DisclaimerVolume => Convert.ToInt16( _settingsManager.GetUserSetting( UserSettingsEnum.DisclaimerVolume, 10 ) );
        #endregion Audio settings section

        #region Application settings section

        public ViewMode ApplicationViewMode
        {
            // The view mode is stored as its integer value, and the setter writes the same form
            // back.
            get => (ViewMode)_settingsManager.GetApplicationSetting( ApplicationSettingsEnum.ViewMode, (int)ViewMode.FullMode );
            set => _settingsManager.SaveApplicationSetting( ApplicationSettingsEnum.ViewMode, (int)value );
        }

        public string VolumeInitialized
        {
            // Kept as text rather than a bool. It reads "false" until AudioSoundSuite applies the
            // first-time recording volume and writes "true" here.
            get => ( _settingsManager.GetUserSetting(UserSettingsEnum.VolumeInitialized, "false") );
            set => _settingsManager.SaveUserSetting( UserSettingsEnum.VolumeInitialized, value );
        }

        public string AudioOutputSource
        {
            get => _settingsManager.GetUserSetting(UserSettingsEnum.AudioOutputSource, string.Empty);
            set => _settingsManager.SaveUserSetting( UserSettingsEnum.AudioOutputSource, value );
        }

        /// <summary>
        /// Gets the application wide recording source name.
        /// </summary>
        public string UsbTelephoneName
        {
            get
            {
                // An app.config key. A missing or empty entry falls back to "USB_P2PC".
                var result = ConfigurationManager.AppSettings["USBTelephoneDeviceName"];
                if ( string.IsNullOrEmpty( result ) ) {
                    result = "USB_P2PC";
                }

                return result;
            }
        }

        /// <summary>
        /// Gets or sets an application wide recordings source name.
        /// </summary>
        public string RecordingSourceName
        {
            // Returns an empty string when no source has been saved.
            get => _settingsManager.GetUserSetting( UserSettingsEnum.RecordingSourceName, string.Empty );
            set => _settingsManager.SaveUserSetting( UserSettingsEnum.RecordingSourceName, value );
        }

        /// <summary>
        /// Gets or sets a value indicating the current webservice url.
        /// </summary>
        public string LocalWebServiceUrl
        {
            get => _settingsManager.GetApplicationSetting( ApplicationSettingsEnum.WebServiceUrl, string.Empty );
            set => _settingsManager.SaveApplicationSetting( ApplicationSettingsEnum.WebServiceUrl, value );
        }

        /// <summary>
        /// This method ensures that the settings are always available.
        /// </summary>
        public void CheckInitializeSettingsFile()
        {
            // Only the file's existence is checked. If the file is present, nothing is written
            // even when single keys are missing, and the getters' own defaults cover those keys.
            var settingsFile = SettingsManager5.ProgramDataApplicationSettingsFilePath;
            var settingsExist = settingsFile.Exists;

            if ( !settingsExist ) {
                // Stored in seconds. SilenceTimeoutThresholdSeconds multiplies by 1000, so this 15
                // is read back as 15000.
                _settingsManager.SaveUserSetting( UserSettingsEnum.SilenceTimeoutThreshold, 15 ); // Seconds
                _settingsManager.SaveUserSetting( UserSettingsEnum.PlayDisclaimerAutomatically, false );
                _settingsManager.SaveUserSetting( UserSettingsEnum.DisclaimerVolume, 10 );
                // Matches the 6000 default that SilenceThresholdLevel uses when the key is unset.
                _settingsManager.SaveUserSetting( UserSettingsEnum.SilenceThresholdLevel, 6000 ); //Level of detected audio to consider the audio as silent
                _settingsManager.SaveApplicationSetting( ApplicationSettingsEnum.WebServiceUrl, string.Empty );
                _settingsManager.SaveApplicationSetting( ApplicationSettingsEnum.MetadataManualVersion, string.Empty );
                _settingsManager.SaveUserSetting( UserSettingsEnum.RecordingSilenceDetectionSeconds, 0 ); // Seconds

                _settingsManager.SaveUserSetting( UserSettingsEnum.InternalMicrophoneName, string.Empty );
            }

            return;
        }
        #endregion

        /// <summary>
        /// Loads the server settings.
        /// </summary>
        /// <remarks>
        /// This method should only be called after the user has been identified.
        /// </remarks>
        public void LoadServerSettings(Models.TraceUser userProfile )
        {
            // With no flag rows, the method returns without touching any property, so earlier
            // values (false/0 on a fresh instance) stay in place.
            if ( userProfile.UserAndTeamFlags == null ) {
                return;
            }

            var autoRecordEnabled = false;
            // Any row whose name is exactly "TV-AutoRecord" and whose Value_1 converts to true
            // enables auto-record. With duplicate rows, a single true row wins over false ones.
            var autoRecordFlags = userProfile.UserAndTeamFlags.Any( row =>
                 row.FlagName == "TV-AutoRecord" &&
             Change.ToBool( row.Value_1, false ) );
            if ( autoRecordFlags ) {
                autoRecordEnabled = true;
            }

            IsAutoRecordEnabled = autoRecordEnabled;

            var autoRecordAutoSave = false;
            // Same rule as above, for the flag named exactly "TV-AutoRecordAutoSave".
            var autoRecordAutoSaveFlags = userProfile.UserAndTeamFlags.Any( row =>
                row.FlagName == "TV-AutoRecordAutoSave" &&
                Change.ToBool( row.Value_1, false ) );
            if ( autoRecordAutoSaveFlags ) {
                autoRecordAutoSave = true;
            }

            IsAutoRecordAutoSaveEnabled = autoRecordAutoSave;

            var autoRecordAllowClose = false;
            // Same rule again, for the flag named exactly "TV-AutoRecordAllowClose".
            var autoRecordAllowCloseFlags = userProfile.UserAndTeamFlags.Any( row =>
                row.FlagName == "TV-AutoRecordAllowClose" &&
                Change.ToBool( row.Value_1, false ) );
            if ( autoRecordAllowCloseFlags ) {
                autoRecordAllowClose = true;
            }

            AutoRecordAllowCloseEnabled = autoRecordAllowClose;

            // Unlike the other lookups, this one trims the flag name, so a row named
            // "TV-PauseTimeoutSeconds " with a trailing space still matches.
            var pciPauseTimeoutFlags = userProfile.UserAndTeamFlags.Where(
                row => row.FlagName.Trim() == "TV-PauseTimeoutSeconds" ).ToList();
            // Only the first matching row counts, and no match gives 0. For example, a single row
            // with Value_1 "30" sets a 30 timeout and turns IsPciMode on.
            var pciPauseTimeout = pciPauseTimeoutFlags.Any() ? Change.ToInt( pciPauseTimeoutFlags.First().Value_1 ) : 0;

            PciPauseTimeoutTimer = pciPauseTimeout;

            var rememberPassphraseFlag = userProfile.UserAndTeamFlags.Any(
                row =>
                    row.FlagName == "TV-RememberPassphrase" &&
                    Change.ToBool( row.Value_1, false ) );

            // Of all the flags read here, only this one is persisted to user settings; the rest
            // live only in this instance's properties.
            _settingsManager.SaveUserSetting( UserSettingsEnum.RememberPassphrase,
                rememberPassphraseFlag );
        }
    }
}
