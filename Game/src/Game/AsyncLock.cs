/*
 * An awaitable mutual-exclusion lock, usable across await points where a lock statement is not
 * allowed. A SemaphoreSlim with one slot admits one holder at a time, and disposing the returned
 * Releaser frees the slot.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Game
{
    public class AsyncLock
    {
        private readonly SemaphoreSlim semaphore;
        private readonly Task<Releaser> releaser;

        public AsyncLock()
        {
            semaphore = new SemaphoreSlim(1, 1);
            // This completed task is handed out whenever the semaphore is free at once, so the
            // uncontended path allocates nothing.
            releaser = Task.FromResult(new Releaser(this));
        }

        public Task<Releaser> LockAsync()
        {
            var wait = semaphore.WaitAsync();
            return wait.IsCompleted
                ? releaser
                : wait.ContinueWith((_, state) => new Releaser((AsyncLock)state),
                    this, CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public struct Releaser : IDisposable
        {
            private readonly AsyncLock toRelease;

            internal Releaser(AsyncLock toRelease)
            {
                this.toRelease = toRelease;
            }

            public void Dispose()
            {
                // Dispose each acquisition exactly once. A default Releaser holds null and
                // releases nothing.
                toRelease?.semaphore.Release();
            }
        }
    }
}
