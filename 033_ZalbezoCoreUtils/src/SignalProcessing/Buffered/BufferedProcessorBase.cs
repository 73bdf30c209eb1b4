/*
 * Base for block processors that keep a circular history of recent samples. DoProcessing sends
 * each block to the channel path or the page path, depending on DataFormat. On the first call,
 * that path creates its buffers from the block's shape. The channel path needs at least as many
 * channels in later blocks, and the page path needs at least as many channels and samples. The
 * base DoChannels and DoPages only store data and return the input unchanged, so subclasses
 * override them to produce output. BufferIndex is the shared write position that keeps every ring
 * aligned.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.SignalProcessing.Buffered;

public class BufferedProcessorBase
{
    protected readonly BufferedProcessorSettings Settings;
    protected readonly int BufferLength;

    /// <summary>
    /// This is used in the signal buffers arranged as channels
    /// </summary>
    protected double[][] ChannelBuffer;

    /// <summary>
    /// This is used in the signal buffers arranged as pages
    /// </summary>
    protected double[,][] PageBuffer;

    /// <summary>
    /// The next slot to write, shared by every ring, in the range 0 to BufferLength minus 1.
    /// </summary>
    protected int BufferIndex;

    public BufferedProcessorBase(BufferedProcessorSettings settings)
    {
        Settings = settings;
        // For example, a 250 rate with 200 ms gives 50 samples. A 10 rate with 20 ms gives 0.2,
        // which rounds to 0 and is raised to 1.
        BufferLength = (int)Math.Round(settings.DataRate * settings.BufferTimems / 1000d);
        if (BufferLength <= 0)
        {
            BufferLength = 1;
        }
    }

    /// <summary>
    /// Writes one column at a time into every channel's ring and advances the index once per
    /// column, so the channels stay aligned. A block longer than BufferLength overwrites its own
    /// earlier samples.
    /// </summary>
    protected void UpdateBuffer(double[,] data)
    {
        var numChannels = data.GetLength(0);
        var numSamples = data.GetLength(1);
        for (var iSample = 0; iSample < numSamples; iSample++)
        {
            for (var iChannel = 0; iChannel < numChannels; iChannel++)
            {
                ChannelBuffer[iChannel][BufferIndex] = data[iChannel, iSample];
            }

            BufferIndex++;
            if (BufferIndex >= BufferLength)
            {
                //Wrap around
                BufferIndex = 0;
            }
        }
    }

    protected virtual double[,] DoChannels(double[,] data)
    {
        UpdateBuffer(data);
        return data;
    }

    /// <summary>
    /// Each channel and sample cell has its own ring. This base version writes them all at
    /// BufferIndex without moving it, so advancing the index is left to an override.
    /// </summary>
    protected virtual double[,] DoPages(double[,] data)
    {
        var numChannels = data.GetLength(0);
        var numSamples = data.GetLength(1);
        for (var iChannel = 0; iChannel < numChannels; iChannel++)
        {
            for (var iSample = 0; iSample < numSamples; iSample++)
            {
                PageBuffer[iChannel, iSample][BufferIndex] = data[iChannel, iSample];
            }
        }

        return data;
    }

    /// <summary>
    /// ChannelBuffer is null until the first call. Its channel count is then fixed by that first
    /// block.
    /// </summary>
    private double[,] _ChannelProcessing(double[,] data)
    {
        var numChannels = data.GetLength(0);
        if (ChannelBuffer == null)
        {
            //Create buffers
            ChannelBuffer = new double[numChannels][];
            for (var iChannel = 0; iChannel < numChannels; iChannel++)
            {
                ChannelBuffer[iChannel] = new double[BufferLength];
            }
        }

        return DoChannels(data);
    }

    /// <summary>
    /// Creates BufferLength slots for every channel and sample cell of the first block. A later
    /// block with more channels or samples then goes out of range.
    /// </summary>
    private double[,] _PageProcessing(double[,] data)
    {
        var numChannels = data.GetLength(0);
        var numSamples = data.GetLength(1);
        if (PageBuffer == null)
        {
            //Create buffers
            PageBuffer = new double[numChannels,numSamples][];
            for (var iChannel = 0; iChannel < numChannels; iChannel++)
            {
                for (var iSample = 0; iSample < numSamples; iSample++)
                {
                    PageBuffer[iChannel,iSample] = new double[BufferLength];
                }
            }
        }

        return DoPages(data);
    }

    /// <summary>
    /// Any DataFormat other than EachRowIsAChannel takes the page path.
    /// </summary>
    public double[,] DoProcessing(double[,]inputData)
    {
        if (Settings.DataFormat == BlockOutputDataFormat.EachRowIsAChannel)
        {
            return _ChannelProcessing(inputData);
        }

        return _PageProcessing(inputData);
    }
}
