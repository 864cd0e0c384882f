// Stand-in for the message broker: a message on an in-process queue.
namespace InMemoryTransport
{
	/// <summary>
	/// Headers and body as sent, with the number of times the message was delivered.
	/// </summary>
	public class InMemoryMessage
	{
		public InMemoryMessage(Dictionary<string, string> headers, ReadOnlyMemory<byte> body)
		{
			Headers = headers;
			Body = body;
		}

		public Dictionary<string, string> Headers { get; }
		public ReadOnlyMemory<byte> Body { get; }
		public int DeliveryCount { get; internal set; }
	}
}
