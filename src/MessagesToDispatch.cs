using System.Collections.Generic;

namespace MessageHandler.Runtime.AtomicProcessing
{
	/// <summary>
	/// What to send a messagepump to dispatch
	/// </summary>
	public class MessagesToDispatch
	{
		/// <summary>
		/// The messages to send
		/// </summary>
		public IEnumerable<object> Messages;
		/// <summary>
		/// Custom headers to apply to the messages
		/// </summary>
		public IDictionary<string, string> Headers;
	}
}
