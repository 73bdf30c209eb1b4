/*
 * Contract implemented by GenericDataSourceBase for connecting, disconnecting, and starting and
 * stopping streaming. Each of these returns success and takes an optional cancellation source that
 * defaults to null. Data, connection changes, source messages and task exceptions come back to the
 * caller through the four events.
 */
using System;
using System.Threading;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IGenericDataSource
    {
        bool Connect(CancellationTokenSource? cts = null);

        bool Disconnect(CancellationTokenSource? cts = null);

        bool StartDataStream(CancellationTokenSource? cts = null);

        bool StopDataStream(CancellationTokenSource? cts = null);

        event EventHandler<GenericEEGDeviceEEGDataEventArgs> DataReady;

        event EventHandler<GenericDataSourceConnectionEventArgs> ConnectionEvent;

        event EventHandler<GenericDataSourceMessageFromSourceEventArgs> MessageFromSource;

        event EventHandler<TaskExceptionEventArgs> TaskException;
    }
}
