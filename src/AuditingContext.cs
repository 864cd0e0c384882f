/*
 * Carries a message's headers and body, fixed at construction, plus the settable delivery details,
 * through the auditing chain.
 */
namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	public class AuditingContext : IProcessingContext
	{
		public AuditingContext(Dictionary<string, string> headers, ReadOnlyMemory<byte> body)
		{
			Headers = headers;
			Body = body;
		}

		public int DeliveryCount { get; set; }
		public object Raw { get; set; }
		public Dictionary<string, string> Headers { get; }
		public ReadOnlyMemory<byte> Body { get; }
		public CancellationToken CancellationToken { get; set; }
		public AtomicContext AtomicContext { get; set; }
	}
}
