using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using LandaRen.TraceVoice.Lib.Utilities;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using Trace.VoiceOnDemand.Windows.AppCode;
using Trace.VoiceOnDemand.Windows.Controllers;
using Trace.VoiceOnDemand.Windows.Forms;
using Trace.VoiceOnDemand.Windows.Models;
using Xunit;

namespace TraceVoice.Tests
{
    /// <summary>
    /// jdoe signed in and the main window open on the tests' UI thread; the recorder stand-in records
    /// from a tone made here (App.config RecordingInputFile names the file through an environment
    /// variable).
    /// </summary>
    public sealed class MainWindowFixture : IDisposable
    {
        private readonly string inputFile = Path.Combine(Path.GetTempPath(), "tracevoice-input-" + Guid.NewGuid().ToString("N") + ".wav");

        public MainWindowFixture()
        {
            WaveFileWriter.CreateWaveFile16(inputFile, new SignalGenerator(22050, 1) { Frequency = 440, Gain = 0.5 }.Take(TimeSpan.FromSeconds(30)));
            Environment.SetEnvironmentVariable("TRACEVOICE_RECORDING_INPUT", inputFile);

            var login = (LoginResponse)Encryption.DeserializeObject(Encryption.Decrypt(VoiceApi.Instance.LoginAsync("jdoe", "Dictation-Pass-01").Result));
            GlobalVar.Instance.SetTraceUser(login, VoiceApi.Instance.GetServerAsync("jdoe").Result);

            // Under Mono the first use of System.Web (HttpUtility, here in VoiceApi) puts the web
            // configuration system in place, which reads the test host's config file and not this
            // assembly's: the client configuration system is put back.
            var clientConfigurationSystem = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
            typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static)
                ?.Invoke(null, new[] { Activator.CreateInstance(clientConfigurationSystem, true) });

            var shown = new ManualResetEventSlim();
            UiThread.Invoke(() =>
            {
                Window = new MainWindow();
                Window.Shown += (sender, args) => shown.Set();
                Window.Show();
            });
            Assert.True(shown.Wait(TimeSpan.FromSeconds(30)));
            // The list of recordings is built last, after the indexing table and the assignments.
            WaitUntil(() => Find<Control>("savedRecordingsList").Controls.Count > 0);
        }

        public MainWindow Window { get; private set; }

        public void Click(string button)
        {
            Window.Invoke(new Action(() => ((Button)Window.Controls.Find(button, true)[0]).PerformClick()));
        }

        public T Find<T>(string name) where T : Control => (T)Window.Controls.Find(name, true)[0];

        /// <summary>
        /// Types the required indexing: the patient's names and MRN, and the procedure.
        /// </summary>
        public void Index(string lastName = "Walker", string firstName = "Anna", string mrn = "100200")
        {
            Window.Invoke(new Action(() =>
            {
                Find<TextBox>("LastName").Text = lastName;
                Find<TextBox>("FirstName").Text = firstName;
                Find<TextBox>("MRN").Text = mrn;
                Find<ComboBox>("S11").SelectedItem = "Follow-up";
            }));
        }

        public bool IsEnabled(string control) => (bool)Window.Invoke(new Func<bool>(() => Window.Controls.Find(control, true)[0].Enabled));

        public string Text(string control) => (string)Window.Invoke(new Func<string>(() => Window.Controls.Find(control, true)[0].Text));

        public void WaitUntil(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(30);
            while (!(bool)Window.Invoke(condition))
            {
                Assert.True(DateTime.Now < end, "The main window did not reach the expected state.");
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            Window.Invoke(new Action(Window.Close));
            File.Delete(inputFile);
        }
    }

    [Collection("voice server")]
    public class MainWindowTests : IClassFixture<MainWindowFixture>
    {
        private readonly VoiceServerFixture server;
        private readonly MainWindowFixture main;

        public MainWindowTests(VoiceServerFixture server, MainWindowFixture main)
        {
            this.server = server;
            this.main = main;
        }

        private static string WorkingFolder => UserManager5.GetUserWorkingFolder().FullName;

        private static string AudioName(RecordingItem recording) => $"{recording.TrackingNumber}_{GlobalVar.Instance.CurrentTraceServer.ServerID}";

        private static TimeSpan AudioLength(string encryptedFile)
        {
            using (var reader = new WaveFileReader(new MemoryStream(Encryption.DecryptFile(encryptedFile))))
            {
                return reader.TotalTime;
            }
        }

        private static RecordingData ReadTransaction(string encryptedFile)
        {
            return (RecordingData)Encryption.DeserializeObject(Encryption.DecryptFile(encryptedFile));
        }

        private void StartRecording(string button)
        {
            main.WaitUntil(() => main.IsEnabled(button));
            main.Click(button);
            main.WaitUntil(() => AudioController.Instance.Mode == AudioMode.Recording);
        }

        /// <summary>
        /// Stops the recording and waits until the window has finished with it.
        /// </summary>
        private RecordingItem StopRecording()
        {
            main.Click("record");
            main.WaitUntil(() => main.IsEnabled("submit"));
            return AudioController.Instance.CurrentTransaction;
        }

        [Fact]
        public void A_recording_is_saved_encrypted_and_submitted_and_arrives_with_its_duration()
        {
            StartRecording("record");
            Thread.Sleep(1500);
            var recording = StopRecording();
            main.Index();
            main.Click("submit");
            main.WaitUntil(() => main.Text("message").Contains("was sent"));

            var audio = Path.Combine(WorkingFolder, AudioName(recording) + ".enc");
            var received = Path.Combine(server.Server.Data.RecordingsFolder, AudioName(recording) + ".enc");
            Assert.False(File.Exists(Path.Combine(WorkingFolder, AudioName(recording) + ".wma")));
            Assert.Equal(File.ReadAllBytes(audio), File.ReadAllBytes(received));

            var length = AudioLength(received);
            Assert.InRange(length.TotalMilliseconds, 1300, 3000);
            Assert.InRange((length - recording.RecordingDuration).TotalMilliseconds, 0, 1);
            var transaction = ReadTransaction(Path.Combine(server.Server.Data.RecordingsFolder, recording.TrackingNumber + "_data.enc"));
            Assert.Equal(length.ToString(@"hh\:mm\:ss"), transaction.Duration);
            Assert.Equal("jdoe", transaction.UserID);
            Assert.True(ReadTransaction(Path.Combine(WorkingFolder, AudioName(recording) + "_data.enc")).Succeeded);
        }

        [Fact]
        public void An_addition_is_joined_to_the_saved_recording_and_sent()
        {
            StartRecording("record");
            Thread.Sleep(1200);
            var first = StopRecording().RecordingDuration;
            main.Index();
            main.Click("save");

            StartRecording("append");
            Thread.Sleep(1200);
            main.Click("record");
            main.WaitUntil(() => main.Text("message").Contains("joined") && main.IsEnabled("append"));
            var addition = AudioController.Instance.CurrentTransaction;

            var audio = Path.Combine(WorkingFolder, AudioName(addition) + ".enc");
            Assert.InRange((AudioLength(audio) - first - addition.RecordingDuration).TotalMilliseconds, -2, 2);
            Assert.Equal(File.ReadAllBytes(audio), File.ReadAllBytes(Path.Combine(server.Server.Data.RecordingsFolder, AudioName(addition) + ".enc")));
            Assert.Empty(Directory.GetFiles(WorkingFolder, AudioName(addition) + "_Append*"));
            Assert.True(ReadTransaction(Path.Combine(WorkingFolder, AudioName(addition) + "_data.enc")).SavedToServer);
        }

        [Fact]
        public void Pause_stops_the_recording_and_resume_continues_it_in_the_same_file()
        {
            StartRecording("record");
            Thread.Sleep(1000);
            main.Click("pause");
            main.WaitUntil(() => AudioController.Instance.Mode == (AudioMode.Recording | AudioMode.Paused));
            Thread.Sleep(1000);
            main.Click("pause");
            main.WaitUntil(() => AudioController.Instance.Mode == AudioMode.Recording);
            Thread.Sleep(1000);
            var recording = StopRecording();

            Assert.InRange(recording.RecordingDuration.TotalMilliseconds, 1800, 2800);
            Assert.True(recording.RecordingDurationWithPauses - recording.RecordingDuration > TimeSpan.FromMilliseconds(900));
            var files = Directory.GetFiles(WorkingFolder, recording.TrackingNumber + "_*");
            Assert.Equal(new[] { AudioName(recording) + ".enc" }, files.Select(Path.GetFileName));
            Assert.InRange((AudioLength(files[0]) - recording.RecordingDuration).TotalMilliseconds, 0, 1);
            var blackouts = File.ReadAllLines(Path.Combine(server.Server.Data.DataFolder, "blackouts.txt"))
                .Select(line => line.Split('\t')).Where(line => line[0] == recording.TrackingNumber.ToString()).Select(line => line[2]);
            Assert.Equal(new[] { "Start", "Stop" }, blackouts);
        }

        [Fact]
        public void A_recording_whose_audio_the_server_does_not_take_is_not_reported_as_sent()
        {
            StartRecording("record");
            Thread.Sleep(1000);
            var recording = StopRecording();
            main.Index();
            // A folder in the place of the audio file makes the server answer the upload with an error.
            var blocked = Path.Combine(server.Server.Data.RecordingsFolder, AudioName(recording) + ".enc");
            Directory.CreateDirectory(blocked);
            try
            {
                main.Click("submit");
                main.WaitUntil(() => main.Text("message").Contains("could not be sent"));
                Assert.False(File.Exists(Path.Combine(server.Server.Data.RecordingsFolder, recording.TrackingNumber + "_data.enc")));
                Assert.False(ReadTransaction(Path.Combine(WorkingFolder, AudioName(recording) + "_data.enc")).Succeeded);
            }
            finally
            {
                Directory.Delete(blocked);
            }
        }

        [Fact]
        public void Cleanup_archives_a_sent_recording_and_keeps_a_saved_one_whose_number_contains_its_number()
        {
            var serverId = GlobalVar.Instance.CurrentTraceServer.ServerID;
            var sent = "9" + DateTime.Now.Ticks % 100000;
            var saved = "1" + sent;
            SavedRecording Recording(string trackNo, bool succeeded) =>
                new SavedRecording { RecordingData = new RecordingData { TrackNo = trackNo, ServerID = serverId, Succeeded = succeeded } };
            var names = new[] { sent, saved }.SelectMany(n => new[] { $"{n}_{serverId}_data.enc", $"{n}_{serverId}.enc" }).ToArray();
            var archive = UserManager5.GetUserArchiveFolder().FullName;
            try
            {
                foreach (var name in names)
                {
                    File.WriteAllBytes(Path.Combine(WorkingFolder, name), new byte[] { 1 });
                }

                RecordingsController.Instance.CleanupAudioFilesOnDisk(new[] { Recording(sent, true), Recording(saved, false) }.ToList());

                Assert.All(names.Take(2), name => Assert.True(File.Exists(Path.Combine(archive, name)) && !File.Exists(Path.Combine(WorkingFolder, name))));
                Assert.All(names.Skip(2), name => Assert.True(File.Exists(Path.Combine(WorkingFolder, name))));
            }
            finally
            {
                foreach (var name in names)
                {
                    File.Delete(Path.Combine(WorkingFolder, name));
                    File.Delete(Path.Combine(archive, name));
                }
            }
        }
    }
}
