/*
 * Context for the steps before deserialization; every property is settable, and the entry point
 * leaves MessageType unset.
 */
using System.Collections.Generic;

namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using System.Threading;

	public class MessageProcessingContext : IProcessingContext
	{
		public object Raw { get; set; }
		public IDictionary<string, string> Headers { get; set; }
		public ReadOnlyMemory<byte> Body { get; set; }
		public Type MessageType { get; set; }
		public CancellationToken CancellationToken { get; set; }
		public AtomicContext AtomicContext { get; set; }
	}
}
