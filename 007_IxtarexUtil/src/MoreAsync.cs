using System.Threading.Tasks;

namespace Ixtarex.Util
{
    /// <summary>
    /// Task helpers.
    /// </summary>
    public static class MoreAsync
    {
        /// <summary>
        /// Lets a task run without awaiting it; a fault is logged instead of being lost.
        /// </summary>
        public static void FireAndForgetTask(this Task task)
        {
            task.ContinueWith(t => Log.Error(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Same as FireAndForgetTask.
        /// </summary>
        public static void FireAndForget(this Task task)
        {
            FireAndForgetTask(task);
        }
    }
}
