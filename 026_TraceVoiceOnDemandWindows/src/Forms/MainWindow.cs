using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Trace.VoiceOnDemand.Windows.AppCode;
using Trace.VoiceOnDemand.Windows.Controllers;
using Trace.VoiceOnDemand.Windows.Models;
using LandaRen.TraceVoice.Lib;
using static LandaRen.TraceVoice.Lib.Utilities.Logging;

namespace Trace.VoiceOnDemand.Windows.Forms
{
    /// <summary>
    /// The recording screen. It hosts the audio controls, records, pauses (with the server's
    /// blackout calls), plays back and appends through the AudioController, and saves the recording
    /// in the user's working folder and submits it to the server through the TransactionsController.
    /// The indexing table, the quick indexing panel and the list of recordings are the places of
    /// the patient indexing and the saved recordings.
    /// </summary>
    public partial class MainWindow : Form
    {
        private const string GLYPH_RECORD = "\xF111";
        private const string GLYPH_STOP = "\xF04D";
        private const string GLYPH_PAUSE = "\xF04C";
        private const string GLYPH_PLAY = "\xF04B";
        private const string GLYPH_APPEND = "\xF067";

        /// <summary>
        /// The saved (not yet submitted) recording in the window; additions are appended to it.
        /// </summary>
        private SavedRecording savedRecording;
        private bool isSubmitted;
        private bool isPlaybackLoaded;
        private bool isBusy;

        public MainWindow()
        {
            InitializeComponent();
            SetupFontStyles();
        }

        private ViewMode[] ViewModes => new[] { ViewMode.FullMode, ViewMode.IndexingMode, ViewMode.MiniMode, ViewMode.QuickIndexingMode };

        private ToolStripMenuItem[] ViewModeMenuItems => new[] { fullModeMenuItem, indexingModeMenuItem, miniModeMenuItem, quickIndexingModeMenuItem };

        public void RunUrlIntegrationSearch(TvodProtocolSearchArguments search)
        {
        }

        private void SetupFontStyles()
        {
            record.SetButtonGlyphStyle(18, GLYPH_RECORD);
            pause.SetButtonGlyphStyle(18, GLYPH_PAUSE);
            play.SetButtonGlyphStyle(18, GLYPH_PLAY);
            stopPlayback.SetButtonGlyphStyle(18, GLYPH_STOP);
            append.SetButtonGlyphStyle(18, GLYPH_APPEND);
            record.ForeColor = Color.Red;
            FormHelper.SetFont(timeLabel, GlobalVar.OPENSANS, 22);
            FormHelper.SetFont(statusLabel, GlobalVar.OPENSANS_BOLD, 10);
            FormHelper.SetFont(deviceLabel, GlobalVar.OPENSANS, 8);
            FormHelper.SetFont(message, GlobalVar.OPENSANS, 9);
            FormHelper.SetFont(save, GlobalVar.OPENSANS_BOLD, 10);
            FormHelper.SetFont(submit, GlobalVar.OPENSANS_BOLD, 10);
            FormHelper.SetFont(indexingGroup, GlobalVar.OPENSANS_BOLD, 9);
            FormHelper.SetFont(savedRecordingsGroup, GlobalVar.OPENSANS_BOLD, 9);
            FormHelper.SetColors(timeLabel, Color.White, TraceColors.MedicalBlack);
            FormHelper.SetColors(save, TraceColors.MedicalBlueDarkest, Color.White);
            FormHelper.SetColors(submit, TraceColors.MedicalGreenDark, Color.White);
        }

        /// <summary>
        /// The audio controls are handed to the AudioSoundSuite and set up on the recording device
        /// of the settings before the AudioController attaches its handlers.
        /// </summary>
        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                AudioSoundSuite.Instance.Initialize(audioSoundRecorder, audioSoundEditor, audioDjStudio, waveform);
                AudioSoundSuite.Instance.RecordingDeviceProductName = GlobalVar.Instance.AppSettings.RecordingSourceName;
                GlobalVar.Instance.IsUsingInternalMicrophone = IsInternalMicrophone(GlobalVar.Instance.AppSettings.RecordingSourceName);
                AudioSoundSuite.Instance.SetRecorderToReady();
                ShowRecordingDevice();

                AudioController.Instance.InitializeEventHandlers();
                AudioController.Instance.TimecodePosition += (sender, timecode) => timeLabel.Text = timecode;
                AudioController.Instance.StoppedPlayback += (sender, args) => UpdateControls();
                AudioController.Instance.RecordingSilence += AudioController_RecordingSilence;

                SetViewMode(GlobalVar.Instance.AppSettings.ApplicationViewMode);
                statusTimer.Start();
                UpdateControls();

                await GlobalVar.Instance.CacheIndexingFields();
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog(nameof(MainWindow) + ":" + nameof(OnLoad), ex);
                FormHelper.DisplayErrorMessageDialog("Error Occurred", "The recorder could not be set up.", ex.Message);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            TopMost = GlobalVar.Instance.AppSettings.DisplayApplicationTopMost;
        }

        #region Recording and playback

        /// <summary>
        /// Starts a new recording, or stops the one in progress; an addition is joined to the saved
        /// recording once it is stopped.
        /// </summary>
        private async void Record_Click(object sender, EventArgs e)
        {
            var controller = AudioController.Instance;
            var isStarting = controller.CurrentTransaction == null || controller.Mode == AudioMode.Stopped;
            var isAppending = controller.IsAppendMode;
            await RunAsync(async () =>
            {
                if (isStarting)
                {
                    UnloadPlayback();
                    savedRecording = null;
                    isSubmitted = false;
                    ShowMessage(string.Empty);
                }

                await controller.StartStopRecording();

                if (!isStarting && isAppending)
                {
                    var appendedTimes = await controller.AppendTransaction(controller.CurrentTransaction);
                    await TransactionsController.UpdateTransactionWithAppend(savedRecording, appendedTimes);
                    controller.IsAppendMode = false;
                    ShowMessage($"The addition was joined to recording #{savedRecording.RecordingData.TrackNo}.", false);
                }
            });
        }

        /// <summary>
        /// Pauses the recording or resumes it; the server marks the pause as a blackout.
        /// </summary>
        private async void Pause_Click(object sender, EventArgs e)
        {
            await RunAsync(() => AudioController.Instance.PauseRecording());
        }

        private async void Play_Click(object sender, EventArgs e)
        {
            var controller = AudioController.Instance;
            await RunAsync(() =>
            {
                if (controller.Mode == AudioMode.Playback)
                {
                    controller.PausePlayback(false);
                }
                else if (controller.Mode == (AudioMode.Paused | AudioMode.Playback))
                {
                    controller.PausePlayback(true);
                }
                else
                {
                    if (!isPlaybackLoaded)
                    {
                        var trackingNumber = controller.CurrentTransaction.TrackingNumber.ToString();
                        var audioFile = UserManager5.GetUserWorkingEncryptedTransaction(trackingNumber, GlobalVar.Instance.CurrentTraceServer.ServerID);
                        controller.SetAudioPlayerToPlaybackState(trackingNumber, audioFile.FullName, waveform.Handle, waveform.ClientRectangle, AudioSoundSuite.Instance.CurrentOutputDeviceId);
                        isPlaybackLoaded = true;
                    }

                    controller.Play();
                }
            });
        }

        private async void StopPlayback_Click(object sender, EventArgs e)
        {
            await RunAsync(() => AudioController.Instance.StopPlaying());
        }

        /// <summary>
        /// Records an addition to the saved recording, under its tracking number.
        /// </summary>
        private async void Append_Click(object sender, EventArgs e)
        {
            await RunAsync(async () =>
            {
                UnloadPlayback();
                var data = savedRecording.RecordingData;
                await AudioController.Instance.StartAppendingRecording(Convert.ToInt32(data.TrackNo), TimeSpan.Parse(data.Duration), TimeSpan.Parse(data.DurationWithPauses));
            });
        }

        private void UnloadPlayback()
        {
            if (!isPlaybackLoaded)
            {
                return;
            }

            if ((AudioController.Instance.Mode & AudioMode.Playback) != 0)
            {
                AudioController.Instance.StopPlaying();
            }

            AudioController.Instance.UnloadPlaybackSession();
            isPlaybackLoaded = false;
        }

        private void AudioController_RecordingSilence(object sender, string text)
        {
            // Raised on a timer thread.
            BeginInvoke(new Action(() =>
            {
                ShowMessage(text);
                FormHelper.ShowNotification(Icon, ToolTipIcon.Warning, text, 5000);
            }));
        }

        #endregion

        #region Save and submit

        /// <summary>
        /// Writes the transaction of the stopped recording, encrypted, beside its audio in the
        /// user's working folder.
        /// </summary>
        private async void Save_Click(object sender, EventArgs e)
        {
            await RunAsync(() =>
            {
                SaveRecording();
                ShowMessage($"Recording #{savedRecording.RecordingData.TrackNo} was saved on this computer.", false);
            });
        }

        /// <summary>
        /// Saves the recording if it is not saved yet, then sends its audio and its transaction to
        /// the server.
        /// </summary>
        private async void Submit_Click(object sender, EventArgs e)
        {
            await RunAsync(async () =>
            {
                if (savedRecording == null)
                {
                    SaveRecording();
                }

                if (await TransactionsController.CreateTraceTransaction(savedRecording.TransactionFilename, savedRecording.RecordingData))
                {
                    isSubmitted = true;
                    ShowMessage($"Recording #{savedRecording.RecordingData.TrackNo} was sent to Trace.", false);
                }
                else
                {
                    ShowMessage($"Recording #{savedRecording.RecordingData.TrackNo} could not be sent. It stays saved on this computer.");
                }
            });
        }

        private void SaveRecording()
        {
            savedRecording = TransactionsController.SaveTransactionDetailsToDisk(GetTransactionDetails());
        }

        /// <summary>
        /// The stopped recording with the indexing fields of the user's team and no assignments.
        /// </summary>
        private TransactionDetails GetTransactionDetails()
        {
            return new TransactionDetails
            {
                Transaction = AudioController.Instance.CurrentTransaction,
                StandardFields = GlobalVar.Instance.IndexingStandardFields,
                CustomFields = GlobalVar.Instance.IndexingCustomFields,
                Comments = string.Empty,
                IndexingType = PatientIndexingType.New,
                Assignments = new ArrayList()
            };
        }

        #endregion

        #region Devices

        private void DevicesMenu_DropDownOpening(object sender, EventArgs e)
        {
            var source = GlobalVar.Instance.AppSettings.RecordingSourceName;
            var devices = new[]
            {
                (usbTelephoneMenuItem, GlobalVar.Instance.AppSettings.UsbTelephoneName),
                (usbMicrophoneMenuItem, GlobalVar.Instance.UsbMicrophoneName),
                (internalMicrophoneMenuItem, GlobalVar.Instance.AppSettings.InternalMicrophoneName)
            };
            for (var i = 0; i < devices.Length; i++)
            {
                var (menuItem, deviceName) = devices[i];
                menuItem.Tag = deviceName;
                menuItem.Enabled = AudioSoundSuite.Instance.IsDeviceAvailable(deviceName ?? string.Empty, i == 0);
                menuItem.Checked = !string.IsNullOrEmpty(source) && source == deviceName;
            }

            playbackDeviceMenuItem.DropDownItems.Clear();
            var recorder = AudioSoundSuite.Instance.RecorderControl;
            for (short i = 0; i < recorder.GetOutputDevicesCount(); i++)
            {
                var menuItem = new ToolStripMenuItem(recorder.GetOutputDeviceDesc(i))
                {
                    Tag = i,
                    Checked = i == AudioSoundSuite.Instance.CurrentOutputDeviceId
                };
                menuItem.Click += PlaybackDeviceMenuItem_Click;
                playbackDeviceMenuItem.DropDownItems.Add(menuItem);
            }

            var isStopped = AudioController.Instance.Mode == AudioMode.Stopped || AudioController.Instance.CurrentTransaction == null;
            recordingDeviceMenuItem.Enabled = playbackDeviceMenuItem.Enabled = isStopped;
        }

        private void RecordingDeviceMenuItem_Click(object sender, EventArgs e)
        {
            var deviceName = (string)((ToolStripMenuItem)sender).Tag;
            GlobalVar.Instance.AppSettings.RecordingSourceName = deviceName;
            GlobalVar.Instance.IsUsingInternalMicrophone = IsInternalMicrophone(deviceName);
            AudioSoundSuite.Instance.RecordingDeviceProductName = deviceName;
            AudioSoundSuite.Instance.SetInputDeviceId();
            AudioSoundSuite.Instance.ResetAudioControl();
            ShowRecordingDevice();
        }

        private void PlaybackDeviceMenuItem_Click(object sender, EventArgs e)
        {
            var menuItem = (ToolStripMenuItem)sender;
            var deviceId = (short)menuItem.Tag;
            AudioSoundSuite.Instance.CurrentOutputDeviceId = deviceId;
            AudioSoundSuite.Instance.SetOutputDevice(deviceId);
            GlobalVar.Instance.AppSettings.AudioOutputSource = menuItem.Text;
        }

        private static bool IsInternalMicrophone(string deviceName)
        {
            return !string.IsNullOrEmpty(deviceName) && deviceName == GlobalVar.Instance.AppSettings.InternalMicrophoneName;
        }

        private void ShowRecordingDevice()
        {
            var suite = AudioSoundSuite.Instance;
            var deviceName = suite.RecorderControl.GetInputDeviceDesc(suite.CurrentInputDeviceId);
            AudioController.Instance.CurrentInputSoundDeviceName = deviceName;
            deviceLabel.Text = "Recording from: " + deviceName + (suite.DefaultedToInputDeviceZero ? " (default device)" : string.Empty);
        }

        #endregion

        #region View modes

        private void ViewModeMenuItem_Click(object sender, EventArgs e)
        {
            SetViewMode(ViewModes[Array.IndexOf(ViewModeMenuItems, sender)]);
        }

        /// <summary>
        /// Full shows the indexing and the recordings beside the recorder, Indexing the indexing
        /// only, Quick indexing the quick indexing panel, Mini the recorder alone.
        /// </summary>
        private void SetViewMode(ViewMode mode)
        {
            GlobalVar.Instance.AppSettings.ApplicationViewMode = mode;
            FormHelper.SetMenuItemChecked(ViewModeMenuItems, ViewModeMenuItems[Array.IndexOf(ViewModes, mode)]);

            SuspendLayout();
            indexingGroup.Visible = mode == ViewMode.FullMode || mode == ViewMode.IndexingMode;
            savedRecordingsGroup.Visible = mode == ViewMode.FullMode;
            quickIndexingPanel.Visible = mode == ViewMode.QuickIndexingMode;
            var height = indexingGroup.Visible
                ? 560
                : menuStrip.Height + recorderPanel.Height + actionsPanel.Height + (quickIndexingPanel.Visible ? quickIndexingPanel.Height : 0);
            ClientSize = new Size(ClientSize.Width, height);
            ResumeLayout(true);
        }

        #endregion

        #region State

        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            if ((AudioController.Instance.Mode & AudioMode.Recording) != 0)
            {
                timeLabel.Text = AudioSoundSuite.Instance.GetRecordingDuration().ToString(@"hh\:mm\:ss");
            }

            UpdateControls();
        }

        /// <summary>
        /// Enables the buttons that fit the audio mode and the state of the recording.
        /// </summary>
        private void UpdateControls()
        {
            var controller = AudioController.Instance;
            var mode = controller.Mode;
            var hasRecording = controller.CurrentTransaction != null;
            var isRecording = hasRecording && (mode & AudioMode.Recording) != 0;
            var isPlaying = (mode & AudioMode.Playback) != 0;
            var isStopped = !isRecording && !isPlaying;
            var isAppendPending = TransactionsController.AppendMode.TransactionFileName != null || TransactionsController.AppendMode.AudioFileName != null;
            var canChange = !isBusy && !isAppendPending;

            record.Enabled = canChange && !isPlaying;
            record.Text = isRecording ? GLYPH_STOP : GLYPH_RECORD;
            toolTip.SetToolTip(record, isRecording ? "Stop recording" : "Record");
            pause.Enabled = canChange && isRecording && (mode & AudioMode.Listening) == 0;
            play.Enabled = canChange && hasRecording && !isRecording;
            play.Text = mode == AudioMode.Playback ? GLYPH_PAUSE : GLYPH_PLAY;
            stopPlayback.Enabled = canChange && isPlaying;
            append.Enabled = canChange && isStopped && savedRecording != null && !isSubmitted;
            save.Enabled = canChange && isStopped && hasRecording && savedRecording == null;
            submit.Enabled = canChange && isStopped && hasRecording && !isSubmitted;

            statusLabel.Text = !hasRecording ? "Ready"
                : mode == (AudioMode.Recording | AudioMode.Paused)
                    ? GlobalVar.Instance.AppSettings.IsPciMode
                        ? $"Paused #{controller.CurrentTransaction.TrackingNumber} (resumes after {GlobalVar.Instance.AppSettings.PciPauseTimeoutTimer} s)"
                        : $"Paused #{controller.CurrentTransaction.TrackingNumber}"
                : mode == (AudioMode.Recording | AudioMode.Listening) ? "Listening"
                : isRecording ? (controller.IsAppendMode ? "Adding to" : "Recording") + $" #{controller.CurrentTransaction.TrackingNumber}"
                : isPlaying ? $"Playing #{controller.CurrentTransaction.TrackingNumber}"
                : isSubmitted ? $"Sent #{controller.CurrentTransaction.TrackingNumber}"
                : savedRecording != null ? $"Saved #{controller.CurrentTransaction.TrackingNumber}"
                : $"Recorded #{controller.CurrentTransaction.TrackingNumber}";
        }

        /// <summary>
        /// Runs a command with the buttons held, and shows what went wrong.
        /// </summary>
        private async System.Threading.Tasks.Task RunAsync(Func<System.Threading.Tasks.Task> command)
        {
            isBusy = true;
            UpdateControls();
            try
            {
                await command();
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog(nameof(MainWindow), ex);
                FormHelper.DisplayErrorMessageDialog("Error Occurred", "The command could not be completed.", ex.Message);
            }
            finally
            {
                isBusy = false;
                UpdateControls();
            }
        }

        private System.Threading.Tasks.Task RunAsync(Action command)
        {
            return RunAsync(() =>
            {
                command();
                return System.Threading.Tasks.Task.CompletedTask;
            });
        }

        private void ShowMessage(string text, bool isError = true)
        {
            message.ForeColor = isError ? Color.Red : TraceColors.MedicalBlueDarkest;
            message.Text = text;
        }

        #endregion

        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A recording in progress is stopped, so that its audio is kept encrypted in the working
        /// folder; with auto record the window stays open unless the TV-AutoRecordAllowClose flag
        /// allows closing.
        /// </summary>
        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            var controller = AudioController.Instance;
            if (GlobalVar.Instance.AppSettings.IsAutoRecordEnabled && !GlobalVar.Instance.AppSettings.AutoRecordAllowCloseEnabled
                && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                ShowMessage("Recording is automatic: this window stays open.");
                return;
            }

            statusTimer.Stop();
            if (controller.CurrentTransaction != null && (controller.Mode & AudioMode.Recording) != 0)
            {
                controller.StartStopRecording().Wait();
            }

            UnloadPlayback();
        }
    }
}
