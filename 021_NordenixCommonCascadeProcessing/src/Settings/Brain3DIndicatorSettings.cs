/*
 * Settings block for a 3-D brain indicator. It reports that it has an indicator, and FromSettings
 * builds a Brain3DIndicatorEngine from itself and a statistics engine created by the given
 * services.
 */
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;

using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Nordenix.Common.CascadeProcessing.Engines;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    public class Brain3DIndicatorSettings : CombinerBlockSettings
    {
        public override string Description => "A representation of a 3-D brain image control.";

        public override bool HasIndicator => true;

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            return new Brain3DIndicatorEngine(this, services.CreateStatisticsEngine());
        }
    }
}
