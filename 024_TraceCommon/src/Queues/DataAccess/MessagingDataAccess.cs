/*
 * Table-backed message queue operations: creating a queue, adding items, receiving, archiving or
 * dead-lettering a message, looking up a queue by name or id, and rewriting a message body. Most
 * calls open and dispose their own connection from the given string. The overloads that take a
 * SqlTransaction run on the transaction's connection instead and leave it open, so their work
 * commits or rolls back with the caller's other work. Lookups return the first row, or null when
 * none matches.
 */
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using Dapper;
using Trace.Common.Queues;
using LandaRen.Core.Utilities;

namespace Trace.Common.Queues.DataAccess
{
    public static class MessagingDataAccess
    {
        /// <summary>
        /// TimeToLive and TimeToHide default to 7 and 300 and are stored as given on the new
        /// TraceMessageQueues row.
        /// </summary>
        public static void CreateMessageQueue(string messageQueueName, string connectionString, int timeToLive = 7, int timeToHide = 300)
        {
            var sql = "INSERT INTO TraceMessageQueues (MessageQueueName, TimeToLive, TimeToHide) VALUES (@MessageQueueName, @TimeToLive, @TimeToHide)";
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Execute(sql, new { MessageQueueName = messageQueueName, TimeToLive = timeToLive, TimeToHide = timeToHide }, commandType: CommandType.Text);
            }
        }

        /// <summary>
        /// Note the parameter order: timeToHide comes before timeToLive, the reverse of
        /// CreateMessageQueue, so positional callers must match it.
        /// </summary>
        public static void InsertMessageQueueItem(string message, int timeToHide, int timeToLive, int queueId, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Execute("TraceMessageQueue_InsertMessageQueueItem",
                    new { Body = message, QueueId = queueId, TimeToLive = timeToLive, TimeToHide = timeToHide},
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// The caller owns the transaction and its connection, which must already be open; nothing
        /// here commits or disposes either of them.
        /// </summary>
        public static void InsertMessageQueueItem(string message, int timeToHide, int timeToLive, int queueId, SqlTransaction transaction)
        {
            var connection = transaction.Connection;
            
            connection.Execute("TraceMessageQueue_InsertMessageQueueItem",
                new { Body = message, QueueId = queueId, TimeToLive = timeToLive, TimeToHide = timeToHide },
                transaction: transaction,
                commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Returns null when the procedure yields no row; if several rows come back, only the first
        /// is used.
        /// </summary>
        public static Message ReceiveMessage(int messageQueueId, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Query<Message>("TraceMessageQueue_ReceiveMessage",
                    new { MessageQueueId = messageQueueId },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        /// <summary>
        /// Archiving is left entirely to the stored procedure; only the message id is sent.
        /// </summary>
        public static void ArchiveMessage(int messageId, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Execute("TraceMessageQueue_ArchiveMessage", new { MessageId = messageId }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// The reason text is passed unchanged to the dead-letter procedure.
        /// </summary>
        public static void MoveMessageToDeadLetterQueue(int messageId, string reason, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Execute("TraceMessageQueue_MoveToDeadLetter", new { MessageId = messageId, Reason = reason }, commandType: CommandType.StoredProcedure);
            }
        }

        public static MessageQueue GetMessageQueueByName(string queueName, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Query<MessageQueue>("TraceMessageQueue_GetMessageQueueByName",
                    new { QueueName = queueName }, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        /// <summary>
        /// Transaction variant of the name lookup, so a queue created or changed earlier in the
        /// same transaction is visible to it.
        /// </summary>
        public static MessageQueue GetMessageQueueByName(string queueName, SqlTransaction trans)
        {
            var connection = trans.Connection;
            
            return connection.Query<MessageQueue>("TraceMessageQueue_GetMessageQueueByName",
                new {QueueName = queueName},
                trans,
                commandType: CommandType.StoredProcedure).FirstOrDefault();
        }

        public static MessageQueue GetMessageQueueById(int queueId, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Query<MessageQueue>("TraceMessageQueue_GetMessageQueueById",
                    new { QueueId = queueId },
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
        }

        /// <summary>
        /// Plain UPDATE by id; an unknown MessageId matches no row and changes nothing, without
        /// raising an error.
        /// </summary>
        public static void UpdateMessageBody(int messageId, string messageBody, string connectionString)
        {
            var sql = "UPDATE TraceMessageQueueItems SET Body = @MessageBody WHERE MessageId = @MessageId";
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Execute(sql, new { MessageId = messageId, MessageBody = messageBody }, commandType: CommandType.Text);
            }
        }
    }
}
