/*
 * Asks the optional policy for an audit action and runs the action if one is returned, then
 * continues the chain. Without a registered policy, it only continues.
 */
namespace MessageHandler.Runtime.AtomicProcessing
{
	using System;
	using System.Threading.Tasks;

	class InvokeAuditingPipeline : PipelineSection<AuditingContext>
	{
		readonly IAuditingPolicy _policy;

		public InvokeAuditingPipeline(
			IAuditingPolicy policy = null)
		{
			_policy = policy;
		}

		public override async Task Invoke(AuditingContext context, Func<Task> next)
		{
			var action = _policy?.DetermineAuditingAction(context);

			if (action != null)
			{
				await action.Audit(context);
			}
			
			await next.Invoke();
		}
	}
}
