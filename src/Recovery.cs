namespace MessageHandler.Runtime.AtomicProcessing
{
	using Microsoft.Extensions.DependencyInjection;

	/// <summary>
	/// Pipeline extensions.
	/// </summary>
	public static class Recovery
	{
		/// <summary>
		/// Adds a recovery policy for processing messages
		/// </summary>
		public static AtomicProcessingPipelineConfiguration RecoverFromFailuresWith(this AtomicProcessingPipelineConfiguration configuration, IRecoveryPolicy policy)
		{
			configuration.ServiceCollection
						 .AddSingleton(policy);
			
			return configuration;
		}
	}
}
