using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.SignalProcessing.Buffered;
using Zalbezo.CoreUtils.Interfaces;

public class NormalizerSettings : BufferedProcessorSettings
{
    /// <summary>
    ///Minimum value of the output mapped range
    /// </summary>
    public double MapMin { get; set; }
    /// <summary>
    ///Maximum value of the output mapped range
    /// </summary>
    public double MapMax { get; set; }

    /// <summary>
    /// Should we use the same range for every block? 
    /// If true, the output range is the same for all channels
    /// If false, each channel is normalized after its mean and range
    /// </summary>
    public bool CommonRange { get; set; }
}

/// <summary>
/// Scales each block into MapMin..MapMax using the buffered mean and standard deviation. Only the
/// channel layout is supported.
/// </summary>
public class Normalizer : BufferedProcessorBase
{
    private readonly double _range2;
    private readonly double _base;

    private readonly IStatistics _statisticsEngine;
    private readonly NormalizerSettings _settings;
    public Normalizer(NormalizerSettings settings, IStatistics statistics) : base(settings)
    {
        _statisticsEngine = statistics;
        // Half the output span: MapMin 0 and MapMax 10 give 5.
        _range2 = (settings.MapMax - settings.MapMin) / 2;
        _base = settings.MapMin;
        _settings = settings;
    }

    protected override double[,] DoChannels(double[,] data)
    {
        // The current block goes into the buffer first, so the statistics include it. Slots not
        // yet written still hold zeros and are counted too.
        base.DoChannels(data);
        var numChannels = data.GetLength(0);
        var numSamples = data.GetLength(1);
        var outputData = new double[numChannels,numSamples];

        //First let's find the mean & std of the signal
        double mean = 0;
        double std = 0;
        if (_settings.CommonRange)
        {
            // With a common range, a single mean and deviation are taken over the buffers of all
            // channels together.
            var buffer = ChannelBuffer.Flatten();
            mean = _statisticsEngine.Mean(buffer);
            std = _statisticsEngine.StandardDeviation(buffer, mean);
        }

        for (var iChannel = 0; iChannel < numChannels; iChannel++)
        {
            double localMean;
            double localStd;
            if (_settings.CommonRange)
            {
                localMean = mean;
                localStd = std;
            }
            else
            {
                localMean = _statisticsEngine.Mean(ChannelBuffer[iChannel]);
                localStd = _statisticsEngine.StandardDeviation(ChannelBuffer[iChannel], localMean);
            }

            for (var iSample = 0; iSample < numSamples; iSample++)
            {
                // Mean minus one deviation maps to MapMin and mean plus one deviation to MapMax.
                // With mean 2, deviation 1 and range 0..10, a value of 3 gives 10. Values further
                // out land outside the range, and a flat signal maps to the midpoint.
                outputData[iChannel, iSample] = localStd == 0
                    ? _range2 + _base
                    : (data[iChannel, iSample] - localMean + localStd) * _range2 / localStd + _base;
            }   
        }
        return outputData;
    }

    protected override double[,] DoPages(double[,] data)
    {
        // Settings for this class must therefore use EachRowIsAChannel.
        throw new NotImplementedException("Page processing is not implemented in this normalizer class.");
    }
}
