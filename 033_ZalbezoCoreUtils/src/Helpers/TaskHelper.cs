using System;
using System.Threading;
using System.Threading.Tasks;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class TaskHelper
    {

        /// <summary>
        /// Fixed 3 s wait. A timeout throws a plain Exception and leaves the task undisposed. An
        /// already disposed task returns quietly.
        /// </summary>
        public static void WaitTask(Task task)
        {
                try
                {
                    if (!task.Wait(3000))
                        throw new Exception("Can not stop task."); // Handle stop exception if needed.
                }
                catch (ObjectDisposedException)
                        // if task has been previously disposed of - it's okay in this case.
                    {
                    return;
                    }
                catch (AggregateException)
                    {
                        // Cancellation is swallowed. Any other fault is rethrown as the
                        // AggregateException.
                        if (!task.IsCanceled) // if exception is about cancellation - it's okay
                            throw; // we need to analyze exceptions if any.
                    }
                // Only reached after completion, when Task.Dispose is allowed.
                task.Dispose(); // stopped successfully: we are no longer need task/thread/token 
      }
        
        /// <summary>
        /// Same as WaitTask, with a caller-chosen timeout and name. A null task throws.
        /// </summary>
        public static void StopTask(Task task, string taskName = "task", int timeout = 3000)
        {
            if (task == null)
                throw new ArgumentNullException("task");

            {
                try
                {
                    if (!task.Wait(timeout))
                        throw new Exception("Can not stop " + taskName + "."); // Handle stop exception if needed.
                }
                catch (ObjectDisposedException)
                        // if token has been previously disposed of - it's okay in this case.
                    {
                    return;
                    }
                catch (AggregateException)
                    {
						if (!task.IsCanceled)
							throw; // we need to analyze exceptions if any.
                    }
                task.Dispose(); 
            }

        }

        public static void StopTask(CancellationTokenSource token, Task task, string taskName = "task", int timeout = 3000)
        {
            if (token == null)
                throw new ArgumentNullException("token");
            if (task == null)
                throw new ArgumentNullException("task");

            {
                try
                {
                    // Cancel first so a task watching the token can end within the timeout.
                    // Cancellation is cooperative.
                    token.Cancel();
                    if (!task.Wait(timeout))
                        throw new Exception("Can not stop " + taskName + "."); // Handle stop exception if needed.
                }
                catch (ObjectDisposedException)
                        // if token has been previously disposed of - it's okay in this case.
                    {
                    // Also catches Cancel on an already disposed source. Then nothing is disposed.
                    return;
                    }
                catch (AggregateException)
                    {
                        if (!task.IsCanceled)
							throw; // we need to analyze exceptions if any.
                    }
                task.Dispose(); // stopped successfully: we are no longer need task/thread/token 
                // Disposed only after the task has finished.
                token.Dispose();
            }

        }


    }
}
