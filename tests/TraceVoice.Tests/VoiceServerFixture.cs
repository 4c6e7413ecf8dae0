using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using LandaRen.TraceVoice.Lib;
using TraceVoiceServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TraceVoice.Tests
{
    /// <summary>
    /// The stand-in server on a free port of 127.0.0.1, its data in a temporary folder, and the
    /// client's WebServiceUrl setting pointing at it. The user files lie under XDG_DATA_HOME (a
    /// temporary folder); the machine-wide settings file (fixed by Mono under /usr/share) is put
    /// back as it was. The program reads its fonts and disclaimer.wav beside the running exe,
    /// here the test host: they are copied there from the test output for the run.
    /// </summary>
    public sealed class VoiceServerFixture : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "tracevoice-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string programData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TraceVoice");
        private readonly bool programDataExisted;
        private readonly string savedSettings;
        private readonly string[] copiedFiles;

        public VoiceServerFixture()
        {
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            programDataExisted = Directory.Exists(programData);
            var file = Path.Combine(programData, "ApplicationSettings.xml");
            savedSettings = File.Exists(file) ? File.ReadAllText(file) : null;

            var output = AppDomain.CurrentDomain.BaseDirectory;
            copiedFiles = Directory.GetFiles(output, "*.ttf").Append(Path.Combine(output, "disclaimer.wav"))
                .Select(f => Path.Combine(Application.StartupPath, Path.GetFileName(f)))
                .Where(f => !File.Exists(f))
                .ToArray();
            foreach (var target in copiedFiles)
            {
                File.Copy(Path.Combine(output, Path.GetFileName(target)), target);
            }

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Server = new VoiceServer($"http://127.0.0.1:{port}/", Path.Combine(home, "server"));
            Server.Start();
            new SettingsManager5().SaveApplicationSetting(ApplicationSettingsEnum.WebServiceUrl, Server.ServiceUrl);
        }

        public VoiceServer Server { get; }

        public void Dispose()
        {
            Server.Dispose();
            foreach (var target in copiedFiles)
            {
                File.Delete(target);
            }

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

            Directory.Delete(home, true);
        }
    }

    [CollectionDefinition("voice server")]
    public class VoiceServerCollection : ICollectionFixture<VoiceServerFixture>
    {
    }
}
