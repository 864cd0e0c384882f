/*
 * Caches compiled invocation delegates, keyed first by handler type and then by handler interface
 * type, so the factory normally runs once per pair. Under concurrent first calls,
 * ConcurrentDictionary.GetOrAdd may run it more than once but keeps a single result.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace MessageHandler.Runtime.AtomicProcessing
{
	class HandlerInvocationRegistry
	{
		ConcurrentDictionary<Type, ConcurrentDictionary<Type, Func<object, object, IHandlerContext, Task>>> _delegates = new ();
		
		internal Func<object, object, IHandlerContext, Task> GetOrAdd(Type handlerType, Type handlerInterfaceType, Func<Func<object, object, IHandlerContext, Task>> factory)
		{
			return _delegates.GetOrAdd(handlerType, _ => new ())
							 .GetOrAdd(handlerInterfaceType, _ => factory());
		}
	}
}
