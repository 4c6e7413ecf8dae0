/*
 * Caches one TraceMessageQueue per queue name, so repeated GetQueue calls share an instance.
 * CloseAll only empties the cache, and the next GetQueue builds a new queue.
 */
using System.Collections.Concurrent;

namespace Trace.Common.Queues.Providers
{
    /// <summary>
    /// Wrapper around the TraceDatabaseQueueProvider making it compatible with the IQueueProvider interface
    /// </summary>
    public class TraceDatabaseQueueProviderWrapper : IQueueProvider
    {
        private ConcurrentDictionary<string, IQueue> _queues;

        public TraceDatabaseQueueProviderWrapper()
        {
            _queues = new ConcurrentDictionary<string, IQueue>();
        }

        public void CloseAll()
        {
            _queues.Clear();
        }

        public IQueue GetQueue(string queueName, string connectionString)
        {
            IQueue queue;
            // The cache key is the name alone, so a later call with a different connection string
            // still gets the queue built with the first one.
            if (_queues.TryGetValue(queueName, out queue))
                return queue;

            queue = new TraceMessageQueue(new TraceDatabaseQueueProvider(queueName, connectionString));
            _queues[queueName] = queue;

            return queue;
        }
    }
}
