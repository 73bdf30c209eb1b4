/*
 * Sink for block activity: it receives new data, log messages and metadata, each tagged with the
 * originating block id, plus block exception notifications.
 */
using Zalbezo.Common.DataTypes;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IIndicatorDataReceiver
    {
        void NewDataArrived(int blockId, DataFlow newDataFlow);
        void NewLogMessage(int blockId, LogMessageEventArgs logMessage);
        void MetaDataArrived(int blockId, BlockMetaData metaData);
        void OnBlockException(BlockExceptionEventArgs args);
    }
}
