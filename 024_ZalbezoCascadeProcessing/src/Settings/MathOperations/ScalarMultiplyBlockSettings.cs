/*
 * Settings for a one-input block that multiplies its input by ScaleFactor and builds a
 * ScalarMultiplyBlock. Validate accepts every value, and the factor defaults to 1.0, which leaves
 * data unchanged.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.MathOperations;

namespace Zalbezo.CascadeProcessing.Settings.MathOperations
{
    public class ScalarMultiplyBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description => "Multiplies the input with a scalar.";
        public override bool HasIndicator => false;
        public override int MaxPortCount => 1;
        public override bool HasOutput => true;
          
        /// <summary>
        /// Validate accepts any double here, including zero, negative values and NaN.
        /// </summary>
        public double ScaleFactor { get; set; }
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            return new ScalarMultiplyBlock(this);
        }

        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
            ScaleFactor = 1.0;
        }
    }
}
