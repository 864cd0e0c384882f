/*
 * Extension methods on the pipeline configuration for choosing the type detector and the types the
 * registry knows. The type and assembly methods only append to settings lists that the
 * MessageTypeRegistry constructor reads once, so they must be called before that registry is
 * built. Each method returns the configuration for chaining.
 */
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace MessageHandler.Runtime.AtomicProcessing;

public static class TypeDetection
{
    public static AtomicProcessingPipelineConfiguration DetectTypesWith(this AtomicProcessingPipelineConfiguration configuration, IDetectMessageTypes typeDetection)
    {
        // The service type is inferred from the parameter, so the instance is registered as
        // IDetectMessageTypes, not as its concrete class.
        configuration.ServiceCollection.AddSingleton(typeDetection);
        
        return configuration;
    }
    
    public static AtomicProcessingPipelineConfiguration DetectType<T>(this AtomicProcessingPipelineConfiguration configuration)
    {
        return DetectType(configuration, typeof(T));
    }
    
    public static AtomicProcessingPipelineConfiguration DetectType(this AtomicProcessingPipelineConfiguration configuration, Type type)
    {
        configuration.Settings.GetOrCreate<TypesToRegister>().Add(type);
        
        return configuration;
    }
    
    public static AtomicProcessingPipelineConfiguration DetectTypesInAssembly(this AtomicProcessingPipelineConfiguration configuration, Assembly assembly)
    {
        configuration.Settings.GetOrCreate<AssembliesToRegister>().Add(assembly);
        
        return configuration;
    }
}
