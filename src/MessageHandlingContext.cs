/*
 * Context after deserialization: holds the typed message object with its headers, message type,
 * token and atomic context for the handler step.
 */
namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	class MessageHandlingContext : IProcessingContext
	{
		public object              DeserializedMessage { get; set; }
		public IDictionary<string, string> Headers             { get; set; }
		public Type MessageType { get; set; }
		public CancellationToken CancellationToken { get; set; }
		public AtomicContext AtomicContext { get; set; }
	}
}
