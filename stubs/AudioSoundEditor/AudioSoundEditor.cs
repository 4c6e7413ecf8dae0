// Stands in for the AudioSoundEditor control (a commercial Windows sound editor and player). The
// loaded sound (PCM WAV) is kept in a temporary file; playback goes to a null output, which reads
// the sound in real time and moves the position on; durations, export and appending sounds one
// after another are done on the audio data with NAudio.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace AudioSoundEditor
{
    public class AudioSoundEditor : UserControl
    {
        private readonly SynchronizationContext uiContext;
        private readonly System.Windows.Forms.Timer playbackTimer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly Stopwatch clock = new Stopwatch();
        private readonly List<(string File, long Start, long End, float Volume)> appendItems = new List<(string, long, long, float)>();
        private string tempFile;
        private WaveFileReader player;
        private bool rewindOnEnd;
        private int loadNumber;

        public AudioSoundEditor()
        {
            uiContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            playbackTimer.Tick += (sender, args) => Advance();
            DisplayWaveformAnalyzer = new WaveformAnalyzer(this);
        }

        public event EventHandler<SoundLoadingDoneEventArgs> SoundLoadingDone;
        public event EventHandler SoundPlaybackDone;
        public event EventHandler SoundPlaybackStopped;
        public event EventHandler<OperationDoneEventArgs> SoundExportDone;
        public event EventHandler<OperationDoneEventArgs> AppendAutomationDone;
        public event EventHandler WaveAnalysisDone;
        public event EventHandler<WaveAnalyzerMouseEventArgs> WaveAnalyzerMouseAction;

        public WaveformAnalyzer DisplayWaveformAnalyzer { get; }

        public enumErrorCodes LastError { get; private set; }

        public void InitEditor()
        {
            LastError = enumErrorCodes.ERROR_SUCCESS;
        }

        /// <summary>
        /// Every output device is the null output.
        /// </summary>
        public void OutputDeviceSet(short deviceIndex)
        {
        }

        public void OutputVolumeSet(float volume, enumVolumeScales scale)
        {
        }

        public void UndoEnable(bool enable)
        {
        }

        public void SetRewindOnEndOfPlayback(bool rewind)
        {
            rewindOnEnd = rewind;
        }

        public void EnableSoundPreloadForPlayback(bool enable)
        {
        }

        public void SetStoreMode(enumStoreModes mode)
        {
        }

        /// <summary>
        /// Copies the sound into the editor's temporary file; SoundLoadingDone follows.
        /// </summary>
        public enumErrorCodes LoadSound(string fileName)
        {
            CloseSound();
            var loaded = false;
            try
            {
                var copy = NewTempFile();
                File.Copy(fileName, copy, true);
                Open(copy);
                loaded = true;
                LastError = enumErrorCodes.ERROR_SUCCESS;
            }
            catch (Exception)
            {
                CloseSound();
                LastError = enumErrorCodes.ERR_OPERATION_FAILED;
            }

            var number = ++loadNumber;
            Post(() =>
            {
                if (number == loadNumber)
                {
                    SoundLoadingDone?.Invoke(this, new SoundLoadingDoneEventArgs { bResult = loaded });
                }
            });
            return LastError;
        }

        /// <summary>
        /// A load whose SoundLoadingDone has not been raised yet raises none.
        /// </summary>
        public void LoadSoundCancel()
        {
            loadNumber++;
        }

        public void CloseSound()
        {
            playbackTimer.Stop();
            player?.Dispose();
            player = null;
            if (tempFile != null && File.Exists(tempFile))
            {
                File.Delete(tempFile);
            }

            tempFile = null;
        }

        public void ResetControl()
        {
            CloseSound();
            appendItems.Clear();
        }

        public string GetTempFilePathname() => tempFile ?? string.Empty;

        public long GetSoundDuration() => player == null ? 0 : (long)player.TotalTime.TotalMilliseconds;

        public int GetFrequency() => player?.WaveFormat.SampleRate ?? 0;

        public short GetChannels() => (short)(player?.WaveFormat.Channels ?? 0);

        public long GetPlaybackPosition() => player == null ? 0 : (long)player.CurrentTime.TotalMilliseconds;

        /// <summary>
        /// hh:mm:ss, with milliseconds unless they are left out.
        /// </summary>
        public string GetFormattedTime(long milliseconds, bool withoutMilliseconds)
        {
            return TimeSpan.FromMilliseconds(milliseconds).ToString(withoutMilliseconds ? @"hh\:mm\:ss" : @"hh\:mm\:ss\.fff");
        }

        public void PlaySound()
        {
            if (player == null)
            {
                LastError = enumErrorCodes.ERR_OPERATION_FAILED;
                return;
            }

            clock.Restart();
            playbackTimer.Start();
        }

        public void PauseSound()
        {
            Advance();
            playbackTimer.Stop();
        }

        public void ResumeSound()
        {
            if (player != null)
            {
                clock.Restart();
                playbackTimer.Start();
            }
        }

        public void StopSound()
        {
            playbackTimer.Stop();
            if (player != null)
            {
                player.Position = 0;
            }

            DisplayWaveformAnalyzer.Refresh();
            Post(() => SoundPlaybackStopped?.Invoke(this, EventArgs.Empty));
        }

        public void SeekSound(long milliseconds)
        {
            if (player != null)
            {
                player.CurrentTime = TimeSpan.FromMilliseconds(Math.Min(milliseconds, GetSoundDuration()));
                DisplayWaveformAnalyzer.Refresh();
            }
        }

        /// <summary>
        /// Writes the part from start to end (milliseconds; -1 for the end of the sound) as 16-bit
        /// PCM WAV; SoundExportDone follows. The stand-in does not resample: frequency and channels
        /// must be those of the sound.
        /// </summary>
        public enumErrorCodes ExportToFile(int frequency, short channels, short bitsPerSample, long start, long end, string fileName)
        {
            var result = enumErrorCodes.ERR_OPERATION_FAILED;
            if (player != null && frequency == player.WaveFormat.SampleRate && channels == player.WaveFormat.Channels)
            {
                try
                {
                    using (var reader = new WaveFileReader(tempFile))
                    {
                        WaveFileWriter.CreateWaveFile16(fileName, Part(reader, start, end, 1f));
                    }

                    result = enumErrorCodes.ERROR_SUCCESS;
                }
                catch (Exception)
                {
                    result = enumErrorCodes.ERR_OPERATION_FAILED;
                }
            }

            LastError = result;
            Post(() => SoundExportDone?.Invoke(this, new OperationDoneEventArgs { nResult = result }));
            return result;
        }

        /// <summary>
        /// Adds the part from start to end (milliseconds; -1 for the end) of a file, at a volume in
        /// percent, to the sounds that AppendAutomationExecute joins.
        /// </summary>
        public void AppendAutomationItemAddFromFile(string fileName, long start, long end, float volume)
        {
            appendItems.Add((fileName, start, end, volume));
        }

        /// <summary>
        /// Joins the added parts one after the other; the result becomes the loaded sound and
        /// AppendAutomationDone follows. The parts must have the same frequency and channels.
        /// </summary>
        public enumErrorCodes AppendAutomationExecute()
        {
            var items = appendItems.ToList();
            appendItems.Clear();
            var readers = new List<WaveFileReader>();
            var joined = NewTempFile();
            try
            {
                var parts = items.Select(item =>
                {
                    var reader = new WaveFileReader(item.File);
                    readers.Add(reader);
                    return Part(reader, item.Start, item.End, item.Volume / 100f);
                }).ToList();
                WaveFileWriter.CreateWaveFile16(joined, new ConcatenatingSampleProvider(parts));
                LastError = enumErrorCodes.ERROR_SUCCESS;
            }
            catch (Exception)
            {
                File.Delete(joined);
                LastError = enumErrorCodes.ERR_OPERATION_FAILED;
                return LastError;
            }
            finally
            {
                readers.ForEach(reader => reader.Dispose());
            }

            Post(() =>
            {
                CloseSound();
                Open(joined);
                AppendAutomationDone?.Invoke(this, new OperationDoneEventArgs { nResult = enumErrorCodes.ERROR_SUCCESS });
            });
            return LastError;
        }

        /// <summary>
        /// The highest level of each stretch of the given length of the sound.
        /// </summary>
        internal float[] ReadPeaks(int milliseconds)
        {
            if (tempFile == null)
            {
                return new float[0];
            }

            using (var reader = new WaveFileReader(tempFile))
            {
                var samples = reader.ToSampleProvider();
                var block = Math.Max(1, reader.WaveFormat.SampleRate * milliseconds / 1000) * reader.WaveFormat.Channels;
                var buffer = new float[block];
                var peaks = new List<float>();
                int read;
                while ((read = samples.Read(buffer, 0, block)) > 0)
                {
                    peaks.Add(buffer.Take(read).Max(Math.Abs));
                }

                return peaks.ToArray();
            }
        }

        internal void OnWaveAnalysisDone()
        {
            Post(() => WaveAnalysisDone?.Invoke(this, EventArgs.Empty));
        }

        internal void OnWaveAnalyzerMouseAction(enumMouseActions action, long position)
        {
            Post(() => WaveAnalyzerMouseAction?.Invoke(this, new WaveAnalyzerMouseEventArgs { nAction = action, nPressPosInMs = position }));
        }

        private static ISampleProvider Part(WaveFileReader reader, long start, long end, float volume)
        {
            var part = new OffsetSampleProvider(reader.ToSampleProvider()) { SkipOver = TimeSpan.FromMilliseconds(start) };
            if (end >= 0)
            {
                part.Take = TimeSpan.FromMilliseconds(end - start);
            }

            return new VolumeSampleProvider(part) { Volume = volume };
        }

        private static string NewTempFile() => Path.Combine(Path.GetTempPath(), "ase" + Guid.NewGuid().ToString("N") + ".wav");

        private void Open(string file)
        {
            tempFile = file;
            player = new WaveFileReader(file);
        }

        /// <summary>
        /// The null output takes what would have been played since the last call; at the end of the
        /// sound SoundPlaybackDone is raised.
        /// </summary>
        private void Advance()
        {
            if (player == null || !playbackTimer.Enabled)
            {
                return;
            }

            var elapsed = clock.Elapsed;
            clock.Restart();
            var format = player.WaveFormat;
            var bytes = (int)(elapsed.TotalMilliseconds * format.AverageBytesPerSecond / 1000);
            bytes -= bytes % format.BlockAlign;
            var read = player.Read(new byte[bytes], 0, bytes);
            DisplayWaveformAnalyzer.Refresh();
            if (read < bytes || player.Position >= player.Length)
            {
                playbackTimer.Stop();
                if (rewindOnEnd)
                {
                    player.Position = 0;
                }

                Post(() => SoundPlaybackDone?.Invoke(this, EventArgs.Empty));
            }
        }

        /// <summary>
        /// Events reach the program later on its UI thread, as the component's window messages do.
        /// </summary>
        private void Post(Action action)
        {
            uiContext.Post(state => action(), null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                playbackTimer.Dispose();
                CloseSound();
            }

            base.Dispose(disposing);
        }
    }
}
