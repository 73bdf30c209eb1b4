/*
 * Gives a moving average over the last BufferLength values, always dividing by BufferLength.
 * Before the ring fills, its zeros pull the result down. For example, with BufferLength 4, a first
 * sample of 8 gives 2. The channel path advances the index once per sample column. The page path
 * advances it once per block, so each cell is averaged across blocks.
 */
using System.Linq;

namespace Zalbezo.CoreUtils.SignalProcessing.Buffered;

public class RunningAverager : BufferedProcessorBase
{
    public RunningAverager(BufferedProcessorSettings settings) : base(settings)
    {
    }

    protected override double[,] DoChannels(double[,] data)
    {
        var numChannels = data.GetLength(0);
        var numSamples = data.GetLength(1);
        var outputData = new double[numChannels, numSamples];
        for (var iSample = 0; iSample < numSamples; iSample++)
        {
            for (var iChannel = 0; iChannel < numChannels; iChannel++)
            {
                // The ring is written directly rather than through UpdateBuffer, so that each
                // output includes its own sample.
                ChannelBuffer[iChannel][BufferIndex] = data[iChannel, iSample];
                // Sum scans the whole ring for every output value, so the cost grows with
                // BufferLength.
                outputData[iChannel, iSample] = ChannelBuffer[iChannel].Sum() / BufferLength;
            }

            BufferIndex++;
            if (BufferIndex >= BufferLength)
            {
                //Wrap around
                BufferIndex = 0;
            }
        }

        return outputData;
    }

    protected override double[,] DoPages(double[,] data)
    {
        var numChannels = data.GetLength(0);
        var numSamples = data.GetLength(1);
        var outputData = new double[numChannels, numSamples];
        for (var iChannel = 0; iChannel < numChannels; iChannel++)
        {
            for (var iSample = 0; iSample < numSamples; iSample++)
            {
                PageBuffer[iChannel, iSample][BufferIndex] = data[iChannel, iSample];
                outputData[iChannel, iSample] = PageBuffer[iChannel, iSample].Sum() / BufferLength;
            }
        }

        // The index moves after the whole block, so each cell's ring holds that cell's values from
        // the last BufferLength blocks.
        BufferIndex++;
        if (BufferIndex >= BufferLength)
        {
            //Wrap around
            BufferIndex = 0;
        }

        return outputData;
    }
}
