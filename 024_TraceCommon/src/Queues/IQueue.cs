/*
 * Queue contract: read one message, send JSON text, and delete a given message.
 */
namespace Trace.Common.Queues
{
    public interface IQueue
    {
        Message GetMessage();
        void SendMessage(string jsonMessage);
        void DeleteMessage(Message message);
    }
}
