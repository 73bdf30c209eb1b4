/*
 * Settings for a two-input block that builds a DifferenceBlock engine. It has no parameters of its
 * own, so validation always passes and SetDefaults does nothing.
 */
using Zalbezo.CascadeProcessing.Engines.MathOperations;

namespace Zalbezo.CascadeProcessing.Settings.MathOperations
{
    public class DifferenceBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Takes the difference of two input. If the inputs has the same number of channels,\n" +
                         "then substract each channel of the second input from the corresponding channel of the first input.\n" + 
                         "If the second input is a single channel data, then substracts the second input from all the channels of the first input.\n" +
                         "Assumes that the inputs have the same number of samples for each chunk."; }
        }

        public override bool HasIndicator
        {
            get { return false; }
        }
        public override int MaxPortCount
        {
            get { return 2; }
        }
        public override bool HasOutput
        {
            get { return true; }
        }

        /// <summary>
        /// Setting MinPortCount equal to MaxPortCount makes both ports required, giving a first
        /// operand and a second one to subtract from it.
        /// </summary>
        public override int MinPortCount
        {
            get { return 2; }
        }

        /// <summary>
        /// The services argument is unused; the engine reads what it needs from this settings
        /// instance.
        /// </summary>
        public override ProcessingBlockBase FromSettings(Contracts.ICascadeProcessingServices services)
        {
            return new DifferenceBlock(this);
        }

        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
        }
    }
}
