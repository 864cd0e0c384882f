using Microsoft.Extensions.DependencyInjection;

namespace MessageHandler.Runtime.AtomicProcessing
{
	/// <summary>
	/// Pipeline extensions.
	/// </summary>
	public static class Deserialization
	{
		/// <summary>
		/// Changes the way messages are deserialized.
		/// <para>The default uses System.Text.Json</para>
		/// </summary>
		public static AtomicProcessingPipelineConfiguration DeserializeMessagesWith(this AtomicProcessingPipelineConfiguration configuration, IDeserializeMessages deserializeMessages)
		{
			// Registered as a singleton; the last call wins single-service resolution.
			configuration.ServiceCollection.AddSingleton(deserializeMessages);

			return configuration;
		}
	}
}
