/*
 * Runs a synchronous action on the thread pool and reports through ResultEventHandler whether it
 * finished within a deadline, ran past it, or threw. Start launches the action plus a second
 * watcher task that waits on it. The _started flag, guarded by _lockStart, rejects a new Start
 * until that watcher has finished.
 */
using System;
using System.Threading.Tasks;

namespace Zalbezo.CoreUtils.Helpers
{
    public enum SynchCallResult { InDeadline, OutOfDeadline, Exception }

    public class SycncCallResultEvtArgs : EventArgs
    {
        public SynchCallResult Result { get; set; }
        public Exception Ex { get; set; }
    }

    public class Synch2Asynch
    {
        // This event fires when process is done with or without exceptions
        public EventHandler<SycncCallResultEvtArgs> ResultEventHandler;

        // Methods of the class get executed by the thread:
        private readonly Action _action;

        // Internal properties of the class
        private Task _task;
        private readonly object _lockStart;
        private bool _started;

        public Synch2Asynch(Action action)
        {
            _action = action;
            _lockStart = new object();
        }

        public void Start(int timeoutms)
        {
            lock (_lockStart)
            {
                if (_started)
                    throw new Exception("SynchronousAction already started and has not finished yet.");
                _started = true;
            }

            // wait until the synchronous call is completed:
            _task = Task.Run(() => {  _action(); });
            Task.Run(() => 
            {
                try
                {
                    // A timeout does not stop the action. The watcher reports OutOfDeadline and
                    // then clears _started, so another Start can begin while the earlier action is
                    // still running.
                    bool success = _task.Wait(timeoutms);
                    ResultEventHandler?.Invoke(this, new SycncCallResultEvtArgs
                    {
                        Result = success ? SynchCallResult.InDeadline : SynchCallResult.OutOfDeadline                    
                    });
                }
                catch (AggregateException ae)
                {
                    // When the action throws, Wait raises an AggregateException, and only its
                    // first inner exception is passed on. Handlers run on a thread-pool thread.
                    ResultEventHandler?.Invoke(this, new SycncCallResultEvtArgs
                    {
                        Result = SynchCallResult.Exception, Ex = ae.InnerException
                    });
                }
                finally  { lock (_lockStart) { _started = false; } }
            });
        }
     }
}
