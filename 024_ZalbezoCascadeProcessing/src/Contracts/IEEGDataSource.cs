/*
 * Data source that begins streaming on StartEEGStream and delivers sample matrices through
 * NewEEGData.
 */
using System;
using System.Threading;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IEEGDataSource:IDataSource
    {
        event EventHandler<SourceDataEventArgs> NewEEGData;
        void StartEEGStream(CancellationTokenSource ct);
    }
}
