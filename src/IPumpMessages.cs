/*
 * Contract for a message source: callers register callbacks for messages, audits, errors and
 * completion, and control it with Start, given a cancellation token, and Stop. It carries its own
 * pump settings.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MessageHandler.Runtime.AtomicProcessing;

public interface IPumpMessages
{
    Task OnMessage(Func<MessageContext, Task> onMessage);

    Task OnAudit(Func<AuditingContext, Task> onAudit);

    Task OnError(Func<RecoveryContext, Task> onError);
    
    Task OnCompletion(Func<Task> onCompletion);

    Task Start(CancellationToken cancellation);

    Task Stop();

    MessagePumpSettings PumpSettings { get; set; }
}
