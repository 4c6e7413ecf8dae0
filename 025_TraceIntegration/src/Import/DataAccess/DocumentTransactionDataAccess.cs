/*
 * Creates, updates and looks up import records in SQL Server through Dapper, using either stored
 * procedures or short text queries. Each method opens its own SqlConnection from ConnectionString,
 * so no two calls share a connection or a database transaction. CreateTransaction is the entry
 * point for new records: a "DOC" transaction type gets only the document record and its
 * permissions, and any other type goes through the audio path, which first creates the same
 * document record and then adds a duration record. The other methods update dates, close
 * transcription requests, resolve HL7 visit IDs and device user IDs, and turn a custom field's
 * string value into a typed entry.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

using LandaRen.Core.Utilities;
using LandaRen.Core;
using Trace.Common;
using Trace.Common.CustomFields;
using Trace.Common.Transactions.Transcriptions;

using Dapper;
using Trace.Integration.Import.BaseClasses;

namespace Trace.Integration.Import.DataAccess
{
    public class DocumentTransactionDataAccess
    {
        private const string TRANSACTION_APP = "DX";
        /// <summary>
        /// Compared by exact, case-sensitive string equality, so a type such as "doc" takes the
        /// audio path.
        /// </summary>
        private const string TRANSACTION_DOC = "DOC";

        public string ConnectionString { get; set; }

        public DocumentTransactionDataAccess(string connectionString)
        {
            // The string is sanitized only here; a value assigned later through the public setter
            // is used as given.
            this.ConnectionString = connectionString.SanitizeConnectionString();
        }

        public void CreateTransaction(int trackingNumber, ImportFileInfo fileInfo)
        {
            // Every non-"DOC" type falls through to the audio path, including empty or null
            // transaction types.
            if (fileInfo.TransactionType == TRANSACTION_DOC)
            {
                this.CreateDocumentTransaction(trackingNumber, fileInfo);
                return;
            }
            this.CreateAudioTransaction(trackingNumber, fileInfo);
        }

        private void CreateDocumentTransaction(int trackingNumber, ImportFileInfo fileInfo)
        {
            // One timestamp is taken so the create date and time, date assigned and fallback
            // transaction date all agree; for 14:05:09 the create time is "140509", in 24-hour
            // form.
            var dateTime = DateTime.Now;
            using (var conn = new SqlConnection(this.ConnectionString))
            {


                // The three-part name resolves no matter which database the connection opens in,
                // unlike the unqualified procedure names used further down.
                string q = "Aldavo.dbo.Import_CreateDocumentTransaction";

                // Assigned is always "Y". A transaction date with a year of 1900 or earlier, such
                // as an unset DateTime.MinValue with year 1, is replaced by the current time.
                var param = new
                {
                    @tracking_number = trackingNumber,
                    @transaction_type = fileInfo.TransactionType,
                    @transaction_subtype = fileInfo.TransactionSubType,
                    @assigned = "Y",
                    @transaction_status = fileInfo.TransactionStatus,
                    @assigned_userid = fileInfo.AssignmentUserID,
                    @serverid = fileInfo.CurrentServer.ServerID,
                    @create_date_and_time = dateTime,
                    @create_date = dateTime.ToString("yyyyMMdd"),
                    @create_time = dateTime.ToString("HHmmss"),
                    @app = fileInfo.TraceApplicationCode,
                    @assigned_teamid = fileInfo.AssignmentTeamID,
                    @date_assigned = dateTime,
                    @transaction_date = fileInfo.TransactionDate.Year > 1900 ? fileInfo.TransactionDate : dateTime,
                    @related = fileInfo.RelatedTrackingNumber
                };

                // Dapper opens the closed connection for each Execute; the two procedures run with
                // no shared transaction, so a failure in AssignPermissions leaves the row created
                // here in place.
                conn.Execute(q, param, commandType: CommandType.StoredProcedure);

                q = "Aldavo.dbo.AssignPermissions";

                var permissionsParam = new
                {
                    @trackno = trackingNumber,
                    @teamid = fileInfo.AssignmentTeamID,
                    @app = TRANSACTION_APP
                };
                conn.Execute(q, permissionsParam, commandType: CommandType.StoredProcedure);


            }
        }

        private void CreateAudioTransaction(int trackingNumber, ImportFileInfo fileInfo)
        {
            // The document record is written on its own connection first; if the duration
            // procedure then fails, that record is not undone.
            CreateDocumentTransaction(trackingNumber, fileInfo);

            using (var conn = new SqlConnection(this.ConnectionString))
            {


                // Unqualified, so this procedure is looked up in the connection string's default
                // database.
                string q = "TVA_CreateDurationRecord";

                var param = new
                {
                    @tracking_number = trackingNumber,
                    @duration = fileInfo.RecordingDuration.ToString()
                };

                conn.Execute(q, param, commandType: CommandType.StoredProcedure);
            }
        }

        public void UpdateAudioTransactionDate(int trackingNumber, DateTime tranDate)
        {
            using (var conn = new SqlConnection(this.ConnectionString))
            {

                // Both dates get the same value. An unknown tracking number updates no rows and
                // raises no error, since the row count is not checked.
                string q = "UPDATE Aldavo.dbo.Aldavo SET TranDate = @RecordingDate, CreateDate = @RecordingDate WHERE TrackNo = @TrackingNumber";

                var param = new
                {
                    @TrackingNumber = trackingNumber,
                    @RecordingDate = tranDate
                };

                conn.Execute(q, param, commandType: CommandType.Text);
            }
        }

        public void CloseTranscriptionRequest(int trackingNumber, int trackingNumberTranscript, TranscriptionStatus processingStatus, DateTime dateCompleted)
        {
            using (var conn = new SqlConnection(this.ConnectionString))
            {

                string q = "TranscriptionRequests_Close";

                var param = new
                {
                    @tracking_number = trackingNumber,
                    @tracking_number_transcript = trackingNumberTranscript,
                    @status = processingStatus,
                    @date = dateCompleted
                };
                conn.Execute(q, param, commandType: CommandType.StoredProcedure);
            }
        }




        internal int GetPatientHL7VisitID(string patientId, string accountNumber)
        {
            try
            {
                using (var conn = new SqlConnection(this.ConnectionString))
                {
                    string q = "Aldavo.dbo.HL7_GetVisitID";
                    var param = new
                    {
                        @patientId = patientId,
                        @accountNumber = accountNumber
                    };
                    // Single throws when the procedure returns no rows or more than one; the catch
                    // below turns that, and any connection or SQL error, into 0.
                    return conn.Query<int>(q, param, commandType: CommandType.StoredProcedure, buffered: true).Single();
                }
            }
            catch
            {
                return 0;
            }

        }

        internal int GetPatientHL7VisitIDByAccountNumberOnly(string accountNumber)
        {

            using (var conn = new SqlConnection(this.ConnectionString))
            {
                // isnull only covers a matching row whose VisitID is null; no matching row or
                // several make Single throw, and nothing here catches it.
                string q = "select isnull(VisitID, 0) from HL7_PatientVisit where PatAcctNo = @PatAcctNo";
                var param = new
                {
                    @PatAcctNo = accountNumber
                };
                return conn.Query<int>(q, param, commandType: CommandType.Text, buffered: true).Single();
            }
        }

        internal string GetUserIDByCallCopyDeviceAlias(string deviceAlias)
        {
            using (var conn = new SqlConnection(this.ConnectionString))
            {
                string q = "Aldavo.dbo.CallCopy_GetUserIDByDeviceAlias";
                var param = new
                {
                    @deviceAlias = deviceAlias
                };
                // Single throws unless exactly one row comes back; a single null value is returned
                // as null.
                return conn.Query<string>(q, param, commandType: CommandType.StoredProcedure, buffered: true).Single();
            }
        }

        internal string GetUserIDByCallCopyDeviceID(string deviceId)
        {
            using (var conn = new SqlConnection(this.ConnectionString))
            {
                string q = "Aldavo.dbo.CallCopy_GetUserIDByDeviceID";
                var param = new
                {
                    @deviceId = deviceId
                };
                // Same single-row rule as the alias lookup: zero or several rows throw to the
                // caller.
                return conn.Query<string>(q, param, commandType: CommandType.StoredProcedure, buffered: true).Single();
            }
        }




        public CustomFieldEntry SetCustomField(int fieldId, string fieldStringValue)
        {
            // The field type is read from the database on every call, so each converted value
            // costs one query; a failed read returns an empty string, which is handed to
            // ConvertFieldType.
            FieldTypeEnum fieldType = CustomFields.ConvertFieldType(this.GetCustomFieldType(fieldId));
            CustomFieldEntry customFieldEntry = new CustomFieldEntry()
            {
                FieldID = fieldId,
                FieldType = fieldType
            };
            // A type that matches no case leaves every saved value unset, so the entry carries
            // only its ID and type.
            switch (fieldType)
            {
                case FieldTypeEnum.Text:
                    customFieldEntry.SavedTextValue = fieldStringValue;
                    break;
                
                case FieldTypeEnum.DropDown:
                case FieldTypeEnum.MultiSelect:
                    customFieldEntry.SavedDropDownValue = fieldStringValue;
                    break;
                
                case FieldTypeEnum.Number:
                    // The text is parsed as an invariant double so any fractional part is kept;
                    // text that cannot be read is stored as zero.
                    double numberValue;
                    double.TryParse(fieldStringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out numberValue);
                    customFieldEntry.SavedNumberValue = new double?(numberValue);
                    break;
                
                case FieldTypeEnum.Date:
                case FieldTypeEnum.DateTime:
                    // Unlike the number case, unreadable text throws here, and the current culture
                    // decides the reading: "03/04" can be March 4 or April 3.
                    customFieldEntry.SavedDateValue = new DateTime?(DateTime.Parse(fieldStringValue));
                    break;
                
                case FieldTypeEnum.Checkbox:
                    customFieldEntry.SavedBoolValue = new bool?(Change.ToBool(fieldStringValue));
                    break;
            }
            return customFieldEntry;
        }

        public string GetCustomFieldType(int fieldId)
        {
            try
            {
                var strSQL = "SELECT FieldType FROM Aldavo.Custom.FieldMaster WHERE FieldID = @FieldID";

                using (var conn = new SqlConnection(this.ConnectionString))
                {
                    var param = new
                    {
                        @FieldID = fieldId
                    };

                    // Single throws on a missing FieldID or on duplicate rows; the catch logs that
                    // and returns an empty string.
                    return conn.Query<string>(strSQL, param, commandType: CommandType.Text, buffered: true).Single();
                }
            }
            catch (Exception ex)
            {
                // Logged under the Audio application value whatever the transaction type is.
                Log.LogException(ApplicationEnum.Audio, "DocumentTransactionDataAccess.GetCustomFieldType", string.Format("Error retrieving field type for field id: {0}.", fieldId), ex, System.Diagnostics.TraceEventType.Error);
                return string.Empty;
            }
        }
    }
}
