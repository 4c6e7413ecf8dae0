using System;
using System.IO;
using System.Linq;
using LandaRen.TraceVoice.Lib;
using Xunit;

namespace Trace.Tests
{
    /// <summary>
    /// The user file lies under LocalApplicationData, which Mono takes from XDG_DATA_HOME: a temporary
    /// folder here. ProgramData is fixed by the runtime; what the test creates there it removes.
    /// </summary>
    public sealed class SettingsManagerTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "trace-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string oldHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly string programData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TraceVoice");
        private readonly bool programDataExisted;
        private readonly string savedSettings;

        public SettingsManagerTests()
        {
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            programDataExisted = Directory.Exists(programData);
            var file = Path.Combine(programData, "ApplicationSettings.xml");
            savedSettings = File.Exists(file) ? File.ReadAllText(file) : null;
        }

        public void Dispose()
        {
            var file = Path.Combine(programData, "ApplicationSettings.xml");
            if (savedSettings != null)
            {
                File.WriteAllText(file, savedSettings);
            }
            else if (!programDataExisted && Directory.Exists(programData))
            {
                Directory.Delete(programData, true);
            }
            else
            {
                File.Delete(file);
            }

            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldHome);
            Directory.Delete(home, true);
        }

        [Fact]
        public void Settings_written_by_one_manager_are_read_by_another()
        {
            var writer = new SettingsManager5();
            Assert.StartsWith(home, SettingsManager5.LocalTraceVoiceDirectory.FullName);
            Assert.Equal(15, writer.GetUserSetting(UserSettingsEnum.SilenceTimeoutThreshold, 15));

            writer.SaveUserSetting(UserSettingsEnum.SilenceTimeoutThreshold, 25);
            writer.SaveUserSetting(UserSettingsEnum.ShouldDisplayApplicationAsTopMost, true);
            writer.SaveApplicationSetting(ApplicationSettingsEnum.WebServiceUrl, "http://127.0.0.1:8080/");
            writer.SaveApplicationSetting(ApplicationSettingsEnum.ProxyAvailability, (int)ProxyEnum.UserDefined);

            var reader = new SettingsManager5();
            Assert.Equal(25, reader.GetUserSetting(UserSettingsEnum.SilenceTimeoutThreshold, 15));
            Assert.True(reader.GetUserSetting(UserSettingsEnum.ShouldDisplayApplicationAsTopMost, false));
            Assert.Equal("http://127.0.0.1:8080/", reader.GetApplicationSetting(ApplicationSettingsEnum.WebServiceUrl, string.Empty));
            Assert.Equal(ProxyEnum.UserDefined, (ProxyEnum)reader.GetApplicationSetting(ApplicationSettingsEnum.ProxyAvailability, 1));

            var userFile = File.ReadAllText(Path.Combine(SettingsManager5.LocalTraceVoiceDirectory.FullName, "ApplicationSettings.xml"));
            Assert.Contains("<SilenceTimeoutThreshold>25</SilenceTimeoutThreshold>", userFile);
        }

        [Fact]
        public void Working_folder_searches_return_only_the_files_of_the_server_asked_for()
        {
            foreach (var name in new[] { "1042_3.enc", "1042_3_data.enc", "1043_13.enc", "1043_13_data.enc", "1044_31.enc" })
            {
                File.WriteAllText(Path.Combine(UserManager5.GetUserWorkingFolder().FullName, name), name);
            }

            Assert.Equal(new[] { "1042_3.enc" }, UserManager5.GetUserWorkingEncryptedTransactionFiles(3).Select(fi => fi.Name));
            Assert.Equal(new[] { "1042_3_data.enc" }, UserManager5.GetUserWorkingEncryptedDataFiles(3).Select(fi => fi.Name));
            Assert.Equal(new[] { "1042_3_data.enc" }, UserManager5.GetUserWorkingEncryptedDataFiles(3, 5).Select(fi => fi.Name));
        }

        [Fact]
        public void Login_cache_lies_in_the_folder_of_this_account()
        {
            var cache = UserManager.GetUserLoginCacheFileName("jdoe");

            Assert.Equal("login.enc", cache.Name);
            Assert.StartsWith(home, cache.FullName);
        }
    }
}
