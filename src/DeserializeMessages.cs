/*
 * Turns the body into an object of the resolved message type. It passes that object on with the
 * headers, type, token and atomic context in a new MessageHandlingContext.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace MessageHandler.Runtime.AtomicProcessing
{
	using Pipeline;

	class DeserializeMessages : IPipelineSection<MessageProcessingContext,MessageHandlingContext>
	{
		readonly IDeserializeMessages     _deserializer;
		readonly ILogger _logger;

		public DeserializeMessages(
			IDeserializeMessages                        deserializer,
			ILogger<DeserializeMessages> logger = default)
		{
			_deserializer = deserializer;
			_logger = logger;
		}
		
		public async Task Invoke(MessageProcessingContext context, Func<MessageHandlingContext, Task> next)
		{
			var deserializedMessage = _deserializer.Deserialize(context.Body, context.MessageType);

			// A null result ends the chain here: later steps are not called, only a warning is
			// logged, and no exception is raised.
			if (deserializedMessage != null)
			{
				await next.Invoke(
					new MessageHandlingContext
					{
						DeserializedMessage = deserializedMessage, 
						Headers             = context.Headers,
						MessageType         = context.MessageType,
						CancellationToken   = context.CancellationToken,
						AtomicContext       = context.AtomicContext
					});
			}
			else
			{
				_logger?.LogWarning("Failed to deserialize message of type '{messagetype}'.", context.MessageType);
			}
		}
	}
}
