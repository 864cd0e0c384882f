/*
 * Lets a handler send one message or many, optionally with extra headers, and exposes a read-only
 * header dictionary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MessageHandler.Runtime.AtomicProcessing;

public interface IHandlerContext
{
    Task SendAsync(object message);
    Task SendAsync(object message, IDictionary<string,string> headers);

    Task SendAsync(IEnumerable<object> messages);
    Task SendAsync(IEnumerable<object> messages, IDictionary<string,string> headers);
    
    IReadOnlyDictionary<string, string> Headers { get; }
}
