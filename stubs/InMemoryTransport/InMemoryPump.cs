// Stand-in for the message broker: receives from an in-process queue as a broker's pump would.
namespace InMemoryTransport
{
	using MessageHandler.Runtime.AtomicProcessing;

	/// <summary>
	/// Hands each message to the pipeline, audits it when processed, and asks the recovery chain
	/// what to do when processing throws.
	/// </summary>
	public class InMemoryPump : IPumpMessages
	{
		readonly InMemoryQueue _queue;
		readonly int _maxDeliveryCount;
		Func<MessageContext, Task> _onMessage;
		Func<AuditingContext, Task> _onAudit;
		Func<RecoveryContext, Task> _onError;
		Func<Task> _onCompletion;
		CancellationTokenSource _receiving;
		Task _receiver = Task.CompletedTask;

		public InMemoryPump(InMemoryQueue queue, int maxDeliveryCount)
		{
			_queue = queue;
			_maxDeliveryCount = maxDeliveryCount;
		}

		public MessagePumpSettings PumpSettings { get; set; }

		public Task OnMessage(Func<MessageContext, Task> onMessage)
		{
			_onMessage = onMessage;
			return Task.CompletedTask;
		}

		public Task OnAudit(Func<AuditingContext, Task> onAudit)
		{
			_onAudit = onAudit;
			return Task.CompletedTask;
		}

		public Task OnError(Func<RecoveryContext, Task> onError)
		{
			_onError = onError;
			return Task.CompletedTask;
		}

		public Task OnCompletion(Func<Task> onCompletion)
		{
			_onCompletion = onCompletion;
			return Task.CompletedTask;
		}

		public Task Start(CancellationToken cancellation)
		{
			_receiving = CancellationTokenSource.CreateLinkedTokenSource(cancellation);
			_receiver = Task.Run(() => Receive(_receiving.Token, cancellation));
			return Task.CompletedTask;
		}

		/// <summary>
		/// Ends receiving and waits for the message in hand.
		/// </summary>
		public async Task Stop()
		{
			_receiving?.Cancel();
			try
			{
				await _receiver.ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
			}
		}

		/// <summary>
		/// Stop cancels only the receiving; the message in hand keeps the caller's token.
		/// </summary>
		async Task Receive(CancellationToken receiving, CancellationToken cancellationToken)
		{
			while (true)
			{
				var message = await _queue.Receive(receiving).ConfigureAwait(false);
				await Process(message, cancellationToken).ConfigureAwait(false);
			}
		}

		async Task Process(InMemoryMessage message, CancellationToken cancellationToken)
		{
			var atomicContext = new AtomicContext();
			Exception failure = null;
			try
			{
				await _onMessage(new MessageContext(message.Headers, message.Body) { Raw = message, CancellationToken = cancellationToken, AtomicContext = atomicContext }).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				failure = ex;
			}

			var redelivered = false;
			if (failure == null)
			{
				await _onAudit(new AuditingContext(message.Headers, message.Body) { DeliveryCount = message.DeliveryCount, Raw = message, CancellationToken = cancellationToken, AtomicContext = atomicContext }).ConfigureAwait(false);
			}
			else
			{
				var recovery = new RecoveryContext(message.Headers, message.Body) { Exception = failure, DeliveryCount = message.DeliveryCount, Raw = message, CancellationToken = cancellationToken, AtomicContext = atomicContext };
				await _onError(recovery).ConfigureAwait(false);

				if (recovery.Result == RecoveryResult.RetryRequired && message.DeliveryCount < _maxDeliveryCount)
				{
					_queue.Redeliver(message);
					redelivered = true;
				}
				else if (recovery.Result != RecoveryResult.Recovered)
				{
					_queue.DeadLetter(message);
				}
			}

			await _onCompletion().ConfigureAwait(false);
			if (!redelivered)
			{
				_queue.Settle();
			}
		}
	}
}
