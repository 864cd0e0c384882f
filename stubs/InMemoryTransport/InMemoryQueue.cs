// Stand-in for the message broker: a named in-process queue with its dead letters.
namespace InMemoryTransport
{
	using System.Collections.Concurrent;
	using System.Threading.Channels;

	/// <summary>
	/// A queue found by its name. A message counts as outstanding from Send until it is received
	/// for good: completed, dead-lettered, or taken with TryReceive.
	/// </summary>
	public class InMemoryQueue
	{
		static readonly ConcurrentDictionary<string, InMemoryQueue> Queues = new();

		readonly Channel<InMemoryMessage> _messages = Channel.CreateUnbounded<InMemoryMessage>();
		readonly ConcurrentQueue<InMemoryMessage> _deadLetters = new();
		readonly object _gate = new();
		int _outstanding;
		TaskCompletionSource _empty = new(TaskCreationOptions.RunContinuationsAsynchronously);

		InMemoryQueue(string name)
		{
			Name = name;
			_empty.SetResult();
		}

		public string Name { get; }

		public IReadOnlyCollection<InMemoryMessage> DeadLetters => _deadLetters;

		public static InMemoryQueue Named(string name)
		{
			return Queues.GetOrAdd(name, n => new InMemoryQueue(n));
		}

		public void Send(Dictionary<string, string> headers, ReadOnlyMemory<byte> body)
		{
			lock (_gate)
			{
				if (_outstanding++ == 0)
				{
					_empty = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
				}
			}
			_messages.Writer.TryWrite(new InMemoryMessage(headers, body));
		}

		public bool TryReceive(out InMemoryMessage message)
		{
			if (!_messages.Reader.TryRead(out message))
			{
				return false;
			}
			Settle();
			return true;
		}

		/// <summary>
		/// Completes when no message is waiting or in hand.
		/// </summary>
		public Task WhenEmpty()
		{
			lock (_gate)
			{
				return _empty.Task;
			}
		}

		internal async Task<InMemoryMessage> Receive(CancellationToken cancellationToken)
		{
			var message = await _messages.Reader.ReadAsync(cancellationToken).ConfigureAwait(false);
			message.DeliveryCount++;
			return message;
		}

		internal void Redeliver(InMemoryMessage message)
		{
			_messages.Writer.TryWrite(message);
		}

		internal void DeadLetter(InMemoryMessage message)
		{
			_deadLetters.Enqueue(message);
		}

		internal void Settle()
		{
			lock (_gate)
			{
				if (--_outstanding == 0)
				{
					_empty.SetResult();
				}
			}
		}
	}
}
