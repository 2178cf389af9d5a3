using System.Threading.Tasks;
using System.Windows.Threading;

namespace Helpers.Extensions
{
    /// <summary>
    /// These methods must run on the dispatcher's thread. Each loop iteration pumps queued UI work
    /// at idle priority until the task finishes.
    /// </summary>
    public static class TaskExtensions
    {
        public static T WaitWithoutBlockingUI<T>(this Task<T> task, Dispatcher dispatcher)
        {
            while (!task.IsCompleted)
            {
                // keep pumping UI message to prevent blocking UI
                dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new System.Action(delegate { }));
            }
            // If the task faulted or was cancelled, Result throws an AggregateException.
            return task.Result;
        }

        /// <summary>
        /// A faulted task is not rethrown here; its exception is left unobserved.
        /// </summary>
        public static void WaitWithoutBlockingUI(this Task task, Dispatcher dispatcher)
        {
            while (!task.IsCompleted)
            {
                // keep pumping UI message to prevent blocking UI
                dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new System.Action(delegate { }));
            }
        }
    }
}
