/*
 * Describes a display sink with one input port, an indicator and no output, and creates the
 * numerical display engine from itself. It adds no settings beyond the inherited ones.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sinks;

namespace Zalbezo.CascadeProcessing.Settings.Sinks
{
    public class NumericalDisplayBlockSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "Displays the value of its input.\n" +
            "If the input is multichannel, then it shows the value of the first channel." +
            "The unit of the data values propagates through the blocks. Usually, each block also outputs the unit of its data values.\n" +
            "If this is the case, this numerical display also displays the unit. Otherwise, it leaves it blank (...).";

        /// <exclude />
        public override bool HasIndicator => true;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => false;

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new NumericalDisplayBlockEngine(this);

        /// <exclude />
        public override bool Validate(out string msg)
        {
            // There are no settings here to check, so validation always succeeds with an empty
            // message, and SetDefaults has nothing to reset.
            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
        }
    }
}
