/*
 * Tests the atomic processing pipeline by invoking it directly with a MessageContext, with no pump
 * involved. Each test builds a configuration on a ConfigurationRoot whose Recorder serves two
 * roles: handlers record what they received into it, and, as the IDispatchMessages, it captures
 * what they sent. The Invoke helper creates and initializes a new pipeline per call and passes a
 * type header plus a Tenant header. The tests cover header and token flow, type detection, custom
 * unwrapping and deserialization, null bodies, handler failures, and calling Invoke before
 * Initialize.
 */
namespace MessageHandler.Runtime.AtomicProcessing.Tests
{
	using System.Text;
	using MessageHandler.Runtime.AtomicProcessing.Pipeline.Wrapping;
	using Microsoft.Extensions.DependencyInjection;
	using Xunit;

	public class PipelineTests
	{
		readonly ConfigurationRoot _root = new();
		readonly Recorder _recorder = new();

		public PipelineTests()
		{
			// The same Recorder instance is registered twice: by its class, for handler
			// constructors such as OrderHandler's, and as the dispatcher, so sends land in
			// Dispatched.
			_root.ServiceCollection.AddSingleton(_recorder);
			_root.ServiceCollection.AddSingleton<IDispatchMessages>(_recorder);
		}

		/// <summary>
		/// Each call gets its own pipeline built from the configuration. The body is encoded as
		/// UTF-8, and the token is set on the context so tests can check that it reaches the
		/// dispatcher.
		/// </summary>
		async Task Invoke(AtomicProcessingPipelineConfiguration configuration, string type, string body, CancellationToken token = default)
		{
			var pipeline = new AtomicProcessingPipeline("test", configuration);
			await pipeline.Initialize();
			var headers = new Dictionary<string, string> { ["MessageHandler.Type"] = type, ["Tenant"] = "t1" };
			await pipeline.Invoke(new MessageContext(headers, Encoding.UTF8.GetBytes(body)) { CancellationToken = token });
		}

		[Fact]
		public async Task HandlerGetsMessageAndHeadersAndItsSendsReachTheDispatcherWithTheMessageToken()
		{
			var configuration = new AtomicProcessingPipelineConfiguration(_root).DetectType<OrderPlaced>().HandleMessagesWith<OrderHandler>();
			using var cts = new CancellationTokenSource();

			// The JSON Id "7" fills OrderPlaced.Id; the handler echoes it into an OrderConfirmed.
			await Invoke(configuration, typeof(OrderPlaced).FullName, "{\"Id\":\"7\"}", cts.Token);

			var handled = Assert.Single(_recorder.Handled);
			Assert.Equal("7", ((OrderPlaced)handled.Message).Id);
			Assert.Equal("t1", handled.Headers["Tenant"]);
			var dispatched = Assert.Single(_recorder.Dispatched);
			Assert.Equal("7", Assert.IsType<OrderConfirmed>(Assert.Single(dispatched.Messages)).Id);
			// The dispatcher receives the MessageContext's own token, not a default one.
			Assert.Equal(cts.Token, dispatched.Token);
		}

		[Fact]
		public async Task HandlerInstanceWithTwoInterfacesHandlesBothTypes()
		{
			var configuration = new AtomicProcessingPipelineConfiguration(_root)
				.DetectType<OrderPlaced>().DetectType<OrderCancelled>()
				.HandleMessagesWith(new TwoTypeHandler(_recorder));

			// Simple type names are enough here because both types were registered with
			// DetectType.
			await Invoke(configuration, nameof(OrderPlaced), "{\"Id\":\"1\"}");
			await Invoke(configuration, nameof(OrderCancelled), "{\"Id\":\"2\"}");

			// Both messages reach the single handler instance given to HandleMessagesWith, in the
			// order they were invoked.
			Assert.Collection(_recorder.Handled, h => Assert.IsType<OrderPlaced>(h.Message), h => Assert.IsType<OrderCancelled>(h.Message));
		}

		[Fact]
		public async Task TypesAreDetectedByFullAndSimpleNameAndInAssemblies()
		{
			var byType = new AtomicProcessingPipelineConfiguration(_root).DetectType<OrderPlaced>().HandleMessagesWith<OrderHandler>();
			var byAssembly = new AtomicProcessingPipelineConfiguration(_root).DetectTypesInAssembly(typeof(OrderPlaced).Assembly).HandleMessagesWith<OrderHandler>();

			// The same type is found three ways: by full name and by simple name when registered
			// alone, and by simple name when the whole test assembly is registered.
			await Invoke(byType, typeof(OrderPlaced).FullName, "{\"Id\":\"1\"}");
			await Invoke(byType, nameof(OrderPlaced), "{\"Id\":\"2\"}");
			await Invoke(byAssembly, nameof(OrderPlaced), "{\"Id\":\"3\"}");

			Assert.Equal(new[] { "1", "2", "3" }, _recorder.Handled.Select(h => ((OrderPlaced)h.Message).Id));
		}

		[Fact]
		public async Task EventSourcedTypeDetectionReadsTheTypeFromTheBody()
		{
			var configuration = new AtomicProcessingPipelineConfiguration(_root)
				.DetectTypesWith(new EventSourcedTypeDetection()).DetectType<OrderPlaced>().HandleMessagesWith<OrderHandler>();

			// The type header "ignored" plays no part; only Context.What in the body names the
			// type.
			await Invoke(configuration, "ignored", "{\"Context\":{\"What\":\"OrderPlaced\"},\"Id\":\"5\"}");
			// This body has Who instead of What, so no type is found and no handler runs; only Id
			// 5 gets recorded.
			await Invoke(configuration, "ignored", "{\"Context\":{\"Who\":\"OrderPlaced\"},\"Id\":\"6\"}");

			Assert.Equal("5", ((OrderPlaced)Assert.Single(_recorder.Handled).Message).Id);
		}

		[Fact]
		public async Task UnknownTypeRunsNoHandler()
		{
			var configuration = new AtomicProcessingPipelineConfiguration(_root).DetectType<OrderPlaced>().HandleMessagesWith<OrderHandler>();

			// An unknown type ends processing quietly: Invoke completes without throwing and no
			// handler runs.
			await Invoke(configuration, "Unknown", "{\"Id\":\"1\"}");

			Assert.Empty(_recorder.Handled);
		}

		[Fact]
		public async Task CallersUnwrapperAndDeserializerAreUsed()
		{
			// The unwrapper drops the first byte and replaces the headers, so the "wrapped" header
			// never reaches detection. The body "xinner" becomes "inner", typed OrderPlaced.
			var configuration = new AtomicProcessingPipelineConfiguration(_root)
				.UnwrapEnvelopesWith(new Unwrapper(w => new WrappingOperation { Body = w.Body.Slice(1), Headers = new Dictionary<string, string> { ["MessageHandler.Type"] = nameof(OrderPlaced) } }))
				.DeserializeMessagesWith(new Deserializer((body, type) => new OrderPlaced { Id = Encoding.UTF8.GetString(body.Span) }))
				.DetectType<OrderPlaced>().HandleMessagesWith<OrderHandler>();

			await Invoke(configuration, "wrapped", "xinner");

			Assert.Equal("inner", ((OrderPlaced)Assert.Single(_recorder.Handled).Message).Id);
		}

		[Fact]
		public async Task NullDeserializationRunsNoHandler()
		{
			var configuration = new AtomicProcessingPipelineConfiguration(_root).DetectType<OrderPlaced>().HandleMessagesWith<OrderHandler>();

			// The JSON literal null deserializes to null, which stops the message before any
			// handler or dispatch.
			await Invoke(configuration, nameof(OrderPlaced), "null");

			Assert.Empty(_recorder.Handled);
			Assert.Empty(_recorder.Dispatched);
		}

		[Fact]
		public async Task HandlerExceptionLeavesInvokeAndNothingIsDispatched()
		{
			var configuration = new AtomicProcessingPipelineConfiguration(_root)
				.DetectType<OrderPlaced>().HandleMessagesWith<OrderHandler>().HandleMessagesWith<ThrowingHandler>();

			await Assert.ThrowsAsync<InvalidOperationException>(() => Invoke(configuration, nameof(OrderPlaced), "{\"Id\":\"1\"}"));

			Assert.Single(_recorder.Handled);
			Assert.Empty(_recorder.Dispatched);
		}

		[Fact]
		public async Task InvokeBeforeInitializeThrows()
		{
			var pipeline = new AtomicProcessingPipeline("test", new AtomicProcessingPipelineConfiguration(_root));

			// The context has empty headers and a default body; the call must fail before reading
			// them.
			await Assert.ThrowsAsync<InvalidOperationException>(() => pipeline.Invoke(new MessageContext(new(), default)));
		}

		public class OrderPlaced
		{
			public string Id { get; set; }
		}

		public class OrderCancelled
		{
			public string Id { get; set; }
		}

		public class OrderConfirmed
		{
			public string Id { get; set; }
		}

		public class Recorder : IDispatchMessages
		{
			public List<(object Message, IReadOnlyDictionary<string, string> Headers)> Handled { get; } = new();
			/// <summary>
			/// Keeps one entry per Dispatch call, with its messages copied into a list, so tests
			/// can count calls and read what each one carried.
			/// </summary>
			public List<(List<object> Messages, CancellationToken Token)> Dispatched { get; } = new();

			public Task Dispatch(IEnumerable<object> messages, IDictionary<string, string> headers, AtomicContext atomicContext, CancellationToken cancellationToken)
			{
				Dispatched.Add((messages.ToList(), cancellationToken));
				return Task.CompletedTask;
			}
		}

		/// <summary>
		/// Given only as a type to HandleMessagesWith, so the pipeline must supply the Recorder
		/// from the registrations made in the test constructor.
		/// </summary>
		public class OrderHandler(Recorder recorder) : IHandle<OrderPlaced>
		{
			public Task Handle(OrderPlaced message, IHandlerContext context)
			{
				recorder.Handled.Add((message, context.Headers));
				return context.SendAsync(new OrderConfirmed { Id = message.Id });
			}
		}

		public class ThrowingHandler : IHandle<OrderPlaced>
		{
			public Task Handle(OrderPlaced message, IHandlerContext context)
			{
				throw new InvalidOperationException("rejected");
			}
		}

		/// <summary>
		/// One instance implements IHandle for two message types; the pipeline selects the Handle
		/// overload by the detected type.
		/// </summary>
		public class TwoTypeHandler(Recorder recorder) : IHandle<OrderPlaced>, IHandle<OrderCancelled>
		{
			public Task Handle(OrderPlaced message, IHandlerContext context)
			{
				recorder.Handled.Add((message, context.Headers));
				return Task.CompletedTask;
			}

			public Task Handle(OrderCancelled message, IHandlerContext context)
			{
				recorder.Handled.Add((message, context.Headers));
				return Task.CompletedTask;
			}
		}

		/// <summary>
		/// Adapters that let a test pass a lambda where the configuration expects an
		/// IUnwrapEnvelopes or an IDeserializeMessages.
		/// </summary>
		class Unwrapper(Func<WrappingOperation, WrappingOperation> unwrap) : IUnwrapEnvelopes
		{
			public WrappingOperation Unwrap(WrappingOperation toUnwrap) => unwrap(toUnwrap);
		}

		class Deserializer(Func<ReadOnlyMemory<byte>, Type, object> deserialize) : IDeserializeMessages
		{
			public object Deserialize(ReadOnlyMemory<byte> body, Type messageType) => deserialize(body, messageType);
		}
	}
}
