/*
 * Holds the output layout, buffer time in milliseconds and data rate that size the buffers.
 */
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CoreUtils.SignalProcessing.Buffered;

public class BufferedProcessorSettings
{
    public BlockOutputDataFormat DataFormat { get; set; }
    public int BufferTimems { get; set; }
    public double DataRate { get; set; }
}
