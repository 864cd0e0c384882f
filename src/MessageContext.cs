namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	/// <summary>
	/// Represents a message received from a pump
	/// </summary>
    public class MessageContext : IProcessingContext
    {
	    /// <summary>
	    /// Instantiates a new <see cref="MessageContext"/>
	    /// </summary>
	    public MessageContext(Dictionary<string, string> headers, ReadOnlyMemory<byte> body)
	    {
		    // The headers dictionary is stored as given, not copied.
		    Headers = headers;
		    Body = body;
	    }

	    /// <summary>
	    /// The underlying transport specific raw message.
	    /// </summary>
	    public object Raw { get; set; }
	    /// <summary>
	    /// Headers as provided with the message.
	    /// </summary>
	    public Dictionary<string, string> Headers { get; }
	    /// <summary>
	    /// The body of the received message.
	    /// </summary>
	    public ReadOnlyMemory<byte> Body { get; }

	    /// <summary>
	    /// Cancellation token for processing the message.
	    /// </summary>
	    public CancellationToken CancellationToken { get; set; }
	    /// <summary>
	    /// The atomic context the message is processed in.
	    /// </summary>
	    public AtomicContext AtomicContext { get; set; }
    }
}
