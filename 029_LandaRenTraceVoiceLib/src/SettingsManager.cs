/*
 * Keeps application settings in an XML file whose root element is "settings", with each setting
 * stored as a child element named after the setting. The constructor loads the file and may remove
 * obsolete entries. The first time it runs against a file, it copies values from a per-user
 * settings file and records a flag so that the copy happens only once. Typed getters and setters
 * turn enum keys and int or bool values into strings and pass them to one private string getter
 * and one private string setter. Every save writes the whole file at once. Every read reloads the
 * file first if it was written after the last load.
 */
namespace LandaRen.TraceVoice.Lib
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using Microsoft.Win32;

    public class SettingsManager
    {
        private const string DISCLAIMER_FOLDER_NAME = "Disclaimers";
        private const string PUBLIC_APP_FOLDER_NAME = "TraceVoice";
        private const string LEGACY_SETTINGS_IMPORTED = "LEGACY_SETTINGS_IMPORTED";

        private readonly string settingsFilePath;
        private XDocument xmlDocument;
        private XDocument legacyXmlDocument;

        /// <summary>
        /// Set to the UTC time of each load, and compared with the file's last write time to decide
        /// whether the cached document is stale.
        /// </summary>
        private DateTime LastFileReadTime { get; set; }

        /// <summary>
        /// The order matters: loading first gives the scrub and the flag check a document to work
        /// on, and scrubbing runs before the legacy copy. The legacy copy can therefore put
        /// SilenceTimeoutSeconds back even though the scrub removes it.
        /// </summary>
        public SettingsManager(string settingsFile, bool isVersion5OrNewer = false)
        {
            this.settingsFilePath = settingsFile;
            this.LoadXml();

            if (isVersion5OrNewer)
            {
                this.ScrubObsoleteSettings();
            }

            // A missing flag element returns the default "0", which converts to 0, so a new or
            // blank file always triggers the legacy copy once.
            if (this.GetSetting(SettingsManager.LEGACY_SETTINGS_IMPORTED, 0) == 0)
            {
                this.MigrateLegacySettings();
                this.SaveSetting(SettingsManager.LEGACY_SETTINGS_IMPORTED, "1");
                // Reloading resets LastFileReadTime after the saves, so the next read does not
                // reload the file again.
                this.LoadXml();
            }
        }

        private void LoadXml()
        {
            try
            {
                // Any failure here falls back to an empty "settings" document, including a missing
                // file, an empty file such as the one AppSettingsPath creates, or malformed XML.
                // That fallback is written to disk only when something is saved.
                this.xmlDocument = XDocument.Load(this.settingsFilePath);
            }
            catch (Exception ex)
            {
                Utilities.Logging.DiagnosticLog.AddToDiagnosticLog("SettingsManager ctor. Defaulting to blank.", ex);
                this.xmlDocument = new XDocument(new XElement("settings"));
            }
            this.LastFileReadTime = DateTime.UtcNow;
        }

        public static DirectoryInfo AppDirectory
        {
            get
            {
                // Appending string.Empty turns a null folder path into an empty string before it
                // reaches Path.Combine.
                string path =
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + string.Empty, PUBLIC_APP_FOLDER_NAME);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return new DirectoryInfo(path);
            }
        }

        public static string AppSettingsPath
        {
            get
            {
                // The path is built with a backslash, so this path assumes the Windows separator.
                string appSettingsPath = AppDirectory.FullName + "\\ApplicationSettings.xml";
                if (!File.Exists(appSettingsPath))
                {
                    // Creates a zero-byte file and disposes the stream at once, so the handle is
                    // not left open. Loading that empty file later takes the blank-document path
                    // in LoadXml.
                    File.Create(appSettingsPath).Dispose();
                }

                return appSettingsPath;
            }
        }

        public static DirectoryInfo DisclaimerDirectory
        {
            get
            {
                // Builds the path from the string form of AppDirectory rather than from FullName.
                // The "+ string.Empty" turns a null into an empty string.
                string path = Path.Combine(AppDirectory?.ToString() + string.Empty, DISCLAIMER_FOLDER_NAME);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return new DirectoryInfo(path);
            }
        }

        private static DirectoryInfo UsersDirectory
        {
            get
            {
                // Gives each Windows user, by Environment.UserName, their own folder under "Users"
                // in the shared app directory, and creates it on first access.
                string path = Path.Combine(Path.Combine(AppDirectory.FullName, "Users"), Environment.UserName);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return new DirectoryInfo(path);
            }
        }

        private static string UserSettingsPath => UsersDirectory.FullName + "\\UserSettings.xml";

        /// <summary>
        /// Runs only when the per-user UserSettings.xml exists. It reads from legacyXmlDocument and
        /// writes into the current document through SaveSetting.
        /// </summary>
        private void MigrateLegacySettings()
        {
            if (File.Exists(SettingsManager.UserSettingsPath))
            {
                this.legacyXmlDocument = XDocument.Load(SettingsManager.UserSettingsPath);

                // Just get whatever values were previously set so as not to duplicate configurations
                try
                {
                    // An empty string counts as "not set", so a legacy element with no text never
                    // overwrites the current value. Each value that is copied saves the file
                    // straight away.
                    var legacyWebServiceUrl = this.GetLegacySetting("LocalWebServiceUrl", string.Empty);
                    if (legacyWebServiceUrl != string.Empty)
                    {
                        this.SaveSetting("LocalWebServiceUrl", legacyWebServiceUrl);
                    }

                    var legacyRecordingSource = this.GetLegacySetting("RecordingSource", string.Empty);
                    if (legacyRecordingSource != string.Empty)
                    {
                        this.SaveSetting("RecordingSource", legacyRecordingSource);
                    }

                    var legacyAudioOutputSource = this.GetLegacySetting("AudioOutputSource", string.Empty);
                    if (legacyAudioOutputSource != string.Empty)
                    {
                        this.SaveSetting("AudioOutputSource", legacyAudioOutputSource);
                    }

                    var legacySilenceTimeout = this.GetLegacySetting("SilenceTimeoutSeconds", string.Empty);
                    if (legacySilenceTimeout != string.Empty)
                    {
                        this.SaveSetting("SilenceTimeoutSeconds", legacySilenceTimeout);
                    }

                    var legacyRecordingReminder = this.GetLegacySetting("RecordingReminderSeconds", string.Empty);
                    if (legacyRecordingReminder != string.Empty)
                    {
                        this.SaveSetting("RecordingReminderSeconds", legacyRecordingReminder);
                    }

                    var legacyAutoPlayDisclaimer = this.GetLegacySetting("PlayDisclaimerAutomatically", string.Empty);
                    if (legacyAutoPlayDisclaimer != string.Empty)
                    {
                        this.SaveSetting("PlayDisclaimerAutomatically", legacyAutoPlayDisclaimer);
                    }

                    var legacyDisclaimerVolume = this.GetLegacySetting("DisclaimerVolume", string.Empty);
                    if (legacyDisclaimerVolume != string.Empty)
                    {
                        this.SaveSetting("DisclaimerVolume", legacyDisclaimerVolume);
                    }

                    var legacyThreshold = this.GetLegacySetting("SilenceThresholdLevel", string.Empty);
                    if (legacyThreshold != string.Empty)
                    {
                        this.SaveSetting("SilenceThresholdLevel", legacyThreshold);
                    }

                    var legacySelectedDisclaimer = this.GetLegacySetting("SelectedDisclaimerFile", string.Empty);
                    if (legacySelectedDisclaimer != string.Empty)
                    {
                        this.SaveSetting("SelectedDisclaimerFile", legacySelectedDisclaimer);
                    }

                    var legacyAlwaysOnTop = this.GetLegacySetting("AlwaysOnTop", string.Empty);
                    if (legacyAlwaysOnTop != string.Empty)
                    {
                        this.SaveSetting("AlwaysOnTop", legacyAlwaysOnTop);
                    }
                }
                catch
                {
                    // Swallow exceptions
                }
            }
        }

        /// <summary>
        /// Reads the in-memory document directly, without the freshness check, because the
        /// constructor has only just loaded it.
        /// </summary>
        private void ScrubObsoleteSettings()
        {
            var needsSave = false;

            var preferenceNames = new System.Collections.Generic.List<string>();
            preferenceNames.Add(UserSettingsEnum.AutoRecordMode.ToString());
            preferenceNames.Add(UserSettingsEnum.AutoRecordAutoSave.ToString());
            preferenceNames.Add(UserSettingsEnum.AutoRecordAllowClose.ToString());
            preferenceNames.Add(UserSettingsEnum.SilenceTimeoutSeconds.ToString());

            foreach (var preferenceName in preferenceNames)
            {
                // SingleOrDefault searches at any depth and throws if the same name appears more
                // than once.
                var settingValue = this.xmlDocument.Descendants(preferenceName).SingleOrDefault();
                if (settingValue != null)
                {
                    settingValue.Remove();
                    needsSave = true;
                }
            }

            // The file is written only if at least one element was removed, so a file that is
            // already clean is left untouched.
            if (needsSave)
            {
                this.xmlDocument.Save(this.settingsFilePath);
            }
        }

        /// <summary>
        /// The default goes through the string path as text. For example, a default of 5 becomes
        /// "5", is returned when the element is missing, and converts back to 5. A stored value
        /// that is empty or not numeric makes Convert.ToInt32 throw.
        /// </summary>
        public int GetSetting(string settingName, int defaultValue)
        {
            return Convert.ToInt32(this.GetSetting(settingName, Convert.ToString(defaultValue)));
        }

        public int GetSetting(UserSettingsEnum settingName, int defaultValue)
        {
            return Convert.ToInt32(this.GetSetting(settingName, defaultValue.ToString()));
        }

        /// <summary>
        /// bool.ToString produces "True" or "False", which Convert.ToBoolean parses back without
        /// regard to case. Any other stored text throws.
        /// </summary>
        public bool GetSetting(UserSettingsEnum settingName, bool defaultValue)
        {
            return Convert.ToBoolean(this.GetSetting(settingName, defaultValue.ToString()));
        }

        public string GetSetting(ApplicationSettingsEnum settingName, string defaultValue)
        {
            return this.GetSetting(settingName.ToString(), defaultValue);
        }

        public int GetSetting(ApplicationSettingsEnum settingName, int defaultValue)
        {
            return this.GetSetting(settingName.ToString(), defaultValue);
        }

        public string GetSetting(UserSettingsEnum settingName, string defaultValue)
        {
            return this.GetSetting(settingName.ToString(), defaultValue);
        }

        /// <summary>
        /// Unlike GetSetting, this does no refresh, because the legacy document is loaded once and
        /// only read.
        /// </summary>
        private string GetLegacySetting(string settingName, string defaultValue)
        {
            var node = this.legacyXmlDocument.Descendants(settingName).SingleOrDefault();
            if (node == null)
            {
                return defaultValue;
            }

            return node.Value;
        }

        /// <summary>
        /// This is the single read path for every public getter. The cached document is refreshed
        /// first, so any change written to the file since the last load is seen here.
        /// </summary>
        private string GetSetting(string settingName, string defaultValue)
        {
            this.CheckRefreshXml();
            var node = this.xmlDocument.Descendants(settingName).SingleOrDefault();
            if (node == null)
            {
                return defaultValue;
            }

            return node.Value;
        }

        public void SaveSetting(ApplicationSettingsEnum settingName, int value)
        {
            this.SaveSetting(settingName.ToString(), Convert.ToString(value));
        }

        public void SaveSetting(UserSettingsEnum settingName, int value)
        {
            this.SaveSetting(settingName.ToString(), Convert.ToString(value));
        }

        public void SaveSetting(ApplicationSettingsEnum settingName, string value)
        {
            this.SaveSetting(settingName.ToString(), value);
        }

        public void SaveSetting(UserSettingsEnum settingName, string value)
        {
            this.SaveSetting(settingName.ToString(), value);
        }

        public void SaveSetting(UserSettingsEnum settingName, bool value)
        {
            this.SaveSetting(settingName.ToString(), value.ToString());
        }

        /// <summary>
        /// If the element is found, its value is replaced. If not, a new child is appended under
        /// the "settings" root, and the ?. means nothing is added when the root has another name.
        /// The file is saved either way.
        /// </summary>
        private void SaveSetting(string settingName, string value)
        {
            var node = this.xmlDocument.Descendants(settingName).SingleOrDefault();
            if (node == null)
            {
                this.xmlDocument.Element("settings")?.Add(new XElement(settingName, value));
            }
            else
            {
                node.Value = value;
            }

            // This save does not update LastFileReadTime, so the file's new write time is later
            // than the last load, and the next GetSetting reloads the file from disk.
            this.xmlDocument.Save(this.settingsFilePath);
        }

        /// <summary>
        /// Only the path passed in decides whether the defaults are written. The five values go
        /// into this instance's document, and each one saves to settingsFilePath.
        /// </summary>
        public void EnsureFileExists(string appSettingsPath, string webServiceUrl)
        {
            if (!File.Exists(appSettingsPath))
            {
                this.SaveSetting(ApplicationSettingsEnum.ProxyType, (int)ProxyEnum.Default);
                this.SaveSetting(ApplicationSettingsEnum.ProxyServerName, string.Empty);
                this.SaveSetting(ApplicationSettingsEnum.ProxyUserName, string.Empty);
                this.SaveSetting(ApplicationSettingsEnum.ProxyPassword, string.Empty);
                this.SaveSetting(ApplicationSettingsEnum.HostedWebServiceUrl, webServiceUrl);
            }
        }

        private void CheckRefreshXml()
        {
            // Only a write time later than the last load triggers a reload. An older or equal time
            // keeps the cached document.
            if (File.GetLastWriteTimeUtc(this.settingsFilePath) > this.LastFileReadTime)
            {
                this.LoadXml();
            }
        }
    }
}
