/*
 * Pipeline step that asks the configured detector for the message's type and stores it on the
 * context before passing control on. When no type is found, it logs a warning and stops processing
 * for that message.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace MessageHandler.Runtime.AtomicProcessing;

internal class MessageTypeResolution : PipelineSection<MessageProcessingContext>
{
    private readonly MessageTypeRegistry _messageTypes;
    private readonly IDetectMessageTypes _messageTypeDetection;
    private readonly ILogger? _logger;

    public MessageTypeResolution(MessageTypeRegistry messageTypes, IDetectMessageTypes messageTypeDetection, ILogger<MessageTypeResolution>? logger = null)
    {
        _messageTypes = messageTypes;
        _messageTypeDetection = messageTypeDetection;
        _logger = logger;
    }

    public override Task Invoke(MessageProcessingContext context, Func<Task> next)
    {
        
        var messageType = _messageTypeDetection.DetectType(context, _messageTypes);
        if (messageType != null)
        {
            context.MessageType = messageType;
            return next();
        }
        
        _logger?.LogWarning("Could not detected type of message");
        // Returning without calling next means the later sections never run for this message.
        return Task.CompletedTask;
    }
}
