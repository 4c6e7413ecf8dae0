namespace Trace.Integration.Audio.DataAccess {
    using System;
    using System.Data;
    using System.Data.SqlClient;

    using Dapper;

    using Trace.Integration.Audio.Base;

    /// <summary>
    /// This class provides functions for transaction related database manipulation needed to create new transactions.
    /// </summary>
    public static class AudioDataAccess {

        /// <summary>
        /// Adds a new record to the Aldavo.TransactionGeneral table based on the specified 
        /// audio job object.
        /// </summary>
        /// <param name="audioJob"></param>
        public static void CreateAldavoTransaction(AudioInterfaceJobBase audioJob, string aldavoDb) {

            // One timestamp is used for every date field, so the created, complete and perform
            // times are all equal, and the date and time strings match CreatedOn.
            var dateTime = DateTime.Now;

            using (var conn = new SqlConnection(aldavoDb)) {
                conn.Execute(@"[dbo].[Import_CreateDocumentTransaction]",
                    new {
                        TrackNo = audioJob.TrackingNumber,
                        Type = audioJob.TransactionType,
                        SubType = audioJob.TransactionSubType,
                        Complete = audioJob.Complete,
                        Status = audioJob.Status,
                        RHA_ID = audioJob.UserId,
                        TWSG_ID = audioJob.ServerId,
                        CreatedOn = dateTime,
                        CreatedDate = dateTime.ToString("yyyyMMdd"),
                        CreatedTime = dateTime.ToString("HHmmss"),
                        TWSG_App = audioJob.TWSGApp,
                        HospCode_ID = audioJob.TeamId,
                        CompleteDate = dateTime,
                        PerformDate = dateTime
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// This function will add a new record to CallCopyQueue based on the specified audio job object. 
        /// </summary>
        /// <param name="audioJob"></param>
        /// <param name="aldavoDb"></param>
        public static void CreateAudioRecords(AudioInterfaceJobBase audioJob, string aldavoDb) {
            using (var conn = new SqlConnection(aldavoDb)) {
                conn.Execute(@"[dbo].[CallCopyQueue_Create]",
                    new {
                        QPriority = 1,
                        RecordUID = audioJob.RecordID,
                        DeviceID = audioJob.DeviceID,
                        DeviceAlias = audioJob.DeviceAlias,
                        AgentID = audioJob.AgentID,
                        StationID = string.Empty,
                        AudioSource = string.Empty,
                        GroupName = string.Empty,
                        ExtensionType = string.Empty,
                        CallType = string.Empty,
                        CompletedStatus = string.Empty,
                        IsRecording = audioJob.IsRecording,
                        CallStart = audioJob.CallStart,
                        CallEnd = audioJob.CallEnd,
                        RecordingStart = audioJob.RecordingStart,
                        RecordingEnd = audioJob.RecordingEnd,
                        RecordingPath = string.Empty,
                        RecordingError = string.Empty,
                        CallDuration = 0,
                        RecordingDuration = 0,
                        CallDirection = string.Empty,
                        TrackNo = audioJob.TrackingNumber
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// This method will add rows to the VoicerDB TransactionTeams and TransactionTWSG tables that assigns application and team permissions to the specified tracking number.
        /// </summary>
        /// <param name="trackingNumber"></param>
        /// <param name="teamId"></param>
        /// <param name="twsgApp"></param>
        public static void AssignPermissions(int trackingNumber, string teamId, string twsgApp, string aldavoDb) {
            using (var conn = new SqlConnection(aldavoDb)) {
                // Grants the team and the "DX" application access to the transaction; it uses the
                // TeamId already resolved in Process.
                conn.Execute(@"[dbo].[AssignPermissions]",
                    new {
                        TrackNo = trackingNumber,
                        HospCode_ID = teamId,
                        TWSG_App = twsgApp
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }
    }
}
