namespace MessageHandler.Runtime.AtomicProcessing
{
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;

	/// <summary>
	/// Sends the messages that handlers produced; registered by the caller on the configuration root.
	/// </summary>
	public interface IDispatchMessages
	{
		Task Dispatch(IEnumerable<object> messages, IDictionary<string, string> headers, AtomicContext atomicContext, CancellationToken cancellationToken);
	}
}
