/*
 * Tests the pipeline end to end through the in-memory pump. Each test sends orders to a queue with
 * a fresh GUID name and runs a pipeline until that queue is empty. It then checks the
 * confirmations queue, the policy's records or the dead letters. The GUID names keep the static,
 * process-wide named queues of different tests apart.
 */
namespace MessageHandler.Runtime.AtomicProcessing.Tests
{
	using System.Text;
	using InMemoryTransport;
	using Microsoft.Extensions.DependencyInjection;
	using Xunit;
	using static PipelineTests;

	public class PumpTests
	{
		readonly ConfigurationRoot _root = new();
		readonly InMemoryQueue _queue = InMemoryQueue.Named(Guid.NewGuid().ToString());
		readonly string _confirmations = Guid.NewGuid().ToString();

		public PumpTests()
		{
			// The Recorder is registered only because OrderHandler's constructor needs one; these
			// tests read their results from queues and policies instead.
			_root.ServiceCollection.AddSingleton(new Recorder());
			_root.ServiceCollection.AddSingleton<IDispatchMessages>(new InMemoryDispatcher(_confirmations));
		}

		AtomicProcessingPipelineConfiguration Configure()
		{
			return new AtomicProcessingPipelineConfiguration(_root)
				.PullMessagesFrom(p => p.InMemoryQueue(_queue.Name))
				.DetectType<OrderPlaced>();
		}

		/// <summary>
		/// Messages are sent before the pipeline starts. WhenEmpty then waits until each one,
		/// including its retries, has been settled before Stop ends receiving.
		/// </summary>
		async Task Run(AtomicProcessingPipelineConfiguration configuration, params string[] ids)
		{
			foreach (var id in ids)
			{
				_queue.Send(new Dictionary<string, string> { ["MessageHandler.Type"] = nameof(OrderPlaced) }, Encoding.UTF8.GetBytes($"{{\"Id\":\"{id}\"}}"));
			}
			var pipeline = new AtomicProcessingPipeline("test", configuration);
			await pipeline.Initialize();
			await pipeline.Start(null, CancellationToken.None);
			await _queue.WhenEmpty();
			await pipeline.Stop(null);
		}

		[Fact]
		public async Task PulledMessageReachesItsHandlerAndItsSendsReachTheDispatchersQueue()
		{
			await Run(Configure().HandleMessagesWith<OrderHandler>(), "9");

			Assert.True(InMemoryQueue.Named(_confirmations).TryReceive(out var confirmation));
			// The dispatcher sets the type header to the full name of the sent message's type and
			// serializes the message as JSON.
			Assert.Equal(typeof(OrderConfirmed).FullName, confirmation.Headers["MessageHandler.Type"]);
			Assert.Equal("{\"Id\":\"9\"}", Encoding.UTF8.GetString(confirmation.Body.Span));
		}

		[Fact]
		public async Task AuditingPolicyReceivesEachProcessedMessage()
		{
			var policy = new Policy();

			await Run(Configure().HandleMessagesWith<OrderHandler>().AuditWith(policy), "1", "2");

			Assert.Equal(new[] { "{\"Id\":\"1\"}", "{\"Id\":\"2\"}" }, policy.Audited.Select(c => Encoding.UTF8.GetString(c.Body.Span)));
		}

		[Fact]
		public async Task FailedMessageIsRetriedWithAHigherDeliveryCountThenDeadLettered()
		{
			// The first failure, on delivery 1, asks for a retry; the second, on delivery 2, asks
			// for a dead letter.
			var policy = new Policy(RecoveryResult.RetryRequired, RecoveryResult.DeadLetterRequired);

			await Run(Configure().HandleMessagesWith<ThrowingHandler>().AuditWith(policy).RecoverFromFailuresWith(policy), "3");

			// The retried message is received again, raising DeliveryCount from 1 to 2. The dead
			// letter keeps that count, and a failed delivery is never audited.
			Assert.Equal(new[] { 1, 2 }, policy.Failures.Select(c => c.DeliveryCount));
			Assert.All(policy.Failures, c => Assert.IsType<InvalidOperationException>(c.Exception));
			Assert.Equal(2, Assert.Single(_queue.DeadLetters).DeliveryCount);
			Assert.Empty(policy.Audited);
		}

		class Policy(params RecoveryResult[] results) : IAuditingPolicy, IAuditingAction, IRecoveryPolicy, IRecoveryAction
		{
			public List<AuditingContext> Audited { get; } = new();
			public List<RecoveryContext> Failures { get; } = new();

			public IAuditingAction DetermineAuditingAction(AuditingContext context) => this;

			public IRecoveryAction DetermineRecoveryAction(RecoveryContext context) => this;

			public Task Audit(AuditingContext context)
			{
				Audited.Add(context);
				return Task.CompletedTask;
			}

			public Task<RecoveryResult> Recover(RecoveryContext context)
			{
				Failures.Add(context);
				// Returns the results in call order, so the nth failure gets results[n-1]; a
				// failure beyond the array throws IndexOutOfRangeException.
				return Task.FromResult(results[Failures.Count - 1]);
			}
		}
	}
}
