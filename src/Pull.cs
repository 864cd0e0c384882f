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
			var stage = new MessagePumpSettingsExtensionPoint(configuration);
			pumpSettingsConfiguration(stage);
			configuration.PumpsToCreate.Add(stage.PumpSettings);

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
