/*
 * Block that multiplies its first input by the configured scale factor and forwards the same
 * array.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Settings.MathOperations;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.MathOperations
{
    public class ScalarMultiplyBlock : ProcessingBlockBase
    {
        private readonly double _scalefactor;

        public ScalarMultiplyBlock(ScalarMultiplyBlockSettings settings) : base(settings)
        {
            // The factor is copied at construction, so later changes to the settings object do not
            // reach this block.
            _scalefactor = settings.ScaleFactor;
        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            // The output is the input array object itself, so whatever ScalarMultiply does to that
            // array is what flows downstream.
            inputdata[0].ScalarMultiply(_scalefactor);
            return inputdata[0];
        }
    }
}
