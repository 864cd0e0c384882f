/*
 * Outcomes a recovery action can report: retry, dead-letter, or recovered.
 */
namespace MessageHandler.Runtime.AtomicProcessing;

public enum RecoveryResult
{
    RetryRequired,
    DeadLetterRequired,
    Recovered
}
