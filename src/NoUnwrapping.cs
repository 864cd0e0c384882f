/*
 * Unwrapper that leaves messages untouched and returns the same operation it was given.
 */
using MessageHandler.Runtime.AtomicProcessing.Pipeline.Wrapping;

namespace MessageHandler.Runtime.AtomicProcessing;

internal class NoUnwrapping : IUnwrapEnvelopes
{
    public WrappingOperation Unwrap(WrappingOperation toUnwrap)
    {
        return toUnwrap;
    }
}
