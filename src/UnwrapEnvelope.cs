/*
 * Pipeline step that copies the context's body and headers into a wrapping operation and lets the
 * configured unwrapper transform it. It then writes the resulting body and headers back onto the
 * context and continues with the next step.
 */
using System.Threading.Tasks;
using MessageHandler.Runtime.AtomicProcessing.Pipeline.Wrapping;

namespace MessageHandler.Runtime.AtomicProcessing;

internal class UnwrapEnvelope : PipelineSection<MessageProcessingContext>
{
    private readonly IUnwrapEnvelopes _unwrapper;

    public UnwrapEnvelope(IUnwrapEnvelopes unwrapper)
    {
        _unwrapper = unwrapper;
    }
    
    public override Task Invoke(MessageProcessingContext context, Func<Task> next)
    {
        var toUnwrap=new WrappingOperation()
        {
            Body = context.Body,
            Headers = context.Headers
        };
        
        var unwrapped = _unwrapper.Unwrap(toUnwrap);
        
        context.Body = unwrapped.Body;
        context.Headers = unwrapped.Headers!;
        
        return next();
    }
}
