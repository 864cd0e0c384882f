/*
 * Registers the given envelope unwrapper instance as a singleton IUnwrapEnvelopes service and
 * returns the configuration for chaining.
 */
using Microsoft.Extensions.DependencyInjection;

namespace MessageHandler.Runtime.AtomicProcessing;

public static class Unwrapping
{
    public static AtomicProcessingPipelineConfiguration UnwrapEnvelopesWith(this AtomicProcessingPipelineConfiguration configuration, IUnwrapEnvelopes unwrapEnvelopes)
    {
        configuration.ServiceCollection.AddSingleton(unwrapEnvelopes);
        
        return configuration;
    }
}
