using System;
using System.Threading;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public class GenericDataSourceConnectionEventArgs : EventArgs
    {
       public ConnectionEventType ConnectionEvent { get; set; }
    }

    public class GenericDataSourceMessageFromSourceEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// Public Connect and Disconnect check for cancellation, call the derived logic, and raise
    /// ConnectionEvent only on success.
    /// </summary>
    public abstract class GenericDataSourceBase: IGenericDataSource
    {
        /// <summary>
        /// Connect to source. Should be overwritten in derived class containing connecting logic
        /// </summary>
        protected abstract bool ConnectToSource(CancellationTokenSource? cts);

        /// <summary>
        /// Connect data source with sender sanity checks
        /// </summary>
        public  bool Connect(CancellationTokenSource? cts)
        {
            // If cancellation was already requested, this returns false without trying to connect.
            if (cts != null && cts.IsCancellationRequested)
            {
                return false;
            }

            if (!ConnectToSource(cts))
            {
                return false;
            }

            // Connected is raised only after the derived connect succeeds.
            ConnectionEvent?.Invoke(this, new() { ConnectionEvent = ConnectionEventType.Connected });
            return true;
        }

        /// <summary>
        /// Disconnect from source should be overwritten in derived class containing disconnecting logic
        /// </summary>
        protected abstract bool DisconnectFromSource(CancellationTokenSource? cts);

        /// <summary>
        /// Dsiconnect from data source with disconnect sender sanity checks
        /// </summary>
        public  bool Disconnect(CancellationTokenSource? cts)
        {
            // If cancellation was already requested, this returns false and no disconnect is
            // attempted.
            if (cts != null && cts.IsCancellationRequested)
            {
                return false;
            }

            if (!DisconnectFromSource(cts))
            {
                return false;
            }

            // Disconnected is raised only on success. In AutoReconnectGenericDataSource this is
            // what restarts reconnect attempts while a connection is requested.
            ConnectionEvent?.Invoke(this, new() { ConnectionEvent = ConnectionEventType.Disconnected});
            return true;
        }

        /// <summary>
        /// Event for sending data upwards in cascade chain
        /// </summary>
        public event EventHandler<GenericEEGDeviceEEGDataEventArgs> DataReady ;

        /// <summary>
        /// Method for firing events
        /// </summary>
        protected void SendData(GenericEEGDeviceEEGDataEventArgs e)
        {
            // Handlers run on the calling thread; with no subscribers nothing happens.
            DataReady?.Invoke(this, e);
        }

        /// <summary>
        /// Event for sending Connect/disconnect messages upwards in cascade chain
        /// </summary>
        public event EventHandler<GenericDataSourceConnectionEventArgs> ConnectionEvent ;

        /// <summary>
        /// Method for firing connect/disconnect messages upwards in cascade chain
        /// </summary>
        protected void SendConnectionEvent(GenericDataSourceConnectionEventArgs e)
        {
            // Also used by derived classes to report a connect made by the timer.
            ConnectionEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Event for sending messages on connection issues and also from source
        /// </summary>
        public event EventHandler<GenericDataSourceMessageFromSourceEventArgs> MessageFromSource ;

        /// <summary>
        /// Method for firing message events
        /// </summary>
        protected void SendSourceMessage(GenericDataSourceMessageFromSourceEventArgs e)
        {
            // With no subscribers the message is dropped.
            MessageFromSource?.Invoke(this, e);
        }

        /// <summary>
        /// Event for sending task messages and abnormal task termination messages
        /// </summary>
        public event EventHandler<TaskExceptionEventArgs> TaskException ;

        /// <summary>
        /// Method for firing task messages and abnormal task termination messages
        /// </summary>
        protected void SendException(TaskExceptionEventArgs e)
        {
            // With no subscribers the exception report is dropped.
            TaskException?.Invoke(this, e);
        }

        /// <summary>
        /// Start data stream from data source. Should be overwritten in derived class containing logic to
        /// start data stream
        /// </summary>
        public abstract bool StartDataStream(CancellationTokenSource? cts);

        /// <summary>
        /// Stop data stream from data source. Should be overwritten in derived class containing logic to
        /// stop data stream
        /// </summary>
        public abstract bool StopDataStream(CancellationTokenSource? cts);
    }
}
