namespace MessageHandler.Runtime.AtomicProcessing;

/// <summary>
/// Marks a message handler; the messages it handles are given by its IHandle&lt;T&gt; interfaces.
/// </summary>
public interface IHandle
{
}
