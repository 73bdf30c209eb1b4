using System.Collections.Generic;
using Zalbezo.CoreUtils.Recording;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.Base
{
    /// <summary>
    /// Epochs are whole seconds; samples per epoch is EpochLength times the integer sampling rate.
    /// </summary>
    public class BatchFeatureCalculationSpecs
    {
        /// <summary>
        /// Length of data, in seconds, in each epoch.  Note this may not divide evenly into channel data, and may leave a small “tail” at the end of channel data
        /// </summary>
        public int EpochLength { get; set; }
        /// <summary>
        /// The Channel definitions that the features are to be calculated for
        /// </summary>
        public List<ImportedChannelDefinition> ChannelsToCalculate { get; set; }
        /// <summary>
        /// Start bin of features to calculate (default: 0; earliest bin)
        /// </summary>
        public int StartBin { get; set; }
        /// <summary>
        /// End Bin of features to calculate (default: -1; last bin)
        /// </summary>
        public int EndBin { get; set; }
    }
}
