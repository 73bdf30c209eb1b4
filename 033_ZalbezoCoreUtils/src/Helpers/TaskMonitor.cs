/*
 * Starts a task that has not been started yet, races it against a delay, and reports through
 * callbacks. timeoutCallback runs when the delay wins, but the method still waits for the task to
 * end. After that, completedCallback or errorCallback runs, and finallyCallback runs last.
 */
using System;
using System.Threading.Tasks;

namespace Zalbezo.CoreUtils.Helpers
{
    // https://stackoverflow.com/questions/27545410/how-to-setup-a-task-timeout
    public static class TaskMonitor
    {
        public static async Task MonitorTaskAsync(Task task, TimeSpan timeout,
            Action timeoutCallback,
            Action completedCallback,
            Action<Exception> errorCallback,
            Action finallyCallback)
        {
            var delayTask = Task.Delay(timeout);
            // Start throws for a task that is already started, before any callback runs.
            task.Start();
            var finishedTask = await Task.WhenAny(task, delayTask);
            if (ReferenceEquals(finishedTask, delayTask))
            {
                timeoutCallback?.Invoke();
            }

            // An exception observed here will be re-thrown.
            try
            {
                if (!task.IsCompleted)
                {
                    // Observe the exception if thrown.
                    await task;
                }

                // A task that had already finished skipped the await above, so its fault must be
                // rethrown here to reach errorCallback.
                if (task.IsFaulted)
                {
                    if (task.Exception != null)
                        throw task.Exception.InnerException ?? task.Exception;
                }

                completedCallback?.Invoke();
            }
            catch (Exception e)
            {
                errorCallback?.Invoke(e);
            }
            finally
            {
                finallyCallback?.Invoke();
            }
        }
    }
}
