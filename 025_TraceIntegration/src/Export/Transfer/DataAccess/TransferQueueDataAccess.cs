/*
 * Wraps the transfer queue's stored procedures. Every method works from the connection string: it
 * opens a SqlConnection, passes an anonymous object whose property names Dapper turns into
 * procedure parameters, and disposes the connection before it returns. The read methods return
 * queue rows or a single scalar. The write methods create or update entries, record notes or
 * failure text, and mark faxes complete. The four Populate methods turn a comma-separated list of
 * transaction type names into one code parameter per type and send them through a shared
 * deadlock-retry helper. The only shared state is the connection string, so no call order is
 * required.
 */
namespace Trace.Integration.Export.Transfer.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Xml.Linq;
    using Dapper;
    using Trace.Common.Auditing;
    using Trace.Integration.Export.Admin.Profiles;
    using Trace.Integration.Export.Models;
    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    public class TransferQueueDataAccess
    {
        /// <summary>
        /// Starting value for every transaction type code parameter in the Populate methods; the
        /// switch overwrites it only for the types named in the requested list.
        /// </summary>
        private const string ENSURE_NOTHING_RETURNED = "N1S";

        public TransferQueueDataAccess(string connectionString)
        {
            // The string is sanitized only here, so a value assigned later through the public
            // setter is used as given.
            this.ConnectionString = connectionString.SanitizeConnectionString();
        }

        public string ConnectionString { get; set; }

        /// <summary>
        /// An empty profile id is sent as NULL, not as a Guid value; status and batchSize pass
        /// through unchanged, so the procedure decides how many rows come back.
        /// </summary>
        public List<TransferQueueItem> GetTransferQueueRecordsByStatus(int status, Guid transferProfileId, int batchSize)
        {
            using (var con = new SqlConnection(this.ConnectionString))
            {
                var parameters = new
                {
                    status = status,
                    transferProfileId = transferProfileId == Guid.Empty ? (Guid?)null : transferProfileId,
                    batchSize = batchSize
                };

                return con.Query<TransferQueueItem>("TransferQueue_RetrieveStatus", parameters, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Single() needs exactly one result row: zero rows or more than one throws
        /// InvalidOperationException. A null patientNumber is sent as SQL NULL.
        /// </summary>
        public bool IsAlreadyExported(int trackingNumber, int? patientNumber)
        {
            using (var con = new SqlConnection(this.ConnectionString))
            {
                var parameters = new
                {
                    trackingNumber = trackingNumber,
                    patientNumber = patientNumber
                };

                return con.Query<bool>("TransferQueue_IsAlreadyExported", parameters, commandType: CommandType.StoredProcedure).Single();
            }
        }

        /// <summary>
        /// Returns the one int the procedure selects and throws, as IsAlreadyExported does, unless
        /// exactly one row comes back. Unlike the queue reads and CreateTransferQueueEntry, an
        /// empty transferProfileId is passed as it is, not turned into NULL.
        /// </summary>
        internal int ExportItem(int traceUserId, int trackingNumber, int? patientNumber, Guid transferProfileId)
        {
            using (var con = new SqlConnection(this.ConnectionString))
            {
                var parameters = new
                {
                    traceUserId = traceUserId,
                    trackingNumber = trackingNumber,
                    patientNumber = patientNumber,
                    transferProfileId = transferProfileId
                };

                return con.Query<int>("TransferQueue_ExportItem", parameters, commandType: CommandType.StoredProcedure).Single();
            }
        }

        /// <summary>
        /// SingleOrDefault returns null when no row matches but still throws if the procedure
        /// returns more than one row.
        /// </summary>
        public TransferQueueItem GetTransferQueueItem(int transferQueueId)
        {
            using (var con = new SqlConnection(this.ConnectionString))
            {
                var parameters = new
                {
                    transferQueueId = transferQueueId
                };

                return con.Query<TransferQueueItem>("TransferQueue_GetById", parameters, commandType: CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        /// <summary>
        /// Returns every matching queue row, or an empty list when there are none.
        /// </summary>
        public List<TransferQueueItem> GetTransferQueueItems(int trackingNumber, int? patientNumber)
        {
            using (var con = new SqlConnection(this.ConnectionString))
            {
                var parameters = new
                {
                    trackingNumber = trackingNumber,
                    patientNumber = patientNumber
                };

                return con.Query<TransferQueueItem>("TransferQueue_GetByTransaction", parameters, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Takes the same parameters as GetTransferQueueItems but calls a different procedure.
        /// Dapper fills TransferQueueTransactionItem by matching column names to properties, so the
        /// result can carry patient, team and type details beside the queue fields.
        /// </summary>
        public List<TransferQueueTransactionItem> GetTransferQueueRecordsByTransaction(int trackingNumber, int? patientNumber)
        {
            using (var con = new SqlConnection(this.ConnectionString))
            {
                var parameters = new
                {
                    trackingNumber = trackingNumber,
                    patientNumber = patientNumber
                };

                return con.Query<TransferQueueTransactionItem>("TransferQueue_RetrieveTransaction", parameters, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Any exception is logged and not rethrown, so callers carry on even if the reason was not
        /// stored. The procedure parameter is named failureReason, not failureMessage.
        /// </summary>
        internal void SetFailureMessage(int transferQueueId, string failureMessage)
        {
            using (var con = new SqlConnection(this.ConnectionString))
            {
                try
                {
                    var parameters = new
                    {
                        transferQueueId = transferQueueId,
                        failureReason = failureMessage
                    };
                    con.Execute("TransferQueue_SetFailureReason", parameters, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Log.LogException(ApplicationEnum.Gartelor_Export_Integration_Server, "SetFailureMessage", "Weird Error", ex);
                }
            }
        }

        /// <summary>
        /// Handles errors the same way as SetFailureMessage: an exception is logged and swallowed.
        /// </summary>
        internal void SetTransferNotes(int transferQueueId, string transferNotes)
        {
            using (var con = new SqlConnection(this.ConnectionString))
            {
                try
                {
                    var parameters = new
                    {
                        transferQueueId = transferQueueId,
                        transferNotes = transferNotes
                    };
                    con.Execute("TransferQueue_SetTransferNotes", parameters, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Log.LogException(ApplicationEnum.Gartelor_Export_Integration_Server, "SetTransferNotes", "Weird Error", ex);
                }
            }
        }

        /// <summary>
        /// dateCreated and dateProcessed are always sent as NULL, whatever the caller holds. An
        /// empty profile id becomes NULL, as in GetTransferQueueRecordsByStatus. submittedByUserId
        /// is a string here, while ExportItem takes an int user id.
        /// </summary>
        public void CreateTransferQueueEntry(int status, string submittedByUserId, int trackingNumber, int? patientNumber, Guid transferProfileId)
        {
            using (var con = new SqlConnection(this.ConnectionString))
            {
                var parameters = new
                {
                    status = status,
                    dateCreated = (DateTime?)null,
                    dateProcessed = (DateTime?)null,
                    userIdSubmittedBy = submittedByUserId,
                    trackingNumber = trackingNumber,
                    patientNumber = patientNumber,
                    transferProfileId = transferProfileId == Guid.Empty ? (Guid?)null : transferProfileId,
                };
                con.Execute("TransferQueue_Create", parameters, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Null dates and a null pageCount are sent as SQL NULL. Status and transferQueueId are
        /// always supplied.
        /// </summary>
        public void UpdateTransferQueueEntry(int status, int transferQueueId, DateTime? dateFailed, DateTime? dateProcessed, int? pageCount)
        {
            using (var con = new SqlConnection(this.ConnectionString))
            {
                var parameters = new
                {
                    transferQueueId = transferQueueId,
                    status = status,
                    dateFailed = dateFailed,
                    dateProcessed = dateProcessed,
                    pageCount = pageCount
                };
                con.Execute("TransferQueue_Update", parameters, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Fills the queue through TransferQueue_FillQueueWithIndexedHL7. transactionTypes is a
        /// comma-separated list of TransactionTypes names. Enum.Parse is case-sensitive here, so an
        /// unknown name or an empty entry, such as one left by a trailing comma, throws before any
        /// database call. A null list throws at Split.
        /// </summary>
        public void PopulateTransferQueueHl7Data(
            Guid transferProfileId,
            DateTime beginDate,
            string submittedByUserId,
            string transactionTypes,
            bool includeUnassignedPatients)
        {
            var inboundFaxCert = ENSURE_NOTHING_RETURNED;
            var inboundFaxCertAllPages = ENSURE_NOTHING_RETURNED;
            var outboundFaxCert = ENSURE_NOTHING_RETURNED;
            var galtaTec = ENSURE_NOTHING_RETURNED;
            var document = ENSURE_NOTHING_RETURNED;
            var voiceFaceToFace = ENSURE_NOTHING_RETURNED;
            var voiceOnDemand = ENSURE_NOTHING_RETURNED;
            var voiceAnywhere = ENSURE_NOTHING_RETURNED;
            var voiceAutoRecord = ENSURE_NOTHING_RETURNED;
            var voiceImportedFile = ENSURE_NOTHING_RETURNED;

            // Example: "FaxCertInbound,Document" sets inboundFaxCert to FCI,
            // inboundFaxCertAllPages to FCA and document to DOC. The other seven codes keep the
            // sentinel. Repeating a name only assigns the same code again.
            foreach (var s in transactionTypes.Split(','))
            {
                // Any parsed value with no matching case changes nothing, so its types keep the
                // sentinel.
                switch ((TransactionTypes)Enum.Parse(typeof(TransactionTypes), s))
                {
                    case TransactionTypes.FaxCertInbound:
                        inboundFaxCert = "FCI";
                        inboundFaxCertAllPages = "FCA";
                        break;
                    case TransactionTypes.FaxCertOutbound:
                        outboundFaxCert = "FC";
                        break;
                    case TransactionTypes.GaltaTec:
                        galtaTec = "SK";
                        break;
                    case TransactionTypes.Document:
                        document = "DOC";
                        break;
                    case TransactionTypes.VoiceAnywhere:
                        voiceAnywhere = "MC";
                        break;
                    case TransactionTypes.VoiceAutoRecord:
                        // VoiceAutoRecord and VoiceImported both produce CCM, and VoiceFaceToFace
                        // and VoiceOnDemand both produce AV. Each still fills its own parameter,
                        // so the procedure can tell which of the pair was asked for.
                        voiceAutoRecord = "CCM";
                        break;
                    case TransactionTypes.VoiceFaceToFace:
                        voiceFaceToFace = "AV";
                        break;
                    case TransactionTypes.VoiceImported:
                        voiceImportedFile = "CCM";
                        break;
                    case TransactionTypes.VoiceOnDemand:
                        voiceOnDemand = "AV";
                        break;
                }
            }

            // A beginDate of zero ticks, i.e. default(DateTime), is sent as NULL, and so is an
            // empty profile id. All eleven code parameters are always sent, holding either a real
            // code or the sentinel.
            var parameters = new
            {
                transferProfileId = (transferProfileId == Guid.Empty) ? (Guid?)null : transferProfileId,
                beginDate = (beginDate.Ticks == 0) ? (DateTime?)null : beginDate,
                submittedByUserId = submittedByUserId,
                inboundFaxTranType = inboundFaxCert,
                inboundFaxTranTypeAllPages = inboundFaxCertAllPages,
                outboundFaxTranType = outboundFaxCert,
                pixTranType = galtaTec,
                documentTranType = document,
                voiceAnywhereTranType = voiceAnywhere,
                voiceAutoRecordTranType = voiceAutoRecord,
                voiceFaceToFaceTranType = voiceFaceToFace,
                voiceImportedTranType = voiceImportedFile,
                voiceOnDemandTranType = voiceOnDemand,
                includeUnassignedPatients = includeUnassignedPatients
            };

            var storedProc = "TransferQueue_FillQueueWithIndexedHL7";

            // Goes through the deadlock-retry helper, so a deadlock here can trigger up to three
            // runs of the procedure.
            this.PopulateWithRetry(storedProc, parameters);
        }

        /// <summary>
        /// Does the same name-to-code translation as PopulateTransferQueueHl7Data but sends it to
        /// TransferQueue_FillQueueWithIndexedPatient. It has no includeUnassignedPatients
        /// parameter, so that value is not sent.
        /// </summary>
        public void PopulateTransferQueuePatientData(
        Guid transferProfileId,
        DateTime beginDate,
        string submittedByUserId,
        string transactionTypes)
        {
            var inboundFaxCert = ENSURE_NOTHING_RETURNED;
            var inboundFaxCertAllPages = ENSURE_NOTHING_RETURNED;
            var outboundFaxCert = ENSURE_NOTHING_RETURNED;
            var galtaTec = ENSURE_NOTHING_RETURNED;
            var document = ENSURE_NOTHING_RETURNED;
            var voiceFaceToFace = ENSURE_NOTHING_RETURNED;
            var voiceOnDemand = ENSURE_NOTHING_RETURNED;
            var voiceAnywhere = ENSURE_NOTHING_RETURNED;
            var voiceAutoRecord = ENSURE_NOTHING_RETURNED;
            var voiceImportedFile = ENSURE_NOTHING_RETURNED;

            foreach (var s in transactionTypes.Split(','))
            {
                switch ((TransactionTypes)Enum.Parse(typeof(TransactionTypes), s))
                {
                    case TransactionTypes.FaxCertInbound:
                        inboundFaxCert = "FCI";
                        inboundFaxCertAllPages = "FCA";
                        break;
                    case TransactionTypes.FaxCertOutbound:
                        outboundFaxCert = "FC";
                        break;
                    case TransactionTypes.GaltaTec:
                        galtaTec = "SK";
                        break;
                    case TransactionTypes.Document:
                        document = "DOC";
                        break;
                    case TransactionTypes.VoiceAnywhere:
                        voiceAnywhere = "MC";
                        break;
                    case TransactionTypes.VoiceAutoRecord:
                        voiceAutoRecord = "CCM";
                        break;
                    case TransactionTypes.VoiceFaceToFace:
                        voiceFaceToFace = "AV";
                        break;
                    case TransactionTypes.VoiceImported:
                        voiceImportedFile = "CCM";
                        break;
                    case TransactionTypes.VoiceOnDemand:
                        voiceOnDemand = "AV";
                        break;
                }
            }

            // Matches the HL7 parameter set minus includeUnassignedPatients; the trailing comma in
            // the initializer is legal C#.
            var parameters = new
            {
                transferProfileId = (transferProfileId == Guid.Empty) ? (Guid?)null : transferProfileId,
                beginDate = (beginDate.Ticks == 0) ? (DateTime?)null : beginDate,
                submittedByUserId = submittedByUserId,
                inboundFaxTranType = inboundFaxCert,
                inboundFaxTranTypeAllPages = inboundFaxCertAllPages,
                outboundFaxTranType = outboundFaxCert,
                pixTranType = galtaTec,
                documentTranType = document,
                voiceAnywhereTranType = voiceAnywhere,
                voiceAutoRecordTranType = voiceAutoRecord,
                voiceFaceToFaceTranType = voiceFaceToFace,
                voiceImportedTranType = voiceImportedFile,
                voiceOnDemandTranType = voiceOnDemand,
            };

            var storedProc = "TransferQueue_FillQueueWithIndexedPatient";

            this.PopulateWithRetry(storedProc, parameters);
        }

        /// <summary>
        /// Uses the same translation and the same parameters as PopulateTransferQueueHl7Data,
        /// including includeUnassignedPatients, but calls TransferQueue_FillQueueWithIndexedAll.
        /// </summary>
        public void PopulateTransferQueueAllData(
        Guid transferProfileId,
        DateTime beginDate,
        string submittedByUserId,
        string transactionTypes,
        bool includeUnassignedPatients)
        {
            var inboundFaxCert = ENSURE_NOTHING_RETURNED;
            var inboundFaxCertAllPages = ENSURE_NOTHING_RETURNED;
            var outboundFaxCert = ENSURE_NOTHING_RETURNED;
            var galtaTec = ENSURE_NOTHING_RETURNED;
            var document = ENSURE_NOTHING_RETURNED;
            var voiceFaceToFace = ENSURE_NOTHING_RETURNED;
            var voiceOnDemand = ENSURE_NOTHING_RETURNED;
            var voiceAnywhere = ENSURE_NOTHING_RETURNED;
            var voiceAutoRecord = ENSURE_NOTHING_RETURNED;
            var voiceImportedFile = ENSURE_NOTHING_RETURNED;

            foreach (var s in transactionTypes.Split(','))
            {
                switch ((TransactionTypes)Enum.Parse(typeof(TransactionTypes), s))
                {
                    case TransactionTypes.FaxCertInbound:
                        inboundFaxCert = "FCI";
                        inboundFaxCertAllPages = "FCA";
                        break;
                    case TransactionTypes.FaxCertOutbound:
                        outboundFaxCert = "FC";
                        break;
                    case TransactionTypes.GaltaTec:
                        galtaTec = "SK";
                        break;
                    case TransactionTypes.Document:
                        document = "DOC";
                        break;
                    case TransactionTypes.VoiceAnywhere:
                        voiceAnywhere = "MC";
                        break;
                    case TransactionTypes.VoiceAutoRecord:
                        voiceAutoRecord = "CCM";
                        break;
                    case TransactionTypes.VoiceFaceToFace:
                        voiceFaceToFace = "AV";
                        break;
                    case TransactionTypes.VoiceImported:
                        voiceImportedFile = "CCM";
                        break;
                    case TransactionTypes.VoiceOnDemand:
                        voiceOnDemand = "AV";
                        break;
                }
            }

            var parameters = new
            {
                transferProfileId = (transferProfileId == Guid.Empty) ? (Guid?)null : transferProfileId,
                beginDate = (beginDate.Ticks == 0) ? (DateTime?)null : beginDate,
                submittedByUserId = submittedByUserId,
                inboundFaxTranType = inboundFaxCert,
                inboundFaxTranTypeAllPages = inboundFaxCertAllPages,
                outboundFaxTranType = outboundFaxCert,
                pixTranType = galtaTec,
                documentTranType = document,
                voiceAnywhereTranType = voiceAnywhere,
                voiceAutoRecordTranType = voiceAutoRecord,
                voiceFaceToFaceTranType = voiceFaceToFace,
                voiceImportedTranType = voiceImportedFile,
                voiceOnDemandTranType = voiceOnDemand,
                includeUnassignedPatients = includeUnassignedPatients
            };

            var storedProc = "TransferQueue_FillQueueWithIndexedAll";

            this.PopulateWithRetry(storedProc, parameters);
        }

        /// <summary>
        /// Translates only the fax, GaltaTec and Document types and sends no voice parameters.
        /// Voice names must still parse, but they have no case here, so they are ignored.
        /// </summary>
        public void PopulateTransferQueueOnCreate(
        Guid transferProfileId,
        DateTime beginDate,
        string submittedByUserId,
        string transactionTypes)
        {
            var inboundFaxCert = ENSURE_NOTHING_RETURNED;
            var inboundFaxCertAllPages = ENSURE_NOTHING_RETURNED;
            var outboundFaxCert = ENSURE_NOTHING_RETURNED;
            var galtaTec = ENSURE_NOTHING_RETURNED;
            var document = ENSURE_NOTHING_RETURNED;

            foreach (var s in transactionTypes.Split(','))
            {
                switch ((TransactionTypes)Enum.Parse(typeof(TransactionTypes), s))
                {
                    // Matches only a parsed value equal to the bitwise OR of the two fax members,
                    // and it leaves every code at the sentinel. Case labels must differ, so this
                    // value is not one of the single members below. Because the list is split on
                    // commas first, a single entry reaches this case only as a name or number
                    // whose value equals that combination.
                    case TransactionTypes.FaxCertInbound | TransactionTypes.FaxCertOutbound:
                        break;
                    case TransactionTypes.FaxCertInbound:
                        inboundFaxCert = "FCI";
                        inboundFaxCertAllPages = "FCA";
                        break;
                    case TransactionTypes.FaxCertOutbound:
                        outboundFaxCert = "FC";
                        break;
                    case TransactionTypes.GaltaTec:
                        galtaTec = "SK";
                        break;
                    case TransactionTypes.Document:
                        document = "DOC";
                        break;
                }
            }

            // Sends just eight parameters: the profile, beginDate and user values are converted as
            // in the other Populate methods, plus five code parameters.
            var parameters = new
            {
                transferProfileId = (transferProfileId == Guid.Empty) ? (Guid?)null : transferProfileId,
                beginDate = (beginDate.Ticks == 0) ? (DateTime?)null : beginDate,
                submittedByUserId = submittedByUserId,
                inboundFaxTranType = inboundFaxCert,
                inboundFaxTranTypeAllPages = inboundFaxCertAllPages,
                outboundFaxTranType = outboundFaxCert,
                pixTranType = galtaTec,
                documentTranType = document
            };

            var storedProc = "TransferQueue_FillQueueOnCreate";

            this.PopulateWithRetry(storedProc, parameters);
        }

        /// <summary>
        /// Runs the procedure with a 360-second command timeout and opens a new connection for each
        /// attempt. Only SQL Server error 1205, a deadlock victim, is retried. Any other
        /// SqlException, and any exception that is not a SqlException, propagates at once.
        /// </summary>
        private void PopulateWithRetry(string storedProc, object parameters)
        {
            var success = false;
            var tryCount = 0;
            while (tryCount < 3 && !success)
            {
                try
                {
                    using (var con = new SqlConnection(this.ConnectionString))
                    {
                        con.Execute(storedProc, parameters, commandTimeout: 360, commandType: CommandType.StoredProcedure);
                    }

                    success = true;
                }
                catch (SqlException ex)
                {
                    // Checked before tryCount is incremented, so an error other than 1205 ends the
                    // method on its first occurrence without logging.
                    if (ex.Number != 1205)
                    {
                        throw;
                    }

                    // Trace: first deadlock sets tryCount to 1, logs and loops; second sets it to
                    // 2, logs and loops; third sets it to 3 and is rethrown. So at most three
                    // attempts run, and two retries are logged.
                    tryCount++;
                    // Built before the limit check but logged only when another attempt follows.
                    // The retry starts at once, with no delay.
                    var failureMessage = "A deadlock exception occurred while attempting stored procedure " + storedProc + ". Retrying.";
                    if (tryCount >= 3)
                    {
                        throw;
                    }

                    Log.LogException(ApplicationEnum.Gartelor_Export_Integration_Scheduler, "PopulateWithRetry", failureMessage, ex);
                }
            }
        }

        /// <summary>
        /// Marks the fax complete, then writes an audit event as user SYSTEM keyed by the tracking
        /// number. If the procedure throws, the audit step does not run. The audit call gets the
        /// connection string rather than the open connection.
        /// </summary>
        public void MarkFaxComplete(int trackingNumber)
        {
            using (var con = new SqlConnection(this.ConnectionString))
            {
                var parameters = new
                {
                    trackingNumber = trackingNumber
                };
                con.Execute("Fax_MarkComplete", parameters, commandType: CommandType.StoredProcedure);

                // The audit payload is a Changes element holding one Change with group
                // "Transaction" and a Notes element. GetXmlNode converts it for InsertAuditEvent.
                XElement auditXML = new XElement(
                           "Changes",
                               new XElement("Change", new XAttribute("group", "Transaction")),
                               new XElement("Notes", "Inbound fax marked complete"));

                Audit.InsertAuditEvent(
                    this.ConnectionString,
                    AuditChangeType.FaxUpdatedOnFileSystem,
                    true,
                    "SYSTEM",
                    trackingNumber,
                    ApplicationEnum.Gartelor_Export_Integration_Scheduler,
                    null,
                    null,
                    auditXML.GetXmlNode());
            }
        }
    }
}
