using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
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
    /// The recording is indexed to a patient in the indexing table (IndexingController), by quick
    /// indexing or by a tvod: link, and the users to notify are chosen in the assignments. The
    /// saved and failed recordings are listed (RecordingsController) to be edited, added to, sent
    /// again or deleted.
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

        /// <summary>
        /// The recording of the list being edited: its indexing is in the table, and play and
        /// append work on it.
        /// </summary>
        private SavedRecording editingRecording;
        private List<SavedRecording> savedRecordings = new List<SavedRecording>();
        private bool isCurrentDeleted;
        private bool isIndexingLoaded;
        private TvodProtocolSearchArguments pendingUrlSearch;

        public MainWindow()
        {
            InitializeComponent();
            SetupFontStyles();
        }

        private ViewMode[] ViewModes => new[] { ViewMode.FullMode, ViewMode.IndexingMode, ViewMode.MiniMode, ViewMode.QuickIndexingMode };

        private ToolStripMenuItem[] ViewModeMenuItems => new[] { fullModeMenuItem, indexingModeMenuItem, miniModeMenuItem, quickIndexingModeMenuItem };

        /// <summary>
        /// Looks up the patient of a tvod: link by its MRN, for users with custom URL integration
        /// (flag TV-CustomUrlIntegrationOn). A search that comes before the indexing is loaded waits
        /// for it.
        /// </summary>
        public void RunUrlIntegrationSearch(TvodProtocolSearchArguments search)
        {
            if (!isIndexingLoaded)
            {
                pendingUrlSearch = search;
                return;
            }

            if (string.IsNullOrEmpty(search?.MRN))
            {
                return;
            }

            if (!GlobalVar.Instance.IsCustomUrlIntegrationEnabled)
            {
                ShowMessage("Opening patients from a link is not turned on for your account.");
                return;
            }

            Activate();
            _ = RunAsync(() => IndexingController.Instance.LookupPatients(search.MRN));
        }

        /// <summary>
        /// A second start of the program, from a link, leaves the MRN in patientloadfile.txt for
        /// this window.
        /// </summary>
        private void CheckUrlIntegrationFile()
        {
            if (!isIndexingLoaded || isBusy)
            {
                return;
            }

            var file = Path.Combine(TraceDirectories.AppDirectory.FullName, GlobalVar.URL_INTEGRATION_FILENAME);
            if (!File.Exists(file))
            {
                return;
            }

            string mrn;
            try
            {
                mrn = File.ReadAllText(file).Trim();
                File.Delete(file);
            }
            catch (IOException)
            {
                // Still being written; read on the next tick.
                return;
            }

            RunUrlIntegrationSearch(new TvodProtocolSearchArguments { MRN = mrn });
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
            FormHelper.SetFont(assignmentsGroup, GlobalVar.OPENSANS_BOLD, 9);
            FormHelper.SetFont(findPatient, GlobalVar.OPENSANS, 8);
            FormHelper.SetFont(clearPatient, GlobalVar.OPENSANS, 8);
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
                AudioController.Instance.TimecodePosition += AudioController_TimecodePosition;
                AudioController.Instance.StoppedPlayback += AudioController_StoppedPlayback;
                AudioController.Instance.RecordingSilence += AudioController_RecordingSilence;

                SetViewMode(GlobalVar.Instance.AppSettings.ApplicationViewMode);
                statusTimer.Start();
                UpdateControls();

            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog(nameof(MainWindow) + ":" + nameof(OnLoad), ex);
                FormHelper.DisplayErrorMessageDialog("Error Occurred", "The recorder could not be set up.", ex.Message);
            }

            await LoadIndexing();
        }

        /// <summary>
        /// Builds the indexing table from the team's fields, loads the users to notify and the
        /// saved recordings (the files of sent ones are archived first), then runs a tvod: link
        /// search that came with the start.
        /// </summary>
        private async Task LoadIndexing()
        {
            try
            {
                await GlobalVar.Instance.CacheIndexingFields();
                await IndexingController.Instance.AddIndexing(indexingPanel);
                await assignments.LoadAssignmentList(null);
                IndexingController.Instance.SelectedPatient += IndexingController_SelectedPatient;
                RecordingsController.Instance.StartingEditing += Recordings_StartingEditing;
                RecordingsController.Instance.StoppedEditing += Recordings_StoppedEditing;
                RecordingsController.Instance.EditCommand += Recordings_EditCommand;

                CleanupWorkingFolder();
                await LoadRecordingsList();
                isIndexingLoaded = true;
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog(nameof(MainWindow) + ":" + nameof(LoadIndexing), ex);
                FormHelper.DisplayErrorMessageDialog("Error Occurred", "The indexing could not be loaded.", ex.Message);
                return;
            }

            if (pendingUrlSearch != null)
            {
                var search = pendingUrlSearch;
                pendingUrlSearch = null;
                BeginInvoke(new Action(() => RunUrlIntegrationSearch(search)));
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
                    isCurrentDeleted = false;
                    ShowMessage(string.Empty);
                }

                await controller.StartStopRecording();

                if (!isStarting && isAppending)
                {
                    var target = editingRecording ?? savedRecording;
                    var appendedTimes = await controller.AppendTransaction(controller.CurrentTransaction);
                    await TransactionsController.UpdateTransactionWithAppend(target, appendedTimes);
                    controller.IsAppendMode = false;
                    ShowMessage($"The addition was joined to recording #{target.RecordingData.TrackNo}.", false);
                    if (editingRecording != null)
                    {
                        // Keeps the indexing of the table with the recording and ends the edit.
                        RecordingsController.Instance.UpdateEditFromAppendMode();
                    }
                    else
                    {
                        await LoadRecordingsList();
                    }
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
                        var trackingNumber = editingRecording?.RecordingData.TrackNo ?? controller.CurrentTransaction.TrackingNumber.ToString();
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
                isCurrentDeleted = false;
                var data = (editingRecording ?? savedRecording).RecordingData;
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

        private void AudioController_TimecodePosition(object sender, string timecode)
        {
            timeLabel.Text = timecode;
        }

        private void AudioController_StoppedPlayback(object sender, EventArgs e)
        {
            UpdateControls();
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
        /// Writes the transaction of the stopped recording, with its indexing and assignments,
        /// encrypted beside its audio in the user's working folder; the table is then cleared for
        /// the next recording.
        /// </summary>
        private async void Save_Click(object sender, EventArgs e)
        {
            await RunAsync(async () =>
            {
                if (SaveRecording())
                {
                    ShowMessage($"Recording #{savedRecording.RecordingData.TrackNo} was saved on this computer.", false);
                    ResetIndexing();
                    await LoadRecordingsList();
                }
            });
        }

        /// <summary>
        /// Saves the recording if it is not saved yet, then sends its audio and its transaction to
        /// the server. One that could not be sent stays in the list of recordings, to be sent again.
        /// </summary>
        private async void Submit_Click(object sender, EventArgs e)
        {
            await RunAsync(async () =>
            {
                if (savedRecording == null)
                {
                    if (!SaveRecording())
                    {
                        return;
                    }

                    ResetIndexing();
                }

                if (await TransactionsController.CreateTraceTransaction(savedRecording.TransactionFilename, savedRecording.RecordingData))
                {
                    isSubmitted = true;
                    ShowMessage($"Recording #{savedRecording.RecordingData.TrackNo} was sent to Trace.", false);
                }
                else
                {
                    ShowMessage($"Recording #{savedRecording.RecordingData.TrackNo} could not be sent. It stays saved on this computer, to be sent again from the list of recordings.");
                }

                await LoadRecordingsList();
            });
        }

        private bool SaveRecording()
        {
            var details = GetIndexingDetails();
            if (details == null)
            {
                return false;
            }

            details.Transaction = AudioController.Instance.CurrentTransaction;
            savedRecording = TransactionsController.SaveTransactionDetailsToDisk(details);
            return true;
        }

        /// <summary>
        /// The indexing of the table and the chosen assignments; null, with a message, while a
        /// required field is empty.
        /// </summary>
        private TransactionDetails GetIndexingDetails()
        {
            var standardFields = IndexingController.Instance.GetIndexedStandardFields();
            var customFields = IndexingController.Instance.GetIndexedCustomFields();
            if (standardFields.MissingRequiredFields || customFields.MissingRequiredFields)
            {
                ShowMessage("Fill in the indexing fields marked * first.");
                return null;
            }

            assignments.SetSelectedAssignments();
            return new TransactionDetails
            {
                StandardFields = standardFields,
                CustomFields = customFields,
                Comments = IndexingController.Instance.GetComments(),
                VisitId = IndexingController.Instance.VisitId,
                IndexingType = IndexingController.Instance.VisitIndexingType,
                Assignments = assignments.GetAssignments()
            };
        }

        /// <summary>
        /// Clears the patient, the fields (back to their defaults), the assignments and the quick
        /// indexing for the next recording.
        /// </summary>
        private void ResetIndexing()
        {
            IndexingController.Instance.ClearSelectedPatient();
            IndexingController.Instance.ResetIndexing(indexingPanel);
            assignments.Reset();
            quickIndexing.Reset();
        }

        #endregion

        #region Indexing

        private async void FindPatient_Click(object sender, EventArgs e)
        {
            await RunAsync(() => IndexingController.Instance.LookupPatients());
        }

        private void ClearPatient_Click(object sender, EventArgs e)
        {
            IndexingController.Instance.ClearSelectedPatient();
        }

        private void IndexingController_SelectedPatient(object sender, EventArgs e)
        {
            ShowMessage("The patient was set for this recording.", false);
        }

        #endregion

        #region Saved recordings

        /// <summary>
        /// Plain audio left in the working folder (playback, additions) is encrypted or removed,
        /// and the files of sent recordings are archived.
        /// </summary>
        private static void CleanupWorkingFolder()
        {
            try
            {
                RecordingsController.Instance.CleanupAudioFilesOnDisk(Task.Run(() => RecordingsController.Instance.LoadSavedRecordings()).Result);
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog(nameof(MainWindow) + ":" + nameof(CleanupWorkingFolder), ex);
            }
        }

        private async Task LoadRecordingsList()
        {
            savedRecordings = await RecordingsController.Instance.LoadSavedRecordings();
            RecordingsController.Instance.BuildTransactionList(savedRecordings, savedRecordingsList);
        }

        /// <summary>
        /// The recording chosen in the list is loaded into the indexing table and the assignments;
        /// play and append then work on it.
        /// </summary>
        private async void Recordings_StartingEditing(object sender, string trackingNumber)
        {
            UnloadPlayback();
            editingRecording = savedRecordings.FirstOrDefault(recording => recording.RecordingData.TrackNo == trackingNumber);
            if (editingRecording == null)
            {
                RecordingsController.Instance.CancelEdit();
                return;
            }

            IndexingController.Instance.ReloadSavedIndexing(indexingPanel, editingRecording);
            assignments.Reset();
            quickIndexing.Reset();
            ShowMessage($"Recording #{trackingNumber}: change its indexing, then update it or send it to Trace.", false);
            await RunAsync(() => assignments.LoadAssignmentList(editingRecording.RecordingData.NotificationItems));
        }

        private void Recordings_StoppedEditing(object sender, EventArgs e)
        {
            if (editingRecording == null)
            {
                return;
            }

            UnloadPlayback();
            if (savedRecording?.RecordingData.TrackNo == editingRecording.RecordingData.TrackNo)
            {
                // The recording of the window was the one edited.
                savedRecording = editingRecording;
            }

            editingRecording = null;
            ResetIndexing();
            UpdateControls();
        }

        /// <summary>
        /// The commands of the edited recording: update keeps the indexing of the table with it,
        /// save_final also sends it to Trace (again, after a failure), delete removes its files
        /// where the flag TV-CanDeleteRecordings allows it.
        /// </summary>
        private async void Recordings_EditCommand(object sender, EditEventArgs e)
        {
            var recording = editingRecording;
            if (recording == null)
            {
                return;
            }

            switch (e.Command)
            {
                case "update":
                    if (UpdateRecording(recording))
                    {
                        RecordingsController.Instance.UpdateRecordingData(e.TrackingNumber, recording);
                        ShowMessage($"Recording #{e.TrackingNumber} was updated on this computer.", false);
                    }

                    break;
                case "save_final":
                    await RunAsync(async () =>
                    {
                        if (!UpdateRecording(recording))
                        {
                            return;
                        }

                        if (await TransactionsController.CreateTraceTransaction(recording.TransactionFilename, recording.RecordingData))
                        {
                            recording.RecordingData.Succeeded = true;
                            isSubmitted |= savedRecording?.RecordingData.TrackNo == recording.RecordingData.TrackNo;
                            RecordingsController.Instance.SetReadOnlyAndClose(e.TrackingNumber);
                            ShowMessage($"Recording #{e.TrackingNumber} was sent to Trace.", false);
                        }
                        else
                        {
                            ShowMessage($"Recording #{e.TrackingNumber} could not be sent. Try again later.");
                        }
                    });
                    break;
                case "delete":
                    if (!GlobalVar.Instance.CanDeleteRecordings)
                    {
                        ShowMessage("Your account may not delete recordings.");
                        break;
                    }

                    UnloadPlayback();
                    TransactionsController.DeleteTransaction(new[] { recording.TransactionFilename, recording.AudioFilename });
                    if (AudioController.Instance.CurrentTransaction?.TrackingNumber == e.TrackingNumber)
                    {
                        savedRecording = null;
                        isCurrentDeleted = true;
                    }

                    // The row is taken out but not disposed: the command comes from its delete
                    // dialog, which is still open.
                    savedRecordings.Remove(recording);
                    var row = savedRecordingsList.Controls.OfType<Controls.SavedRecordingItem>().First(item => item.TrackingNumber == recording.RecordingData.TrackNo);
                    RecordingsController.Instance.CancelEdit();
                    savedRecordingsList.Controls.Remove(row);
                    if (savedRecordings.Count == 0)
                    {
                        RecordingsController.Instance.BuildTransactionList(savedRecordings, savedRecordingsList);
                    }

                    ShowMessage($"Recording #{e.TrackingNumber} was deleted.", false);
                    break;
            }
        }

        private bool UpdateRecording(SavedRecording recording)
        {
            var details = GetIndexingDetails();
            if (details == null)
            {
                return false;
            }

            var data = recording.RecordingData;
            data.StandardFieldsList = details.StandardFields;
            data.CustomFieldsList = details.CustomFields;
            data.Comment = details.Comments;
            data.HL7VisitID = details.IndexingType == PatientIndexingType.PatientSystem ? details.VisitId.ToString() : string.Empty;
            data.VisitID = details.IndexingType == PatientIndexingType.Manual ? details.VisitId.ToString() : string.Empty;
            data.NotificationItems = details.Assignments;
            TransactionsController.UpdateTransactionDetailsToDisk(recording);
            return true;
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
            assignmentsGroup.Visible = indexingGroup.Visible;
            savedRecordingsGroup.Visible = mode == ViewMode.FullMode;
            quickIndexingPanel.Visible = mode == ViewMode.QuickIndexingMode;
            var height = indexingGroup.Visible
                ? 600
                : menuStrip.Height + recorderPanel.Height + actionsPanel.Height + (quickIndexingPanel.Visible ? quickIndexingPanel.Height : 0);
            ClientSize = new Size(ClientSize.Width, height);
            ResumeLayout(true);
            if (assignmentsGroup.Visible)
            {
                assignments.EnsureAssignmentItemDisplaysCorrectly();
            }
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
            CheckUrlIntegrationFile();
        }

        /// <summary>
        /// Enables the buttons that fit the audio mode and the state of the recording.
        /// </summary>
        private void UpdateControls()
        {
            var controller = AudioController.Instance;
            var mode = controller.Mode;
            var hasRecording = controller.CurrentTransaction != null && !isCurrentDeleted;
            var isEditing = editingRecording != null;
            var trackingNumber = isEditing ? editingRecording.RecordingData.TrackNo : controller.CurrentTransaction?.TrackingNumber.ToString();
            var isRecording = hasRecording && (mode & AudioMode.Recording) != 0;
            var isPlaying = (mode & AudioMode.Playback) != 0;
            var isStopped = !isRecording && !isPlaying;
            var isAppendPending = TransactionsController.AppendMode.TransactionFileName != null || TransactionsController.AppendMode.AudioFileName != null;
            var canChange = !isBusy && !isAppendPending;

            // While a recording of the list is edited, only an addition to it can be recorded, and it
            // is updated or sent from the list.
            record.Enabled = canChange && !isPlaying && (!isEditing || isRecording);
            record.Text = isRecording ? GLYPH_STOP : GLYPH_RECORD;
            toolTip.SetToolTip(record, isRecording ? "Stop recording" : "Record");
            pause.Enabled = canChange && isRecording && (mode & AudioMode.Listening) == 0;
            play.Enabled = canChange && (hasRecording || isEditing) && !isRecording;
            play.Text = mode == AudioMode.Playback ? GLYPH_PAUSE : GLYPH_PLAY;
            stopPlayback.Enabled = canChange && isPlaying;
            append.Enabled = canChange && isStopped && (isEditing ? !editingRecording.RecordingData.Succeeded : savedRecording != null && !isSubmitted);
            save.Enabled = canChange && !isEditing && isStopped && hasRecording && savedRecording == null;
            submit.Enabled = canChange && !isEditing && isStopped && hasRecording && !isSubmitted;
            RecordingsController.Instance.AudioMode = mode;

            statusLabel.Text = !hasRecording && !isEditing ? "Ready"
                : mode == (AudioMode.Recording | AudioMode.Paused)
                    ? GlobalVar.Instance.AppSettings.IsPciMode
                        ? $"Paused #{trackingNumber} (resumes after {GlobalVar.Instance.AppSettings.PciPauseTimeoutTimer} s)"
                        : $"Paused #{trackingNumber}"
                : mode == (AudioMode.Recording | AudioMode.Listening) ? "Listening"
                : isRecording ? (controller.IsAppendMode ? "Adding to" : "Recording") + $" #{trackingNumber}"
                : isPlaying ? $"Playing #{trackingNumber}"
                : isEditing ? $"Editing #{trackingNumber}"
                : isSubmitted ? $"Sent #{trackingNumber}"
                : savedRecording != null ? $"Saved #{trackingNumber}"
                : $"Recorded #{trackingNumber}";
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

        private void TellUsMenuItem_Click(object sender, EventArgs e)
        {
            using (var window = new TellUsWindow())
            {
                window.ShowDialog(this);
            }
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
            if (isIndexingLoaded)
            {
                CleanupWorkingFolder();
            }
        }

        private void MainWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            AudioController.Instance.TimecodePosition -= AudioController_TimecodePosition;
            AudioController.Instance.StoppedPlayback -= AudioController_StoppedPlayback;
            AudioController.Instance.RecordingSilence -= AudioController_RecordingSilence;
            IndexingController.Instance.SelectedPatient -= IndexingController_SelectedPatient;
            RecordingsController.Instance.StartingEditing -= Recordings_StartingEditing;
            RecordingsController.Instance.StoppedEditing -= Recordings_StoppedEditing;
            RecordingsController.Instance.EditCommand -= Recordings_EditCommand;
        }
    }
}
