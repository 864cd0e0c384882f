/*
 * Records how message types are found: registers a type-detection service, or adds single types or
 * whole assemblies to collections kept in the configuration settings.
 */
using System;
using System.Reflection;
using MessageHandler.Runtime.ConfigurationSettings;
using Microsoft.Extensions.DependencyInjection;

namespace MessageHandler.Runtime.AtomicProcessing {
    internal static class TypeDetectionExtensions {
        public static AtomicProcessingPipelineConfiguration DetectTypesWith(AtomicProcessingPipelineConfiguration configuration, IDetectMessageTypes typeDetection) {
            // Registered as a singleton under IDetectMessageTypes.
            configuration.ServiceCollection.AddSingleton(typeDetection);
            return configuration;
        }

        public static AtomicProcessingPipelineConfiguration DetectType<T>(AtomicProcessingPipelineConfiguration configuration) {
            return DetectType(configuration, typeof(T));
        }

        public static AtomicProcessingPipelineConfiguration DetectType(AtomicProcessingPipelineConfiguration configuration, Type type) {
            // Adds the type to the TypesToRegister collection held in the settings.
            configuration.Settings.GetOrCreate<TypesToRegister>().Add(type);
            return configuration;
        }

        public static AtomicProcessingPipelineConfiguration DetectTypesInAssembly(AtomicProcessingPipelineConfiguration configuration, Assembly assembly) {
            // Adds the assembly to the AssembliesToRegister collection held in the settings.
            configuration.Settings.GetOrCreate<AssembliesToRegister>().Add(assembly);
            return configuration;
        }
    }
}
