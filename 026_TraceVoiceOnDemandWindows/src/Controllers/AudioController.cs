/*
 * Drives recording, playback and append merging for voice transactions by wrapping the shared
 * AudioSoundSuite recorder and player in one process-wide instance. InitializeEventHandlers wires
 * the library's events to state in this class, and the public calls (StartStopRecording,
 * PauseRecording, Play, AppendTransaction and others) move Mode between states that the handlers
 * then check. Recording writes a plain file into the user's working folder; StopRecording encrypts
 * it to ".enc" and deletes the plain one. Playback and append both decrypt into working files
 * first. An append finishes asynchronously through a chain of events: MergeAudioFiles, then
 * AppendAutomationDone, then ExportToFile, then SoundExportDone, which hands the encrypted result
 * to TransactionsController.
 */
using AudioSoundEditor;
using AudioSoundRecorder;
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using Trace.VoiceOnDemand.Windows.AppCode;
using Trace.VoiceOnDemand.Windows.Models;
using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.Utilities;
using static LandaRen.TraceVoice.Lib.Utilities.Logging;

namespace Trace.VoiceOnDemand.Windows.Controllers
{
    public class AudioController
    {
        #region Constructor

        /// <summary>
        /// Lazily built on first access of the class, so the constructor reads settings at that
        /// point and not at start-up.
        /// </summary>
        public static AudioController Instance { get; } = new AudioController();

        /// <summary>
        /// Built at first use, after sign-in: the PCI pause timeout (TV-PauseTimeoutSeconds) and
        /// the silence reminder threshold are read from the settings then.
        /// </summary>
        private AudioController()
        {
            // Raises a tick every 250 ms while playback runs, so the position display updates
            // about four times per second.
            playbackTimer = new System.Windows.Forms.Timer { Interval = 250 };
            pciPauseTimeoutTimer = new System.Windows.Forms.Timer();
            if (GlobalVar.Instance.AppSettings.IsPciMode)
            {
                // The setting is in seconds and the timer counts milliseconds, so 30 becomes
                // 30000.
                pciPauseTimeoutTimer.Interval = GlobalVar.Instance.AppSettings.PciPauseTimeoutTimer * 1000;
            }

            // Compared against elapsed whole seconds in the reminder handler.
            recordingSilenceThreshold = GlobalVar.Instance.AppSettings.RecordingSilenceDetectionThreshold;
            // Fires every second; with no SynchronizingObject set, System.Timers.Timer raises
            // Elapsed on a thread-pool thread and not on the UI thread.
            reminderTimer = new System.Timers.Timer(1000);
            Mode = AudioMode.Stopped;
        }

        #endregion

        #region Properties

        public string CurrentInputSoundDeviceName { get; set; }
        public RecordingItem CurrentTransaction { get; private set; }
        private DateTime RecordingStart { get; set; }
        private DateTime RecordingEnd { get; set; }
        public AudioMode Mode { get; set; }
        /// <summary>
        /// True only for plain Recording, or for Recording|Listening when auto-record is on;
        /// Recording|Paused gives false, for example.
        /// </summary>
        public bool IsRecording => Mode != AudioMode.Stopped && (Mode == AudioMode.Recording || (GlobalVar.Instance.AppSettings.IsAutoRecordEnabled && Mode == (AudioMode.Recording | AudioMode.Listening)));
        public bool IsAppendMode { get; set; }
        /// <summary>
        /// Saved by StartAppendingRecording and added to the new recording's times in
        /// AppendTransaction.
        /// </summary>
        private TimeSpan AppendModeOriginalDuration { get; set; }
        private TimeSpan AppendModeOriginalDurationWithPauses { get; set; }

        #endregion

        #region Events

        public event EventHandler<string> RecordingSilence;
        public event EventHandler<string> TimecodePosition;
        public event EventHandler StoppedPlayback;

        #endregion

        #region Methods

        /// <summary>
        /// Subscribes every handler this class needs; each call adds another full set, so it must
        /// run once, after the AudioSoundSuite controls exist.
        /// </summary>
        public void InitializeEventHandlers()
        {
            playbackTimer.Tick += (sender, args) =>
            {
                // Reads the player's position and formats it for the TimecodePosition listeners.
                var timecode = AudioSoundSuite.Instance.PlaybackControl.GetPlaybackPosition();
                var formattedTime = AudioSoundSuite.Instance.PlaybackControl.GetFormattedTime(timecode, true);

                OnTimecodePosition(formattedTime);
            };

            if (GlobalVar.Instance.AppSettings.IsPciMode)
            {
                // One-shot timeout: if the recording is still paused when it fires, PauseRecording
                // takes its resume branch, ending the blackout and resuming capture; the timer is
                // then stopped so it fires only once per pause.
                pciPauseTimeoutTimer.Tick += async (sender, e) =>
                {
                    if (Mode == AudioMode.Paused || Mode == (AudioMode.Recording | AudioMode.Paused))
                    {
                        await PauseRecording();
                    }

                    pciPauseTimeoutTimer.Stop();
                };
            }

            reminderTimer.Elapsed += (sender, args) =>
            {
                // Reminders are only raised when auto-record is off; in auto-record mode silence
                // restarts the recording instead.
                if (!GlobalVar.Instance.AppSettings.IsAutoRecordEnabled)
                {
                    if (isRecordingSilence)
                    {
                        // Measured from the last start, resume or reminder, not from when silence
                        // was detected; with a 60 second threshold and recording started at 0,
                        // silence at 50 s gives the reminder at about 60 s.
                        var duration = DateTime.Now.Subtract(audioRecordingStartTime);

                        if (duration.TotalSeconds >= recordingSilenceThreshold && !isRecordSilenceReminderDisplayed)
                        {
                            DiagnosticLog.AddToDiagnosticLog(nameof(AudioController) + ":" + nameof(reminderTimer) + ":" + nameof(reminderTimer.Elapsed), "You are currently recording but no audio has been detected for some time.");

                            isRecordSilenceReminderDisplayed = true;
                            OnRecordingSilence("You are currently recording but no audio has been detected for some time.");
                            // Clearing the flag and restarting the clock means a further reminder
                            // needs a new silent-data event and another full threshold period.
                            isRecordingSilence = false;
                            audioRecordingStartTime = DateTime.Now;

                            isRecordSilenceReminderDisplayed = false;
                        }
                    }
                }
            };

            AudioSoundSuite.Instance.RecorderControl.RecordingSilentData += async (sender, args) =>
            {
                isRecordingSilence = true;
                // Starting an already running System.Timers.Timer leaves it running, so repeated
                // silence events are harmless here.
                reminderTimer.Start();

                DiagnosticLog.AddToDiagnosticLog(nameof(AudioController) + ':' + nameof(InitializeEventHandlers) + ':' + nameof(AudioSoundSuite.Instance.RecorderControl.RecordingSilentData), $"Silence detected. Reminder timer started. Threshold {recordingSilenceThreshold}");

                if (GlobalVar.Instance.AppSettings.IsAutoRecordEnabled)
                {
                    // In auto-record mode a silence during active or paused capture closes the
                    // current take (encrypting it) and begins a new one, so each spoken segment
                    // becomes its own transaction.
                    if (Mode == AudioMode.Recording || Mode == (AudioMode.Recording | AudioMode.Paused))
                    {
                        StopRecording();
                        await StartAutoRecord();
                    }
                    else
                    {
                        // Silence before anything was recorded just keeps the controller
                        // listening.
                        Mode = AudioMode.Recording | AudioMode.Listening;
                    }
                }
            };

            AudioSoundSuite.Instance.RecorderControl.RecordingStarted += (sender, args) =>
            {
                // Each start resets the silence clock so the reminder threshold counts from now.
                isRecordingSilence = false;
                audioRecordingStartTime = DateTime.Now;

                DiagnosticLog.AddToDiagnosticLog(nameof(AudioController) + ':' + nameof(InitializeEventHandlers) + ':' + nameof(AudioSoundSuite.Instance.RecorderControl.RecordingStarted), "Recording has started");

                // The timer may already be running from a silence event; it is only started when
                // idle.
                if (reminderTimer.Enabled == false)
                {
                    DiagnosticLog.AddToDiagnosticLog(nameof(AudioController) + ':' + nameof(InitializeEventHandlers) + ':' + nameof(AudioSoundSuite.Instance.RecorderControl.RecordingStarted), "Starting reminder timer");
                    reminderTimer.Start();
                }
            };

            AudioSoundSuite.Instance.RecorderControl.RecordingStopped += (sender, args) =>
            {
                // Stopping and pausing both halt the reminder so no silence message is raised
                // while nothing is captured.
                reminderTimer.Stop();
                isRecordingSilence = false;
                audioRecordingStartTime = DateTime.Now;

                DiagnosticLog.AddToDiagnosticLog(nameof(AudioController) + ':' + nameof(InitializeEventHandlers) + ':' + nameof(AudioSoundSuite.Instance.RecorderControl.RecordingStopped), "Recording stop event");
            };

            AudioSoundSuite.Instance.RecorderControl.RecordingPaused += (sender, args) =>
            {
                reminderTimer.Stop();
                isRecordingSilence = false;
                audioRecordingStartTime = DateTime.Now;

                DiagnosticLog.AddToDiagnosticLog(nameof(AudioController) + ':' + nameof(InitializeEventHandlers) + ':' + nameof(AudioSoundSuite.Instance.RecorderControl.RecordingPaused), "Recording pause event");
            };

            AudioSoundSuite.Instance.RecorderControl.RecordingResumed += (sender, args) =>
            {
                // Resuming restarts the reminder and resets the silence clock, so time spent
                // paused never counts toward the threshold.
                reminderTimer.Start();

                isRecordingSilence = false;
                audioRecordingStartTime = DateTime.Now;

                DiagnosticLog.AddToDiagnosticLog(nameof(AudioController) + ':' + nameof(InitializeEventHandlers) + ':' + nameof(AudioSoundSuite.Instance.RecorderControl.RecordingResumed), "Recording resumed event");
            };

            if (GlobalVar.Instance.AppSettings.IsAutoRecordEnabled)
            {
                AudioSoundSuite.Instance.RecorderControl.RecordingAudibleData += (sender, args) =>
                {
                    // Once audible data arrives, the silence length used to split takes goes from
                    // StartAutoRecord's value to the configured one.
                    AudioSoundSuite.Instance.RecorderControl.SilenceMinLength = GlobalVar.Instance.AppSettings.SilenceTimeoutThresholdSeconds;

                    Mode = AudioMode.Recording;
                };

                // In auto-record mode capture begins as soon as the recorder reports its input
                // formats, with no user action.
                AudioSoundSuite.Instance.RecorderControl.InputFormatsAvailable += async (sender, args) =>
                {
                    await StartAutoRecord();
                };
            }

            AudioSoundSuite.Instance.PlaybackControl.WaveAnalyzerMouseAction += (sender, args) =>
            {
                // Only a left-button press seeks; the library gives the clicked point already in
                // milliseconds.
                if (args.nAction == enumMouseActions.mouse_LeftDown)
                {
                    AudioSoundSuite.Instance.PlaybackControl.SeekSound(args.nPressPosInMs);
                }
            };

            AudioSoundSuite.Instance.PlaybackControl.WaveAnalysisDone += (sender, args) =>
            {
                AudioSoundSuite.Instance.PlaybackControl.DisplayWaveformAnalyzer.SetDisplayRange(0, -1);

                // Clearing the flag tells UnloadPlaybackSession there is no analysis to abort; the
                // cursor set to waiting in AnalyzeFullSound is restored here.
                isWaveFormAnalysisActive = false;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            };

            AudioSoundSuite.Instance.PlaybackControl.SoundPlaybackDone += (sender, args) =>
            {
                // Only fires the stop notification from plain Playback; a paused playback
                // (Paused|Playback) is left alone.
                if (Mode == AudioMode.Playback)
                {
                    AudioSoundSuite.Instance.PlaybackControl.StopSound();
                    Mode = AudioMode.Stopped;

                    OnStoppedPlayback();
                }
            };

            AudioSoundSuite.Instance.PlaybackControl.SoundLoadingDone += (sender, args) =>
            {
                // Cleared on either outcome so UnloadPlaybackSession does not cancel a load that
                // has ended.
                isAudioFileLoading = false;

                if (args.bResult)
                {
                    // the file has now loaded, we can wave analyze it
                    AnalyzeFullSound();
                }
                else
                {
                    DiagnosticLog.AddToDiagnosticLog(nameof(AudioController) + ':' + nameof(InitializeEventHandlers) + ':' + nameof(AudioSoundSuite.Instance.PlaybackControl.SoundLoadingDone), AudioSoundSuite.Instance.PlaybackControl.LastError.ToString());
                    FormHelper.DisplayErrorMessageDialog("Error Occurred", $"The recording failed to load properly", $"Error Code: {AudioSoundSuite.Instance.PlaybackControl.LastError}");
                }
            };

            AudioSoundSuite.Instance.PlaybackControl.SoundPlaybackStopped += (sender, args) =>
            {
                playbackTimer.Enabled = false;
            };


            AudioSoundSuite.Instance.PlaybackControl.AppendAutomationDone += (sender, args) =>
            {
                if (args.nResult == enumErrorCodes.Err_OK)
                {
                    // Waits one second on the raising thread before the files are touched.
                    System.Threading.Thread.Sleep(1000);

                    // The plain copies of the two source recordings are removed; the merged result
                    // is then exported back to appendDestinationFile's path, whose completion is
                    // handled by SoundExportDone, which removes the encrypted copies once it succeeds.
                    File.Delete(appendDestinationFile);
                    File.Delete(appendingFile);

                    // Exports the merged sound still held by the player at its own frequency and
                    // channel count.
                    AudioSoundSuite.Instance.PlaybackControl.ExportToFile(AudioSoundSuite.Instance.PlaybackControl.GetFrequency(), AudioSoundSuite.Instance.PlaybackControl.GetChannels(), 0, 0, -1, appendDestinationFile);
                }
                else
                {
                    DiagnosticLog.AddToDiagnosticLog(nameof(AudioController) + ':' + nameof(InitializeEventHandlers) + ':' + nameof(AudioSoundSuite.Instance.PlaybackControl.AppendAutomationDone), args.nResult.ToString());
                    FormHelper.DisplayErrorMessageDialog("Error Occurred", $"Unable to append the audio file correctly", $"Error Code: {args.nResult}");
                }
            };

            AudioSoundSuite.Instance.PlaybackControl.SoundExportDone += async (sender, args) =>
            {
                if (args.nResult == enumErrorCodes.Err_OK)
                {
                    // The exported file at appendDestinationFile is still plain audio; the encrypted copy
                    // goes next to it with the ".enc" extension, which only works while the name
                    // ends in ".wma".
                    var appendedAudioTransaction = appendDestinationFile.Replace(".wma", ".enc");

                    File.Delete(appendDestinationFile.Replace(".wma", ".enc"));
                    File.Delete(appendingFile.Replace(".wma", ".enc"));
    
                    Encryption.EncryptFile(appendDestinationFile, appendedAudioTransaction);

                    // The file name must be set before ProcessResults runs, because that call
                    // picks up the merged recording from AppendMode.
                    TransactionsController.AppendMode.AudioFileName = appendedAudioTransaction;
                    await TransactionsController.AppendMode.ProcessResults();
                }
                else
                {
                    DiagnosticLog.AddToDiagnosticLog(nameof(AudioController) + ':' + nameof(InitializeEventHandlers) + ':' + nameof(AudioSoundSuite.Instance.PlaybackControl.SoundExportDone), $"Failure Code {args.nResult} - {AudioSoundSuite.Instance.PlaybackControl.LastError}");

                    // On export failure append mode is cleared; the encrypted source recordings
                    // are kept, only their plain copies were deleted in AppendAutomationDone.
                    TransactionsController.AppendMode.Clear();
                    FormHelper.DisplayErrorMessageDialog("Error Occurred", $"Unable to save the appended file correctly. The audio file for the transaction will be unchanged.", $"Error Code: {args.nResult}; {AudioSoundSuite.Instance.PlaybackControl.LastError}");
                }
            };
        }

        /// <summary>
        /// Toggles capture: starts when there is no transaction or the mode is Stopped, otherwise
        /// stops, including from a paused recording.
        /// </summary>
        public async Task StartStopRecording()
        {
            if (CurrentTransaction == null || Mode == AudioMode.Stopped)
            {
                if (GlobalVar.Instance.AppSettings.IsAutoRecordEnabled)
                {
                    await StartAutoRecord();
                    // StartAutoRecord already sets this mode; the start branch leaves the
                    // controller listening either way.
                    Mode = AudioMode.Recording | AudioMode.Listening;
                }
                else
                {
                    await StartRecording();
                    Mode = AudioMode.Recording;
                }
            }
            else
            {
                StopRecording();
                Mode = AudioMode.Stopped;

                // Resets the timecode display once capture has ended.
                OnTimecodePosition("00:00:00");
            }
        }

        private async Task StartAutoRecord()
        {
            AudioSoundSuite.Instance.RecorderControl.SilenceMinLength = 10;
            await StartRecording();

            // Overrides the Recording mode that StartRecording sets at its end, so the controller
            // listens rather than reporting active capture.
            Mode = AudioMode.Recording | AudioMode.Listening;
        }

        /// <summary>
        /// Toggles a pause; both branches need CurrentTransaction set, since its tracking number is
        /// sent to the server.
        /// </summary>
        public async Task PauseRecording()
        {
            if (Mode == AudioMode.Paused || Mode == (AudioMode.Recording | AudioMode.Paused))
            {
                // The server blackout is ended before capture resumes, so the awaited call
                // finishes before any new audio is recorded.
                await VoiceApi.Instance.BlackoutStopAsync(GlobalVar.Instance.CurrentTraceUser.UserID, CurrentTransaction.TrackingNumber, DateTime.UtcNow);

                if (GlobalVar.Instance.AppSettings.IsPciMode)
                {
                    pciPauseTimeoutTimer.Stop();
                }

                AudioSoundSuite.Instance.RecorderControl.Resume();

                Mode = AudioMode.Recording;
            }
            else
            {
                // Marks the start of the blackout on the server before the recorder pauses; in PCI
                // mode the timeout timer then limits how long the pause can last.
                await VoiceApi.Instance.BlackoutStartAsync(GlobalVar.Instance.CurrentTraceUser.UserID, CurrentTransaction.TrackingNumber, DateTime.UtcNow);

                if (GlobalVar.Instance.AppSettings.IsPciMode)
                {
                    pciPauseTimeoutTimer.Start();
                }

                AudioSoundSuite.Instance.RecorderControl.Pause();

                Mode = AudioMode.Recording | AudioMode.Paused;
            }
        }

        /// <summary>
        /// Needs a current transaction; ends capture, stores its durations and swaps its plain file
        /// for an encrypted one.
        /// </summary>
        private void StopRecording()
        {
            DiagnosticLog.AddToDiagnosticLog(nameof(AudioController) + ':' + nameof(StopRecording), "Recording stopping on device " + Instance.CurrentInputSoundDeviceName + "'.");

            if (GlobalVar.Instance.AppSettings.IsPciMode)
            {
                pciPauseTimeoutTimer.Stop();
            }

            RecordingEnd = DateTime.Now;

            AudioSoundSuite.Instance.RecorderControl?.Stop();

            // we set our recording length based on how long we were recording here
            CurrentTransaction.RecordingDuration = AudioSoundSuite.Instance.GetRecordingDuration();
            // Wall-clock span since StartRecording set RecordingStart, so pauses and any
            // disclaimer playback are included.
            CurrentTransaction.RecordingDurationWithPauses = RecordingEnd - RecordingStart;

            Mode = AudioMode.Stopped;
            // Same folder and base name with ".enc", so C:\w\123_7.wma becomes C:\w\123_7.enc;
            // appending string.Empty keeps a null directory from reaching Path.Combine.
            var encryptedFilename = Path.Combine(Path.GetDirectoryName(CurrentTransaction.TransactionFilePath) + string.Empty, Path.GetFileNameWithoutExtension(CurrentTransaction.TransactionFilePath) + ".enc");
            Encryption.EncryptFile(CurrentTransaction.TransactionFilePath, encryptedFilename);

            // The plain file is deleted only after encryption has written the copy.
            File.Delete(CurrentTransaction.TransactionFilePath);

            // Later steps such as AppendTransaction read this encrypted path.
            CurrentTransaction.TransactionFilePath = encryptedFilename;
        }

        /// <summary>
        /// Flags append mode and saves the original times before recording under the existing
        /// tracking number, which gives the file its "_Append" suffix.
        /// </summary>
        public async Task StartAppendingRecording(int trackingNumber, TimeSpan originalDuration, TimeSpan originalDurationWithPauses)
        {
            IsAppendMode = true;
            AppendModeOriginalDuration = originalDuration;
            AppendModeOriginalDurationWithPauses = originalDurationWithPauses;
            await StartRecording(trackingNumber);
        }

        /// <summary>
        /// Starts a new take; with no tracking number one is requested from the server and the file
        /// is named as a new transaction.
        /// </summary>
        private async Task StartRecording(int? selectedTrackingNumber = null)
        {
            // The disclaimer is loaded into the player first so it can be played as capture
            // begins.
            AudioSoundSuite.Instance.PlaybackControl.LoadSound(DisclaimerController.Instance.FileName);

            // Blocks the calling thread in 200 ms steps until the recorder reports Stopped; there
            // is no time limit on this wait.
            while (AudioSoundSuite.Instance.RecorderControl.Status != enumRecorderStates.Stopped)
            {
                System.Threading.Thread.Sleep(200);
            }

            var trackingNumber = selectedTrackingNumber ?? await VoiceApi.Instance.GetTrackingNumberAsync(GlobalVar.Instance.CurrentTraceUser.UserID);
            var appendTransaction = selectedTrackingNumber != null ? "_Append" : string.Empty;

            var sessionFolder = UserManager5.GetUserWorkingFolder();
            // Tracking number 123 on server 7 gives "123_7.wma", or "123_7_Append.wma" when
            // appending.
            var recordingFilename = Path.Combine(sessionFolder.FullName, $"{trackingNumber}_{GlobalVar.Instance.CurrentTraceServer.ServerID}{appendTransaction}.wma");

            AudioSoundSuite.Instance.SetRecordingFormats();

            // Both recorder and player are made ready before the clock starts and the disclaimer
            // plays.
            AudioSoundSuite.Instance.SetRecorderToReady();
            AudioSoundSuite.Instance.SetPlaybackToReady(outputDeviceId: AudioSoundSuite.Instance.CurrentOutputDeviceId);

            RecordingStart = DateTime.Now;

            // The disclaimer plays only when it is valid and the setting asks for it to play
            // automatically.
            if (DisclaimerController.Instance.IsValid && GlobalVar.Instance.AppSettings.PlayDisclaimerAutomatically)
            {
                AudioSoundSuite.Instance.InitializeSoundSystem();

                AudioSoundSuite.Instance.MasterControl.SetPlayerVolume(0, GlobalVar.Instance.AppSettings.DisclaimerVolume);
                AudioSoundSuite.Instance.PlaybackControl.OutputVolumeSet(GlobalVar.Instance.AppSettings.DisclaimerVolume, enumVolumeScales.VOLSCALE_NORMALIZED);

                AudioSoundSuite.Instance.PlaybackControl.PlaySound();
            }

            DiagnosticLog.AddToDiagnosticLog(nameof(AudioController)  + ':' + nameof(StartRecording), $"TN {trackingNumber}; Recording is starting on device '{Instance.CurrentInputSoundDeviceName}'.");

            AudioSoundSuite.Instance.StartRecording(recordingFilename);
            AudioSoundSuite.Instance.RecorderControl.SilenceMinLength = GlobalVar.Instance.AppSettings.SilenceTimeoutThresholdSeconds;

            // The transaction is created after capture has started and points at the plain file
            // until StopRecording swaps it.
            CurrentTransaction = new RecordingItem
            {
                TransactionState = SavedState.New,
                TrackingNumber = trackingNumber,
                TransactionFilePath = recordingFilename,
                TransactionType = AudioSoundSuite.Instance.RecordingDeviceProductName == GlobalVar.Instance.AppSettings.UsbTelephoneName ? VoiceTransactionType.NewPhone : VoiceTransactionType.NewPc
            };

            Mode = AudioMode.Recording;
        }

        /// <summary>
        /// Decrypts the stored file into the user's working folder and starts loading it; loading
        /// finishes later in SoundLoadingDone, which begins the waveform analysis.
        /// </summary>
        public void SetAudioPlayerToPlaybackState(string trackingNumber, string filename, IntPtr? windowHandleForWaveform, Rectangle boundary, short outputDeviceId)
        {
            // Stays true until SoundLoadingDone, so an unload in between cancels the load.
            isAudioFileLoading = true;

            var audioFile = UserManager5.GetUserWorkingTransaction(trackingNumber, GlobalVar.Instance.CurrentTraceServer.ServerID);
            Encryption.DecryptFile(filename, audioFile.FullName);

            AudioSoundSuite.Instance.PlaybackControl.SetStoreMode(enumStoreModes.FILE_MODE);
            AudioSoundSuite.Instance.PlaybackControl.LoadSound(audioFile.FullName);

            // The player's own temporary file, kept so UnloadPlaybackSession can delete it.
            internalAudioFilename = AudioSoundSuite.Instance.PlaybackControl.GetTempFilePathname();

            AudioSoundSuite.Instance.SetPlaybackToReady(windowHandleForWaveform, boundary, outputDeviceId);
        }

        public void Play()
        {
            AudioSoundSuite.Instance.PlaybackControl.PlaySound();
            // The position timer runs only while sound is playing.
            playbackTimer.Enabled = true;
            Mode = AudioMode.Playback;
        }

        public void PausePlayback(bool resume)
        {
            if (resume == false)
            {
                AudioSoundSuite.Instance.PlaybackControl.PauseSound();
                playbackTimer.Enabled = false;
                Mode = AudioMode.Paused | AudioMode.Playback;
            }
            else
            {
                AudioSoundSuite.Instance.PlaybackControl.ResumeSound();
                playbackTimer.Enabled = true;
                Mode = AudioMode.Playback;
            }
        }

        /// <summary>
        /// After stopping, the display shows the full length, not zero: 75000 ms becomes
        /// "00:01:15".
        /// </summary>
        public void StopPlaying()
        {
            AudioSoundSuite.Instance.PlaybackControl.StopSound();

            var ts = TimeSpan.FromMilliseconds(AudioSoundSuite.Instance.PlaybackControl.GetSoundDuration());
            OnTimecodePosition(ts.ToString(@"hh\:mm\:ss"));

            Mode = AudioMode.Stopped;
        }

        /// <summary>
        /// Picks a waveform resolution from the sound length and starts a full analysis, which
        /// WaveAnalysisDone completes.
        /// </summary>
        private void AnalyzeFullSound()
        {
            OnTimecodePosition("00:00:00");

            try
            {
                var soundLengthInMs = AudioSoundSuite.Instance.PlaybackControl.GetSoundDuration();

                // A zero-length sound is not analyzed and the cursor is left unchanged.
                if (soundLengthInMs != 0)
                {
                    // sets a resolution based on how long the recording is
                    var dynamicResolution = soundLengthInMs <= 5000 ? enumAnalyzerResolutions.anres_1ms
                                                    : (soundLengthInMs > 5000 && soundLengthInMs <= 10000) ? enumAnalyzerResolutions.anres_16ms
                                                    : (soundLengthInMs > 10000 && soundLengthInMs <= 300000) ? enumAnalyzerResolutions.anres_256ms
                                                    : enumAnalyzerResolutions.anres_1024ms;

                    AudioSoundSuite.Instance.SetPlaybackWaveformResolution(dynamicResolution);

                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    isWaveFormAnalysisActive = true;
                    AudioSoundSuite.Instance.PlaybackControl.DisplayWaveformAnalyzer?.AnalyzeFullSound();
                }
            }
            catch (Exception exception)
            {
                DiagnosticLog.AddToDiagnosticLog(nameof(AnalyzeFullSound), exception);
                FormHelper.DisplayErrorMessageDialog("Error Occurred", "The recording failed to load and analyze properly", exception.Message);
            }
        }

        /// <summary>
        /// Releases the playback session; any load or analysis still running is stopped first,
        /// before the sound is closed and the analyzer destroyed.
        /// </summary>
        public void UnloadPlaybackSession()
        {
            if (isAudioFileLoading)
            {
                AudioSoundSuite.Instance.PlaybackControl.LoadSoundCancel();
            }

            if (isWaveFormAnalysisActive)
            {
                AudioSoundSuite.Instance.PlaybackControl.DisplayWaveformAnalyzer.AnalyzeAbort();
            }

            AudioSoundSuite.Instance.PlaybackControl.CloseSound();
            AudioSoundSuite.Instance.PlaybackControl.DisplayWaveformAnalyzer.FreeMemory();
            AudioSoundSuite.Instance.PlaybackControl.DisplayWaveformAnalyzer.Destroy();

            // Removes the player's temporary copy noted in SetAudioPlayerToPlaybackState.
            if (!string.IsNullOrEmpty(internalAudioFilename) && File.Exists(internalAudioFilename))
            {
                File.Delete(internalAudioFilename);
            }
        }

        /// <summary>
        /// Decrypts the new and original recordings and starts merging them; the merge completes
        /// later through AppendAutomationDone and SoundExportDone, while the returned times are
        /// computed now.
        /// </summary>
        public async Task<AppendedAudioTime> AppendTransaction(RecordingItem appendedTransaction)
        {
            var result = new AppendedAudioTime();

            await Task.Run(() =>
            {
                var destinationAudioFile = UserManager5.GetUserWorkingTransaction(appendedTransaction.TrackingNumber.ToString(), GlobalVar.Instance.CurrentTraceServer.ServerID);
                var appendingAudioFile = UserManager5.GetUserWorkingAppendedTransaction(appendedTransaction.TrackingNumber.ToString(), GlobalVar.Instance.CurrentTraceServer.ServerID);

                Encryption.DecryptFile(appendedTransaction.TransactionFilePath, appendingAudioFile.FullName);
                // Removing "_Append" from the encrypted path finds the original, so
                // 123_7_Append.enc maps to 123_7.enc.
                Encryption.DecryptFile(appendedTransaction.TransactionFilePath.Replace("_Append", string.Empty), destinationAudioFile.FullName);

                // Kept in fields because the completion handlers delete and export these exact
                // paths; a second append before they run would overwrite them.
                appendDestinationFile = destinationAudioFile.FullName;
                appendingFile = appendingAudioFile.FullName;

                AudioSoundSuite.Instance.MergeAudioFiles(destinationAudioFile.FullName, appendingAudioFile.FullName);

                // A 30 second append on a 90 second original gives 120 seconds; the originals are
                // TimeSpan.Zero unless StartAppendingRecording set them.
                result.Duration = appendedTransaction.RecordingDuration + AppendModeOriginalDuration;
                result.DurationWithPauses = appendedTransaction.RecordingDurationWithPauses + AppendModeOriginalDurationWithPauses;
            });

            return result;
        }

        private void OnRecordingSilence(string message)
        {
            // The null-conditional call means raising with no subscribers does nothing.
            RecordingSilence?.Invoke(this, message);
        }

        private void OnTimecodePosition(string timecode)
        {
            TimecodePosition?.Invoke(this, timecode);
        }

        private void OnStoppedPlayback()
        {
            StoppedPlayback?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Only given an interval and a handler in PCI mode; started on pause, stopped on resume,
        /// stop or timeout.
        /// </summary>
        private readonly System.Windows.Forms.Timer pciPauseTimeoutTimer;
        private readonly System.Windows.Forms.Timer playbackTimer;
        private readonly int recordingSilenceThreshold;
        private readonly System.Timers.Timer reminderTimer;

        /// <summary>
        /// Start of the current silence window, reset on start, stop, pause, resume and after each
        /// reminder.
        /// </summary>
        private DateTime audioRecordingStartTime;
        private bool isAudioFileLoading;
        /// <summary>
        /// Set by the recorder's silent-data event and cleared whenever the silence clock is reset.
        /// </summary>
        private bool isRecordingSilence;
        private bool isRecordSilenceReminderDisplayed;
        private bool isWaveFormAnalysisActive;
        private string internalAudioFilename;
        /// <summary>
        /// Plain working copies shared between AppendTransaction and the two completion handlers.
        /// </summary>
        private string appendDestinationFile;
        private string appendingFile;

        #endregion
    }
}
