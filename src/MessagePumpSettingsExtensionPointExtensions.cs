/*
 * Adds message pumps to a pipeline, either as settings filled in by a callback or as a ready pump
 * instance.
 */
using System;

namespace MessageHandler.Runtime.AtomicProcessing {
    public static class MessagePumpSettingsExtensionPointExtensions {
        public static AtomicProcessingPipelineConfiguration PullMessagesFrom(this AtomicProcessingPipelineConfiguration configuration, Action<MessagePumpSettingsExtensionPoint> pumpSettingsConfiguration) {
            var extensionPoint = new MessagePumpSettingsExtensionPoint(configuration);
            // The callback fills in the extension point's PumpSettings before they are queued.
            pumpSettingsConfiguration(extensionPoint);

            // When the pipeline does not implement IManagePumps, nothing is queued and the
            // configuration comes back unchanged.
            if (configuration.Pipeline is IManagePumps pipeline)
                pipeline.PumpsToCreate.Add(extensionPoint.PumpSettings);

            return configuration;
        }

        public static AtomicProcessingPipelineConfiguration PullMessagesFrom(this AtomicProcessingPipelineConfiguration configuration, IPumpMessages pump) {

            if (configuration.Pipeline is IManagePumps pipeline)
                pipeline.PumpsToStart.Add(pump);

            return configuration;
        }
    }
}
