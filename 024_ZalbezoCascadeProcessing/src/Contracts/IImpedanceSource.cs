/*
 * Data source that streams impedance matrices through NewImpedanceData once StartImpedanceStream
 * is called.
 */
using System;
using System.Threading;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IImpedanceSource:IDataSource
    {
        void StartImpedanceStream(CancellationTokenSource ct);
        event EventHandler<SourceDataEventArgs> NewImpedanceData;
    }
}
