/*
 * Reads and writes secure-send queue rows through stored procedures, using a connection string
 * that is sanitized once in the constructor. Each method opens a fresh connection, runs one
 * procedure, and disposes the connection through a using declaration when the method returns.
 * Items are created with a status supplied by the caller and later moved on by their id with
 * UpdateStatus.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using LandaRen.Core.Utilities;

namespace Trace.Common.Queues.DataAccess
{
    /// <summary>
    /// Data access for the secure send queue.
    /// </summary>
    public class SecureSendDataAccess
    {
        /// <summary>
        /// Stored already sanitized, so the methods use it without calling SanitizeConnectionString
        /// again.
        /// </summary>
        private string ConnectionString { get; }

        public SecureSendDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        /// <summary>
        /// Inserts a new secure message queue row.
        /// </summary>
        public void InsertQueueItem(int trackingNumber, string recipientEmail, string message,
            string senderName, string senderEmail, string senderUserId, string status, int? fileId)
        {
            using var conn = new SqlConnection(ConnectionString);
            conn.Open();
            // A null fileId is sent as a database null, so an item can exist without a file.
            conn.Execute("SecureMessage_Create", new
            {
                TrackingNumber = trackingNumber,
                RecipientEmail = recipientEmail,
                Message = message,
                SenderName = senderName,
                SenderEmail = senderEmail,
                SenderUserId = senderUserId,
                Status = status,
                FileId = fileId
            }, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Updates the status of a queue item by its Id.
        /// </summary>
        public void UpdateStatus(int queueItemId, string status)
        {
            using var conn = new SqlConnection(ConnectionString);
            conn.Open();
            conn.Execute("SecureMessage_UpdateStatus", new
            {
                QueueItemId = queueItemId,
                Status = status
            }, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Returns all pending queue items.
        /// </summary>
        public List<SecureSendQueueItem> GetPending()
        {
            using var conn = new SqlConnection(ConnectionString);
            conn.Open();
            // The empty anonymous object sends no parameters; an empty queue gives an empty list,
            // never null.
            return conn.Query<SecureSendQueueItem>("SecureMessage_GetPending", new { },
                commandType: CommandType.StoredProcedure).ToList();
        }

        /// <summary>
        /// Returns a queue item matching the given FileId.
        /// </summary>
        public SecureSendQueueItem GetByFileId(int fileId)
        {
            using var conn = new SqlConnection(ConnectionString);
            conn.Open();
            // Null when no item has this FileId; if several do, the first row returned wins.
            return conn.Query<SecureSendQueueItem>("SecureMessage_GetByFileId",
                new { FileId = fileId },
                commandType: CommandType.StoredProcedure).FirstOrDefault();
        }
    }
}
