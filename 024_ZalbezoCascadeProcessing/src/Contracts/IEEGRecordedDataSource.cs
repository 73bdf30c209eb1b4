/*
 * EEG source that plays a recording, can jump to a given time and signals when it ends.
 */
using System;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IEEGRecordedDataSource: IEEGDataSource
    {
        event EventHandler<SourceEndedEventArgs> SourceEnded;
        int Jump2Time(double timeSec);
    }
}
