/*
 * Indicator engine that forwards its first input matrix unchanged and leaves metadata generation
 * to the combiner base class, so its display behaviour comes from the settings and the base.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Engines.SignalManipulation;
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Nordenix.Common.CascadeProcessing.Settings;

namespace Nordenix.Common.CascadeProcessing.Engines
{
    public class Brain3DIndicatorEngine : CombinerEngine
    {
        public Brain3DIndicatorEngine(Brain3DIndicatorSettings settings, IStatistics statistics) : base(settings, statistics)
        {
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            // Inputs after the first are ignored; an empty list throws
            // ArgumentOutOfRangeException.
            return inputData[0];
        }

        

        protected override MetaDataEventArgs GenerateMetaData()
        {
            return base.GenerateMetaData();
        }
    }

}
