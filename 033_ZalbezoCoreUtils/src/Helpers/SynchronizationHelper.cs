using System;
using System.Threading;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class SynchronizationHelper
    {
        /// <summary>
        /// AccessSharedResource executes an action on the shared resource. When multiple copies of an application can be
        /// launched (processes), this function should be used for access to sharded folder, file or memory region. For infinite
        /// waiting life span, the int timeout should be set to (Timeout.Infinite) or -1. Otherwise, timeout is specified in milliseconds.
        /// </summary>
        /// <param name="accessAction">the action that should be completed for data access</param>
        /// <param name="exceptionAction">action executed if exception is thrown action1 is exception element action2 is description </param>
        /// <param name="mutexName">no special chracters neither \ or /</param>
        /// <param name="timeOut"></param>
        public static bool AccessSharedResource(Action accessAction, Action<Exception, string> exceptionAction, string mutexName, int timeOut = 2500)
        {
            Mutex access;
            bool createdNew;
            try
            {
                // createdNew is true only when this call created the mutex and so already owns it
                // without waiting.
                access = new Mutex(true, mutexName, out createdNew);
            }
            catch (Exception e)
            {
                exceptionAction?.Invoke(e, mutexName + " Constructor failed.");
                return false;
            }

            if (!createdNew)
            {
                bool success;
                try
                {
                    // timeOut is in milliseconds, and -1 waits forever. On false the mutex is not
                    // owned, so the method returns before the finally that releases it.
                    success = access.WaitOne(timeOut);
                }
                catch (AbandonedMutexException)
                {
                    // A wait that finds an abandoned mutex still takes ownership. The data it
                    // guards may be half-written.
                    success = true;
                }

                if (!success)
                {
                    return false;
                }

            }

            try
            {
                // A null accessAction still counts as success.
                accessAction?.Invoke();
                return true;
            }
            catch (Exception e)
            {
                exceptionAction?.Invoke(e, "Action failed.");
                return false;
            }
            finally
            {
                // Releases on every path after the mutex is acquired, including a failed action.
                access.ReleaseMutex();
            }
        }

    }
}
