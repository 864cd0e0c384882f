/*
 * Chooses the recovery action that applies to a given recovery context.
 */
namespace MessageHandler.Runtime.AtomicProcessing;

public interface IRecoveryPolicy
{
    IRecoveryAction DetermineRecoveryAction(RecoveryContext context);
}
