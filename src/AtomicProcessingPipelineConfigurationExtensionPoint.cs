namespace MessageHandler.Runtime.AtomicProcessing
{
	using ConfigurationSettings;

	/// <summary>
	/// Container object for advanced configuration.
	/// </summary>
	public class AtomicProcessingPipelineConfigurationExtensionPoint : SettingsRoot
	{
		/// <summary>
		/// Shares the configuration's settings, so values set through this point are visible to the
		/// pipeline.
		/// </summary>
		internal AtomicProcessingPipelineConfigurationExtensionPoint(AtomicProcessingPipelineConfiguration configuration)
			: base(configuration.Settings)
		{
			Configuration = configuration;
		}

		/// <summary>
		/// Atomic processing pipeline configuration
		/// </summary>
		internal AtomicProcessingPipelineConfiguration Configuration { get; }
	}
}
