namespace MessageHandler.Runtime.AtomicProcessing
{
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using System.Collections.ObjectModel;


	/// <summary>
	/// Collects the sends of one handler call. Nothing is dispatched here; InvokeHandlers reads the
	/// list after the handler returns.
	/// </summary>
	internal class HandlerContext : IHandlerContext
	{
		public HandlerContext() : this(new Dictionary<string, string>())
		{
		}

		IList<MessagesToDispatch> _messagesToDispatches = new List<MessagesToDispatch>();

		public HandlerContext(IDictionary<string, string> headers)
		{
			// Wraps the incoming headers read-only without copying, so handlers see the live
			// dictionary but cannot change it through this view.
			Headers = new ReadOnlyDictionary<string, string>(headers);
		}

		public IReadOnlyDictionary<string, string> Headers { get; private set; }

		/// <summary>
		/// Use this method to publish or send messages to downstream users. This message will be
		/// transactionally processed with the incoming message and all outgoing messages will be
		/// either reverted or stored and ready to be dispatched in case an exception is thrown during
		/// the current handling operation. Messages will be dispatched as decided by the atomic pipeline.
		/// </summary>
		/// <param name="message">The message to publish</param>
		public Task SendAsync(object message)
		{
			// Each call adds one batch. A single message becomes a one-item batch with empty
			// headers.
			_messagesToDispatches.Add(new MessagesToDispatch { Messages = new[] { message}, Headers = new Dictionary<string, string>() });
			
			return Task.CompletedTask;
		}
		
		/// <summary>
		/// Use this method to publish or send messages to downstream users. This message will be
		/// transactionally processed with the incoming message and all outgoing messages will be
		/// either reverted or stored and ready to be dispatched in case an exception is thrown during
		/// the current handling operation. Messages will be dispatched as decided by the atomic pipeline.
		/// </summary>
		/// <param name="message">The message to publish</param>
		/// <param name="headers">Custom headers to send along with other settings defined by the pipeline. Will overwrite pipeline standard headers.</param>
		public Task SendAsync(object message, IDictionary<string, string> headers)
		{
			// The caller's headers dictionary is stored by reference, so changing it after the
			// call changes the batch.
			_messagesToDispatches.Add(new MessagesToDispatch { Messages = new[] { message}, Headers = headers });
			
			return Task.CompletedTask;
		}
		
		/// <summary>
		/// Use this method to publish or send messages to downstream users. This message will be
		/// transactionally processed with the incoming message and all outgoing messages will be
		/// either reverted or stored and ready to be dispatched in case an exception is thrown during
		/// the current handling operation. Messages will be dispatched as decided by the atomic pipeline.
		/// </summary>
		/// <param name="messages">The message to publish</param>
		public Task SendAsync(IEnumerable<object> messages)
		{
			// The sequence is stored unevaluated, so a lazy query runs only at dispatch time and
			// may run more than once.
			_messagesToDispatches.Add(new MessagesToDispatch { Messages = messages, Headers = new Dictionary<string, string>() });
			
			return Task.CompletedTask;
		}
		
		/// <summary>
		/// Use this method to publish or send messages to downstream users. This message will be
		/// transactionally processed with the incoming message and all outgoing messages will be
		/// either reverted or stored and ready to be dispatched in case an exception is thrown during
		/// the current handling operation. Messages will be dispatched as decided by the atomic pipeline.
		/// </summary>
		/// <param name="messages">The message to publish</param>
		/// <param name="headers">Custom headers to send along with other settings defined by the pipeline. Will overwrite pipeline standard headers.</param>
		public Task SendAsync(IEnumerable<object> messages, IDictionary<string, string> headers)
		{
			_messagesToDispatches.Add(new MessagesToDispatch { Messages = messages, Headers = headers });
			
			return Task.CompletedTask;
		}

		/// <summary>
		/// Returns the live list, not a copy.
		/// </summary>
		internal IList<MessagesToDispatch> GetMessagesToDispatch()
		{
			return _messagesToDispatches;
		}
	}
}
