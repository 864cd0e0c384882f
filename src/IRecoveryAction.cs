/*
 * Performs recovery for a recovery context and reports whether to retry, dead-letter, or treat it
 * as recovered.
 */
using System.Threading.Tasks;

namespace MessageHandler.Runtime.AtomicProcessing;

public interface IRecoveryAction
{
    Task<RecoveryResult> Recover(RecoveryContext context);
}
