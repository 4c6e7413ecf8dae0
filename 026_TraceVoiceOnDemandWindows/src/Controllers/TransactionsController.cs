/*
 * Stores transaction metadata as encrypted, serialized RecordingData files named
 * {TrackNo}_{ServerID}_data.enc in the user's working folder, and drives their upload to the
 * server. Each change to a data file deletes it and writes a fresh encrypted copy. Upload results
 * are written back into the file through UpdateSavedTransactionState, which sets the SavedToServer
 * and Succeeded flags that the recordings cleanup reads. For appended audio, the shared
 * AppendModeArbitrator holds the data and audio file names until both are known, then uploads once
 * and resets.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using LandaRen.TraceVoice.Lib.Utilities;
using static LandaRen.TraceVoice.Lib.Utilities.Logging;

using Trace.VoiceOnDemand.Windows.AppCode;
using Trace.VoiceOnDemand.Windows.Models;

namespace Trace.VoiceOnDemand.Windows.Controllers
{
    static class TransactionsController
    {
        #region Properties

        /// <summary>
        /// Static, so one arbitrator is shared by every caller of this class.
        /// </summary>
        public static AppendModeArbitrator AppendMode { get; set; } = new AppendModeArbitrator();

        #endregion

        #region Methods

        /// <summary>
        /// Builds RecordingData from the details and the current user and server, writes it
        /// encrypted, and returns both paths. The .wma path is only computed here, not created.
        /// Only one of the two visit ID fields is filled, chosen by indexing type.
        /// </summary>
        public static SavedRecording SaveTransactionDetailsToDisk(TransactionDetails details)
        {
            // Durations use the TimeSpan hh:mm:ss format, whose hh is the Hours part (0 to 23), so
            // 25 hours 3 minutes is written as 01:03:00. Phone transactions get an empty
            // SubTransactionType; all others get "FF".
            var recordingData = new RecordingData
            {
                ClientVersion = Application.ProductVersion,
                TrackNo = details.Transaction.TrackingNumber.ToString(),
                StandardFieldsList = details.StandardFields,
                CustomFieldsList = details.CustomFields,
                HL7VisitID = details.IndexingType == PatientIndexingType.PatientSystem ? details.VisitId.ToString() : string.Empty,
                VisitID = details.IndexingType == PatientIndexingType.Manual ? details.VisitId.ToString() : string.Empty,
                UserID = GlobalVar.Instance.CurrentTraceUser.UserID,
                UserHomeTeam = GlobalVar.Instance.CurrentTraceUser.HomeTeam,
                ServerID = GlobalVar.Instance.CurrentTraceServer.ServerID,
                CreatedDate = DateTime.Now,
                Duration = details.Transaction.RecordingDuration.ToString("hh\\:mm\\:ss"),
                DurationWithPauses = details.Transaction.RecordingDurationWithPauses.ToString("hh\\:mm\\:ss"),
                Comment = details.Comments,
                TransactionType = "AV",
                SubTransactionType = details.Transaction.TransactionType == VoiceTransactionType.Phone ? string.Empty : "FF",
                NotificationItems = new ArrayList(details.Assignments)
            };

            try
            {
                // Uses the audio file's creation time when it can be read; if that throws, the
                // DateTime.Now set above is kept.
                recordingData.CreatedDate = File.GetCreationTime(details.Transaction.TransactionFilePath);
            }
            catch
            {
                // in case recording data retrieval fails - ignore and continue
            }

            var transactionFilename = Path.Combine(UserManager5.GetUserWorkingFolder().FullName, $"{recordingData.TrackNo}_{recordingData.ServerID}_data.enc");
            var audioFilename = Path.Combine(UserManager5.GetUserWorkingFolder().FullName, $"{recordingData.TrackNo}_{recordingData.ServerID}.wma");
            // Any existing data file for this track and server is replaced.
            if (File.Exists(transactionFilename))
            {
                File.Delete(transactionFilename);
            }

            var encryptedBytes = Encryption.EncryptBytes(Encryption.SerializeObject(recordingData));
            FileHelper.WriteBinaryToFile(encryptedBytes, transactionFilename);

            return new SavedRecording
            {
                TransactionFilename = transactionFilename,
                AudioFilename = audioFilename,
                RecordingData = recordingData
            };
        }

        /// <summary>
        /// Rewrites the data file at the recording's stored path from its current RecordingData.
        /// </summary>
        public static void UpdateTransactionDetailsToDisk(SavedRecording recording)
        {
            File.Delete(recording.TransactionFilename);

            var encryptedBytes = Encryption.EncryptBytes(Encryption.SerializeObject(recording.RecordingData));
            FileHelper.WriteBinaryToFile(encryptedBytes, recording.TransactionFilename);
        }

        /// <summary>
        /// Uploads the audio and records the result. Success marks SavedToServer; a failure or an
        /// exception resets the file to New, which clears both SavedToServer and Succeeded.
        /// </summary>
        public static async Task SendAudioToServer(string transactionFilename, string audioFilename)
        {
            bool success;
            try
            {
                success = await VoiceApi.Instance.SendFileToServerAsync(audioFilename);
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog(nameof(SendAudioToServer), ex);
                success = false;
            }

            UpdateSavedTransactionState(transactionFilename, success ? SavedState.AudioUploaded : SavedState.New);
        }

        /// <summary>
        /// Returns true only after the server transaction is inserted and Succeeded is written
        /// back. The audio is uploaded first unless SavedToServer is already set. Its path drops
        /// "_data", so 12_5_data.enc uploads 12_5.enc. Any exception is logged and returns false.
        /// </summary>
        public static async Task<bool> CreateTraceTransaction(string transactionFilename, RecordingData recordingData)
        {
            try
            {
                if (!recordingData.SavedToServer)
                {
                    var audioFile = transactionFilename.Replace("_data", string.Empty);
                    var success = await VoiceApi.Instance.SendFileToServerAsync(audioFile);
                    if (!success)
                    {
                        // can't retry transaction because service failed to save audio
                        return false;
                    }
                }

                await VoiceApi.Instance.InsertTransactionAsync(GlobalVar.Instance.CurrentTraceUser.UserID, recordingData.TrackNo, recordingData);
                UpdateSavedTransactionState(transactionFilename, SavedState.TransactionCreated);

                return true;
            }
            catch (Exception ex)
            {
                DiagnosticLog.AddToDiagnosticLog(nameof(CreateTraceTransaction), ex);
                return false;
            }
        }

        /// <summary>
        /// Reads, changes and rewrites one data file. Each state touches only its own flags, so
        /// AudioUploaded leaves Succeeded as it was. A null deserialization result writes nothing,
        /// and a missing file makes ReadAllBytes throw.
        /// </summary>
        public static void UpdateSavedTransactionState(string filename, SavedState state)
        {
            var recordingData = (RecordingData)Encryption.DeserializeObject(Encryption.Decrypt(File.ReadAllBytes(filename)));
            if (recordingData != null)
            {
                switch (state)
                {
                    case SavedState.New:
                        recordingData.SavedToServer = false;
                        recordingData.Succeeded = false;
                        break;

                    case SavedState.AudioUploaded:
                        recordingData.SavedToServer = true;
                        break;

                    case SavedState.TransactionCreated:
                        recordingData.Succeeded = true;
                        break;
                }

                File.Delete(filename);

                var encryptedBytes = Encryption.EncryptBytes(Encryption.SerializeObject(recordingData));
                FileHelper.WriteBinaryToFile(encryptedBytes, filename);
            }
        }

        /// <summary>
        /// Paths that don't exist are skipped rather than treated as errors.
        /// </summary>
        public static void DeleteTransaction(string[] transactionFiles)
        {
            Array.ForEach(transactionFiles, filename =>
                {
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                });
        }

        /// <summary>
        /// The data file path is rebuilt from TrackNo and ServerID instead of being taken from the
        /// transaction. The upload then runs only if AudioFileName was already set on the shared
        /// arbitrator.
        /// </summary>
        public static async Task UpdateTransactionWithAppend(SavedRecording transaction, AppendedAudioTime appendedTimes)
        {
            transaction.RecordingData.Duration = appendedTimes.Duration.ToString("hh\\:mm\\:ss");
            transaction.RecordingData.DurationWithPauses = appendedTimes.DurationWithPauses.ToString("hh\\:mm\\:ss");

            var transactionFilename = Path.Combine(UserManager5.GetUserWorkingFolder().FullName, $"{transaction.RecordingData.TrackNo}_{transaction.RecordingData.ServerID}_data.enc");
            if (File.Exists(transactionFilename))
            {
                File.Delete(transactionFilename);
            }

            var encryptedBytes = Encryption.EncryptBytes(Encryption.SerializeObject(transaction.RecordingData));
            FileHelper.WriteBinaryToFile(encryptedBytes, transactionFilename);

            AppendMode.TransactionFileName = transactionFilename;
            await AppendMode.ProcessResults();
        }

        #endregion
    }

    /// <summary>
    /// Pairs a data file with its appended audio; ProcessResults does nothing until both names are
    /// set.
    /// </summary>
    class AppendModeArbitrator
    {
        #region Properties

        public string TransactionFileName { get; set; }
        public string AudioFileName { get; set; }

        #endregion

        #region Methods

        public async Task ProcessResults()
        {
            if (!string.IsNullOrEmpty(TransactionFileName) && !string.IsNullOrEmpty(AudioFileName))
            {
                // Both names are cleared after the upload, so each pair that is set is sent once.
                await Task.Run(() => TransactionsController.SendAudioToServer(TransactionFileName, AudioFileName));

                // clear for next run
                TransactionFileName = null;
                AudioFileName = null;
            }
        }

        /// <summary>
        /// Drops a pending pair without uploading it.
        /// </summary>
        public void Clear()
        {
            TransactionFileName = null;
            AudioFileName = null;
        }

        #endregion
    }
}
