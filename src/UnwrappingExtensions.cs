/*
 * Registers a caller-supplied envelope unwrapper as a singleton under IUnwrapEnvelopes so it can
 * be resolved from the container.
 */
using Microsoft.Extensions.DependencyInjection;

namespace MessageHandler.Runtime.AtomicProcessing {
    internal static class UnwrappingExtensions {
        public static AtomicProcessingPipelineConfiguration UnwrapEnvelopesWith(AtomicProcessingPipelineConfiguration configuration, IUnwrapEnvelopes unwrapEnvelopes) {
            configuration.ServiceCollection.AddSingleton(unwrapEnvelopes);
            return configuration;
        }
    }
}
