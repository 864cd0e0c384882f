/*
 * Turns a cancellation token into a task that completes when the token is canceled, via a callback
 * registered on the token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MessageHandler.Runtime.AtomicProcessing {
    public static class CancellationTokenExtensions {
        public static Task UntilCanceled(this CancellationToken cancellationToken) {
            var tcs = new TaskCompletionSource<bool>();
            cancellationToken.Register(s => ((TaskCompletionSource<bool>)s).SetResult(true), tcs);
            return tcs.Task;
        }
    }
}
