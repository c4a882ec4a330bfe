using System;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtarex.Util
{
    /// <summary>
    /// Task helpers.
    /// </summary>
    public static class MoreAsync
    {
        /// <summary>
        /// Lets a task run without awaiting it. Its failure is logged; a cancellation is not a
        /// failure.
        /// </summary>
        public static void FireAndForgetTask(this Task task)
        {
            task.ContinueWith(t =>
            {
                if (!(t.Exception.InnerException is OperationCanceledException))
                    Log.Error("Fire-and-forget task failed", null, null, t.Exception.InnerException);
            }, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Same as FireAndForgetTask.
        /// </summary>
        public static void FireAndForget(this Task task)
        {
            FireAndForgetTask(task);
        }

        /// <summary>
        /// Cancels the source's token and puts a new source in its place.
        /// </summary>
        public static void CancelAndRenew(ref CancellationTokenSource source)
        {
            source?.Cancel();
            source = new CancellationTokenSource();
        }

        /// <summary>
        /// Waits for the task or for ct, whichever comes first. On cancellation it throws
        /// OperationCanceledException when throwOnCancellation is set, else gives default(T); the task
        /// itself keeps running.
        /// </summary>
        public static async Task<T> WithCancellation<T>(this Task<T> task, bool throwOnCancellation, CancellationToken ct)
        {
            if (!task.IsCompleted)
            {
                var cancelled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                using (ct.Register(() => cancelled.TrySetResult(true)))
                {
                    if (await Task.WhenAny(task, cancelled.Task) != task)
                    {
                        if (throwOnCancellation)
                            throw new OperationCanceledException(ct);
                        return default(T);
                    }
                }
            }
            return await task;
        }
    }
}
