/*
 * Runs the child side of a channel. When its task starts, it opens the existing queues in the
 * non-main role. It then passes each incoming payload to IPCMessageEventHandler, and SendData
 * enqueues replies. A 100 ms loop counts ticks since the last message. Every incoming message
 * resets that count, and counting is frozen while a payload handler runs. When the count runs too
 * long or a lone 0x00 byte arrives, ExitRequest fires, and Watchdogtimeout tells the two cases
 * apart.
 */
using System;
using System.Threading;
using Zalbezo.CascadeProcessing;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.Common.IPC
{
    public class IPCChildProcess : MessageCapableTaskModule<int>
    {
        public event EventHandler<IPCMessageEventArguments> IPCMessageEventHandler;
        public event EventHandler<IPCChildExitRequestOrHeartBeatTimeoutEventArguments> ExitRequest;

        private InterProcessCommunicationInterfaceBase _ipc;
        private readonly string _ipcChannelName;
        private int _watchdogCounter;
        private readonly object _wdcLock;
        private bool _watchDogHang;

        protected override bool TaskLoopInitialWork()
        {
            this._ipc = new InterProcessCommunicationInterfaceBase(_ipcChannelName, false);
            this._ipc.IPCMsgReady += IpconIPCMsgReady;
            // Channel task exceptions are re-raised through this module's own exception event.
            _ipc.TaskExceptionOccurred += (sender, args) => { RaiseExceptionEvt(args); };

            this._ipc.StartTask();
            return true;
        }

        protected override bool NormalWork()
        {
            Thread.Sleep(100);
            lock (_wdcLock)
            {
                // While a payload handler is still running, the watchdog stops counting, so slow
                // processing cannot be mistaken for a silent parent.
                if (_watchDogHang)
                    return true;
                // Post-increment compares the old value, so the timeout fires when the old value
                // is 41. That is the 42nd tick after a reset, about 4.2 s, against the parent's
                // one-second heartbeat.
                if (_watchdogCounter++ > 40)
                {
                    ExitRequest?.Invoke(this, new IPCChildExitRequestOrHeartBeatTimeoutEventArguments
                    {
                        Watchdogtimeout = true
                    });
                    return false;
                }
            }
            return true;
        }

        protected override void TaskCancelled()
        {
            // Unsubscribe before disposing so no message reaches the handler once the channel is
            // gone.
            this._ipc.IPCMsgReady -= IpconIPCMsgReady;
            _ipc.Dispose();
        }

        public IPCChildProcess(string ipcChannelName)
        {
            _wdcLock = new object();
            _ipcChannelName = ipcChannelName;
        }

        private void IpconIPCMsgReady(object o, IPCMsgReceivedEventArgs evtargs)
        {
            lock (_wdcLock)
            {
                // Any message resets the watchdog, heartbeats included, before the message is
                // classified.
                _watchdogCounter = 0;
            }
            var msg = evtargs.Msg;
            //special case : exit
            if (msg.Length == 1 && msg[0] == 0x00)
            {
                ExitRequest?.Invoke(this, new IPCChildExitRequestOrHeartBeatTimeoutEventArguments
                {
                    Watchdogtimeout = false
                });
                return;
            }

            if (msg.Length == 1 && msg[0] == 0x01)
            {
                //alive communication, do nothing.
                return;
            }


            lock (_wdcLock)
            {
                // Set under the same lock the watchdog reads, so NormalWork sees the hang flag for
                // the whole handler call.
                _watchDogHang = true;
            }

            var evtArgs = new IPCMessageEventArguments
            {
                Data = msg
            };

            IPCMessageEventHandler?.Invoke(this, evtArgs);

            lock (_wdcLock)
            {
                _watchDogHang = false;
            }
        }

        public void SendData(byte[] data)
        {
            // _ipc exists only after TaskLoopInitialWork has run, so SendData depends on the task
            // having started.
            _ipc.SendMsg(data);
        }
    }
}
