/*
 * Runs messages through a chain of pipeline sections fed by message pumps. Initialize resolves
 * each configured section from the container, compiles them into one delegate, builds pumps from
 * their settings and attaches the entrypoint and completion callbacks to every pump. Start and
 * Stop then run all pumps concurrently and wait for them, so Initialize has to run before Start
 * for the pumps to have a handler.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MessageHandler.Runtime.ConfigurationSettings;
using Microsoft.Extensions.DependencyInjection;

namespace MessageHandler.Runtime.AtomicProcessing {
    public partial class ProcessingPipeline : IPipeline, IManagePumps {
        public string Name { get; }
        public ISettings Settings { get; }

        /// <summary>
        /// Uses a fresh GUID string as the name, so each pipeline built this way gets a distinct
        /// name.
        /// </summary>
        public ProcessingPipeline() : this(Guid.NewGuid().ToString(), new Settings()) {
        }

        public PipelineSections PipelineSections { get; set; }

        public IList<MessagePumpSettings> PumpsToCreate { get; set; }

        public IList<IPumpMessages> PumpsToStart { get; set; }

        internal Func<MessageContext, Task> Entrypoint { get; set; }
        internal Func<Task> Completion { get; set; }

        public async Task Initialize(IServiceProvider container) {

            // An entrypoint assigned beforehand is kept and the sections are not compiled.
            if (Entrypoint == null) {

                var sections = new List<IPipelineSection>();

                foreach (var sectionSettings in PipelineSections) {
                    // Throws if a section type is not registered; sections keep the order of
                    // PipelineSections.
                    var section = (IPipelineSection)container.GetRequiredService(sectionSettings.Type);
                    sections.Add(section);
                }

                var processing = (Func<MessageProcessingContext, Task>)new PipelineSectionsCompiler().CompileSections(sections.ToArray());
                // Each message gets a new processing context copying the raw message, headers,
                // body, cancellation token and atomic context.
                Entrypoint = messageContext => {
                    var processingContext = new MessageProcessingContext {
                        Raw = messageContext.Raw,
                        Headers = messageContext.Headers,
                        Body = messageContext.Body,
                        CancellationToken = messageContext.CancellationToken,
                        AtomicContext = messageContext.AtomicContext
                    };

                    return processing(processingContext);
                };
            }

            // Created pumps are appended to PumpsToStart, so the loop below wires both supplied
            // and created pumps.
            foreach (var settings in PumpsToCreate)
                PumpsToStart.Add(settings.Create(Settings, container));

            foreach (var pump in PumpsToStart) {
                await pump.OnMessage(Entrypoint).ConfigureAwait(false);
                await pump.OnCompletion(Completion).ConfigureAwait(false);
            }
        }

        public Task Invoke(IProcessingContext context) {
            // Without an entrypoint, or for a context that is not a MessageContext, the call
            // completes at once without processing.
            if (Entrypoint != null && context is MessageContext messageContext && messageContext != null) {
                return Entrypoint(messageContext);
            }

            return Task.CompletedTask;
        }

        public async Task Start(ITrace trace, CancellationToken cancellation) {
            if (trace != null)
                await trace.Info($"starting {this.PumpsToStart.Count} message pumps").ConfigureAwait(false);

            var startTasks = new List<Task>();
            foreach (var pump in PumpsToStart) {
                if (trace != null)
                    await trace.Info($"Starting {pump.GetType()}").ConfigureAwait(false);

                // Pumps start concurrently; a failure in any start surfaces when Task.WhenAll is
                // awaited.
                startTasks.Add(pump.Start(cancellation));
            }

            await Task.WhenAll(startTasks).ConfigureAwait(false);
        }

        public async Task Stop(ITrace trace) {
            if (trace != null)
                await trace.Info($"Stopping {this.PumpsToStart.Count} message pumps").ConfigureAwait(false);

            var stopTasks = new List<Task>();
            foreach (var pump in PumpsToStart) {
                if (trace != null)
                    await trace.Info($"Stopping {pump.GetType()}").ConfigureAwait(false);

                // Stops run concurrently as well, and Stop returns only after every pump's stop
                // task finishes.
                stopTasks.Add(pump.Stop());
            }

            await Task.WhenAll(stopTasks).ConfigureAwait(false);
        }
    }
}
