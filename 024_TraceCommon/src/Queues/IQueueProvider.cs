/*
 * Hands out queues by name and connection string, and can close all of them.
 */
namespace Trace.Common.Queues
{
    public interface IQueueProvider
    {

        void CloseAll();
        IQueue GetQueue(string queueName, string connectionString);
    }
   
}
