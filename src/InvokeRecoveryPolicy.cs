/*
 * Asks the optional policy for a recovery action, stores that action's result on the context, and
 * then continues the chain. With no policy or no action, Result is left as it was.
 */
namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using System.Threading.Tasks;

	class InvokeRecoveryPolicy: PipelineSection<RecoveryContext>
	{
		readonly IRecoveryPolicy _policy;

		public InvokeRecoveryPolicy(IRecoveryPolicy policy = null)
		{
			_policy = policy;
		}

		public override async Task Invoke(RecoveryContext context, Func<Task> next)
		{
			var action = _policy?.DetermineRecoveryAction(context);

			if (action != null)
			{
				context.Result = await action.Recover(context);
			}
			
			await next.Invoke();
		}
	}
}
