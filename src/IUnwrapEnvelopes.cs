namespace MessageHandler.Runtime.AtomicProcessing {
    public interface IUnwrapEnvelopes {
        /// <summary>
        /// Works on the context in place, since it returns nothing.
        /// </summary>
        void Unwrap(MessageProcessingContext context);
    }
}
