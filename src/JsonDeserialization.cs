/*
 * Reads the UTF-8 JSON body into the given type with System.Text.Json. A body of null gives null,
 * and malformed JSON throws JsonException.
 */
namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using System.Text.Json;

	/// <summary>
	/// Default deserializer, using System.Text.Json.
	/// </summary>
	internal class JsonDeserialization : IDeserializeMessages
	{
		public object Deserialize(ReadOnlyMemory<byte> body, Type messageType)
		{
			return JsonSerializer.Deserialize(body.Span, messageType);
		}
	}
}
