/*
 * Launches a child executable and owns the main end of a queue channel. The channel is named by a
 * fresh GUID, which is passed as the child's first argument ahead of the given args. The
 * constructor wires the channel and process events, then starts the child and this module's task.
 * That task sends a one-byte 0x01 heartbeat every second, which the child's watchdog needs. Each
 * incoming message sets a response flag before going to the derived handler. SendAndWaitResponse
 * clears the flag, sends, and waits for any message.
 */
using System;
using System.Diagnostics;
using Zalbezo.CascadeProcessing;
using Zalbezo.CoreUtils.Helpers;
using System.Threading;

namespace Zalbezo.Common.IPC
{
    public abstract class IPCMainProcessBase : MessageCapableTaskModule<int>, IDisposable
    {
        private readonly Process _ipcChildProcess;
        private readonly InterProcessCommunicationInterfaceBase _ipcChannel;
        private readonly object _lockGeneral;
        private bool _responseReceived;

        public abstract void OnChildProcessExit(int exitCode);
        public abstract void IPCChannelOnTaskExceptionOccurred(object sender, TaskExceptionEventArgs taskExceptionEventArgs);
        protected abstract void IPCChannelNewIncomingMessage(object sender, IPCMsgReceivedEventArgs ipcMsgReceivedEventArgs);
        public event EventHandler<TaskExceptionEventArgs> ExceptionOccurred;

        protected virtual void RaiseExceptionOccurred(TaskExceptionEventArgs e)
        {
            ExceptionOccurred?.Invoke(this, e);
        }

        protected IPCMainProcessBase(string childProcessName, string args)
        {
            _lockGeneral = new object();

            string ipcChannelName;
            // A new GUID per instance keeps the queue names of concurrent children apart.
            ipcChannelName = $"{Guid.NewGuid()}";

            // The main role creates both queues, and it does so before the child is started so the
            // child can open them.
            this._ipcChannel = new InterProcessCommunicationInterfaceBase(ipcChannelName, true);
            this._ipcChannel.IPCMsgReady += _ipcChannelOnIPCMsgReady;
            this._ipcChannel.TaskExceptionOccurred += IPCChannelOnTaskExceptionOccurred;
            this._ipcChildProcess = new Process()
            {
                StartInfo =
                {
                    FileName = childProcessName,
                    Arguments = " " + ipcChannelName + " " + args,
                    CreateNoWindow = true,
                },
                EnableRaisingEvents = true
            };
            this._ipcChildProcess.Exited += IPCChildProcessOnExited;
            this._ipcChildProcess.Start();
            this.StartTask();
        }

        protected void SendMessageToChild(byte[] data)
        {
            // One lock serialises sends from the heartbeat loop and from callers, and it also
            // guards _responseReceived.
            lock (_lockGeneral)
            {
                this._ipcChannel.SendMsg(data);
            }
        }

        public void EndChild()
        {
            // A single zero byte, which the child treats as an exit request.
            SendMessageToChild(new byte[1]);

            this.StopTask();
        }

        protected override bool NormalWork()
        {
            Thread.Sleep(1000);
            // Without this heartbeat the child's watchdog ends it after roughly four seconds of
            // silence.
            SendMessageToChild(new byte[] { 0x01 });
            return true;
        }

        private void IPCChildProcessOnExited(object sender, EventArgs eventArgs)
        {
            OnChildProcessExit(this._ipcChildProcess.ExitCode);
        }

        private void _ipcChannelOnIPCMsgReady(object sender, IPCMsgReceivedEventArgs ipcMsgReceivedEventArgs)
        {
            lock (_lockGeneral)
            {
                // Any incoming message counts as the response; no reply code is matched.
                _responseReceived = true;
            }
            IPCChannelNewIncomingMessage(sender, ipcMsgReceivedEventArgs);
        }

        private bool _waitForResponse(CancellationTokenSource ct)
        {
            var sleepDuration = 0;
            while (sleepDuration < (5000))
            {
                lock (_lockGeneral)
                {
                    if (_responseReceived)
                        break;
                }
                sleepDuration += 100;
                Thread.Sleep(100);
                if (ct != null && ct.IsCancellationRequested)
                    return false;
            }

            try
            {
                // Logs how long the wait took, and any logging failure is ignored.
                ExceptionHelper.LogMessage("RalvidorProgram64", "_waitForResponse: " + sleepDuration);
            }
            catch (Exception)
            { }

            // True only when the flag was seen before the 5000 ms budget ran out.
            return sleepDuration<5000;
        }

        protected bool SendAndWaitResponse(byte[] data, CancellationTokenSource ct)
        {
            lock (_lockGeneral)
            {
                // Clearing before the send keeps an earlier message from satisfying this wait.
                _responseReceived = false;
            }
            SendMessageToChild(data);
            return _waitForResponse(ct);
        }

        public virtual void Dispose()
        {
            // The exit byte is enqueued before the channel is disposed, so the channel goes last.
            this.EndChild();
            this._ipcChildProcess?.Dispose();
            this._ipcChannel?.Dispose();
        }
    }
}
