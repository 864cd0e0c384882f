/*
 * Describes a failed processing attempt for the recovery chain. Headers and body are fixed at
 * construction, while the exception, delivery count, transport message, token and atomic context
 * are set by the caller.
 */
namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	/// <summary>
	/// Context provided when a message processing failure occurred
	/// </summary>
	public class RecoveryContext : IProcessingContext
    {
        public RecoveryContext(Dictionary<string, string> headers, ReadOnlyMemory<byte> body)
        {
            Headers = headers;
            Body = body;
        }

        public Exception              Exception       { get; set; }
        public int DeliveryCount { get; set; }
        public object Raw { get; set; }
        public Dictionary<string, string> Headers { get; }
        public ReadOnlyMemory<byte>   Body  { get; }
        public CancellationToken      CancellationToken { get; set; }
        public AtomicContext          AtomicContext { get; set; }
        /// <summary>
        /// InvokeRecoveryPolicy overwrites this only when the policy returns an action; otherwise
        /// it keeps its prior value.
        /// </summary>
        public RecoveryResult         Result        { get; set; } 
    }
}
