/*
 * Builds a new database-backed TraceMessageQueue on each GetQueue call; CloseAll has nothing to
 * release because the provider keeps no state.
 */
using Trace.Common.Queues.Providers;

namespace Trace.Common.Queues
{
	public class TraceMessageQueueProvider : IQueueProvider
	{
		public void CloseAll()
		{
			
		}

		public IQueue GetQueue(string queueName, string connectionString)
		{
			return new TraceMessageQueue(new TraceDatabaseQueueProvider(queueName, connectionString));
		}
	}
}
