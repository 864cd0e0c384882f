/*
 * Holds a pipeline's section lists, its pump lists and its own service collection, which the
 * constructor fills with default sections and services. BuildServiceProvider merges the root's
 * services first and this collection's second. A single-service lookup in
 * Microsoft.Extensions.DependencyInjection returns the last registration, so this pipeline's
 * registrations win over the root's, and calls made after the constructor win over the defaults.
 */
namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using System.Collections.Generic;
	using ConfigurationSettings;
	using Microsoft.Extensions.DependencyInjection;
	using Microsoft.Extensions.DependencyInjection.Extensions;

	/// <summary>
	/// Atomic processing pipeline configuration.
	/// </summary>
	public class AtomicProcessingPipelineConfiguration : SettingsRoot
	{
		internal MessageHandler.Runtime.ConfigurationRoot ConfigurationRoot { get; private set; }
		internal IServiceCollection ServiceCollection { get; private set; }
		/// <summary>
		/// Settings here become pumps during Initialize; PumpsToStart holds pumps that are ready to
		/// be wired and started.
		/// </summary>
		internal IList<MessagePumpSettings> PumpsToCreate { get; set; }
		internal IList<IPumpMessages> PumpsToStart { get; set; }
		internal PipelineSections PipelineSections { get; set; }
		internal PipelineSections RecoverySections { get; set; }
		internal PipelineSections AuditingSections { get; set; }

		/// <summary>
		/// Sets up the default sections and services; the caller's later registrations win.
		/// </summary>
		public AtomicProcessingPipelineConfiguration(MessageHandler.Runtime.ConfigurationRoot configurationRoot)
		{
			ConfigurationRoot = configurationRoot;
			ServiceCollection = new ServiceCollection();
			PumpsToCreate = new List<MessagePumpSettings>();
			PumpsToStart = new List<IPumpMessages>();
			// List order is chain order: unwrap, resolve type, deserialize, invoke handlers,
			// dispatch.
			PipelineSections = new PipelineSections
			{
				new(typeof(UnwrapEnvelope)),
				new(typeof(MessageTypeResolution)),
				new(typeof(DeserializeMessages)),
				new(typeof(InvokeHandlers)),
				new(typeof(InvokeDispatcher)),
			};
			AuditingSections = new PipelineSections { new(typeof(InvokeAuditingPipeline)) };
			RecoverySections = new PipelineSections { new(typeof(InvokeRecoveryPolicy)) };

			// Each section type is registered as transient because the pipeline resolves sections
			// by type with GetRequiredService.
			foreach (var section in PipelineSections.Concat(AuditingSections).Concat(RecoverySections))
			{
				ServiceCollection.AddTransient(section.Type);
			}
			ServiceCollection.AddSingleton<IUnwrapEnvelopes, NoUnwrapping>();
			ServiceCollection.AddSingleton<IDetectMessageTypes, HeaderBasedTypeDetection>();
			ServiceCollection.AddSingleton<IDeserializeMessages, JsonDeserialization>();
			ServiceCollection.AddSingleton<HandlerInvocationRegistry>();
			// Built on first resolve, so it reads the types of the caller's DetectType calls.
			ServiceCollection.AddSingleton(_ => new MessageTypeRegistry(this));
		}

		internal IServiceProvider BuildServiceProvider()
		{
			// A fresh collection per call leaves both source collections unchanged.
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
