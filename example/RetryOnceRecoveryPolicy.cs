/*
 * Serves as both the recovery policy and its own action. Recover picks a result from the delivery
 * count and prints it with the exception's message.
 */
namespace Example
{
	using MessageHandler.Runtime.AtomicProcessing;

	/// <summary>
	/// Retries a failed message once, then dead-letters it.
	/// </summary>
	public class RetryOnceRecoveryPolicy : IRecoveryPolicy, IRecoveryAction
	{
		public IRecoveryAction DetermineRecoveryAction(RecoveryContext context)
		{
			return this;
		}

		public Task<RecoveryResult> Recover(RecoveryContext context)
		{
			// A first delivery (count 1) asks for a retry; a count of 2 or more asks for
			// dead-lettering.
			var result = context.DeliveryCount < 2 ? RecoveryResult.RetryRequired : RecoveryResult.DeadLetterRequired;
			Console.WriteLine($"recovery: '{context.Exception.Message}' on delivery {context.DeliveryCount}: {result}");
			return Task.FromResult(result);
		}
	}
}
