/*
 * Carries the messages that handlers asked to send, plus the token and atomic context, into the
 * dispatch step.
 */
using System.Collections.Generic;

namespace MessageHandler.Runtime.AtomicProcessing
{
	using System.Threading;

	class DispatcherInvocationContext : IProcessingContext
	{
		public CancellationToken CancellationToken { get; set; }
		public IEnumerable<MessagesToDispatch> MessagesToDispatch { get; set; }
		public AtomicContext AtomicContext { get; set; }
	}
}
