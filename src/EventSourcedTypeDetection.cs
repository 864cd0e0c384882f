/*
 * Detects a message's type by parsing its JSON body, reading the string at Context.What, and
 * looking that name up in the registry. It returns null when Context is not an object or has no
 * What.
 */
using System.Text.Json;

namespace MessageHandler.Runtime.AtomicProcessing;

public class EventSourcedTypeDetection : IDetectMessageTypes
{
    public Type? DetectType(MessageProcessingContext context, MessageTypeRegistry registry)
    {
        string? messageName = null;
        
        using (var doc = JsonDocument.Parse(context.Body))
        {
            var root = doc.RootElement;
            
            var contextNode = root.EnumerateObject().FirstOrDefault(p => p.Name == "Context");
            
            if (contextNode.Value.ValueKind == JsonValueKind.Object)
            {
                var what = contextNode.Value.EnumerateObject().FirstOrDefault(p => p.Name == "What").Value;
                // A missing What yields a default property whose value kind is Undefined, so it
                // becomes no name instead of an exception.
                messageName = what.ValueKind != JsonValueKind.Undefined ? what.GetString() : null;
            }
        }
        
        return messageName != null ?  registry.Find(messageName) : null;
    }
}
