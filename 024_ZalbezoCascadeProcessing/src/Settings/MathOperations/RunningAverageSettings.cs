/*
 * Settings for a running-average block with one input port: it holds SmoothingTimems, defaults it
 * to 100 and builds a RunningAverageEngine.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.MathOperations;

namespace Zalbezo.CascadeProcessing.Settings.MathOperations
{
    public class RunningAverageSettings:ProcessingBlockSettingsBase
    {
        public override string Description => "Takes the running average of the input data. Output data size is the same as the input size.\n";
        public override bool HasIndicator => false;
        public override int MaxPortCount => 1;
        public override bool HasOutput => true;

        public int SmoothingTimems { get; set; }

        /// <summary>
        /// The engine is built without calling Validate.
        /// </summary>
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            return new RunningAverageEngine(this);
        }

        public override bool Validate(out string msg)
        {
            // Zero and negative values are rejected; any positive value passes, with no upper
            // bound checked.
            if (SmoothingTimems <= 0)
            {
                msg = "Smoothing time must be greate than zero.";
                return false;
            }
            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
            SmoothingTimems = 100;
        }
    }
}
