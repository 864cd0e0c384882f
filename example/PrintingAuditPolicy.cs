/*
 * Serves as both the auditing policy and its action, since DetermineAuditingAction returns this
 * instance. Audit prints each message's type header, UTF-8 body and delivery count.
 */
namespace Example
{
	using System.Text;
	using MessageHandler.Runtime.AtomicProcessing;

	/// <summary>
	/// Audits every processed message by printing it.
	/// </summary>
	public class PrintingAuditPolicy : IAuditingPolicy, IAuditingAction
	{
		public IAuditingAction DetermineAuditingAction(AuditingContext context)
		{
			return this;
		}

		public Task Audit(AuditingContext context)
		{
			Console.WriteLine($"audited: {context.Headers["MessageHandler.Type"]} {Encoding.UTF8.GetString(context.Body.Span)}, delivery {context.DeliveryCount}");
			return Task.CompletedTask;
		}
	}
}
