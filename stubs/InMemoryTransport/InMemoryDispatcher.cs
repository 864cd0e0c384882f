// Stand-in for the message broker: sends what handlers produced to an in-process queue.
namespace InMemoryTransport
{
	using System.Text.Json;
	using MessageHandler.Runtime.AtomicProcessing;

	/// <summary>
	/// Sends each message as JSON to the named queue, with the batch's headers and its type's full
	/// name in "MessageHandler.Type".
	/// </summary>
	public class InMemoryDispatcher : IDispatchMessages
	{
		readonly InMemoryQueue _queue;

		public InMemoryDispatcher(string queueName)
		{
			_queue = InMemoryQueue.Named(queueName);
		}

		public Task Dispatch(IEnumerable<object> messages, IDictionary<string, string> headers, AtomicContext atomicContext, CancellationToken cancellationToken)
		{
			foreach (var message in messages)
			{
				var messageHeaders = new Dictionary<string, string>(headers) { ["MessageHandler.Type"] = message.GetType().FullName };
				_queue.Send(messageHeaders, JsonSerializer.SerializeToUtf8Bytes(message, message.GetType()));
			}
			return Task.CompletedTask;
		}
	}
}
