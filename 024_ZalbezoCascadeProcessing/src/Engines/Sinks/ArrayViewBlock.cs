/*
 * Multiplies the first input by the settings' Scale through ArrayHelpers.ScalarMultiply and then
 * returns that same first input array object; any other inputs are ignored.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.Sinks
{
    public class ArrayViewBlock : ProcessingBlockBase
    {
        public ArrayViewBlock(ArrayViewBlockSettings settings) : base(settings)
        {
        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            var thisSettings = (ArrayViewBlockSettings) Settings;


            ArrayHelpers.ScalarMultiply(inputdata[0],thisSettings.Scale);
            return inputdata[0];
        }
    }
}
