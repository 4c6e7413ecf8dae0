/*
 * Writes and reads transaction, patient, permission and auto-index records through Dapper. Most
 * calls run stored procedures, and each method opens its own connection inside a using block, so
 * nothing is shared between calls. Dapper turns the property names of each anonymous object into
 * parameter names, so renaming a property changes which parameter the procedure receives. Some
 * methods let database errors propagate to the caller. AssignPermissions, UpdateRHAAppVersion,
 * UpdateLastUsedDate and UpdateAldavoStatus log the error and return normally instead, so their
 * callers cannot see a failure.
 */
namespace Trace.Common.Clients.DataAccess {
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    using Dapper;


    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    public static class ServerDataAccess {
        public static void CreateAldavoTransactionRecord(TransactionMetadata transactionMetadata, string initialStatus, string connectionString) {
            // The team lookup runs on its own connection before this method opens one. If the
            // lookup throws, no transaction row is written.
            var teamId = ClientDataAccess.GetHomeTeamForUser(transactionMetadata.UserID, connectionString);
            // The clock is read once so the date and time strings come from the same instant. Two
            // separate reads could straddle midnight and pair a new date with an old time. For
            // example, 15:07:09 becomes Create_Time "150709".
            var now = DateTime.Now;

            using (var db = new SqlConnection(connectionString.SanitizeConnectionString())) {
                db.Execute("Transaction_CreateNewBaseTransaction",
                    new {
                            Aldavo_ID = transactionMetadata.TrackingNumber,
                            Team_ID = teamId,
                            User_ID = transactionMetadata.UserID,
                            Status = initialStatus,
                            VoiceType = transactionMetadata.TransactionType,
                            VoiceSubType = transactionMetadata.TransactionSubType,
                            Payload_Source = transactionMetadata.PayloadSource,
                            Server_Id = transactionMetadata.ServerID,
                            Voice_Date = transactionMetadata.PayloadDate,
                            Create_Date = now.ToString("yyyyMMdd"),
                            Create_Time = now.ToString("HHmmss"),
                            Close_Date = "Y",
                            Start_Date_Time = transactionMetadata.TransactionDate,
                        },
                    commandType: CommandType.StoredProcedure);
            }
        }


        /// <summary>
        /// Only the first document supplies the origin and capture type, so an empty DocumentList
        /// makes the indexer throw before any database work is done.
        /// </summary>
        public static void CreateSkateItemsRecord(TransactionMetadata transactionMetadata, string connectionString) {
            var origin = transactionMetadata.DocumentList[0].DocumentSource;
            // The capture type enum is sent as its integer value.
            var captureType = (int)transactionMetadata.DocumentList[0].CaptureType;
            // A null or whitespace origin is stored as "Unavailable", so this column never gets a
            // blank value.
            if (string.IsNullOrWhiteSpace(origin)) {
                origin = "Unavailable";
            }

            using (var db = new SqlConnection(connectionString.SanitizeConnectionString())) {
                db.Execute("SkateItems_InsertNew",
                    new {
                            AldavoId = transactionMetadata.TrackingNumber,
                            WaveDate = transactionMetadata.PayloadDate,
                            HxDictationOrigin = origin,
                            WAV_File = transactionMetadata.TransactionGuid.ToString(),
                            CaptureType = captureType
                        },
                    commandType: CommandType.StoredProcedure);
            }
        }


        /// <summary>
        /// Both totals come from the metadata's own methods and are sent as strings rather than
        /// numbers.
        /// </summary>
        public static void CreateAvItemsRecord(TransactionMetadata transactionMetadata, string connectionString) {
            using (var db = new SqlConnection(connectionString.SanitizeConnectionString())) {
                db.Execute("AV_Items_Insert",
                    new {
                            Aldavo_Id = transactionMetadata.TrackingNumber,
                            Wav_Duration = transactionMetadata.GetTotalDocumentLength().ToString(),
                            Wav_Channels = transactionMetadata.GetTotalDocumentAltLength().ToString()
                        },
                    commandType: CommandType.StoredProcedure);
            }
        }


        public static void SavePatientNotes(int trackingNumber, int patientNumber, string noteType, string noteBody, string userId, string connectionString) {
            // A null, empty or whitespace body skips the database call entirely, so no empty note
            // row is ever created.
            if (string.IsNullOrWhiteSpace(noteBody)) {
                return;
            }

            using (var db = new SqlConnection(connectionString.SanitizeConnectionString())) {
                db.Execute("Aldavo.dbo.VCNotes_Create",
                    new {
                            TrackingNumber = trackingNumber,
                            PatientNumber = patientNumber,
                            NoteType = noteType,
                            NoteBody = noteBody,
                            UserId = userId
                        },
                    commandType: CommandType.StoredProcedure);
            }
        }


        public static void SavePatientIndexingPageRange(int trackingNumber, int patientNumber, string pageRange, string connectionString) {
            // A blank range or "ALL" in any letter case (for example "all") means no call is made.
            // Only explicit ranges reach the update procedure.
            if (string.IsNullOrWhiteSpace(pageRange) || string.Equals(pageRange, "ALL", StringComparison.OrdinalIgnoreCase)) {
                return;
            }

            using (var db = new SqlConnection(connectionString.SanitizeConnectionString())) {
                db.Execute("Aldavo.dbo.VCPatientPages_Update",
                    new {
                            TrackingNumber = trackingNumber,
                            PatientNumber = patientNumber,
                            PageRange = pageRange
                        },
                    commandType: CommandType.StoredProcedure);
            }
        }


        public static void AssignPermissions(int trackingNumber, string userId, string applicationCode, string connectionString) {
            // The try block also covers the home-team lookup, so a failed lookup is logged the
            // same way as a failed procedure call.
            try {
                var teamId = ClientDataAccess.GetHomeTeamForUser(userId, connectionString);

                using (var db = new SqlConnection(connectionString.SanitizeConnectionString())) {
                    db.Execute("Aldavo.dbo.AssignPermissions",
                        new {
                                TrackingNumber = trackingNumber,
                                TeamId = teamId,
                                ApplicationCode = applicationCode,
                            },
                        commandType: CommandType.StoredProcedure);
                }
            }
            catch (Exception e) {
                // The exception is logged and swallowed. The caller continues as if permissions
                // were assigned.
                Log.LogException(ApplicationEnum.FaxServices, "ServerDataAccess.AssignPermissions",
                    string.Format("Tracking Number: {0}; User ID: {1}", trackingNumber, userId),
                    e, System.Diagnostics.TraceEventType.Error);
            }
        }


        public static void UpdateRHAAppVersion(string userId, string appVersion, string appCode, string connectionString) {
            // Failures are logged with the user and version and are not rethrown. The stamp uses
            // local time at the moment of the call.
            try {
                using (var db = new SqlConnection(connectionString.SanitizeConnectionString())) {
                    db.Execute("RHAAppVersion_Update",
                        new {
                                UserID = userId,
                                RHAAppCode = appCode,
                                RHAAppVersion = appVersion,
                                DateStamp = DateTime.Now
                            },
                        commandType: CommandType.StoredProcedure);
                }
            }
            catch (Exception e) {
                Log.LogException(ApplicationEnum.FaxServices, "ServerDataAccess.UpdateRHAAppVersion", "User ID: " + userId + "; App Version: " + appVersion, e, System.Diagnostics.TraceEventType.Error);
            }
        }


        /// <summary>
        /// Updates the LastUsedDate field in the RHAInformation table for given user.
        /// </summary>
        /// <param name="userId"></param>
        public static void UpdateLastUsedDate(string userId, DateTime lastUsedDate, string connectionString) {
            // The date is sent as a "yyyyMMdd" string, so any time of day is dropped. Errors are
            // logged and swallowed.
            try {
                using (var db = new SqlConnection(connectionString.SanitizeConnectionString())) {
                    db.Execute("RHA_UpdateLastUsedDate",
                        new {
                                UserID = userId,
                                LastUsedDate = lastUsedDate.ToString("yyyyMMdd"),
                            },
                        commandType: CommandType.StoredProcedure);
                }
            }
            catch (Exception e) {
                Log.LogException(ApplicationEnum.FaxServices, "ServerDataAccess.UpdateLastUsedDate", "User ID: " + userId, e, System.Diagnostics.TraceEventType.Error);
            }
        }


        /// <summary>
        /// A failed status update is logged with the tracking number, also passed as a separate
        /// argument, and does not reach the caller.
        /// </summary>
        public static void UpdateAldavoStatus(int trackingnumber, string status, string connectionString) {
            try {
                using (var db = new SqlConnection(connectionString.SanitizeConnectionString())) {
                    db.Execute("Aldavo.dbo.Aldavo_UpdateStatus",
                        new {
                            TrackingNumber = trackingnumber,
                            Status = status
                            },
                        commandType: CommandType.StoredProcedure);
                }
            }
            catch (Exception e) {
                Log.LogException(ApplicationEnum.FaxServices, "ServerDataAccess.UpdateAldavoStatus", 
                    $"Error updating aldavo status; TrackNo {trackingnumber}", 
                    trackingnumber, e, System.Diagnostics.TraceEventType.Error);
            }
        }

        
        /// <summary>
        /// EventType is always sent as 1. Single throws unless the procedure returns exactly one
        /// row, and its first column is read as an int and returned.
        /// </summary>
        public static int CreateRecord(string userName, string mrn, string accountNumber, string userId, DateTime dateStamp, string connectionString) {
            using (var db = new SqlConnection(connectionString.SanitizeConnectionString())) {
                return db.Query<int>("AutoIndexEvents_Create",
                        new {
                            UserName = userName,
                            Mrn = mrn,
                            AccountNumber = accountNumber,
                            UserId = userId,
                            DateStamp = dateStamp,
                            EventType = 1,
                        },
                        commandType: CommandType.StoredProcedure)
                    .Single();
            }
        }

        /// <summary>
        /// This method runs parameterized SQL text instead of a stored procedure, and Dapper binds
        /// each @ name to the property of the same name.
        /// </summary>
        public static void CreateAutoIndexCustomField(AutoIndexCustomField field, string connectionString) {
            const string InsertCommand = @"
INSERT INTO [aldavo].[dbo].[AutoIndexEvents_CustomFields] (AutoIndexEventId, CustomFieldId, CustomFieldValue)
VALUES(@AutoIndexEventId, @CustomFieldId, @CustomFieldValue)
";

            // Projecting the members directly gives the anonymous properties the same names as the
            // @ parameters, which is why no aliases are needed.
            var parameters = new { field.AutoIndexEventId, field.CustomFieldId, field.CustomFieldValue };

            using (var db = new SqlConnection(connectionString.SanitizeConnectionString())) {
                db.Execute(InsertCommand, parameters);
            }
        }


        /// <summary>
        /// FirstOrDefault yields null when no row matches, so callers must handle a null ID.
        /// </summary>
        public static string GetRhaIdFromAnonymousUserInfo(string userInfo, string connectionString) {
            using (var db = new SqlConnection(connectionString)) {
                return db.Query<string>("AutoIndexEvents_GetRhaIdFromAnonymousUserInfo",
                    new { UserInfo = userInfo }, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }
        

    }
}
