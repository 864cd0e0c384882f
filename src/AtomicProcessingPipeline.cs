/*
 * Builds three delegate chains (message, audit, recovery) from configured section types resolved
 * from one service provider, hands them to every message pump, and then starts or stops those
 * pumps together. Initialize must run before Start, because pumps receive their callbacks there,
 * and Invoke throws until Entrypoint exists. Pumps built from PumpsToCreate are appended to the
 * configuration's PumpsToStart list. That list is the state shared by Initialize, Start and Stop.
 */
using MessageHandler.Runtime.AtomicProcessing.Pipeline.Wrapping;
using System.Threading;
using System.Threading.Tasks;

namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using System.Collections.Generic;
	using Microsoft.Extensions.DependencyInjection;
	using Microsoft.Extensions.Logging;

	public class AtomicProcessingPipeline : IPipeline
	{
		public string Name { get; }
		public AtomicProcessingPipelineConfiguration Configuration { get; }
		/// <summary>
		/// Defaults to a no-op, so each pump gets a non-null completion callback even when none is
		/// set.
		/// </summary>
		internal Func<Task> Completion { get; set; } = () => Task.CompletedTask;
		
		public AtomicProcessingPipeline(string name, AtomicProcessingPipelineConfiguration configuration)
		{
			Name = name;
			Configuration = configuration;
		}

		/// <summary>
		/// The Initialize* methods build a chain only while its property is null, so a delegate
		/// assigned beforehand is kept as is.
		/// </summary>
		internal Func<MessageContext, Task> Entrypoint { get; set; }
		internal Func<AuditingContext, Task> Auditingpoint { get; set; }
		internal Func<RecoveryContext, Task> Recoverypoint { get; set; }
		
		public async Task Initialize()
		{
			// One provider is built per call, and all three chains resolve their sections from it.
			var container = Configuration.BuildServiceProvider();
			InitializeEntrypoint(container);
			InitializeAuditingpoint(container);
			InitializeRecoverypoint(container);
			
			// Pumps created from settings join pumps added directly, so the loop below wires both
			// kinds.
			foreach (var pumpSettings in Configuration.PumpsToCreate)
			{
				Configuration.PumpsToStart.Add(pumpSettings.Create(Configuration.Settings, container));
			}

			foreach (var pump in Configuration.PumpsToStart)
			{
				// Each pump receives the same four callbacks, registered one after another in this
				// order.
				await pump.OnMessage(Entrypoint)
						  .ConfigureAwait(false);
				await pump.OnAudit(Auditingpoint)
						  .ConfigureAwait(false);
				await pump.OnError(Recoverypoint)
						  .ConfigureAwait(false);
				await pump.OnCompletion(Completion)
						  .ConfigureAwait(false);
			}
		}

		void InitializeEntrypoint(IServiceProvider container)
		{
			if (Entrypoint == null)
			{
				var sections = new List<IPipelineSection>();

				foreach (var sectionSetting in Configuration.PipelineSections)
				{
					// GetRequiredService throws if the section type is not registered; the
					// configuration registers its default sections as transient.
					var instance = (IPipelineSection)container.GetRequiredService(sectionSetting.Type);

					sections.Add(instance);
				}

				// The cast throws InvalidCastException if the compiled delegate does not take
				// MessageProcessingContext.
				var section = (Func<MessageProcessingContext, Task>)new PipelineSectionsCompiler().CompileSections(sections.ToArray());

				// Adapts the pump's MessageContext to a MessageProcessingContext per message;
				// MessageType is not copied and starts out null.
				Entrypoint = messageContext =>
				{
					var processingContext = new MessageProcessingContext
					{
						Raw = messageContext.Raw,
						Headers = messageContext.Headers,
						Body = messageContext.Body,
						CancellationToken = messageContext.CancellationToken,
						AtomicContext = messageContext.AtomicContext,
					};
					
					return section(processingContext);
				};
			}
		}
		
		void InitializeAuditingpoint(IServiceProvider container)
		{
			if (Auditingpoint == null)
			{
				var sections = new List<IPipelineSection>();

				foreach (var sectionSetting in Configuration.AuditingSections)
				{
					var instance = (IPipelineSection)container.GetRequiredService(sectionSetting.Type);

					sections.Add(instance);
				}

				var section = (Func<AuditingContext, Task>)new PipelineSectionsCompiler().CompileSections(sections.ToArray());

				// Audit contexts are passed through unchanged, with no adaptation step.
				Auditingpoint = auditContext => section(auditContext);
			}
		}
		
		void InitializeRecoverypoint(IServiceProvider container)
		{
			if (Recoverypoint == null)
			{
				var sections = new List<IPipelineSection>();

				foreach (var sectionSetting in Configuration.RecoverySections)
				{
					var instance = (IPipelineSection)container.GetRequiredService(sectionSetting.Type);

					sections.Add(instance);
				}

				var section = (Func<RecoveryContext, Task>)new PipelineSectionsCompiler().CompileSections(sections.ToArray());

				Recoverypoint = errorContext => section(errorContext);
			}
		}

		/// <summary>
		/// Throws the same InvalidOperationException both before Initialize and for any context
		/// that is not a MessageContext.
		/// </summary>
		public Task Invoke(IProcessingContext context)
		{
			if (Entrypoint != null && context is MessageContext messageContext)
			{
				return Entrypoint(messageContext);
			}

			throw new InvalidOperationException("Receiving pipeline invoked before initialization");
		}

		public async Task Start(ILogger logger, CancellationToken cancellation)
		{
			logger?.LogInformation("starting {count} message pumps", Configuration.PumpsToStart.Count);
			var receiverTasks = new List<Task>();
			foreach (var pump in Configuration.PumpsToStart)
			{
				logger?.LogInformation("Starting {pump}", pump.GetType());
				// All Start calls are issued before awaiting, so the pumps start concurrently;
				// WhenAll surfaces a failure only after every task finishes.
				receiverTasks.Add(pump.Start(cancellation));
			}

			await Task.WhenAll(receiverTasks)
					  .ConfigureAwait(false);
		}

		public async Task Stop(ILogger logger)
		{
			logger?.LogInformation("Stopping {count} message pumps", Configuration.PumpsToStart.Count);
			var stopTasks = new List<Task>();
			foreach (var pump in Configuration.PumpsToStart)
			{
				logger?.LogInformation("Stopping {pump}", pump.GetType());
				// Stop calls are issued together in the same way, and the method completes when
				// every pump has stopped.
				stopTasks.Add(pump.Stop());
			}

			await Task.WhenAll(stopTasks)
					  .ConfigureAwait(false);
		}
	}
}
