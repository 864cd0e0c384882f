/*
 * Registers a caller-supplied deserializer with the pipeline's service collection and returns the
 * configuration for chaining.
 */
using Microsoft.Extensions.DependencyInjection;

namespace MessageHandler.Runtime.AtomicProcessing {
    internal static class DeserializationExtensions {
        public static AtomicProcessingPipelineConfiguration DeserializeMessagesWith(AtomicProcessingPipelineConfiguration configuration, IDeserializeMessages deserializeMessages) {
            // Generic type inference registers the instance under IDeserializeMessages as one
            // shared singleton.
            configuration.ServiceCollection.AddSingleton(deserializeMessages);
            return configuration;
        }
    }
}
