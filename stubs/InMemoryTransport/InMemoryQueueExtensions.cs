// Stand-in for the message broker: lets PullMessagesFrom pull from an in-process queue.
namespace InMemoryTransport
{
	using MessageHandler.Runtime.AtomicProcessing;

	/// <summary>
	/// Pump settings extensions.
	/// </summary>
	public static class InMemoryQueueExtensions
	{
		/// <summary>
		/// Pulls messages from the in-process queue with the given name.
		/// </summary>
		public static void InMemoryQueue(this MessagePumpSettingsExtensionPoint extensionPoint, string name, int maxDeliveryCount = 10)
		{
			extensionPoint.PumpSettings = new InMemoryQueueSettings { EntityName = name, MaxDeliveryCount = maxDeliveryCount };
		}
	}
}
