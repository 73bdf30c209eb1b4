/*
 * Settings for a channel-by-channel sum block that accepts 2 to 7 input ports, has no configurable
 * values, always passes validation and builds a SumBlock.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.MathOperations;

namespace Zalbezo.CascadeProcessing.Settings.MathOperations
{
    public class SumBlockSettings : ProcessingBlockSettingsBase
    {
        /// <summary>
        /// Upper port limit, exposed through MaxPortCount.
        /// </summary>
        private const int MaxSum = 7;
        public override string Description => "Calculates the sum of the inputs. This block calculates a channel by channel sum." +
                                              "The first channels of the inputs are summed, and output as the first channel;" +
                                              " the second channels of the inputs are summed and output as the second channel etc.";
        public override bool HasIndicator => false;
        public override int MaxPortCount => MaxSum;


        public override bool HasOutput => true;
        public override int MinPortCount => 2;
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            return new SumBlock(this);
        }

        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
            
        }

        /// <summary>
        /// Stores the labels through the base class and returns true whatever the base result is.
        /// </summary>
        public override bool SetInputLabels(int portNo, ProcessingBlockLabels labels, bool reset = true)
        {
            base.SetInputLabels(portNo, labels, reset);
            return true;
        }
    }
}
