/*
 * Exposes one method, GetFilterString, which returns a CsvFilterString.
 */
namespace Zalbezo.CoreUtils.SignalProcessing.SpikeDetect
{
    public interface IChannelFilteringState
    {
        CsvFilterString GetFilterString();
    }
}
