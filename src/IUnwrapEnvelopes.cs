using MessageHandler.Runtime.AtomicProcessing.Pipeline.Wrapping;

namespace MessageHandler.Runtime.AtomicProcessing {
    public interface IUnwrapEnvelopes {
        /// <summary>
        /// Returns the unwrapped body and headers, which replace those on the context.
        /// </summary>
        WrappingOperation Unwrap(WrappingOperation toUnwrap);
    }
}
