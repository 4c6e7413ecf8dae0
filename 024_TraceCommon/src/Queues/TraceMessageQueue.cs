/*
 * Implements IQueue by passing each get, send and delete straight to the
 * TraceDatabaseQueueProvider given at construction, which TraceMessageQueueProvider builds from a
 * queue name and connection string.
 */
using Trace.Common.Queues.Providers;

namespace Trace.Common.Queues
{
	public class TraceMessageQueue : IQueue
	{
		private TraceDatabaseQueueProvider _provider;

		public TraceMessageQueue(TraceDatabaseQueueProvider provider)
		{
			this._provider = provider;
		}

		public Message GetMessage()
		{
			return _provider.GetMessage();
		}
		public void SendMessage(string jsonMessage)
		{
			_provider.SendMessage(jsonMessage);
		}
		public void DeleteMessage(Message message)
		{
			_provider.DeleteMessage(message);
		}
	}
}
