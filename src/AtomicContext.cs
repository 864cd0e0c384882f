namespace MessageHandler.Runtime.AtomicProcessing
{
	/// <summary>
	/// The transport's context for one message, carried from the pump to the dispatcher.
	/// </summary>
	public class AtomicContext
	{
	}
}
