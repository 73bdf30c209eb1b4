/*
 * Runs a worker loop on a background task. Each cycle handles one queued message if there is one,
 * otherwise one unit of normal work, until cancellation. Derived classes fill in the virtual
 * hooks, and other threads feed the queue through SendMessage under a lock. StopTask passes along
 * the token source and task that StartTask creates.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing
{
    public class MessageCapableTaskModule<T>
    {
        public bool IsRunning { get; private set; }
        /// <summary>
        /// Replaced on each StartTask; derived classes read its token to notice cancellation.
        /// </summary>
        protected CancellationTokenSource TaskCancelTokSrc;
        private Task _mTask;
        /// <summary>
        /// Null when the module is built without a queue; messages are then dropped.
        /// </summary>
        private readonly Queue<T> _mQueue;

        public event EventHandler<TaskExceptionEventArgs> TaskExceptionOccurred;

        public MessageCapableTaskModule() : this(false) { }
        public MessageCapableTaskModule(bool fWithQueue)
        {
            if (fWithQueue)
            {
                _mQueue = new Queue<T>();
            }
            IsRunning = false;
        }


        public void SendMessage(T msg) 
        {
            if (_mQueue == null) {
                return;
            }

            lock (_mQueue)
            {
                _mQueue.Enqueue(msg);
            }
        }

        public void StartTask()
        {
            TaskCancelTokSrc = new CancellationTokenSource();
            // The token is passed both as the loop's state argument and as the start token, so a
            // source that is already cancelled never runs the loop.
            _mTask = Task.Factory.StartNew(TaskLoop, TaskCancelTokSrc.Token, TaskCancelTokSrc.Token);
            // A faulted task reports its AggregateException through TaskExceptionOccurred; normal
            // or cancelled endings raise nothing.
            _mTask.ContinueWith(t =>
            {
                TaskExceptionOccurred?.Invoke(this, new TaskExceptionEventArgs() { Ex = t.Exception });
            }, TaskContinuationOptions.OnlyOnFaulted);
            IsRunning = true;


        }
        private void TaskLoop(object ct) 
        {
            if (((CancellationToken)ct).IsCancellationRequested)
            {
                TaskCancelled();
                return;
            }

            // A false result from any hook ends the task without calling TaskCancelled.
            if(!TaskLoopInitialWork())
            {
                return;
            }
            if (((CancellationToken)ct).IsCancellationRequested)
            {
                TaskCancelled();
                return;
            }

            bool messageExist;
            T msg = default(T);
            do
            {
                if (_mQueue != null) //handles messages
                {               
                    messageExist = false;
                    lock (_mQueue)
                    {
                        if (_mQueue.Count > 0) 
                        {
                            msg = _mQueue.Dequeue();
                            messageExist = true;
                        }
                    }
                    if(messageExist)
                    {
                        if(!HandleMessage(msg))
                        {
                            return;
                        }
                        // continue jumps to the while test, so cancellation is checked after each
                        // message, and queued messages are drained before NormalWork runs again.
                        continue; //back to top
                    }
                }
                if(!NormalWork())
                {
                    return;
                }


            } while (!((CancellationToken)ct).IsCancellationRequested);
            TaskCancelled();

        }


        protected virtual void TaskCancelled()
        {
        }
        protected virtual bool TaskLoopInitialWork() 
        {
            return true; //Override
        }
        protected virtual bool NormalWork() 
        { 
            // The default 8 ms sleep keeps the loop from spinning when NormalWork is not
            // overridden.
            Thread.Sleep(8);
            return true; //Override to do normal work, once per loop cycle
        }
        protected virtual bool HandleMessage(T msg) 
        {         
            return true;
        }

        /// <summary>
        /// Raises the event on the calling thread, then stops the task.
        /// </summary>
        protected virtual void RaiseExceptionEvt(TaskExceptionEventArgs e)
        {
            TaskExceptionOccurred?.Invoke(this, e);
            StopTask();
        }

        public void StopTask()
        {
            TaskHelper.StopTask(TaskCancelTokSrc, _mTask, "task", 3000);
            IsRunning = false;
        }

    }
}
