/*
 * Sends each batch collected from handlers through the registered dispatcher, one batch at a time
 * in list order, then continues the chain.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace MessageHandler.Runtime.AtomicProcessing
{
	class InvokeDispatcher : PipelineSection<DispatcherInvocationContext>
	{
		readonly IDispatchMessages _dispatcher;
		readonly ILogger _logger;

		public InvokeDispatcher(
			IDispatchMessages dispatcher = null,
			ILogger<InvokeDispatcher> logger = null)
		{
			_dispatcher = dispatcher;
			_logger = logger;
		}

		public override async Task Invoke(DispatcherInvocationContext context, Func<Task> next)
		{
			if (_dispatcher != null)
			{
				foreach (var messageToDispatch in context.MessagesToDispatch)
				{
					await _dispatcher.Dispatch(messageToDispatch.Messages, messageToDispatch.Headers, context.AtomicContext, context.CancellationToken)
									 .ConfigureAwait(false);
				}
			}
			else
			{
				// With no dispatcher, collected messages are not sent, and the warning is logged
				// only when at least one batch exists.
				if(context.MessagesToDispatch.Any())
					_logger?.LogWarning("No dispatcher has been configured, yet a handler is requesting to dispatch messages.");
			}

			await next.Invoke()
					  .ConfigureAwait(false);
		}
	}
}
