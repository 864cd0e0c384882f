/*
 * Detects a message's type from the MessageHandler.Type header through the registry; it returns
 * null when headers, that key or its value are absent.
 */
namespace MessageHandler.Runtime.AtomicProcessing;

internal class HeaderBasedTypeDetection : IDetectMessageTypes
{
    public Type? DetectType(MessageProcessingContext context, MessageTypeRegistry registry)
    {
        if (context.Headers != null && context.Headers.TryGetValue("MessageHandler.Type", out var messageName))
        {
            return messageName != null ?  registry.Find(messageName) : null;
        }

        return null;
    }
}
