// Stand-in for the AsTask extension with which Windows turns a Windows Runtime operation into a Task
// that a token can cancel; here an operation is already a Task, so only the cancellation is added.
using System.Threading;
using System.Threading.Tasks;

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        /// <summary>
        /// Ends the wait for the operation with a cancellation when the token fires first.
        /// </summary>
        public static async Task<TResult> AsTask<TResult>(this Task<TResult> source, CancellationToken cancellationToken)
        {
            TaskCompletionSource<TResult> cancelled = new TaskCompletionSource<TResult>();
            using (cancellationToken.Register(() => cancelled.TrySetCanceled(cancellationToken)))
            {
                return await await Task.WhenAny(source, cancelled.Task);
            }
        }
    }
}
