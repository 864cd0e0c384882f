/*
 * Registers a handler type or instance in the service collection under each IHandle<> interface it
 * implements, so the container can resolve handlers by message interface. The type overloads
 * register transient services, giving a new handler per resolution; the instance overload
 * registers the same object as a singleton for every matching interface.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace MessageHandler.Runtime.AtomicProcessing {
    internal static class HandlingExtensions {

        public static AtomicProcessingPipelineConfiguration HandleMessagesWith<T>(AtomicProcessingPipelineConfiguration configuration)
            where T : IHandle {
            return HandleMessagesWith(configuration, typeof(T));
        }

        public static AtomicProcessingPipelineConfiguration HandleMessagesWith(AtomicProcessingPipelineConfiguration configuration, Type type) {

            var serviceCollection = configuration.ServiceCollection;
            var handleType = typeof(IHandle<>);

            // Each interface of the type is tested, so a class implementing IHandle<A> and
            // IHandle<B> gets two registrations.
            var handleInterfaces = type.GetInterfaces().Where(interfaceType => interfaceType.IsAssignableToGenericType(handleType));

            foreach (var handleInterface in handleInterfaces) 
                serviceCollection.AddTransient(handleInterface, type);

            return configuration;
        }

        public static AtomicProcessingPipelineConfiguration HandleMessagesWith(AtomicProcessingPipelineConfiguration configuration, IHandle handler) {

            var serviceCollection = configuration.ServiceCollection;
            var handleType = typeof(IHandle<>);

            var handlerInterfaces = handler.GetType().GetInterfaces().Where(interfaceType => interfaceType.IsAssignableToGenericType(handleType));

            foreach (var handleInterface in handlerInterfaces)
                serviceCollection.AddSingleton(handleInterface, handler);

            return configuration;
        }

        /// <summary>
        /// Matches when the given type is a closed form of the generic definition, implements one,
        /// or inherits from a base type that does; recursion stops at a null base type.
        /// </summary>
        private static bool IsAssignableToGenericType(this Type givenType, Type genericType) {
            var interfaceTypes = givenType.GetInterfaces();

            foreach (var it in interfaceTypes) {
                if (it.IsGenericType && it.GetGenericTypeDefinition() == genericType) return true;
            }

            if (givenType.IsGenericType && givenType.GetGenericTypeDefinition() == genericType) return true;

            var baseType = givenType.BaseType;
            return baseType != null && IsAssignableToGenericType(baseType, genericType);
        }
    }
}
