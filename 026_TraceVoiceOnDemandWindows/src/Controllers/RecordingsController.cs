/*
 * Manages the list of saved recordings in the user's working folder and the on-screen rows that
 * show them. LoadSavedRecordings decrypts each "*_data.enc" file into a SavedRecording.
 * BuildTransactionList turns those into SavedRecordingItem rows in a FlowLayoutPanel. Row events
 * feed an edit gate that allows one transaction to be edited at a time; it is tracked in
 * ActiveTrackingNumber and announced through StartingEditing and StoppedEditing. The row methods
 * read RecordingList, which only BuildTransactionList assigns, so it must first run with a
 * non-empty list. CleanupAudioFilesOnDisk encrypts and removes loose WMA files, moves finished
 * transactions to the user archive, ages out archive files and sweeps stranded ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using LandaRen.TraceVoice.Lib.Utilities;
using static LandaRen.TraceVoice.Lib.Utilities.Logging;

using Trace.VoiceOnDemand.Windows.AppCode;
using Trace.VoiceOnDemand.Windows.Controls;
using Trace.VoiceOnDemand.Windows.Models;

namespace Trace.VoiceOnDemand.Windows.Controllers
{
    public class RecordingsController
    {
        #region Singleton

        /// <summary>
        /// Callers use this one shared instance, so the edit state and RecordingList are shared by
        /// all of them.
        /// </summary>
        public static RecordingsController Instance { get; } = new RecordingsController();

        #endregion

        #region Properties

        /// <summary>
        /// Tracking number of the row being edited. Null or empty means no edit is active; while it
        /// is set, OnItemEditTransaction refuses to start any other edit.
        /// </summary>
        private string ActiveTrackingNumber { get; set; }
        private FlowLayoutPanel RecordingList { get; set; }
        /// <summary>
        /// Set from outside so the edit gate can refuse edits unless the mode is Stopped; it has no
        /// public getter.
        /// </summary>
        public AudioMode AudioMode { private get; set; }


        #endregion

        #region Events

        /// <summary>
        /// Raised with the tracking number once a row has been switched into edit state.
        /// </summary>
        public event EventHandler<string> StartingEditing;
        public event EventHandler StoppedEditing;

        /// <summary>
        /// Re-raises each row's EditCommand with this controller as sender instead of the row.
        /// </summary>
        public event EventHandler<EditEventArgs> EditCommand;

        #endregion

        #region Methods

        /// <summary>
        /// Runs the folder scan on a worker thread. A file that can't be read, decrypted or cast to
        /// RecordingData is logged and left out, so the result holds only readable files and is
        /// empty when there are none.
        /// </summary>
        public async Task<List<SavedRecording>> LoadSavedRecordings()
        {
            var recordingsList = new List<SavedRecording>();

            await Task.Run(() =>
                {
                    var dirInfo = new DirectoryInfo(UserManager5.GetUserWorkingFolder().FullName);
                    var diskData = dirInfo.GetFiles("*_data.enc");
                    foreach (var fi in diskData)
                    {
                        try
                        {
                            // The audio file sits beside the data file, so 12_5_data.enc pairs
                            // with 12_5.enc.
                            var row = new SavedRecording()
                            {
                                TransactionFilename = fi.FullName,
                                RecordingData = (RecordingData)Encryption.DeserializeObject(Encryption.Decrypt(File.ReadAllBytes(fi.FullName))),
                                AudioFilename = fi.FullName.Replace("_data.enc", ".enc")
                            };
                            recordingsList.Add(row);
                        }
                        catch (Exception ex)
                        {
                            DiagnosticLog.AddToDiagnosticLog("RecordingsController:LoadSavedRecordings", ex);
                        }
                    }
                });

            return recordingsList;
        }

        public void BuildTransactionList(List<SavedRecording> transactions, FlowLayoutPanel previouslyRecordedList)
        {
            // Old rows are unhooked from the controller's handlers before they are disposed.
            if (previouslyRecordedList.Controls.Count > 0)
            {
                previouslyRecordedList.SuspendLayout();

                // Iterates over a copied list, because disposing a control removes it from the
                // Controls collection being walked.
                foreach (Control control in previouslyRecordedList.Controls.Cast<Control>().ToList())
                {
                    if (control is SavedRecordingItem item)
                    {
                        item.EditTransaction -= OnItemEditTransaction;
                        item.ClearEditTransaction -= OnItemClearEditTransaction;
                        item.EditCommand -= OnItemEditCommand;
                    }

                    control.Dispose();
                }

                previouslyRecordedList.Controls.Clear();
                previouslyRecordedList.ResumeLayout();
            }

            if (transactions?.Count > 0)
            {
                previouslyRecordedList.SuspendLayout();

                // Rows are ordered by track number as an integer, highest first, so 100 comes
                // before 99; a non-numeric TrackNo makes Convert.ToInt32 throw.
                var list = transactions.OrderByDescending(e => Convert.ToInt32(e.RecordingData.TrackNo)).ToList();
                // Assigned only here and only for a non-empty list; the edit methods below all
                // search this panel.
                RecordingList = previouslyRecordedList;
                foreach (var item in list)
                {
                    var savedRow = new SavedRecordingItem();
                    savedRow.SetData(item);
                    savedRow.EditTransaction += OnItemEditTransaction;
                    savedRow.ClearEditTransaction += OnItemClearEditTransaction;
                    savedRow.EditCommand += OnItemEditCommand;

                    previouslyRecordedList.Controls.Add(savedRow);
                }

                previouslyRecordedList.ResumeLayout();
            }
            else
            {
                // With no transactions, a plain label is shown instead of rows.
                var noRecordForDay = new Label { Text = @"No recordings have been made yet", AutoSize = true, Height = 50 };
                previouslyRecordedList.Controls.Add(noRecordForDay);
            }
        }

        private void OnItemEditCommand(object sender, EditEventArgs args)
        {
            OnEditCommand(args);
        }

        /// <summary>
        /// The edit gate refuses a request with a dialog in three cases: audio isn't Stopped, an
        /// append recording is running, or a transaction (even this same one) is already being
        /// edited. The checks run in that order, so only the first failing reason is shown.
        /// </summary>
        private void OnItemEditTransaction(object sender, string trackingNumber)
        {
            if (AudioMode != AudioMode.Stopped)
            {
                string currentOp = string.Empty;
                string earlierOp = string.Empty;
                // The combined Paused values have their own wording, and a mode not listed leaves
                // both strings empty. For example, Paused | Playback yields "is currently playing
                // a recording. Stop the playback to edit ...".
                switch (AudioMode)
                {
                    case AudioMode.Recording:
                        currentOp = "recording";
                        earlierOp = "recording";
                        break;
                    case AudioMode.Paused:
                        currentOp = "pausing";
                        earlierOp = "un-pause and end";
                        break;
                    case AudioMode.Playback:
                        currentOp = "playing a recording";
                        earlierOp = "end playback";
                        break;
                    case AudioMode.Paused | AudioMode.Recording:
                        currentOp = "pausing a recording";
                        earlierOp = "the recording";
                        break;
                    case AudioMode.Paused | AudioMode.Playback:
                        currentOp = "playing a recording";
                        earlierOp = "the playback";
                        break;
                }
                FormHelper.DisplayMessageDialog(KPreisser.UI.TaskDialogStandardIcon.Warning, "Cannot Proceed", $"{Application.ProductName} is currently {currentOp}. Stop {earlierOp} to edit the selected transaction.");
                return;
            }

            if (AudioController.Instance.IsAppendMode)
            {
                new KPreisser.UI.TaskDialog(new KPreisser.UI.TaskDialogPage
                {
                    Instruction = "Changing Transactions",
                    Text = "You are currently recording an addition to the selected transaction. Complete the recording and update before switching to a different transaction.",
                    Icon = KPreisser.UI.TaskDialogStandardIcon.Error
                }).Show();

                return;
            }

            if (!string.IsNullOrEmpty(ActiveTrackingNumber))
            {
                new KPreisser.UI.TaskDialog(new KPreisser.UI.TaskDialogPage
                {
                    Instruction = "Changing Transactions",
                    Text = $"The transaction #{ActiveTrackingNumber} is currently being edited. Please update or cancel changes before switching to a different transaction.",
                    Icon = KPreisser.UI.TaskDialogStandardIcon.Error
                }).Show();
                
                return;
            }

            // From here the edit counts as active, even if no row below matches.
            ActiveTrackingNumber = trackingNumber;

            // Every row is reset first so at most one shows the edit state. The cast in this loop
            // assumes every child is a SavedRecordingItem; the placeholder label is only added
            // when there are no rows.
            foreach (SavedRecordingItem control in RecordingList.Controls)
            {
                control.SetEditState(false);
            }

            var rowToEdit = RecordingList.Controls.Cast<SavedRecordingItem>().FirstOrDefault(control => control.TrackingNumber == trackingNumber);
            // If no row carries the number, ActiveTrackingNumber stays set without StartingEditing
            // being raised; a later ClearEditState releases it.
            if (rowToEdit != null)
            {
                rowToEdit.SetEditState(true);
                OnStartingEditing(rowToEdit.TrackingNumber);
            }
        }

        public void CancelEdit()
        {
            ClearEditState();
        }

        /// <summary>
        /// Pushes the append result into the row being edited, then ends the edit. If that row is
        /// gone, the edit is still ended.
        /// </summary>
        public void UpdateEditFromAppendMode()
        {
            var rowToEdit = RecordingList.Controls.Cast<SavedRecordingItem>().FirstOrDefault(item => item.TrackingNumber == ActiveTrackingNumber);
            if (rowToEdit == null)
            {
                CancelEdit();
                return;
            }

            rowToEdit.UpdateTransactionFromAppendMode();
            CancelEdit();
        }

        private void OnItemClearEditTransaction(object sender, string trackingNumber)
        {
            ClearEditState();
        }

        /// <summary>
        /// Raises StoppedEditing first. It then looks up the row before ActiveTrackingNumber is
        /// cleared, because the lookup matches on that value.
        /// </summary>
        private void ClearEditState()
        {
            OnStoppedEditing();

            var rowToEdit = RecordingList.Controls.Cast<SavedRecordingItem>().FirstOrDefault(item => item.TrackingNumber == ActiveTrackingNumber);
            ActiveTrackingNumber = null;
            if (rowToEdit == null)
            {
                return;
            }

            rowToEdit.SetEditState(false);
        }

        private void OnStoppedEditing()
        {
            StoppedEditing?.Invoke(this, null);
        }

        private void OnStartingEditing(string trackingNumber)
        {
            StartingEditing?.Invoke(this, trackingNumber);
        }

        private void OnEditCommand(EditEventArgs e)
        {
            EditCommand?.Invoke(this, e);
        }

        /// <summary>
        /// Ends any edit, then locks each row whose tracking number converts to the given integer,
        /// so "007" and "7" both match 7.
        /// </summary>
        public void SetReadOnlyAndClose(int trackingNumber)
        {
            ClearEditState();

            foreach (SavedRecordingItem item in RecordingList.Controls)
            {
                if (Convert.ToInt32(item.TrackingNumber) == trackingNumber)
                {
                    item.SetReadOnly();
                }
            }
        }

        /// <summary>
        /// Replaces the data shown in each matching row and leaves the edit state unchanged.
        /// </summary>
        public void UpdateRecordingData(int trackingNumber, SavedRecording editingTransaction)
        {
            foreach (SavedRecordingItem item in RecordingList.Controls)
            {
                if (Convert.ToInt32(item.TrackingNumber) == trackingNumber)
                {
                    item.SetData(editingTransaction);
                }
            }
        }

        /// <summary>
        /// Runs a fixed sequence of disk passes over the user's folders. Each step logs and skips
        /// its own failures, so one bad file doesn't stop the rest. The method does nothing when
        /// the list is null or no user is set.
        /// </summary>
        public void CleanupAudioFilesOnDisk(List<SavedRecording> savedTransactions)
        {
            if (savedTransactions == null)
            {
                DiagnosticLog.AddToDiagnosticLog("RecordingsController:CleanupAudioFilesOnDisk", new ArgumentNullException("savedTransactions"));
                return;
            }

            if (GlobalVar.Instance?.CurrentTraceUser == null)
            {
                DiagnosticLog.AddToDiagnosticLog("RecordingsController:CleanupAudioFilesOnDisk", new InvalidOperationException("Current user not set"));
                return;
            }

            var currentUserId = GlobalVar.Instance.CurrentTraceUser.UserID;
            var userWorkingFolder = UserManager5.GetUserWorkingFolder();

            // In the loose WMA pass, a file whose name lacks "Append" gets an encrypted .enc copy
            // unless one already exists. Every WMA file, append files included, is then deleted.
            // If encryption throws, the deletion is skipped and the file stays.
            var wmaFiles = userWorkingFolder.GetFiles("*.wma");
            if (wmaFiles.Length > 0)
            {
                foreach (var fi in wmaFiles)
                {
                    try
                    {
                        if (!fi.Name.Contains("Append") && !File.Exists(fi.FullName.Replace(".wma", ".enc")))
                        {
                            Encryption.EncryptFile(fi.FullName, fi.FullName.Replace(".wma", ".enc"));
                        }
                        fi.Delete();
                    }
                    catch (Exception ex)
                    {
                        DiagnosticLog.AddToDiagnosticLog($"RecordingsController:CleanupAudioFilesOnDisk:Processing WMA file '{fi.FullName}'", ex);
                    }
                }
            }

            foreach (var transaction in savedTransactions)
            {
                // Succeeded is set once the server transaction exists (see
                // UpdateSavedTransactionState), so all files of that track move to the user
                // archive.
                if (transaction.RecordingData.Succeeded) // a copy of this is saved in the database and needs to be removed
                {
                    // The wildcard matches any file whose name contains TrackNo. Only files where
                    // TrackNo is not part of a longer number are kept, so 12 does not match 112 or 1203.
                    var transactionFiles = userWorkingFolder.GetFiles("*" + transaction.RecordingData.TrackNo + "*").Where(fi => NameContainsTrackNo(fi.Name, transaction.RecordingData.TrackNo)).ToArray();
                    if (transactionFiles.Length > 0)
                    {
                        foreach (var fi in transactionFiles)
                        {
                            try
                            {
                                // MoveTo throws when the archive already holds a file of that
                                // name; the error is logged and that file stays in the working
                                // folder.
                                fi.MoveTo(Path.Combine(UserManager5.GetUserArchiveFolder().FullName, fi.Name));
                            }
                            catch (Exception ex)
                            {
                                DiagnosticLog.AddToDiagnosticLog($"RecordingsController:CleanupAudioFilesOnDisk:Moving File '{fi.FullName}'", ex);
                            }
                        }
                    }
                }
            }

            // The autorecord pass runs only when both settings are on. For each encrypted data
            // file with SavedToServer set, every file carrying the same name prefix is moved to
            // the archive. The prefix is the text before the first underscore, e.g. 12 from
            // 12_5_data.enc.
            if (GlobalVar.Instance.AppSettings.IsAutoRecordEnabled && GlobalVar.Instance.AppSettings.IsAutoRecordAutoSaveEnabled)
            {
                var recordings = UserManager5.GetUserWorkingEncryptedDataFiles(GlobalVar.Instance.CurrentTraceServer.ServerID);
                foreach (var recording in recordings)
                {
                    try
                    {
                        var recordingData = (RecordingData)Encryption.DeserializeObject(Encryption.DecryptFile(recording.FullName));
                        if (recordingData.SavedToServer)  // a copy of this is saved in the database and needs to be removed
                        {
                            var firstUnderscore = recording.Name.IndexOf("_", StringComparison.Ordinal);
                            // A name with no underscore, or one that starts with an underscore,
                            // gives no prefix and is skipped.
                            if (firstUnderscore > 0)
                            {
                                var transactionFiles = userWorkingFolder.GetFiles("*" + recording.Name.Substring(0, firstUnderscore) + "*").Where(fi => NameContainsTrackNo(fi.Name, recording.Name.Substring(0, firstUnderscore)));
                                foreach (var fi in transactionFiles)
                                {
                                    try
                                    {
                                        fi.MoveTo(Path.Combine(UserManager5.GetUserArchiveFolder().FullName, fi.Name));
                                    }
                                    catch (Exception ex)
                                    {
                                        DiagnosticLog.AddToDiagnosticLog($"RecordingsController:CleanupAudioFilesOnDisk:Moving File (Autorecord) '{fi.FullName}'", ex);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        DiagnosticLog.AddToDiagnosticLog($"RecordingsController:CleanupAudioFilesOnDisk:Processing autorecord file '{recording.FullName}'", ex);
                    }
                }
            }

            // The whole pass sits in a try, so an unreadable archive folder is logged without
            // skipping the later steps.
            try
            {
                var globalArchiveFi = TraceDirectories.ArchiveDirectory.GetFiles();         // delete any file over 25 days old in the archive folder
                if (globalArchiveFi.Length > 0)
                {
                    // The cutoff is taken from DateTime.Now, so a file qualifies once its creation
                    // time is more than 25 days before the current moment.
                    foreach (var fi in globalArchiveFi.Where(fi => fi.CreationTime < DateTime.Now.AddDays(-25)))
                    {
                        try
                        {
                            fi.Delete();
                        }
                        catch (Exception ex)
                        {
                            DiagnosticLog.AddToDiagnosticLog($"RecordingsController:CleanupAudioFilesOnDisk:Deleting old archive file '{fi.FullName}'", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog("RecordingsController:CleanupAudioFilesOnDisk:Accessing global archive directory", ex);
            }
            
            // Same 25-day sweep for the user's own archive folder, guarded separately so a failure
            // in one archive doesn't block the other.
            try
            {
                var userArchiveFi = UserManager5.GetUserArchiveFolder().GetFiles();         // delete files over 25 days old in the archive folder
                if (userArchiveFi.Length > 0)
                {
                    foreach (var fi in userArchiveFi.Where(fi => fi.CreationTime < DateTime.Now.AddDays(-25)))
                    {
                        try
                        {
                            fi.Delete();
                        }
                        catch (Exception ex)
                        {
                            DiagnosticLog.AddToDiagnosticLog($"RecordingsController:CleanupAudioFilesOnDisk:Deleting old user archive file '{fi.FullName}'", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog("RecordingsController:CleanupAudioFilesOnDisk:Accessing user archive directory", ex);
            }

            // Runs last, after the earlier passes have moved archived files out of the working
            // folder.
            ProcessStrandedFiles(savedTransactions, currentUserId);
        }

        /// <summary>
        /// Moves or deletes old transaction files in the working folder that no saved transaction
        /// accounts for.
        /// </summary>
        private void ProcessStrandedFiles(List<SavedRecording> savedTransactions, string userId)
        {
            // Nothing is done when the list is empty. With an empty list, every old file would
            // be selected.
            if (savedTransactions?.Count > 0)
            {
                // Unlike the cleanup above, this match is a plain substring test, so a saved track
                // 12 also keeps 112_5_data.enc from being selected.
                var files = UserManager5.GetUserWorkingEncryptedTransactionFiles(GlobalVar.Instance.CurrentTraceServer.ServerID);
                // A file is selected when it is older than 30 days and its name does not contain
                // the track number of any saved transaction.
                foreach (var dataFile in files.Where(file => file.CreationTime < DateTime.Today.AddDays(-30) && !savedTransactions.Any(row => file.Name.Contains(row.RecordingData.TrackNo))))
                {
                    var archivePath = Path.Combine(UserManager5.GetUserArchiveFolder().FullName, dataFile.Name);
                    // If a file of the same name is already in the archive, the archived one is
                    // kept and the working copy is deleted, because File.Move throws on an
                    // existing destination.
                    if (!File.Exists(archivePath))
                    {
                        File.Move(dataFile.FullName, Path.Combine(UserManager5.GetUserArchiveFolder().FullName, dataFile.Name));
                    }
                    else
                    {
                        File.Delete(dataFile.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when trackNo occurs in name with no digit directly before or after it. In
        /// 12_5_data.enc, 12 starts at index 0 and ends at 2, where '_' follows, so the result is
        /// true. In 112_5.enc the only match starts at 1 after a '1', and the search from index 2
        /// finds nothing, so the result is false.
        /// </summary>
        private static bool NameContainsTrackNo(string name, string trackNo)
        {
            var i = name.IndexOf(trackNo, StringComparison.Ordinal);
            while (i >= 0)
            {
                var end = i + trackNo.Length;
                if ((i == 0 || !char.IsDigit(name[i - 1])) && (end == name.Length || !char.IsDigit(name[end])))
                {
                    return true;
                }
                // Searches again from one past the last hit, so overlapping occurrences are also
                // tested.
                i = i < name.Length ? name.IndexOf(trackNo, i + 1, StringComparison.Ordinal) : -1;
            }
            return false;
        }
           
        
        #endregion
    }
}
