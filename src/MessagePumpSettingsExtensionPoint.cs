/*
 * Passed to the PullMessagesFrom callback; whatever PumpSettings holds afterwards, null included,
 * is added to the pumps to create.
 */
namespace MessageHandler.Runtime.AtomicProcessing
{
	/// <summary>
	/// Container object for advanced configuration
	/// </summary>
	public class MessagePumpSettingsExtensionPoint : AtomicProcessingPipelineConfigurationExtensionPoint
	{
		internal MessagePumpSettings PumpSettings { get; set; }
		internal MessagePumpSettingsExtensionPoint(AtomicProcessingPipelineConfiguration configuration)
			: base(configuration)
		{
		}
	}
}
