/*
 * Typed list of per-montage polynomial fit entries for one condition.
 */
using System.Collections.Generic;

namespace Nordenix.CoreUtils.ZScoreProcessing.BlobAgeFit
{
    public class PolyFitCondition : List<PolyFitMontage>
    {
        public PolyFitCondition(int size) : base(size) { }
    }
}
