/*
 * Contract that picks which auditing action applies to an auditing context.
 */
namespace MessageHandler.Runtime.AtomicProcessing;

public interface IAuditingPolicy
{
    IAuditingAction DetermineAuditingAction(AuditingContext context);
}
