namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using System.Collections.Generic;
	using ConfigurationSettings;
	using Microsoft.Extensions.DependencyInjection;

	/// <summary>
	/// Atomic processing pipeline configuration.
	/// </summary>
	public class AtomicProcessingPipelineConfiguration : SettingsRoot
	{
		internal MessageHandler.Runtime.ConfigurationRoot ConfigurationRoot { get; private set; }
		internal IServiceCollection ServiceCollection { get; private set; }
		internal IList<MessagePumpSettings> PumpsToCreate { get; set; }
		internal IList<IPumpMessages> PumpsToStart { get; set; }
		internal PipelineSections PipelineSections { get; set; }
		internal PipelineSections RecoverySections { get; set; }
		internal PipelineSections AuditingSections { get; set; }

		/// <summary>
		/// Root registrations are added first and pipeline ones after, so a pipeline registration
		/// wins single-service resolution over a root one of the same type.
		/// </summary>
		internal IServiceProvider BuildServiceProvider()
		{
			var sc = new ServiceCollection();
			foreach (var serviceDescription in ConfigurationRoot.ServiceCollection)
			{
				sc.Add(serviceDescription);
			}

			foreach (var serviceDescriptor in ServiceCollection)
			{
				sc.Add(serviceDescriptor);
			}
			return sc.BuildServiceProvider();
		}
	}
}
