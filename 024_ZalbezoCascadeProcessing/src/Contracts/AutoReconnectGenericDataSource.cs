using System;
using System.Threading;
using System.Timers;

namespace Zalbezo.CascadeProcessing.Contracts
{
    /// <summary>
    /// Data source device with reconnect ability
    /// </summary>
    public abstract class AutoReconnectGenericDataSource : GenericDataSourceBase
    {
        /// <summary>
        /// Shows whether there is an active connection request outside the class (regardless of the actual stream state)
        /// </summary>
        private bool _connectRequest;

        /// <summary>
        /// true if the class is in the data start mode (regardless of the actual stream state)
        /// </summary>
        private bool _streamStarted;

        /// <summary>
        /// Lock object to manage multiple thread access for the _inTimerElapsedRoutine variable
        /// </summary>
        private object _lockObj;

        /// <summary>
        /// Shows whether the time elapsed method is running
        /// </summary>
        private bool _inTimerElapsedRoutine;

        /// <summary>
        /// Timer to time a reconnect attempt
        /// </summary>
        private readonly System.Timers.Timer _reconnectTimer;

        /// <summary>
        /// Reconnect timer elapsed routine
        /// </summary>
        private void ReconnectTimerOnElapsed(object? sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer can raise Elapsed again on another thread while an attempt is
            // still running. The flag makes any overlapping tick return at once.
            lock (_lockObj)
            {
                if (_inTimerElapsedRoutine)
                {
                    return;
                }

                _inTimerElapsedRoutine = true;
            }

            // try to get connection
            if (!TryConnect(null))
            {
                lock (_lockObj)
                {
                    _inTimerElapsedRoutine = false;
                }

                return;
            }
            // on success stop the timer.
            _reconnectTimer.Stop();

            //signal for connection event
            SendConnectionEvent(new GenericDataSourceConnectionEventArgs { ConnectionEvent = ConnectionEventType.Connected});

            //start data if request is outstanding
            if (_streamStarted)
            {
                // The stream restarts only if it had been started before. The result is ignored,
                // and a failed restart is not retried here.
                TryStartDataStream(null);
            }

            lock (_lockObj)
            {
                // The flag is cleared last, so ticks stay blocked until the whole success path is
                // done.
                _inTimerElapsedRoutine = false;
            }
        }

        /// <summary>
        /// Reconnect timer setup
        /// </summary>
        protected AutoReconnectGenericDataSource(int reconnectAttemptPeriod)
        {
            // The period is in milliseconds and must be positive.
            if (reconnectAttemptPeriod <= 0)
            {
                throw new Exception("Time interval between re-connection attempts must be larger than zero.");
            }

            _reconnectTimer = new() { Interval = reconnectAttemptPeriod };
            // One handler is used for every tick. The timer is started only by a connect request
            // or a Disconnected event.
            _reconnectTimer.Elapsed += ReconnectTimerOnElapsed;
            _lockObj = new();
        }

        /// <summary>
        /// Try once connection attempt. Should be overwritten in derived class and must contain
        /// source connection logic
        /// </summary>
        protected abstract bool TryConnect(CancellationTokenSource? cts);

        /// <summary>
        /// Tries connection attempt once. No need for stopping the timer, this routine is only called when a timer event occurs or
        /// when an outside
        ///  code calls the connect routine. In the latter case the timer is stopped from outside.
        /// </summary>
        protected override bool ConnectToSource(CancellationTokenSource? cts)
        {
            // _connectRequest is set only after success, so a failed first connect does not start
            // reconnect attempts.
            if (!TryConnect(cts))
            {
                return false;
            }

            _connectRequest = true;
            // From now on a Disconnected event restarts the reconnect timer.
            ConnectionEvent += NewConnectionEvent;
            return true;
        }

        /// <summary>
        /// It will connect later, when the timer event happens.
        /// </summary>
        protected void SetConnectRequestAndStartConnectionTimer()
        {
            // Used when the first connection should also be made by the timer instead of right
            // away.
            _connectRequest = true;
            ConnectionEvent  +=  NewConnectionEvent;
            _reconnectTimer.Start();
        }

        private void NewConnectionEvent(object? sender, GenericDataSourceConnectionEventArgs e)
        {
            // Only Disconnected restarts the timer, and only while a connection is still
            // requested. Connected and SourceEnded are ignored.
            if (e.ConnectionEvent == ConnectionEventType.Disconnected && _connectRequest)
            {
                _reconnectTimer.Start();
            }
        }

        /// <summary>
        /// Should be overwritten in derived class and contains source disconnect logic
        /// </summary>
        protected abstract bool TryDisconnect(CancellationTokenSource? cts);

        /// <summary>
        /// Disconnect from source. The timer is stopped in all cases to stop future connection attempts
        /// </summary>
        protected override bool DisconnectFromSource(CancellationTokenSource? cts)
        {
            // The timer is stopped first so a tick cannot reconnect during the disconnect. It
            // stays stopped even if TryDisconnect fails.
            _reconnectTimer.Stop();

            if (!TryDisconnect(cts))
            {
                return false;
            }

            // The request is cleared only on success; after a failed disconnect, a later
            // Disconnected event still restarts reconnecting.
            _connectRequest = false;
            return true;
        }

        /// <summary>
        /// Should be overwritten in derived class and contains logic for starting data stream
        /// </summary>
        protected abstract bool TryStartDataStream(CancellationTokenSource? cts);

        /// <summary>
        /// Start data stream
        /// </summary>
        public override bool StartDataStream(CancellationTokenSource? cts)
        {
            if (!TryStartDataStream(cts))
            {
                return false;
            }

            // This flag decides whether a reconnect also restarts the stream. It is set only when
            // the start succeeds.
            _streamStarted = true;
            return true;
        }

        /// <summary>
        /// Should be overwritten in derived class and contains logic for stopping data stream
        /// </summary>
        protected abstract bool TryStopDataStream(CancellationTokenSource? cts);

        /// <summary>
        /// Stop data stream if started, just clear the _streamStarted state inside the class.
        /// </summary>
        public override bool StopDataStream(CancellationTokenSource? cts)
        {
            
            if (!TryStopDataStream(cts))
            {
                return false;
            }

            // Cleared only on success, so after a failed stop a reconnect still restarts the
            // stream.
            _streamStarted = false;
            return true;
        }
    }
}
