// Stands in for the AudioSoundRecorder control (a commercial Windows audio recorder). It has one
// input device, fed by the PCM WAV file named by the appSettings key "RecordingInputFile" of the
// program's config (relative to the program folder, environment variables expanded), read as a
// microphone would deliver it: in real time while recording, nothing while paused, silence once
// the file has ended. What is captured is written as 16-bit PCM WAV to the file the caller names;
// silence detection, the level display and the recorded duration work on that data.
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NAudio.Wave;

namespace AudioSoundRecorder
{
    public class AudioSoundRecorder : UserControl
    {
        private const string InputFileSetting = "RecordingInputFile";
        private readonly SynchronizationContext uiContext;
        private readonly System.Windows.Forms.Timer captureTimer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly Stopwatch clock = new Stopwatch();
        private WaveFileReader source;
        private ISampleProvider sourceSamples;
        private WaveFileWriter writer;
        private long recordedFrames;
        private int silentMilliseconds;
        private bool silenceSignalled;
        private short currentDevice = -1;
        private int writerRate;

        public AudioSoundRecorder()
        {
            uiContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            captureTimer.Tick += (sender, args) => Capture();
            EncodeFormats = new EncodeFormatsSettings();
            DisplayWaveform = new RecorderWaveform();
            RecordedSound = new RecordedSoundInfo(this);
            CoreAudioDevices = new CoreAudioDeviceList(this);
        }

        public event EventHandler RecordingStarted;
        public event EventHandler RecordingStopped;
        public event EventHandler RecordingPaused;
        public event EventHandler RecordingResumed;
        public event EventHandler RecordingSilentData;
        public event EventHandler RecordingAudibleData;
        public event EventHandler InputFormatsAvailable;

        public EncodeFormatsSettings EncodeFormats { get; }

        public RecorderWaveform DisplayWaveform { get; }

        public RecordedSoundInfo RecordedSound { get; }

        public CoreAudioDeviceList CoreAudioDevices { get; }

        public enumRecorderStates Status { get; private set; } = enumRecorderStates.Stopped;

        public bool DiscardSilence { get; set; }

        /// <summary>
        /// Milliseconds of quiet after which RecordingSilentData is raised.
        /// </summary>
        public int SilenceMinLength { get; set; }

        /// <summary>
        /// Peak level (0 to 32767) under which the input counts as quiet.
        /// </summary>
        public short SilenceThreshold { get; set; }

        /// <summary>
        /// 0, or -1 after a call that failed.
        /// </summary>
        public int LastError { get; private set; }

        internal int RecordedMilliseconds => (int)(recordedFrames * 1000 / Math.Max(1, writerRate));

        private static string InputFile
        {
            get
            {
                var setting = Environment.ExpandEnvironmentVariables(ConfigurationManager.AppSettings[InputFileSetting] ?? string.Empty);
                return setting.Length == 0 ? string.Empty : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, setting);
            }
        }

        public short GetInputDevicesCount() => 1;

        public string GetInputDeviceDesc(short deviceIndex) => $"WAV file input ({Path.GetFileName(InputFile)})";

        public short GetOutputDevicesCount() => 1;

        public string GetOutputDeviceDesc(short deviceIndex) => "Null output";

        public short GetInputDeviceChannelDefault(short deviceIndex) => 0;

        public short GetInputDeviceChannelsCount(short deviceIndex) => 1;

        public string GetInputDeviceChannelDesc(short deviceIndex, short channelIndex) => "Microphone";

        public void SetInputDeviceChannelVolume(short deviceIndex, short channelIndex, short volume)
        {
        }

        public void EnableAutoGainController(bool enable)
        {
        }

        /// <summary>
        /// The device records in the format of its file, as 16-bit samples; none when the file is
        /// missing or not a WAV file.
        /// </summary>
        public short GetSupportedRecordFormatsCount(short deviceIndex) => (short)(ReadInputFormat() == null ? 0 : 1);

        public string GetSupportedRecordFormatDesc(short deviceIndex, short formatIndex)
        {
            var format = ReadInputFormat();
            return $"{format.SampleRate} Hz, {(format.Channels == 1 ? "Mono" : "Stereo")}, 16 bits";
        }

        /// <summary>
        /// Choosing another device makes its formats known: InputFormatsAvailable follows.
        /// </summary>
        public void ChangeInputDevice(short deviceIndex)
        {
            if (deviceIndex != currentDevice)
            {
                currentDevice = deviceIndex;
                Raise(() => InputFormatsAvailable);
            }
        }

        public void InitRecorder(short deviceIndex, short channelIndex)
        {
            LastError = 0;
        }

        /// <summary>
        /// Ends a recording in progress and sets the device up again.
        /// </summary>
        public void ResetControl(short deviceIndex, short channelIndex)
        {
            Stop();
            InitRecorder(deviceIndex, channelIndex);
        }

        public void ResetEngine()
        {
            Stop();
            DisplayWaveform.Clear();
        }

        public void StartFromDirectSoundDevice(short deviceIndex, short channelIndex, string fileName)
        {
            Stop();
            try
            {
                source = new WaveFileReader(InputFile);
                sourceSamples = source.ToSampleProvider();
                writerRate = source.WaveFormat.SampleRate;
                writer = new WaveFileWriter(fileName, new WaveFormat(writerRate, 16, source.WaveFormat.Channels));
            }
            catch (Exception)
            {
                LastError = -1;
                CloseFiles();
                throw;
            }

            LastError = 0;
            recordedFrames = 0;
            silentMilliseconds = 0;
            silenceSignalled = false;
            DisplayWaveform.Clear();
            Status = enumRecorderStates.Recording;
            clock.Restart();
            captureTimer.Start();
            Raise(() => RecordingStarted);
        }

        public void Pause()
        {
            if (Status != enumRecorderStates.Recording)
            {
                return;
            }

            Capture();
            captureTimer.Stop();
            clock.Stop();
            Status = enumRecorderStates.Paused;
            Raise(() => RecordingPaused);
        }

        public void Resume()
        {
            if (Status != enumRecorderStates.Paused)
            {
                return;
            }

            Status = enumRecorderStates.Recording;
            clock.Restart();
            captureTimer.Start();
            Raise(() => RecordingResumed);
        }

        public void Stop()
        {
            if (Status == enumRecorderStates.Stopped)
            {
                return;
            }

            Capture();
            captureTimer.Stop();
            clock.Stop();
            CloseFiles();
            Status = enumRecorderStates.Stopped;
            Raise(() => RecordingStopped);
        }

        /// <summary>
        /// Takes from the input what has come in since the last call, checks it for silence and
        /// writes it, unless silence is being discarded.
        /// </summary>
        private void Capture()
        {
            if (Status != enumRecorderStates.Recording || writer == null)
            {
                return;
            }

            var elapsed = clock.Elapsed;
            clock.Restart();
            var channels = writer.WaveFormat.Channels;
            var frames = (int)(elapsed.TotalMilliseconds * writerRate / 1000);
            if (frames <= 0)
            {
                return;
            }

            var buffer = new float[frames * channels];
            var read = sourceSamples.Read(buffer, 0, buffer.Length);
            Array.Clear(buffer, read, buffer.Length - read);

            var peak = buffer.Length == 0 ? 0f : buffer.Max(Math.Abs);
            DisplayWaveform.AddPeak(peak);
            if (peak * 32767 < SilenceThreshold)
            {
                silentMilliseconds += frames * 1000 / writerRate;
                if (!silenceSignalled && silentMilliseconds >= SilenceMinLength)
                {
                    silenceSignalled = true;
                    Raise(() => RecordingSilentData);
                }
            }
            else
            {
                silentMilliseconds = 0;
                if (silenceSignalled)
                {
                    silenceSignalled = false;
                    Raise(() => RecordingAudibleData);
                }
            }

            if (!(DiscardSilence && silenceSignalled))
            {
                writer.WriteSamples(buffer, 0, buffer.Length);
                recordedFrames += frames;
            }
        }

        private void CloseFiles()
        {
            writer?.Dispose();
            writer = null;
            source?.Dispose();
            source = null;
            sourceSamples = null;
        }

        private static WaveFormat ReadInputFormat()
        {
            try
            {
                using (var reader = new WaveFileReader(InputFile))
                {
                    return reader.WaveFormat;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Events reach the program later on its UI thread, as the component's window messages do.
        /// </summary>
        private void Raise(Func<EventHandler> handler)
        {
            uiContext.Post(state => handler()?.Invoke(this, EventArgs.Empty), null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                captureTimer.Dispose();
                CloseFiles();
            }

            base.Dispose(disposing);
        }
    }
}
