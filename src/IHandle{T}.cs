/*
 * Handler contract for messages of type T; because T is contravariant, a handler of a base type
 * also accepts derived messages.
 */
using System.Threading.Tasks;

namespace MessageHandler.Runtime.AtomicProcessing;

public interface IHandle<in T> : IHandle
{
    public Task Handle(T message, IHandlerContext context);
}
