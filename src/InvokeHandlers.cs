/*
 * Builds IHandle<T> for the message type, resolves every handler registered for it, and calls each
 * handler with the deserialized message through a compiled delegate cached in the shared registry.
 * Messages that each handler queues on its own HandlerContext are gathered into one list and
 * handed to the next step. Handlers run one after another. The first exception is logged and
 * rethrown, so later handlers and the dispatch step are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FastExpressionCompiler;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace MessageHandler.Runtime.AtomicProcessing
{
	class InvokeHandlers : IPipelineSection<MessageHandlingContext, DispatcherInvocationContext>
	{
		readonly IServiceProvider _serviceProvider;
		readonly ILogger      _logger;
		readonly HandlerInvocationRegistry _registry;

		public InvokeHandlers(IServiceProvider serviceProvider, HandlerInvocationRegistry registry,
			ILogger<InvokeHandlers> logger = default)
		{
			_serviceProvider = serviceProvider;
			_registry = registry;
			_logger      = logger;
		}
		
		public async Task Invoke(MessageHandlingContext context, Func<DispatcherInvocationContext, Task> next)
		{
			var handlerInterfaceType = GetInterfaceType(context.MessageType);
			
			var handlers = GetHandlers(handlerInterfaceType);

			// With no handlers, the method only warns; next is still called, with an empty
			// dispatch list.
			if (!handlers.Any())
			{
				_logger?.LogWarning("No handler found for message type '{messagetype}'",context.MessageType);
				
			}
			
			var toDispatch = new List<MessagesToDispatch>();

			foreach (var handler in handlers)
			{
				if(handler == null)
					continue;
				
				try
				{
					var invocationDelegate = GetHandlerInvocationDelegate(handler.GetType(), handlerInterfaceType);
					
					// A fresh context per handler keeps each handler's queued messages apart; they
					// are appended in handler order.
					var handlerContext = new HandlerContext(context.Headers);
					await invocationDelegate(handler, context.DeserializedMessage, handlerContext).ConfigureAwait(false);

					toDispatch.AddRange(handlerContext.GetMessagesToDispatch());
				}
				catch (Exception ex)
				{
					_logger?.LogError(ex, ex.Message);
					throw;
				}
			}

			await next.Invoke(new DispatcherInvocationContext
							{
								MessagesToDispatch = toDispatch,
								AtomicContext = context.AtomicContext,
								CancellationToken = context.CancellationToken,
							})
					  .ConfigureAwait(false);
		}

		Type GetInterfaceType(Type messageType)
		{
			return typeof(IHandle<>).MakeGenericType(messageType);
		}
		
		IEnumerable<object> GetHandlers(Type interfaceType)
		{
			try
			{
				return _serviceProvider.GetServices(interfaceType);
			}
			catch (Exception ex)
			{
				_logger?.LogError(ex, ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Builds a delegate from an expression tree. It casts the handler object to its concrete
		/// type and the message to the mapped method's first parameter type, then calls that method
		/// with the context. For a handler implementing IHandle&lt;OrderPlaced&gt;, the delegate is
		/// (h, m, c) =&gt; ((Handler)h).Method((OrderPlaced)m, c).
		/// </summary>
		internal Func<object, object, IHandlerContext, Task> GetHandlerInvocationDelegate(Type handlerType, Type handlerInterfaceType)
		{
			return _registry.GetOrAdd(handlerType, handlerInterfaceType, () =>
			{
				// The first target method of the interface map is used, and a null factory result
				// is cached like any other.
				var methodInfo = handlerType.GetInterfaceMap(handlerInterfaceType).TargetMethods.FirstOrDefault();
				if (methodInfo == null)
				{
					return null;
				}
				
				var objParameter = Expression.Parameter(typeof(object));
				var messageParameter = Expression.Parameter(typeof(object));
				var contextParameter = Expression.Parameter(typeof(IHandlerContext));
				
				var targetExpression = Expression.Convert(objParameter, handlerType);
				var methodParameters = methodInfo.GetParameters();
				
				var contextMessageParameters = Expression.Convert(
					messageParameter,
					methodParameters.ElementAt(0).ParameterType);
				
				var callExpression = Expression.Call(
					targetExpression,
					methodInfo,
					contextMessageParameters,
					contextParameter
				);

				return Expression.Lambda<Func<object, object, IHandlerContext, Task>>(callExpression, objParameter, messageParameter, contextParameter).CompileFast();
			});
		}
	}
}
