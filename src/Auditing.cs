namespace MessageHandler.Runtime.AtomicProcessing
{
	using Microsoft.Extensions.DependencyInjection;

	/// <summary>
	/// Pipeline extensions
	/// </summary>
	public static class Auditing
	{
		/// <summary>
		/// Adds an auditing policy for processing messages
		/// </summary>
		public static AtomicProcessingPipelineConfiguration AuditWith(this AtomicProcessingPipelineConfiguration configuration, IAuditingPolicy policy)
		{
			// Registered as a singleton IAuditingPolicy. With several calls, the last registration
			// is the one resolved as a single service.
			configuration.ServiceCollection
						 .AddSingleton(policy);
			
			return configuration;
		}
	}
}
