using System;
using System.Threading.Tasks;

namespace Ixtarex.Util
{
    /// <summary>
    /// One task at a time: while a task started here runs, RunTask hands every caller that same
    /// task instead of starting another one.
    /// </summary>
    public class SharedTask<T>
    {
        private readonly object sync = new object();
        private Task<T> current;

        public Task<T> RunTask(Func<Task<T>> start)
        {
            lock (sync)
            {
                if (current == null || current.IsCompleted)
                    current = start();
                return current;
            }
        }
    }
}
