/*
 * Contract that resolves a message's type from its context and the registry; null means it was not
 * detected.
 */
using System;

namespace MessageHandler.Runtime.AtomicProcessing;

public interface IDetectMessageTypes
{
    Type? DetectType(MessageProcessingContext context, MessageTypeRegistry registry);
}
