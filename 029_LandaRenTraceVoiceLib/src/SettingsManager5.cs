/*
 * Reads and writes named settings that are stored as child elements of a settings root in two XML
 * files named ApplicationSettings.xml. The application file sits in
 * CommonApplicationData\TraceVoice and the user file in LocalApplicationData\TraceVoice. The
 * constructor resolves both paths, creating any missing folder or file, and loads both documents
 * into memory. Every get first checks whether either file changed since the last load and, if so,
 * reloads both; it then returns the element's text or the caller's default. Saves change the
 * in-memory document and write the whole file back. The typed overloads go through strings with
 * Convert.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LandaRen.Core.Utilities;
using static LandaRen.TraceVoice.Lib.Utilities.Logging;

namespace LandaRen.TraceVoice.Lib
{
    public class SettingsManager5
    {
        #region private members

        /// <summary>
        /// Folder name used under both CommonApplicationData and LocalApplicationData.
        /// </summary>
        private const string APPLICATION_NAME = "TraceVoice";
        private readonly string applicationSettingsFilePath;
        private readonly string userSettingsFilePath;
        /// <summary>
        /// In-memory copies of the two files; LoadXml replaces both objects each time it runs.
        /// </summary>
        private XDocument applicationSettingXml;
        private XDocument userSettingXml;

        #endregion private members

        #region Constructor(s)

        public SettingsManager5()
        {
            // The paths must be set before LoadXml, which reads these fields. Reading these
            // properties can create the folders and the files.
            applicationSettingsFilePath = ProgramDataApplicationSettingsFilePath.FullName;
            userSettingsFilePath = LocalApplicationSettingsFilePath.FullName;
            LoadXml();
        }

        #endregion Constructor(s)

        #region Properties

        private static FileInfo LocalApplicationSettingsFilePath
        {
            get
            {
                var path = new FileInfo(Path.Combine(LocalTraceVoiceDirectory.FullName, "ApplicationSettings.xml"));

                // When the file is absent, an empty settings root is written through FileUtility
                // so the load below finds a root element to read.
                if (!path.Exists)
                    FileUtility.AppendTextToFile($"<settings></settings>", path.FullName);

                return path;
            }
        }

        public static FileInfo ProgramDataApplicationSettingsFilePath
        {
            get
            {
                var path = new FileInfo(Path.Combine(ProgramDataTraceVoiceDirectory.FullName, "ApplicationSettings.xml"));

                if (!path.Exists)
                    FileUtility.AppendTextToFile($"<settings></settings>", path.FullName);

                return path;
            }
        }

        public static DirectoryInfo ProgramDataTraceVoiceDirectory
        {
            get
            {
                // Adding string.Empty turns a null result into an empty string before
                // Path.Combine.
                var applicationFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + string.Empty;

                var appFolder = Path.Combine(applicationFolder, APPLICATION_NAME);

                if (!Directory.Exists(appFolder))
                    Directory.CreateDirectory(appFolder);

                return new DirectoryInfo(appFolder);
            }
        }

        public static DirectoryInfo LocalTraceVoiceDirectory
        {
            get
            {
                var applicationFolder =
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + string.Empty;

                var appFolder = Path.Combine(applicationFolder, APPLICATION_NAME);

                if (!Directory.Exists(appFolder))
                    Directory.CreateDirectory(appFolder);

                return new DirectoryInfo(appFolder);
            }
        }

        /// <summary>
        /// UTC time of the last LoadXml call. CheckRefreshXml compares both files' write times
        /// against it.
        /// </summary>
        private DateTime LastFileReadTime { get; set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// The default travels as text and is parsed back: 5 becomes "5" and then 5 again. Stored
        /// text that isn't a number makes Convert.ToInt32 throw.
        /// </summary>
        public int GetApplicationSetting(string settingName, int defaultValue)
        {
            return Convert.ToInt32(GetApplicationSetting(settingName, Convert.ToString(defaultValue)));
        }

        public string GetApplicationSetting(ApplicationSettingsEnum settingName, string defaultValue)
        {
            return GetApplicationSetting(settingName.ToString(), defaultValue);
        }

        public int GetApplicationSetting(ApplicationSettingsEnum settingName, int defaultValue)
        {
            return GetApplicationSetting(settingName.ToString(), defaultValue);
        }

        public int GetUserSetting(UserSettingsEnum settingName, int defaultValue)
        {
            return Convert.ToInt32(GetUserSetting(settingName, defaultValue.ToString()));
        }

        public bool GetUserSetting(UserSettingsEnum settingName, bool defaultValue)
        {
            // bool.ToString gives "True" or "False", which Convert.ToBoolean reads back without
            // regard to case; any other stored text throws.
            return Convert.ToBoolean(GetUserSetting(settingName, defaultValue.ToString()));
        }

        public string GetUserSetting(UserSettingsEnum settingName, string defaultValue)
        {
            return GetUserSetting(settingName.ToString(), defaultValue);
        }
        public void SaveApplicationSetting(ApplicationSettingsEnum settingName, int value)
        {
            SaveApplicationSetting(settingName.ToString(), Convert.ToString(value));
        }

        public void SaveApplicationSetting(ApplicationSettingsEnum settingName, string value)
        {
            SaveApplicationSetting(settingName.ToString(), value);
        }

        public void SaveUserSetting(UserSettingsEnum settingName, int value)
        {
            SaveUserSetting(settingName.ToString(), Convert.ToString(value));
        }

        public void SaveUserSetting(UserSettingsEnum settingName, string value)
        {
            SaveUserSetting(settingName.ToString(), value);
        }

        public void SaveUserSetting(UserSettingsEnum settingName, bool value)
        {
            SaveUserSetting(settingName.ToString(), value.ToString());
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Checks if settings XML file needs to be refreshed;
        /// </summary>
        private void CheckRefreshXml()
        {
            // Both times are UTC so they compare directly with the DateTime.UtcNow stamp that
            // LoadXml sets.
            var lastWriteTimeAppSettings = File.GetLastWriteTimeUtc(applicationSettingsFilePath);
            var lastWriteTimeUserSettings = File.GetLastWriteTimeUtc(userSettingsFilePath);

            // Example: both files are loaded at time T, and another process writes the local file
            // at T+5s. The next get sees T+5s > T and reloads both documents, not only the changed
            // one.
            if (lastWriteTimeAppSettings > LastFileReadTime || lastWriteTimeUserSettings > LastFileReadTime)
            {
                LoadXml();
            }
        }
        private string GetApplicationSetting(string settingName, string defaultValue)
        {
            CheckRefreshXml();

            // Descendants searches at any depth. SingleOrDefault gives null when no element
            // matches, which returns the default, and throws when two elements share the name. An
            // empty element returns "" rather than the default.
            var setting = applicationSettingXml.Descendants(settingName).SingleOrDefault();

            if (setting == null)
                return defaultValue;

            return setting.Value;
        }

        private string GetUserSetting(string settingName, string defaultValue)
        {
            CheckRefreshXml();

            var setting = userSettingXml.Descendants(settingName).SingleOrDefault();

            if (setting == null)
                return defaultValue;

            return setting.Value;
        }

        private void LoadXml()
        {
            try
            {
                // Each file is loaded in its own try, so a malformed or unreadable file falls back
                // to an empty settings root without blanking the other document.
                applicationSettingXml = XDocument.Load(applicationSettingsFilePath);
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog("SettingsManager ctor. Error loading ProgramData ApplicationSettingx.xml settings. Defaulting to blank.", ex);

                applicationSettingXml = new XDocument(new XElement("settings"));
            }

            try
            {
                userSettingXml = XDocument.Load(userSettingsFilePath);
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog("SettingsManager ctor. Error loading Local ApplicationSettings.xml settings. Defaulting to blank.", ex);

                userSettingXml = new XDocument(new XElement("settings"));
            }
            LastFileReadTime = DateTime.UtcNow;
        }

        /// <summary>
        /// No refresh happens here. The change is applied to whatever was last loaded, and that
        /// whole document overwrites the file.
        /// </summary>
        private void SaveApplicationSetting(string settingName, string value)
        {
            var setting = applicationSettingXml.Descendants(settingName).SingleOrDefault();

            if (setting == null)
            {
                // If the root is not named settings, Element returns null, nothing is added, and
                // the save below writes the document unchanged.
                applicationSettingXml.Element("settings")?.Add(new XElement(settingName, value));
            }
            else
                setting.Value = value;

            // The write moves the file's write time past LastFileReadTime, so the next get reloads
            // both documents from disk.
            applicationSettingXml.Save(applicationSettingsFilePath);
        }

        private void SaveUserSetting(string settingName, string value)
        {
            var setting = userSettingXml.Descendants(settingName).SingleOrDefault();

            if (setting == null)
            {
                userSettingXml.Element("settings")?.Add(new XElement(settingName, value));
            }
            else
                setting.Value = value;

            // The user document is written only to the LocalApplicationData file and never to the
            // ProgramData one.
            userSettingXml.Save(userSettingsFilePath);
        }

        #endregion Private Methods
    }
}
