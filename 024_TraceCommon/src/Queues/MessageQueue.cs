/*
 * Represents one database-backed queue whose settings are loaded by GetMessageQueue, which also
 * stores the connection string on it. Instance methods send and receive using the queue's
 * MessageQueueId and ConnectionString, so a queue built by hand needs both set first. Static
 * methods act on a single message by id: DeleteMessage archives it, KillMessage moves it to a
 * dead-letter queue with a reason, and UpdateMessageBody rewrites its text.
 */
using System;
using System.Data.SqlClient;
using Trace.Common.Queues.DataAccess;

namespace Trace.Common.Queues
{
	public class MessageQueue
	{
		public string ConnectionString { get; set; }
		public int MessageQueueId { get; set; }
		public string MessageQueueName { get; set; }
		public int TimeToLive { get; set; }
		public int TimeToHide { get; set; }
		public DateTime DateCreated { get; set; }
		public bool IsActive { get; set; }

		public void SendMessage(string message, int timeToHide = 0, int timeToLive = 0)
		{
			// A per-call value below 1 falls back to the queue's default: with TimeToHide 30,
			// timeToHide 0 sends 30 and timeToHide 5 sends 5; the lifetime works the same way.
			var hidePeriod = timeToHide < 1 ? TimeToHide : timeToHide;
			var livePeriod = timeToLive < 1 ? TimeToLive : timeToLive;

			MessagingDataAccess.InsertMessageQueueItem(message, hidePeriod, livePeriod, MessageQueueId, ConnectionString);
		}

		public void SendMessageInTransaction(string message, int timeToHide = 0, int timeToLive = 0, SqlTransaction transaction = null)
		{
			var hidePeriod = timeToHide < 1 ? TimeToHide : timeToHide;
			var livePeriod = timeToLive < 1 ? TimeToLive : timeToLive;

			// Passes the caller's transaction instead of the connection string, so the insert
			// belongs to the caller's unit of work.
			MessagingDataAccess.InsertMessageQueueItem(message, hidePeriod, livePeriod, MessageQueueId, transaction);
		}

		public Message ReceiveMessage()
		{
			return MessagingDataAccess.ReceiveMessage(MessageQueueId, ConnectionString);
		}

		public static void DeleteMessage(int messageId, string connectionString)
		{
			MessagingDataAccess.ArchiveMessage(messageId, connectionString);
		}

		public static void KillMessage(int messageId, string reason, string connectionString)
		{
			// For example, a 250-character reason keeps only its first 200 characters.
			var sanitizedReason = reason.Length > 200 ? reason.Substring(0, 200) : reason; // limit to 200 chars

			MessagingDataAccess.MoveMessageToDeadLetterQueue(messageId, sanitizedReason, connectionString);
		}

		public static MessageQueue GetMessageQueue(string queueName, string connectionString)
		{
			var queue = MessagingDataAccess.GetMessageQueueByName(queueName, connectionString);

			// A null result means no queue has that name, and it is returned unchanged.
			if (queue != null)
			{
				queue.ConnectionString = connectionString;
			}

			return queue;
		}

		public static MessageQueue GetMessageQueue(string queueName, SqlTransaction transaction, string connectionString)
		{
			var queue = MessagingDataAccess.GetMessageQueueByName(queueName, transaction);

			if (queue != null)
			{
				// Takes the connection string the transaction's connection was opened with, so later
				// calls open their own connections outside the transaction. The open connection's own
				// string has lost its password.
				queue.ConnectionString = connectionString;
			}

			return queue;
		}

		public static void UpdateMessageBody(int messageId, string messageBody, string connectionString)
		{
			MessagingDataAccess.UpdateMessageBody(messageId, messageBody, connectionString);
		}
	}
}
