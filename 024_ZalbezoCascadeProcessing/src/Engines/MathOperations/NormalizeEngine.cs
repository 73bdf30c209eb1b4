/*
 * Block that normalizes its first input using the Min and Max from NormalizeBlockSettings. It then
 * passes the same array object on, so whatever the Normalize helper changes in that array becomes
 * the output.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Settings.MathOperations;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.CascadeProcessing.Engines.MathOperations
{
    public class NormalizeEngine : ProcessingBlockBase
    {

        public NormalizeEngine(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            // Settings is cast to NormalizeBlockSettings here, so a block built with a different
            // settings type fails on every processing call with an invalid cast.
            inputdata[0].Normalize(((NormalizeBlockSettings)Settings).Min, ((NormalizeBlockSettings) Settings).Max);
            return inputdata[0];
        }
    }
}
