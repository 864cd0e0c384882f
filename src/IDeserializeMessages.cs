namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;

	/// <summary>
	/// Turns a message body into an instance of the detected type; null stops the message.
	/// </summary>
	public interface IDeserializeMessages
	{
		object Deserialize(ReadOnlyMemory<byte> body, Type messageType);
	}
}
