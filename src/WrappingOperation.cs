namespace MessageHandler.Runtime.AtomicProcessing.Pipeline.Wrapping
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A message body with its headers, before or after unwrapping.
	/// </summary>
	public class WrappingOperation
	{
		public ReadOnlyMemory<byte> Body { get; set; }
		public IDictionary<string, string> Headers { get; set; }
	}
}
