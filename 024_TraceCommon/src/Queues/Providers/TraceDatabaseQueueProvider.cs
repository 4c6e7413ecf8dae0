/*
 * Binds to one named database queue, resolved once in the constructor, and exposes receive, send
 * and delete on it. Sends pass zero for both numeric arguments, and the transaction overload lets
 * a send join the caller's SqlTransaction. Deletion goes through the static
 * MessageQueue.DeleteMessage with the stored connection string.
 */
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.Web;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Common.Queues.Providers
{
    public class TraceDatabaseQueueProvider
    {
        private readonly MessageQueue _channel;
        private readonly string _connectionString;

        public TraceDatabaseQueueProvider(string queueName, string connectionString)
        {
            _connectionString = connectionString;

            _channel = MessageQueue.GetMessageQueue(queueName, _connectionString);
        }

        public Message GetMessage()
        {
            return _channel.ReceiveMessage();
        }

        public void SendMessage(string message)
        {
            _channel.SendMessage(message, 0, 0);
        }

        public void SendMessage(string message, SqlTransaction transaction)
        {
            _channel.SendMessageInTransaction(message, 0, 0, transaction);
        }

        public void DeleteMessage(Message message)
        {
            MessageQueue.DeleteMessage(message.MessageId, _connectionString);
        }
    }
}
