// Stand-in for the message broker: the settings from which the pipeline creates its pump.
namespace InMemoryTransport
{
	using MessageHandler.Runtime.AtomicProcessing;
	using MessageHandler.Runtime.ConfigurationSettings;

	/// <summary>
	/// Pulls from the in-process queue named by EntityName.
	/// </summary>
	public class InMemoryQueueSettings : MessagePumpSettings
	{
		/// <summary>
		/// Deliveries after which a message that still asks for a retry is dead-lettered.
		/// </summary>
		public int MaxDeliveryCount { get; set; } = 10;

		internal override IPumpMessages Create(ISettings settings, IServiceProvider container)
		{
			return new InMemoryPump(InMemoryQueue.Named(EntityName), MaxDeliveryCount) { PumpSettings = this };
		}
	}
}
