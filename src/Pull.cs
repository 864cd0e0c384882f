namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;

	/// <summary>
	/// Pipeline extensions.
	/// </summary>
	public static class Pull
	{
		/// <summary>
		/// Configures to pull messages from a queue, topic or subscription.
		/// </summary>
		public static AtomicProcessingPipelineConfiguration PullMessagesFrom(this AtomicProcessingPipelineConfiguration configuration, Action<MessagePumpSettingsExtensionPoint> pumpSettingsConfiguration)
		{
			// The callback runs right away, and its PumpSettings is captured once it returns.
			var extensionPoint = new MessagePumpSettingsExtensionPoint(configuration);
			pumpSettingsConfiguration(extensionPoint);
			configuration.PumpsToCreate.Add(extensionPoint.PumpSettings);

			return configuration;
		}
		/// <summary>
		/// Configures to pull messages with the given message pump.
		/// </summary>
		public static AtomicProcessingPipelineConfiguration PullMessagesFrom(this AtomicProcessingPipelineConfiguration configuration, IPumpMessages pump)
		{
			// A prebuilt pump skips creation and is wired during Initialize like the created ones.
			configuration.PumpsToStart.Add(pump);

			return configuration;
		}
	}
}
