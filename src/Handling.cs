using System.Linq;

namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using Microsoft.Extensions.DependencyInjection;

	/// <summary>
	/// Pipeline extensions.
	/// </summary>
	public static class Handling
	{
		/// <summary>
		/// Configures a transient handler for a type.
		/// </summary>
		/// <typeparam name="T">The handler to instantiate when a message is received to be processed</typeparam>
		public static AtomicProcessingPipelineConfiguration HandleMessagesWith<T>(this AtomicProcessingPipelineConfiguration configuration)
			where T : IHandle
		{
			return HandleMessagesWith(configuration, typeof(T));
		}
		
		/// <summary>
		/// Configures a transient handler for a type.
		/// </summary>
		public static AtomicProcessingPipelineConfiguration HandleMessagesWith(this AtomicProcessingPipelineConfiguration configuration, Type type)
		{
			var sc = configuration.ServiceCollection;

			// Every IHandle<T> the type implements is registered, so one class can handle several
			// message types.
			var handleType = typeof(IHandle<>);
			var withInterfaces = type.GetInterfaces()
							.Where(interfaceType => IsAssignableToGenericType(interfaceType, handleType));
			
			foreach (var interfaceType in withInterfaces)
			{
				// Transient: a new instance is created for each resolution. Registering the same
				// type twice makes it run twice per message.
				sc.AddTransient(interfaceType, type);
			}
			return configuration;
		}
		
		/// <summary>
		/// Configures a singleton handler instance.
		/// </summary>
		public static AtomicProcessingPipelineConfiguration HandleMessagesWith(this AtomicProcessingPipelineConfiguration configuration, IHandle handler)
		{
			var sc = configuration.ServiceCollection;
			
			var handleType = typeof(IHandle<>);
			var withInterfaces = handler.GetType().GetInterfaces()
										.Where(interfaceType => IsAssignableToGenericType(interfaceType, handleType));

			foreach (var interfaceType in withInterfaces)
			{
				// The same instance serves every message, so handler state is shared across
				// concurrent messages.
				sc.AddSingleton(interfaceType, handler);
			}
			
			return configuration;
		}
		
		/// <summary>
		/// Checks the type's interfaces, then the type itself, then walks up its base types. This
		/// ends at object, whose BaseType is null.
		/// </summary>
		static bool IsAssignableToGenericType(this Type givenType, Type genericType)
		{
			foreach (var it in givenType.GetInterfaces())
			{
				if(it.IsGenericType && it.GetGenericTypeDefinition() == genericType)
					return true;
			}

			if (givenType.IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
				return true;

			var baseType = givenType.BaseType;
			return baseType != null && IsAssignableToGenericType(baseType, genericType);
		}
	}
}
