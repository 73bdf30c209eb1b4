/*
 * Typed list of PolyFitQEEG entries for one montage.
 */
using System.Collections.Generic;

namespace Nordenix.CoreUtils.ZScoreProcessing.BlobAgeFit
{
    public class PolyFitMontage : List<PolyFitQEEG>
    {
        public PolyFitMontage(int size) : base(size) { }
    }
}
