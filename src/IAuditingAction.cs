/*
 * Contract for an action that audits a message for a given auditing context.
 */
using System.Threading.Tasks;

namespace MessageHandler.Runtime.AtomicProcessing;

public interface IAuditingAction
{
    Task Audit(AuditingContext context);
}
