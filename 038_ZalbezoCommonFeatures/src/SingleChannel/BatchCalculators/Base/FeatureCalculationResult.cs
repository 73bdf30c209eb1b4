/*
 * Pairs the per-bin feature lists with the title list that names each feature per channel type.
 */
using System.Collections.Generic;
using Zalbezo.Common.Features.SingleChannel;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.Base
{
    public class FeatureCalculationResult
    {
        public List<BinFeatures> FeaturesList { get; set; }
        public FeatureTitlesList FeatureTitlesDictionary { get; set; }
    }
}
