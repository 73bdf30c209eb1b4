using System;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.Base
{
    /// <summary>
    /// Base class for batch calculation of single channel features: for each channel, the record is divided
    /// in epochs and features are extracted from each epoch
    /// </summary>
    public class SingleChannelFeatureCalculatorBase:FeatureCalculatorBase
    {
        /// <summary>
        /// Must be positive; zero makes the epoch count division yield infinity or NaN before the
        /// int cast.
        /// </summary>
        protected readonly int SamplesPerEpoch;

        public SingleChannelFeatureCalculatorBase(int samplesPerEpoch)
        {
            SamplesPerEpoch = samplesPerEpoch;
        }

        /// <summary>
        /// Divides the input data (all the data of the channel in a given
        /// bin) in epochs and calculates the features of each epoch
        /// </summary>
        /// <param name="channelBinData">Samples of the channel in the bin (double[])</param>
        /// <returns>The features of each complete epoch</returns>
        public ChannelFeatures CalculateFeatures(object channelBinData)
        {
            var binData = (double[]) channelBinData;
            // Only whole epochs are used; leftover samples at the end of the bin are ignored, e.g.
            // 1000 samples at 300 per epoch give 3 epochs.
            var numberOfEpochs = (int)Math.Floor(binData.Length / (double)SamplesPerEpoch);
            var channelFeatures = new ChannelFeatures(numberOfEpochs);

            for (int i = 0; i < numberOfEpochs; i++)
            {
                // A fresh array per epoch, so overrides may keep the array they receive.
                var epochData = new double[SamplesPerEpoch];
                var offset = i*SamplesPerEpoch;

                for (var j=0;j<SamplesPerEpoch;j++)
                    epochData[j] = binData[offset++];

                channelFeatures.Add(CalculateFeaturesSingleEpoch(epochData));
            }
            return channelFeatures;
        }

        /// <summary>
        /// Override to return the features of one epoch; by default the samples themselves are
        /// returned as floats.
        /// </summary>
        public virtual float[] CalculateFeaturesSingleEpoch(double[] epochData)
        {
            return epochData.ToFloat(-1, -1);
        }
    }
}
